/*
 * Wraps a map piece as a project entry named "mappiece_" plus its number, with id equal to that
 * number. One constructor keeps bytes as loaded, the other fills them from the piece's Serialize,
 * and decodeMap turns them back into a piece.
 */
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
            this.filename = "mappiece_" + p.mapNum;
            this.id = p.mapNum;
            this.data = p.Serialize();
        }

        /// <summary>
        /// Null for an unknown version; the piece number comes from id.
        /// </summary>
        public Ralrator.map.MapPiece decodeMap()
        {
            Ralrator.map.MapPiece p = Ralrator.map.MapPiece.DeSerialize(data);
            if (p != null)
                p.mapNum = id;
            return p;
        }
    }
}
