/*
 * Holds one 8x8 tile's index, bit depth, two flags and animation info, with getters for the index
 * and the depth.
 */
using System;

namespace Ralrator
{
    public class Tile8
    {
        public ushort tileIndex;
        public int bpp;
        public bool b1;
        public bool b2;
        public AnimationInfoEnum animInfo;

        public Tile8(ushort tileIndex, int bpp)
        {
            this.tileIndex = tileIndex;
            this.bpp = bpp;
        }

        public ushort getTileIndex()
        {
            return tileIndex;
        }

        public int getBpp()
        {
            return bpp;
        }
    }
}
