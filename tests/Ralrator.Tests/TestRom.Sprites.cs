namespace Ralrator.Tests
{
    /// <summary>
    /// Characters 0 and 1 with two frames each, the other characters without frames.
    /// Tile t of the sprite tiles is all colour t + 1; character 0's palette is a red ramp,
    /// character 1's a green one.
    /// </summary>
    public static partial class TestRom
    {
        public const int CharAnimations = 0x110200, FramePointers = 0x112440, CharSprites = 0x112640;
        public const int CharSpriteTiles = 0x150200, CharPalettes = 0x158200, CharSpriteSpare = 0x11E000;

        /// <summary>
        /// The frames' sprites: 0 two parts from one counting run (tiles 0-7), 1 one part of tile
        /// 8 repeated, 2 a flipped sprite of tiles 4-7, 3 two parts from two runs (0-3, 8-11).
        /// </summary>
        public static readonly byte[][] Sprites =
        {
            new byte[] { 0x02, 0x07, 0x40, 0xF0, 0x00, 0x00, 0x00 },
            new byte[] { 0x01, 0x83, 0x00, 0x00, 0x00 },
            new byte[] { 0x41, 0x43, 0x40, 0xF8, 0x00, 0xAA, 0xBB },
            new byte[] { 0x02, 0x03, 0x40, 0x83, 0x40, 0xF0, 0x00, 0x00, 0x00 },
        };

        static partial void AddSprites(byte[] rom)
        {
            // frame lists: a byte LoadAnim skips, then control byte and frame number pairs, 0x80
            new byte[] { 0, 8, 0, 8, 1, 0x80, 0, 0xFE, 0x85, 2, 8, 3, 0x80, 0, 0x80 }.CopyTo(rom, CharAnimations + 0x200);
            for (int c = 0; c < 256; c++)
                PutUInt16(rom, CharAnimations + c * 2, c == 0 ? 0x200 : c == 1 ? 0x206 : 0x20D);
            int at = CharSprites;
            for (int f = 0; f < 4; f++)
            {
                rom[FramePointers + f * 2] = (byte)((at - 0x110200) >> 8);
                rom[FramePointers + f * 2 + 1] = (byte)(at - 0x110200);
                Sprites[f].CopyTo(rom, at);
                at += Sprites[f].Length;
            }
            for (int t = 0; t < 12; t++)
                for (int r = 0; r < 32; r++)
                    rom[CharSpriteTiles + t * 32 + r] = (byte)((((t + 1) >> ((r >> 4) * 2 + (r & 1))) & 1) * 0xFF);
            for (int i = 0; i < 16; i++)
            {
                PutUInt16(rom, CharPalettes + i * 2, i);
                PutUInt16(rom, CharPalettes + 32 + i * 2, i << 5);
            }
        }
    }
}
