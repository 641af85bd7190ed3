using System.IO;
using System;

namespace Ralrator
{
    public class MusicEvent
    {
        public byte type;
        public byte[] args;
        public int xdraw;
        public int width;

        public virtual MusicEvent copy()
        {
            // TODO [loaders]
            return null;
        }

        public bool EqualTo(MusicEvent o)
        {
            // TODO [loaders]
            return false;
        }

        public byte[] Serialize()
        {
            // TODO [loaders]
            return null;
        }

        public static MusicEvent DeSerialize(Stream s)
        {
            // TODO [loaders]
            return null;
        }
    }
}
