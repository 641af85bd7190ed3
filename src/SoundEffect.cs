/*
 * Holds a sound effect as a list of music events and a modified flag.
 */
using System.Collections.Generic;

namespace Ralrator
{
    public class SoundEffect
    {
        public bool modified;
        public List<MusicEvent> events = new List<MusicEvent>();
    }
}
