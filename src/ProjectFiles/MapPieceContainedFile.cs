using System;

namespace Ralrator.ProjectFiles
{
    public class MapPieceContainedFile : ContainedFile
    {
        public MapPieceContainedFile(string name, byte[] data, int index)
        {
            this.filename = name;
            this.data = data;
            this.id = index;
        }

        public MapPieceContainedFile(Ralrator.map.MapPiece p)
        {
            // TODO [project]
        }

        public Ralrator.map.MapPiece decodeMap()
        {
            // TODO [project]
            return null;
        }
    }
}
