using Ralrator.tile;
using System.Collections.Generic;
using System;

namespace Ralrator
{
    public class Tileset16
    {
        public bool modified;
        public int tileset16Index;
        public byte[] originalData;
        public List<Tile16> tiles = new List<Tile16>();

        public Tileset16(int index)
        {
            this.tileset16Index = index;
        }

        public void addTile(Tile16 t)
        {
            // TODO [project]
        }

        public Tile16 getTile(int i)
        {
            // TODO [project]
            return null;
        }

        public byte[] Serialize()
        {
            // TODO [project]
            return null;
        }

        public static Tileset16 DeSerialize(byte[] data)
        {
            // TODO [project]
            return null;
        }
    }
}
