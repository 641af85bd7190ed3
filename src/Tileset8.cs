using System;

namespace Ralrator
{
    public class Tileset8
    {
        public bool modified;
        public int tileset8Index;

        public Tileset8(int index)
        {
            this.tileset8Index = index;
        }

        public void addTile(int pos, Tile8 t)
        {
            // TODO [project]
        }

        public Tile8 getTile(int i)
        {
            // TODO [project]
            return null;
        }

        public byte[] Serialize()
        {
            // TODO [project]
            return null;
        }

        public static Tileset8 DeSerialize(byte[] data)
        {
            // TODO [project]
            return null;
        }
    }
}
