using System;

namespace Ralrator
{
    public class AnimationInfoEnum
    {
        public static AnimationInfoEnum getByRomValue(byte v)
        {
            // TODO [project]
            return null;
        }

        public int getRomValue()
        {
            // TODO [project]
            return 0;
        }
    }
}
