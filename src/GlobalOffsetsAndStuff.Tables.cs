namespace Ralrator
{
    /// <summary>
    /// The game's text table and music event table.
    /// </summary>
    public static partial class GlobalOffsetsAndStuff
    {
        public static char charTranslate(byte b)
        {
            // TODO [loaders]
            return '_';
        }

        public static byte byteTranslate(char c)
        {
            // TODO [loaders]
            return 0;
        }

        public static byte charTranslateDisplay(char c)
        {
            // TODO [loaders]
            return 0;
        }

        public static int GetMusicEventLength(byte type)
        {
            // TODO [loaders]
            return 1;
        }

        public static int GetEventWidth(byte type)
        {
            // TODO [loaders]
            return 0;
        }
    }
}
