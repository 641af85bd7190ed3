using System;
using System.IO;

namespace Ralrator
{
    /// <summary>
    /// The 1024 8x8 tile slots of a tileset: 0-863 from the run-length table, 864-1023 the
    /// animated columns. An unset slot is null.
    /// </summary>
    public class Tileset8
    {
        public bool modified;
        public int tileset8Index;
        private Tile8[] tiles = new Tile8[1024];

        public Tileset8(int index)
        {
            this.tileset8Index = index;
        }

        public void addTile(int pos, Tile8 t)
        {
            tiles[pos] = t;
        }

        public Tile8 getTile(int i)
        {
            if (i < 0 || i >= tiles.Length)
                return null;
            return tiles[i];
        }

        /// <summary>
        /// Version 1, then per slot a presence byte and, for a tile, index (u16), bpp, the b1/b2
        /// bits and the animation value (0xFF for none).
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((byte)1);
            foreach (Tile8 t in tiles)
            {
                w.Write(t != null);
                if (t == null)
                    continue;
                w.Write(t.tileIndex);
                w.Write((byte)t.bpp);
                w.Write((byte)((t.b1 ? 1 : 0) | (t.b2 ? 2 : 0)));
                w.Write((byte)(t.animInfo == null ? 0xFF : t.animInfo.getRomValue()));
            }
            return ms.ToArray();
        }

        public static Tileset8 DeSerialize(byte[] data)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            if (r.ReadByte() != 1)
                return null;
            Tileset8 set = new Tileset8(0);
            for (int i = 0; i < set.tiles.Length; i++)
            {
                if (!r.ReadBoolean())
                    continue;
                Tile8 t = new Tile8(r.ReadUInt16(), r.ReadByte());
                byte bits = r.ReadByte();
                t.b1 = (bits & 1) > 0;
                t.b2 = (bits & 2) > 0;
                byte anim = r.ReadByte();
                if (anim != 0xFF)
                    t.animInfo = AnimationInfoEnum.getByRomValue(anim);
                set.tiles[i] = t;
            }
            return set;
        }
    }
}
