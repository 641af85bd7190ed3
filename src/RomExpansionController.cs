using System.Collections.Generic;
using System;

namespace Ralrator
{
    public class RomExpansionController
    {
        private static RomExpansionController instance = new RomExpansionController();

        public static RomExpansionController getInstance()
        {
            return instance;
        }

        public void reset()
        {
            // TODO [project]
        }

        public int requestSpace(int bytes)
        {
            // TODO [project]
            return 0;
        }

        public uint getNextWriteOffset(List<ContiguousDataBlock> blocks, uint offset, int length)
        {
            // TODO [project]
            return offset;
        }
    }
}
