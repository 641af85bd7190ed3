using System;

namespace Ralrator.ProjectFiles
{
    public class WorldMapContainedFile : ContainedFile
    {
        public WorldMapContainedFile(string name, byte[] data)
        {
            this.filename = name;
            this.data = data;
            this.id = 1;
        }
    }
}
