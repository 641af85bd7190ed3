namespace Ralrator.Tests
{
    public static partial class TestRom
    {
        // World map: tile 0 all colour 1 in palette 0 (green), tile 1 a colour-2 frame around
        // colour 3 in palette 1 (blue, white); tile 0 is landable, tile 1 is not. The map is tile
        // 0 with tile 1 in cells 0 and 129 (row 1, column 1).
        public static readonly ushort[][] WorldMapPalettes =
        {
            new ushort[] { 0, 0x03E0 },
            new ushort[] { 0, 0, 0x7C00, 0x7FFF },
        };

        static partial void AddWorldMap(byte[] rom)
        {
            int map = RegionSettings.getValue("worldMap.mapStart");
            rom[map] = 1;
            rom[map + RegionSettings.getValue("worldMap.width") + 1] = 1;
            SNESTile[] row = new SNESTile[16];
            for (int t = 0; t < 16; t++)
                row[t] = new SNESTile();
            for (int i = 0; i < 64; i++)
            {
                row[0].data[i] = 1;
                row[1].data[i] = (byte)(i < 8 || i >= 56 || i % 8 == 0 || i % 8 == 7 ? 2 : 3);
            }
            System.IO.MemoryStream tiles = new System.IO.MemoryStream();
            SNESTile.WriteTileRow4bpp(new System.IO.BinaryWriter(tiles), row);
            tiles.ToArray().CopyTo(rom, RegionSettings.getValue("worldMap.tilesStart"));
            rom[RegionSettings.getValue("worldMap.tilePalettesStart") + 1] = 1;
            for (int p = 0; p < WorldMapPalettes.Length; p++)
                for (int c = 0; c < WorldMapPalettes[p].Length; c++)
                    PutUInt16(rom, RegionSettings.getValue("worldMap.palettesStart") + p * 32 + c * 2, WorldMapPalettes[p][c]);
            rom[RegionSettings.getValue("worldMap.landableStart")] = 1;
        }
    }
}
