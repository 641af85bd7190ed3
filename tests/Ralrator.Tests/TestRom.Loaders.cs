using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralrator.Tests
{
    /// <summary>
    /// Parts of the test ROM: songs, sound effects, events, map pieces, doors, display
    /// settings and composite maps. Offsets are file offsets.
    /// </summary>
    public static partial class TestRom
    {
        public const int SongTable = 0x33F39, SongSamples = 0x34122, SongData = 0x4D53D, SfxTable = 0x32339;
        public const int EventTableA = 0x90200, EventTableB = 0xA0200, DteTable = 0x20200;
        public const int PieceData = 0xC0E00, Doors = 0x82000, DisplaySettings = 0x83800;
        public const int MapTriggers = 0x84600, MapPieces = 0x85602, MapObjects = 0x89200;

        /// <summary>Text bytes of the game's text table.</summary>
        public static byte[] Text(string s)
        {
            return s.Select(GlobalOffsetsAndStuff.byteTranslate).ToArray();
        }

        private static int Snes(int offset)
        {
            return offset - 512 + 0xC00000;
        }

        private static void Put24(byte[] rom, int at, int value)
        {
            PutUInt16(rom, at, value);
            rom[at + 2] = (byte)(value >> 16);
        }

        /// <summary>A song at 'at': its header, then 8 channels (missing ones empty); the channel starts.</summary>
        private static int[] PutSong(byte[] rom, int at, params byte[][] channels)
        {
            int[] starts = new int[9];
            starts[0] = at + 22;
            for (int c = 0; c < 8; c++)
            {
                byte[] data = c < channels.Length ? channels[c] : new byte[0];
                data.CopyTo(rom, starts[c]);
                starts[c + 1] = starts[c] + data.Length;
            }
            PutUInt16(rom, at, starts[8] - at - 2);
            PutUInt16(rom, at + 2, starts[0] - 512);
            for (int c = 0; c < 9; c++)
                PutUInt16(rom, at + 4 + c * 2, starts[c] - 512);
            return starts;
        }

        // Song 0: channel 0 loops a two-note phrase 3 times and jumps back to the loop; channel 1
        // ends with a loop. Song 1: notes on channels 0 and 2. The other songs are empty.
        static partial void AddSongs(byte[] rom)
        {
            int[] empty = PutSong(rom, SongData);
            int[] song0 = PutSong(rom, empty[8],
                new byte[] { 0xE4, 4, 0xEA, 0x20, 0xF0, 3, 0x02, 0x1E, 0xF1, 0x2C, 0xE5, 0x05, 0xFA, 0, 0 },
                new byte[] { 0xE4, 3, 0xEA, 0x21, 0x46, 0x54, 0xF0, 2, 0x08, 0x16, 0xF1 });
            PutUInt16(rom, song0[0] + 13, song0[0] + 4 - 512);
            int[] song1 = PutSong(rom, song0[8],
                new byte[] { 0xE4, 5, 0xEA, 0x22, 0x10, 0xE6, 0x3A, 0x62 },
                new byte[0],
                new byte[] { 0xE4, 2, 0xD2, 0x80, 0x74, 0x8A });
            for (int s = 0; s < 59; s++)
                Put24(rom, SongTable + s * 3, Snes(s == 0 ? song0[0] - 22 : s == 1 ? song1[0] - 22 : SongData));
            new byte[] { 3, 0, 4 }.CopyTo(rom, SongSamples);
            new byte[] { 7, 0, 8, 0, 9 }.CopyTo(rom, SongSamples + 32);
        }

        // Effects 0 and 1; entry 2 marks the end of effect 1.
        static partial void AddSoundEffects(byte[] rom)
        {
            byte[] fx0 = { 0xE4, 4, 0xEA, 5, 0x30, 0x40, 0xE5, 0x3E };
            byte[] fx1 = { 0xD2, 0x60, 0xEA, 6, 0x50, 0x52 };
            int at = SfxTable + 1024;
            fx0.CopyTo(rom, at);
            fx1.CopyTo(rom, at + fx0.Length);
            foreach (int i in new[] { 0, 1, 2 })
                PutUInt16(rom, SfxTable + i * 2, at + (i > 0 ? fx0.Length : 0) + (i > 1 ? fx1.Length : 0) - SfxTable + 0x2C00);
        }

        public static readonly byte[] Event0 = new byte[] { 0x50, 0x0B }.Concat(Text("Hi ")).Concat(new byte[] { 0x57, 0 }).Concat(Text("!\r"))
            .Concat(new byte[] { 0x60 }).Concat(Text("e end.")).Concat(new byte[] { 0x28, 0, 0x51, 0 }).ToArray();
        public static readonly byte[] Event1 = new byte[] { 0x30, 0x12, 1, 0x40, 1, 5, 0, 0, 0x50 }.Concat(Text("Bye")).Concat(new byte[] { 0x51, 0 }).ToArray();

        private static byte[] EventData(int i)
        {
            return i == 0 ? Event0 : i == 1 ? Event1 : i == 2255 ? Text("Goblin").Concat(new byte[1]).ToArray()
                : i == 2256 ? Text("Bat").Concat(new byte[1]).ToArray() : new byte[1];
        }

        // Events 0 (an unknown command, text with a name, a line break and a DTE code) and 1 (commands and text),
        // 2255 and 2256 the names of monsters 0 and 1; the others end at once. All are in table A; their data
        // ends where table B starts.
        static partial void AddEvents(byte[] rom)
        {
            PutUInt16(rom, 0x1E99B, 0x9FF);
            int at = EventTableB - Enumerable.Range(0, 0xA00).Sum(i => EventData(i).Length);
            PutUInt16(rom, 0x91600, EventTableB - 512);
            for (int i = 0; i < 0xA00; i++)
            {
                PutUInt16(rom, EventTableA + i * 2, at - EventTableA);
                EventData(i).CopyTo(rom, at);
                at += EventData(i).Length;
            }
            Put24(rom, 0x191A, Snes(DteTable));
            rom[0x18F6] = 0xD3;
            for (int i = 0; i < 31 + 45; i++)
                Text(i == 0 ? "th" : "e ").CopyTo(rom, DteTable + i * 2);
        }

        // Pieces 1 and 2 (entries 3 and 4); the others share a 1x1 piece. Table entries 0-2 are 0,
        // so every piece lies at 0xC0200 + its pointer.
        static partial void AddMapPieces(byte[] rom)
        {
            byte[][] pieces = {
                new byte[] { 0, 0, 5 },
                new byte[] { 6, 4, 0x10, 0xF2, 0xE3, 0x20, 0xC2 },      // 4x3: 10-13 / above / 20 x4
                new byte[] { 4, 2, 0x30, 0x31, 0xE8, 0x83 } };            // 3x2: 30 31 then the pair twice
            int at = PieceData;
            int[] starts = new int[3];
            for (int p = 0; p < 3; p++)
            {
                starts[p] = at;
                pieces[p].CopyTo(rom, at);
                at += pieces[p].Length;
            }
            for (int i = 3; i < GlobalOffsetsAndStuff.numMaps; i++)
                PutUInt16(rom, (int)GlobalOffsetsAndStuff.mapsStart + i * 2, starts[i == 3 ? 1 : i == 4 ? 2 : 0] - 0xC0200);
        }

        static partial void AddDoors(byte[] rom)
        {
            new byte[] { 1, 1, 0, 10, 20, 2, 0, 2, 0, 5, 6, 0 }.CopyTo(rom, Doors);
        }

        static partial void AddDisplaySettings(byte[] rom)
        {
            new byte[] { 0x13, 0, 0, 1, 0, 0, 0x10, 0x20, 0x30, 0x1F, 3, 3, 2, 1, 1, 0, 0, 0x1F }.CopyTo(rom, DisplaySettings);
        }

        // Maps 0 and 1 with pieces, objects and triggers; the others are empty.
        static partial void AddFullMaps(byte[] rom)
        {
            byte[][][] maps = {
                new[] {
                    new byte[] { 2, 0, 3, 0, 1, 0, 7, 0 },     // walk-on event 2, special event 3, triggers 1 and 7
                    new byte[] { 0xFE, 0, 0, 1, 0, 0, 0, 0, 2, 10, 80, 0xFF, 3, 0x12, 1, 4, 6 },   // pieces 1 at 0,0 and 2 at 5,40; 1 at 2,3 on layer 2
                    new byte[] { 3, 4, 1, 5, 0x80, 1, 0, 5,    // tilesets 3 and 1, palette 4, walk-on, 1 special, flammie, display 1, npc palette 5
                        0, 0x0F, 10, 5, 0x85, 0x85, 1, 0,      // NPC at 10,5 facing down, event 1
                        2, 0x13, 6, 0x84, 0x40, 0x00, 2, 8 } },  // monster 0 at 6,4, immobile, event 2
                new[] {
                    new byte[] { 9, 0 },
                    new byte[] { 0xFE, 0, 0, 2, 80, 4, 0xFF },   // piece 2 at 40,2
                    new byte[] { 2, 4, 0, 0, 0, 0, 0, 0xFF, 1, 0x0F, 41, 3, 0, 0x01, 5, 0 } } };   // palette 4, monster 1 at 41,3
            int[] tables = { GlobalOffsetsAndStuff.fullMapTriggerDefinitionsStart, GlobalOffsetsAndStuff.fullMapPiecePlacementStart, GlobalOffsetsAndStuff.fullMapObjectsStart };
            int[] at = { MapTriggers, MapPieces, MapObjects };
            for (int t = 0; t < 3; t++)
            {
                for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps; i++)
                {
                    PutUInt16(rom, tables[t] + i * 2, at[t] - 0x80200);
                    if (i < maps.Length)
                    {
                        maps[i][t].CopyTo(rom, at[t]);
                        at[t] += maps[i][t].Length;
                    }
                }
            }
        }
    }
}
