using System;

namespace Ralrator
{
    /// <summary>
    /// The 2-bit animation setting of a column of animated tiles in a tileset8 (bits 6-7 of its
    /// ROM byte).
    /// </summary>
    public class AnimationInfoEnum
    {
        public static AnimationInfoEnum ANIMATION_0 = new AnimationInfoEnum(0);
        public static AnimationInfoEnum ANIMATION_1 = new AnimationInfoEnum(1);
        public static AnimationInfoEnum ANIMATION_2 = new AnimationInfoEnum(2);
        public static AnimationInfoEnum ANIMATION_3 = new AnimationInfoEnum(3);
        private static AnimationInfoEnum[] values = new AnimationInfoEnum[] { ANIMATION_0, ANIMATION_1, ANIMATION_2, ANIMATION_3 };

        private int romValue;

        private AnimationInfoEnum(int romValue)
        {
            this.romValue = romValue;
        }

        public static AnimationInfoEnum getByRomValue(byte v)
        {
            return values[v & 3];
        }

        public int getRomValue()
        {
            return romValue;
        }
    }
}
