namespace Ralrator.Tests
{
    /// <summary>
    /// Title screen and tree graphic, at the offsets of offsets1_0.properties: tiles 1 (all
    /// colour 1) and 2 (left half colour 2, right half colour 3), a map whose first two entries are
    /// tile 1 and tile 2 in palette 1 flipped in x, two palettes, and a tree of tile 1.
    /// </summary>
    public static partial class TestRom
    {
        public const int TitleTiles = 0x1B0200, TitleMap = 0x1B2200, TitlePalettes = 0x1B2900, TreeTiles = 0x1B2A00, TreePalette = 0x1B3200;

        static partial void AddTitle(byte[] rom)
        {
            for (int y = 0; y < 8; y++)
            {
                rom[TitleTiles + 32 + y * 2] = 0xFF;
                rom[TitleTiles + 64 + y * 2] = 0x0F;
                rom[TitleTiles + 64 + y * 2 + 1] = 0xFF;
                rom[TreeTiles + 32 + y * 2] = 0xFF;
            }
            PutUInt16(rom, TitleMap, 1);
            PutUInt16(rom, TitleMap + 2, 2 | 0x0400 | 0x4000);
            PutUInt16(rom, TitlePalettes + 2, 0x7FFF);
            PutUInt16(rom, TitlePalettes + 32 + 4, 0x001F);
            PutUInt16(rom, TitlePalettes + 32 + 6, 0x7C00);
            rom[TreeTiles + 64 * 32 - 32] = 0xFF;
            PutUInt16(rom, TreePalette + 2, 0x03E0);
        }
    }
}
