/*
 * Holds one song's data in public fields: event lists per channel, offsets, a sample table and a
 * modified flag.
 */
using System.Collections.Generic;

namespace Ralrator
{
    public class Song
    {
        public Song()
        {
        }

        /// <summary>
        /// Starts empty; each inner list holds one channel's events.
        /// </summary>
        public List<List<MusicEvent>> channels = new List<List<MusicEvent>>();
        public int nextsongoffset;
        public int[] channeloffsets = new int[8];
        public byte[] sampletable = new byte[16];

        public bool modified = false;
        public int songIndex = 0;
    }
}
