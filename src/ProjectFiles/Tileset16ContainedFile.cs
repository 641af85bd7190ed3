using System;

namespace Ralrator.ProjectFiles
{
    public class Tileset16ContainedFile : ContainedFile
    {
        public Tileset16ContainedFile(string name, byte[] data, int index)
        {
            this.filename = name;
            this.data = data;
            this.id = index;
        }

        public Tileset16 decodeTileset16()
        {
            // TODO [project]
            return null;
        }
    }
}
