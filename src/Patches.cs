using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Lists the pre-defined changes with a check box each. Checking a patch writes its on-values
    /// into the loaded ROM data, clearing it writes its off-values; Save project and Export to ROM
    /// keep the bytes. A patch shows as checked when the ROM holds all its on-values.
    /// </summary>
    public class Patches : UserControl
    {
        public List<Patch> patches = new List<Patch>();

        private ListView list;
        private bool filling = false;

        public Patches()
        {
            list = new ListView();
            list.View = View.Details;
            list.CheckBoxes = true;
            list.FullRowSelect = true;
            list.Columns.Add("Change", 200);
            list.Columns.Add("Description", 700);
            list.Dock = DockStyle.Fill;
            list.ItemChecked += new ItemCheckedEventHandler(list_ItemChecked);
            this.Controls.Add(list);
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Reads a patch file: text lines "name=", "desc=", "on=" and "off=", where a name starts a
        /// new patch (or replaces the patch of that name read before) and on/off hold
        /// "offset:value" pairs in hex separated by commas; offsets are file offsets, the header
        /// included. Lines starting with # are comments.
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
                    patches.RemoveAll(delegate(Patch p) { return p.name == value; });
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
            ShowPatches();
        }

        private void ShowPatches()
        {
            filling = true;
            list.Items.Clear();
            foreach (Patch p in patches)
            {
                p.enabled = p.on_offsets.Count > 0;
                for (int i = 0; i < p.on_offsets.Count; i++)
                    if (Form1.currentRom.data[(int)p.on_offsets[i]] != (byte)p.on_values[i])
                        p.enabled = false;
                ListViewItem item = new ListViewItem(new string[] { p.name, p.desc });
                item.Tag = p;
                item.Checked = p.enabled;
                list.Items.Add(item);
            }
            filling = false;
        }

        private void list_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            Patch p = (Patch)e.Item.Tag;
            if (filling || p.enabled == e.Item.Checked)
                return;
            p.enabled = e.Item.Checked;
            System.Collections.ArrayList offsets = p.enabled ? p.on_offsets : p.off_offsets;
            System.Collections.ArrayList values = p.enabled ? p.on_values : p.off_values;
            for (int i = 0; i < offsets.Count; i++)
                Form1.currentRom.data[(int)offsets[i]] = (byte)values[i];
            LoggingServer.log((p.enabled ? "Applied: " : "Removed: ") + p.name);
        }
    }
}
