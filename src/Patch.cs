/*
 * Describes a named byte patch: the offsets and values to write when it is switched on and when it
 * is switched off.
 */
using System.Collections;

namespace Ralrator
{
    public class Patch
    {
        public bool enabled = false;
        public string name;
        public string desc;

        public ArrayList on_offsets = new ArrayList();
        public ArrayList on_values = new ArrayList();
        public ArrayList off_offsets = new ArrayList();
        public ArrayList off_values = new ArrayList();
    }
}
