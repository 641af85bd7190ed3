using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Ralrator
{
    public class Patches : UserControl
    {
        public List<Patch> patches = new List<Patch>();

        /// <summary>
        /// Reads a patch file: text lines "name=", "desc=", "on=" and "off=", where a name starts a
        /// new patch and on/off hold "offset:value" pairs in hex separated by commas; lines
        /// starting with # are comments.
        /// </summary>
        public void LoadPatchFile(BinaryReader r)
        {
            StreamReader reader = new StreamReader(r.BaseStream);
            Patch current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int eq = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                if (key == "name")
                {
                    current = new Patch();
                    current.name = value;
                    patches.Add(current);
                }
                else if (current != null && key == "desc")
                    current.desc = value;
                else if (current != null && (key == "on" || key == "off"))
                {
                    foreach (string pair in value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = pair.Split(':');
                        int offset = int.Parse(parts[0].Trim().Replace("0x", ""), NumberStyles.HexNumber);
                        byte b = byte.Parse(parts[1].Trim().Replace("0x", ""), NumberStyles.HexNumber);
                        (key == "on" ? current.on_offsets : current.off_offsets).Add(offset);
                        (key == "on" ? current.on_values : current.off_values).Add(b);
                    }
                }
            }
            // TODO [misc] show the patches
        }
    }
}
