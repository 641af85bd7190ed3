/*
 * Holds the tiles of one 16x16 tileset, with its index, a modified flag and the bytes it was read
 * from. It converts to and from a byte form: a version byte, the tile count, then each tile's
 * record from Tile16.Serialize. Editors set modified so that the set is saved.
 */
using Ralrator.tile;
using System.Collections.Generic;
using System.IO;
using System;

namespace Ralrator
{
    /// <summary>
    /// The 384 16x16 tiles of a tileset, each with its collision type.
    /// </summary>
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
            tiles.Add(t);
        }

        public Tile16 getTile(int i)
        {
            return tiles[i];
        }

        /// <summary>
        /// Version 1, the tile count (int), then each tile's 25-byte record.
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((byte)1);
            w.Write(tiles.Count);
            foreach (Tile16 t in tiles)
            {
                w.Write(t.Serialize());
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Reads only version 1 and returns null for any other. Each record is read as 25 bytes, so
        /// Tile16.Serialize must write exactly that many. The set gets index 0, so the caller sets
        /// the real index.
        /// </summary>
        public static Tileset16 DeSerialize(byte[] data)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            if (r.ReadByte() != 1)
                return null;
            Tileset16 set = new Tileset16(0);
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                set.addTile(Tile16.DeSerialize(r.ReadBytes(25)));
            }
            return set;
        }
    }
}
