/*
 * Writes a test font, two 16x16 icons and their palettes into a ROM image at fixed file offsets.
 * Glyph rows are copied as they are, icon pixels are set in 8x8 tiles that are then packed to
 * 4bpp, and palette colours are stored as 16-bit words.
 */
using System;

namespace Ralrator.Tests
{
    public static partial class TestRom
    {
        public const int GlyphsStart = 0x1B8200, IconTilesStart = 0x1B8600, IconPalettesStart = 0x1B9600;

        // Glyph 1 ("A") and glyph 2 ("B"), 12 rows each, bit 7 the left pixel.
        public static readonly byte[][] Glyphs =
        {
            new byte[] { 0x00, 0x18, 0x24, 0x42, 0x42, 0x7E, 0x42, 0x42, 0x42, 0x00, 0x00, 0x00 },
            new byte[] { 0x00, 0x7C, 0x42, 0x42, 0x7C, 0x42, 0x42, 0x42, 0x7C, 0x00, 0x00, 0x00 },
        };

        // Icon 0: a frame in colour 1 around colour 2; icon 1: a diagonal in colour 3. Palette 0
        // and palette 1 give the three colours other values (SNES BGR555).
        public static readonly ushort[][] IconPalettes =
        {
            new ushort[] { 0, 0x001F, 0x03E0, 0x7C00 },
            new ushort[] { 0, 0x7FFF, 0x0210, 0x421F },
        };

        static partial void AddFont(byte[] rom)
        {
            // Glyph g goes to slot g + 1 at 12 bytes a slot, so slot 0 is left untouched; glyph 1
            // ("B") starts at GlyphsStart + 24.
            for (int g = 0; g < Glyphs.Length; g++)
                Array.Copy(Glyphs[g], 0, rom, GlyphsStart + (g + 1) * 12, 12);
            for (int icon = 0; icon < 2; icon++)
            {
                for (int t = 0; t < 4; t++)
                {
                    SNESTile tile = new SNESTile();
                    for (int y = 0; y < 8; y++)
                    {
                        for (int x = 0; x < 8; x++)
                        {
                            // Tile t is one quarter of the icon: t % 2 picks the column half, t /
                            // 2 the row half, so t = 3, x = 7 gives px = 15.
                            int px = (t % 2) * 8 + x, py = (t / 2) * 8 + y;
                            if (icon == 0)
                                tile.data[y * 8 + x] = (byte)(px == 0 || py == 0 || px == 15 || py == 15 ? 1 : 2);
                            else if (px == py)
                                tile.data[y * 8 + x] = 3;
                        }
                    }
                    // Each packed tile takes 32 bytes, and an icon's four tiles are consecutive;
                    // icon 1, tile 2 lands at IconTilesStart + 6 * 32.
                    SNESTile.To4BppData(tile).CopyTo(rom, IconTilesStart + (icon * 4 + t) * 32);
                }
            }
            // Palettes are 32 bytes apart (16 colours), but only the first four entries of each
            // are written.
            for (int p = 0; p < IconPalettes.Length; p++)
                for (int c = 0; c < IconPalettes[p].Length; c++)
                    PutUInt16(rom, IconPalettesStart + p * 32 + c * 2, IconPalettes[p][c]);
        }
    }
}
