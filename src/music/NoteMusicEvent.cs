/*
 * Decides whether raw bytes can be a note event, by length and by a first byte between 0 and 0xd1.
 */
using System;

namespace Ralrator.music
{
    public class NoteMusicEvent : MusicEvent
    {
        private static Byte romDataRangeLow = 0, romDataRangeHigh = 0xd1;

        private NotePitchEnum pitch;

        public NoteMusicEvent() { }

        public NoteMusicEvent(Byte[] data, Boolean romData) { }
        public Byte[] toRomData() { return null; }
        public Byte[] Serialize() { return null; }

        /// <summary>
        /// The length test runs first, so an empty array is never indexed. For example, ROM data
        /// {0xd2} fails the range test, while non-ROM data {0x10, 0, 0} passes.
        /// </summary>
        public static bool canHandle(Byte[] data, Boolean romData) { return (romData ? data.Length >= 1 : data.Length >= 3) && data[0] >= romDataRangeLow && data[0] <= romDataRangeHigh; }
        public override MusicEvent copy() { return base.copy(); }
    }
}
