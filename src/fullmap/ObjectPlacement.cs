/*
 * Holds one placed object's fields: facing, mobility, position, event, graphic set, a visibility
 * byte range, an 8-byte originalData array and its type; visible starts true.
 */
using System;

namespace Ralrator.fullmap
{
    public class ObjectPlacement
    {
        public DirectionEnum direction;
        public bool mobile;
        public int x;
        public int y;
        public int ev;
        public short graphicSet;
        public byte visibilityFlag;
        public byte visMinimum;
        public byte visMaximum;
        public byte[] originalData = new byte[8];
        public ObjectTypeEnum objectType;
        public bool visible = true;
        public byte b5;
        public byte b6;
    }
}
