namespace Ralrator
{
    /// <summary>
    /// The game's text table and music event table.
    /// </summary>
    public static partial class GlobalOffsetsAndStuff
    {
        // The menu font's characters in glyph order (menuFont.numCharacters of them); text byte
        // 0x80 + i shows glyph i. Byte 0x7F breaks the line, 0x57 starts a name (its argument
        // byte follows), and 0x60-0x7E and 0xD3-0xFF are the DTE codes.
        private const string fontCharacters = " 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!?.,'\"-:;()&/%+=~#$@";
        private const byte firstTextByte = 0x80, lineBreakByte = 0x7F, nameByte = 0x57;

        // Ticks of the 14 note lengths; a note byte is pitch * 14 + length, up to 0xD1.
        private static readonly int[] noteTicks = { 192, 144, 96, 72, 64, 48, 36, 32, 24, 16, 12, 8, 6, 3 };

        // Argument bytes of the commands 0xD2-0xFF.
        private static readonly int[] commandArgs = {
            1, 2, 1, 2, 2, 3, 0, 3, 0, 2, 0, 1, 0, 0,   // D2-DF: volume, pan, slides, vibrato, tremolo, noise
            0, 0, 0, 0, 1, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 0,   // E0-EF: E4 octave, E5/E6 octave up/down, EA sample, ADSR
            1, 0, 0, 1, 2, 1, 2, 2, 1, 3, 2, 0, 0, 0, 0, 0 }; // F0-FF: F0/F1 loop, F3 tempo, F9 repeat, FA jump

        public static char charTranslate(byte b)
        {
            if (b == lineBreakByte)
                return '\r';
            if (b == nameByte)
                return '>';
            if (b >= firstTextByte && b - firstTextByte < fontCharacters.Length)
                return fontCharacters[b - firstTextByte];
            return '_';
        }

        public static byte byteTranslate(char c)
        {
            if (c == '\r')
                return lineBreakByte;
            if (c == '>')
                return nameByte;
            int i = fontCharacters.IndexOf(c);
            return (byte)(firstTextByte + (i < 0 ? 0 : i));
        }

        public static byte charTranslateDisplay(char c)
        {
            int i = fontCharacters.IndexOf(c);
            return (byte)(i < 0 ? 0 : i);
        }

        public static int GetMusicEventLength(byte type)
        {
            return type <= 0xD1 ? 1 : 1 + commandArgs[type - 0xD2];
        }

        public static int GetEventWidth(byte type)
        {
            return type <= 0xD1 ? noteTicks[type % 14] : 0;
        }
    }
}
