using System.Collections.Generic;
using System.Linq;

namespace Ralrator.Tests
{
    /// <summary>
    /// Parts of the test ROM: character stats by level, two enemies, and the names of two
    /// spells, armors, weapons and enemies in the event text.
    /// </summary>
    public static partial class TestRom
    {
        public const int CharStats = 0x104400, EnemyStats = 0x105200;

        // Character c, level l + 1: HP 300 + 100c + l, MP 5c + l, Str to Wis c + l + 1 to c + l + 5,
        // Exp 70000 l.
        static partial void AddStats(byte[] rom)
        {
            for (int c = 0; c < 3; c++)
            {
                for (int l = 0; l < 99; l++)
                {
                    int o = CharStats + (c * 99 + l) * 11;
                    PutUInt16(rom, o, 300 + 100 * c + l);
                    rom[o + 2] = (byte)(5 * c + l);
                    for (int s = 0; s < 5; s++)
                        rom[o + 3 + s] = (byte)(c + l + s + 1);
                    PutUInt16(rom, o + 8, 70000 * l);
                    rom[o + 10] = (byte)(70000 * l >> 16);
                }
            }
            new byte[] { 1, 40, 0, 2, 11, 3, 4, 5, 6, 7, 0, 9, 0 }.CopyTo(rom, EnemyStats);
            new byte[] { 12, 0x2C, 1, 30, 40, 50, 60, 70, 80, 0xE8, 3, 0x10, 0x27 }.CopyTo(rom, EnemyStats + 13);

            // The events laid out again, each name a text and an end, still ending at table B.
            Dictionary<int, string> names = new Dictionary<int, string> { { 1961, "Fire" }, { 1962, "Heal" },
                { 2003, "Cap" }, { 2004, "Mail" }, { 2065, "Knife" }, { 2066, "Spear" }, { 2255, "Goblin" }, { 2256, "Bat" } };
            byte[][] events = new byte[0xA00][];
            for (int i = 0; i < events.Length; i++)
                events[i] = i == 0 ? Event0 : i == 1 ? Event1 : names.ContainsKey(i) ? Text(names[i]).Concat(new byte[1]).ToArray() : new byte[1];
            int at = EventTableB - events.Sum(e => e.Length);
            for (int i = 0; i < events.Length; i++)
            {
                PutUInt16(rom, EventTableA + i * 2, at - EventTableA);
                events[i].CopyTo(rom, at);
                at += events[i].Length;
            }
        }
    }
}
