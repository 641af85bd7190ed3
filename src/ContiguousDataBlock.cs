/*
 * Describes a half-open range, so its length is endExclusive minus startInclusive; a block from 16
 * to 32 spans 16 positions and ends at 31.
 */
using System.Linq;

namespace Ralrator
{
    /// <summary>
    /// A block of contigious data consist of data from startInclusive to endExclusive.
    /// </summary>
    public class ContiguousDataBlock
    {

        public int startInclusive;
        public int endExclusive;

        public ContiguousDataBlock( int startInc,  int endExc)
        {
            startInclusive = startInc;
            endExclusive = endExc;
        }

    }
}
