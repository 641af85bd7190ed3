using System;
using System.IO;

namespace Ralrator.Tests
{
    /// <summary>
    /// A small ROM of the game, built in code: 4,194,816 bytes with the copier header, the jump
    /// at 512 that the program checks, and the region and version bytes that offsets1_0.properties
    /// supports. Each part adds its tables, with at least two real items, in TestRom.Part.cs.
    /// </summary>
    public static partial class TestRom
    {
        public const int Size = 4194816;

        public static byte[] Build()
        {
            byte[] rom = new byte[Size];
            rom[1] = 1;
            rom[3] = 0x80;
            rom[512] = 0x4C;
            rom[513] = 0x80;
            rom[514] = 0x00;
            rom[515] = 0x4C;
            rom[66009] = 1;
            rom[66011] = 0;
            AddTiles(rom);
            AddItems(rom);
            AddMisc(rom);
            AddSongs(rom);
            AddSoundEffects(rom);
            AddSamples(rom);
            AddEvents(rom);
            AddMapPieces(rom);
            AddDoors(rom);
            AddDisplaySettings(rom);
            AddFullMaps(rom);
            AddWorldMap(rom);
            AddFont(rom);
            AddSprites(rom);
            AddStats(rom);
            AddTitle(rom);
            return rom;
        }

        // 8x8 tiles, tilesets 8 and 16, palettes, animated tiles, collisions.
        static partial void AddTiles(byte[] rom);
        // Armor, weapons, spells.
        static partial void AddItems(byte[] rom);
        // MiscSettings' values.
        static partial void AddMisc(byte[] rom);
        static partial void AddSongs(byte[] rom);
        static partial void AddSoundEffects(byte[] rom);
        static partial void AddEvents(byte[] rom);
        static partial void AddMapPieces(byte[] rom);
        static partial void AddDoors(byte[] rom);
        static partial void AddDisplaySettings(byte[] rom);
        static partial void AddFullMaps(byte[] rom);
        static partial void AddSamples(byte[] rom);
        static partial void AddWorldMap(byte[] rom);
        // Glyphs and ring menu icons.
        static partial void AddFont(byte[] rom);
        // Two characters with two frames each.
        static partial void AddSprites(byte[] rom);
        // Character and enemy stats.
        static partial void AddStats(byte[] rom);
        // Title screen and tree graphic.
        static partial void AddTitle(byte[] rom);

        public static void PutUInt16(byte[] rom, int offset, int value)
        {
            rom[offset] = (byte)value;
            rom[offset + 1] = (byte)(value >> 8);
        }

        public static string Write(byte[] rom, string name)
        {
            string path = Path.Combine(TestApp.Dir, name);
            File.WriteAllBytes(path, rom);
            return path;
        }
    }
}
