using System.Collections.Generic;
using System;

namespace Ralrator
{
    /// <summary>
    /// Hands out ROM space during one export: room in the given blocks, else space past the end
    /// of the game's data (0x200100, where the 3bpp tiles end), which export pads to the next size.
    /// </summary>
    public class RomExpansionController
    {
        private static RomExpansionController instance = new RomExpansionController();

        private const int EXPANSION_START = 0x200100;
        private int nextFreeOffset = EXPANSION_START;

        public static RomExpansionController getInstance()
        {
            return instance;
        }

        public void reset()
        {
            nextFreeOffset = EXPANSION_START;
        }

        public int requestSpace(int bytes)
        {
            int offset = nextFreeOffset;
            nextFreeOffset += bytes;
            return offset;
        }

        /// <summary>
        /// Blocks are used in list order: the block holding offset from offset on, the later ones
        /// from their start.
        /// </summary>
        public uint getNextWriteOffset(List<ContiguousDataBlock> blocks, uint offset, int length)
        {
            int current = blocks.FindIndex(delegate(ContiguousDataBlock b) { return offset >= b.startInclusive && offset <= b.endExclusive; });
            for (int i = Math.Max(current, 0); i < blocks.Count; i++)
            {
                long start = (i == current) ? offset : Math.Max(blocks[i].startInclusive, current < 0 ? offset : 0);
                if (start + length <= blocks[i].endExclusive)
                {
                    return (uint)start;
                }
            }
            return (uint)requestSpace(length);
        }
    }
}
