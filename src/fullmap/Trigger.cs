/*
 * Holds a trigger's raw 16-bit value, its source coordinates starting at 0,0 and a visibility
 * flag.
 */
namespace Ralrator.fullmap
{
    public class Trigger
    {
        public ushort data;

        public int sourcex = 0;
        public int sourcey = 0;

        /// <summary>
        /// Whether or not this trigger is currently visible on the map.
        /// </summary>
        public bool visible = true;
    }
}
