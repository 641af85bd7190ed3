using System;
using System.Collections.Generic;

namespace Ralrator.Tests
{
    /// <summary>
    /// Parts of the test ROM: tiles, palettes, tilesets 8 and 16, animated columns,
    /// collisions, armor, weapons, spells and the start door. Offsets are file offsets.
    /// </summary>
    public static partial class TestRom
    {
        public const int Tiles4bpp = 0x1D0200, TilesAnimated = 0x1C8200, Tiles3bpp = 0x1F6200;
        public const int Palettes = 0x1C0200, Tileset8Table = 0xCE400, Tileset8Data = 0xCE500;
        public const int AnimTable = 0x80600, AnimData = 0x80641, Tileset16Table = 0xB4220, Tileset16Data = 0xB4280;
        public const int CollisionTypes = 0xB0600, CollisionTable = 0xB0200;
        public const int Armor = 0x1040D0, ArmorRefs = 0x190072, Weapons = 1053184, WeaponRefs = 1638370;
        public const int Spells = 1060000, SpellRefs = 1638270, ElementRefs = 1638354, SpellTiles = 0x140200, SpellSprites = 0x130200;
        public const int StartDoor = 0x753FD;

        /// <summary>The 8x8 tile of tileset16 0, tile t, corner z: page 0 runs into page 1.</summary>
        public static int Tileset16Tile(int t, int z)
        {
            return (t * 4 + z + 0xF0) & 0x3FF;
        }

        /// <summary>Tileset16 1, entry e: runs up and down across the 0xFF/0x100 page line.</summary>
        public static int Tileset16Set1Tile(int e)
        {
            return e % 64 < 32 ? 0xF0 + e % 32 : 0x10F - e % 32;
        }

        static partial void AddTiles(byte[] rom)
        {
            for (int i = 0; i < 16; i++)
            {
                rom[Tiles4bpp + (i & 7) * 2] = 0xFF;           // 4bpp tile 0: colour 1
                rom[Tiles4bpp + 32 + 16 + i] = (byte)(0x55 << (i & 1));  // tile 1: colours 4 and 8
                rom[TilesAnimated + i] = 0xF0;
                rom[TilesAnimated + 32 + i] = 0x0F;
                rom[Tiles3bpp + i] = 0x81;
                rom[Tiles3bpp + 24 + 16 + (i & 7)] = 0xFF;
            }
            for (int c = 0; c < 32; c++)
            {
                PutUInt16(rom, Palettes + c * 2, c * 0x421);   // palettes 0 and 1 (stride 30)
            }
            for (int c = 28 * 15; c < 36 * 15; c++)
                PutUInt16(rom, Palettes + c * 2, c * 0x2B5 & 0x7FFF);   // palette set 4 (composite maps)

            // Tileset8 0: 4bpp 0-15, 3bpp 0-1, 4bpp 1 with b1; tileset8 1: 4bpp 5-7 and 3bpp 1;
            // 2 and 3 (composite maps 1 and 0) 4bpp 0 and 1 in turn in slots 0-0x1BF; the others
            // hold 4bpp tile 0.
            List<byte> t8 = new List<byte> { 0x00, 0xC8, 15, 0x00, 0x60, 1, 0x01, 0x08, 0, 0x05, 0xC8, 2, 0x01, 0x60, 0 };
            int[] starts = new int[38];
            starts[1] = 9;
            for (int i = 2; i < 38; i++)
            {
                starts[i] = t8.Count;
                for (int r = 0; i < 37 && r < (i < 4 ? 224 : 1); r++)
                    t8.AddRange(new byte[] { 0x00, 0xC8, (byte)(i < 4 ? 1 : 0) });
            }
            t8.CopyTo(rom, Tileset8Data);
            for (int i = 0; i < 38; i++)
                PutUInt16(rom, Tileset8Table + i * 2, Tileset8Data + starts[i] - 0xC0200);
            // Animated columns: tileset8 0 has two (infos 1 and 2), tileset8 1 two (info 3).
            rom[AnimTable] = 0;
            rom[AnimTable + 1] = 1;
            for (int i = 2; i < 38; i++)
                rom[AnimTable + i] = 2;
            rom[AnimData] = 0x40;
            rom[AnimData + 1] = 0x81;
            rom[AnimData + 2] = 0xC2;
            rom[AnimData + 3] = 0xC3;

            // Tileset16 0 and 1 coded with full entries; the others share one minimal set.
            BitWriter w = new BitWriter();
            for (int t = 0; t < 384; t++)
                for (int z = 0; z < 4; z++)
                    w.Full(Tileset16Tile(t, z) | ((t & 7) << 10) | (z == 1 ? 0x8000 : 0) | (t % 3 == 0 ? 0x2000 : 0));
            byte[] set0 = w.ToArray();
            w = new BitWriter();
            for (int e = 0; e < 1536; e++)
                w.Full(Tileset16Set1Tile(e) | 0x4000 | 0x0400);
            byte[] set1 = w.ToArray();
            w = new BitWriter();
            w.Full(0x2001);
            for (int e = 1; e < 1536; e++)
                w.Bits(2, 0);
            byte[] minimal = w.ToArray();
            int[] at = { Tileset16Data, Tileset16Data + set0.Length, Tileset16Data + set0.Length + set1.Length };
            set0.CopyTo(rom, at[0]);
            set1.CopyTo(rom, at[1]);
            minimal.CopyTo(rom, at[2]);
            for (int i = 0; i < 32; i++)
            {
                int p = at[Math.Min(i, 2)] - 512;
                rom[Tileset16Table + i * 3] = (byte)p;
                rom[Tileset16Table + i * 3 + 1] = (byte)(p >> 8);
                rom[Tileset16Table + i * 3 + 2] = (byte)(p >> 16);
            }

            rom[CollisionTypes] = 10;          // tileset16 0, tile 0: a door
            rom[CollisionTypes + 1] = 2;       // tile 1: full
            rom[CollisionTypes + 384 + 5] = 16; // tileset16 1, tile 5: a sign
            rom[CollisionTypes + 384 + 0x20] = 2; // tile 0x20: full (composite map 0)
            rom[CollisionTable] = 0x12;
            rom[CollisionTable + 1] = 0x80;
            rom[CollisionTable + 4] = 0x34;
        }

        static partial void AddItems(byte[] rom)
        {
            new byte[] { 0x11, 5, 3, 2, 1, 0xE0, 6, 0x80, 0x01, 7 }.CopyTo(rom, Armor);
            new byte[] { 0x02, 12, 9, 8, 4, 0x40, 0, 0x05, 0x20, 0 }.CopyTo(rom, Armor + 10);
            new byte[] { 3, 4, 9, 10 }.CopyTo(rom, ArmorRefs);
            new byte[] { 7, 0x1B, 0xFE, 8, 2, 0x81, 10, 90, 12, 0x40, 0x02, 25 }.CopyTo(rom, Weapons);
            new byte[] { 9, 0x40, 0x01, 11, 3, 0x10, 5, 99, 30, 0x00, 0x80, 0 }.CopyTo(rom, Weapons + 12);
            new byte[] { 1, 2, 5, 6 }.CopyTo(rom, WeaponRefs);
            for (int s = 0; s < 2; s++)
            {
                int o = Spells + s * 64;
                rom[o + 2] = (byte)(64 + s);
                rom[o + 3] = 0x0B;
                rom[o + 8] = (byte)(3 + s);
                rom[o + 9] = (byte)(20 + s);
                rom[o + 56] = (byte)(s == 0 ? 0x81 : 0x40);
                rom[o + 60] = (byte)(0x80 >> s);
                rom[o + 61] = (byte)(0x20 << s);
                rom[o + 63] = (byte)(4 + s * 6);
            }
            new byte[] { 7, 1, 8, 2 }.CopyTo(rom, SpellRefs);
            new byte[] { 30, 4, 31, 5 }.CopyTo(rom, ElementRefs);
            for (int i = 0; i < 24; i++)
            {
                rom[SpellTiles + i] = 0xA5;
                rom[SpellTiles + 24 + i] = (byte)i;
            }
            // Spell sprites: 0 one 16x16 tile, 1 two tiles from a run, the rest empty.
            for (int i = 0; i < 128; i++)
                PutUInt16(rom, SpellSprites + i * 2, i == 0 ? 0x100 : i == 1 ? 0x107 : 0x110);
            new byte[] { 0x01, 0x10, 0x11, 0x12, 0x13, 0xF8, 0xF8 }.CopyTo(rom, SpellSprites + 0x100);
            new byte[] { 0x02, 0xC7, 0x20, 0x00, 0x00, 0x00, 0x10 }.CopyTo(rom, SpellSprites + 0x107);
        }

        static partial void AddMisc(byte[] rom)
        {
            rom[StartDoor] = 0x12;
        }

        /// <summary>Writes the tileset16 code, most significant bit first.</summary>
        private class BitWriter
        {
            private List<byte> bytes = new List<byte>();
            private int bit = 8;

            public void Bits(int n, int value)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    if (bit == 8)
                    {
                        bytes.Add(0);
                        bit = 0;
                    }
                    if ((value >> i & 1) == 1)
                        bytes[bytes.Count - 1] |= (byte)(0x80 >> bit);
                    bit++;
                }
            }

            /// <summary>A whole entry: '1111' then v, h, fg, palette (3) and tile (10).</summary>
            public void Full(int entry)
            {
                Bits(4, 15);
                Bits(16, entry);
            }

            public byte[] ToArray()
            {
                return bytes.ToArray();
            }
        }
    }
}
