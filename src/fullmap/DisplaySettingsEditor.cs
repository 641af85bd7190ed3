/*
 * Holds and edits the 64 display settings records. loadDisplaySettings takes them from the
 * project's DisplaySettingsContainedFile with id 1 when there is one, and otherwise reads 9-byte
 * records from the ROM at displaySettings.start. SaveSettingsToProject stores all 64 in the
 * project once any of them is modified, and SaveDisplaySettings writes only the modified records
 * back to their ROM offsets. The view lists the 64 records on the left and the selected record's
 * fields on the right. ShowFields copies a record into the fields under the showing flag, and any
 * field change calls Store, which copies every field back and marks the record modified.
 */
using Ralrator.ProjectFiles;
using System.Collections.Generic;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator.fullmap
{
    public class DisplaySettingsEditor : UserControl
    {
        /// <summary>
        /// Entries stay null until loadDisplaySettings runs, which is why ShowFields checks for
        /// null.
        /// </summary>
        public DisplaySettings[] displaySettings = new DisplaySettings[64];

        // The transparency codes of the ROM records and of DisplaySettingsContainedFile.
        private static TransparencySettingsEnum[] transparencies = { TransparencySettingsEnum.NONE, TransparencySettingsEnum.LAYER1,
            TransparencySettingsEnum.LAYER2, TransparencySettingsEnum.SPRITES_OVER_LAYER1, TransparencySettingsEnum.SPRITES_OVER_LAYER2 };

        public void loadDisplaySettings(ProjectFile p)
        {
            // A null file means the project has no saved settings, so the records come from the
            // ROM.
            DisplaySettingsContainedFile f = p.getFileById<DisplaySettingsContainedFile>(typeof(DisplaySettingsContainedFile), 1);
            List<DisplaySettings> ds = f == null ? null : f.decodeSettings();
            RomContainedFile rom = p.getRom();
            // Seeks once; each pass of the loop then reads the next 9 bytes, so the records have
            // to lie back to back.
            rom.Seek(RegionSettings.getValue("displaySettings.start"));
            for (int i = 0; i < 64; i++)
            {
                if (ds != null)
                {
                    // Records from the project are marked modified so that both save methods write
                    // them again. The list needs at least 64 entries.
                    displaySettings[i] = ds[i];
                    ds[i].modified = true;
                    continue;
                }
                DisplaySettings s = new DisplaySettings();
                // The raw 9 bytes are kept in originalData alongside the decoded fields.
                byte[] b = s.originalData = rom.ReadBytes(9);
                // Byte 0 holds the switches: bits 0 to 3 are layers 1 to 4 and bit 4 is sprites,
                // so 0x13 turns on layers 1 and 2 and sprites.
                s.enableLayer1 = (b[0] & 1) != 0;
                s.enableLayer2 = (b[0] & 2) != 0;
                s.enableLayer3 = (b[0] & 4) != 0;
                s.enableLayer4 = (b[0] & 8) != 0;
                s.enableSprites = (b[0] & 16) != 0;
                s.mosaicLevel = b[1];
                // Byte 2 bits 0 to 2 turn mosaic on for layers 1 to 3.
                s.mosaicLayer1 = (b[2] & 1) != 0;
                s.mosaicLayer2 = (b[2] & 2) != 0;
                s.mosaicLayer3 = (b[2] & 4) != 0;
                // Byte 3 indexes the transparencies table, and any value of 5 or more falls back
                // to NONE.
                s.transparencySettings = transparencies[b[3] < transparencies.Length ? b[3] : 0];
                // Any nonzero byte reads as true.
                s.transparentOverSprites = b[4] != 0;
                s.transparencyMode = b[5];
                s.backgroundRed = b[6];
                s.backgroundGreen = b[7];
                s.backgroundBlue = b[8];
                displaySettings[i] = s;
            }
        }

        public void SaveSettingsToProject(ProjectFile p)
        {
            // If no record is modified, no file is added to the project.
            if (Array.Exists(displaySettings, delegate(DisplaySettings s) { return s.modified; }))
            {
                p.addFile(new DisplaySettingsContainedFile(new List<DisplaySettings>(displaySettings)));
            }
        }

        public void SaveDisplaySettings(BinaryWriter w)
        {
            for (int i = 0; i < 64; i++)
            {
                DisplaySettings s = displaySettings[i];
                if (!s.modified)
                {
                    continue;
                }
                // Record i lies at start + i * 9, so record 3 is at start + 27.
                w.Seek(RegionSettings.getValue("displaySettings.start") + i * 9, SeekOrigin.Begin);
                // Packs the bits in the same layout that loadDisplaySettings reads.
                w.Write((byte)((s.enableLayer1 ? 1 : 0) | (s.enableLayer2 ? 2 : 0) | (s.enableLayer3 ? 4 : 0) | (s.enableLayer4 ? 8 : 0) | (s.enableSprites ? 16 : 0)));
                w.Write(s.mosaicLevel);
                w.Write((byte)((s.mosaicLayer1 ? 1 : 0) | (s.mosaicLayer2 ? 2 : 0) | (s.mosaicLayer3 ? 4 : 0)));
                // The index into transparencies is the inverse of the lookup done when loading.
                w.Write((byte)Array.IndexOf(transparencies, s.transparencySettings));
                // BinaryWriter writes a bool as one byte, 1 or 0, so any nonzero byte that was
                // read is saved as 1.
                w.Write(s.transparentOverSprites);
                w.Write(s.transparencyMode);
                w.Write(s.backgroundRed);
                w.Write(s.backgroundGreen);
                w.Write(s.backgroundBlue);
            }
        }

        // The view: the 64 settings, and the selected one's layer and sprite switches, mosaic,
        // transparency and background colour.
        private ListBox settingsList = new ListBox();
        /// <summary>
        /// Index 0 to 3 are layers 1 to 4, and index 4 is sprites.
        /// </summary>
        private CheckBox[] layers = new CheckBox[5];
        private NumericUpDown mosaicLevel = new NumericUpDown();
        private CheckBox[] mosaicLayers = new CheckBox[3];
        private ComboBox transparency = new ComboBox();
        private CheckBox overSprites = new CheckBox();
        private NumericUpDown transparencyMode = new NumericUpDown();
        private NumericUpDown[] background = { new NumericUpDown(), new NumericUpDown(), new NumericUpDown() };
        private Panel swatch = new Panel();
        /// <summary>
        /// Set while ShowFields fills the fields, so Store ignores the change events this raises.
        /// </summary>
        private bool showing;

        public DisplaySettingsEditor()
        {
            Panel fields = new Panel();
            fields.Dock = DockStyle.Fill;
            fields.AutoScroll = true;
            // Top of the first row; each AddRow returns the next row 28 pixels lower.
            int y = 8;
            for (int i = 0; i < 5; i++)
            {
                layers[i] = new CheckBox();
                y = AddRow(fields, i < 4 ? "Layer " + (i + 1) + ":" : "Sprites:", layers[i], y);
            }
            y = AddRow(fields, "Mosaic level:", mosaicLevel, y);
            for (int i = 0; i < 3; i++)
            {
                mosaicLayers[i] = new CheckBox();
                y = AddRow(fields, "Mosaic on layer " + (i + 1) + ":", mosaicLayers[i], y);
            }
            transparency.DropDownStyle = ComboBoxStyle.DropDownList;
            transparency.Items.AddRange(new object[] { "None", "Layer 1", "Layer 2", "Sprites over layer 1", "Sprites over layer 2" });
            y = AddRow(fields, "Transparency:", transparency, y);
            // Set after AddRow, which gives every control a width of 70.
            transparency.Width = 160;
            y = AddRow(fields, "Transparent over sprites:", overSprites, y);
            y = AddRow(fields, "Transparency mode:", transparencyMode, y);
            string[] colours = { "Background red:", "Background green:", "Background blue:" };
            for (int i = 0; i < 3; i++)
            {
                y = AddRow(fields, colours[i], background[i], y);
            }
            // y - 84 goes back three rows of 28, so the swatch starts level with the background
            // red row.
            swatch.Location = new System.Drawing.Point(250, y - 84);
            swatch.Size = new System.Drawing.Size(76, 76);
            swatch.BorderStyle = BorderStyle.FixedSingle;
            fields.Controls.Add(swatch);
            settingsList.Dock = DockStyle.Left;
            settingsList.Width = 160;
            for (int i = 0; i < 64; i++)
            {
                settingsList.Items.Add("Display settings " + i);
            }
            // Set before the handler is attached, so no ShowFields runs here while the records are
            // still null.
            settingsList.SelectedIndex = 0;
            // The list is added last, so it sits at the back of the z-order and is docked first;
            // it takes the left edge and fields fills the rest.
            this.Controls.Add(fields);
            this.Controls.Add(settingsList);
            settingsList.SelectedIndexChanged += delegate { ShowFields(); };
            // The settings may have been loaded since the view was last shown.
            this.ParentChanged += delegate { ShowFields(); };
        }

        /// <summary>
        /// Places a label at x 8 and the control at x 170 on row y, connects the control's change
        /// event to Store, and returns y + 28.
        /// </summary>
        private int AddRow(Panel fields, string text, Control c, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.Location = new System.Drawing.Point(8, y + 3);
            l.AutoSize = true;
            c.Location = new System.Drawing.Point(170, y);
            c.Width = 70;
            fields.Controls.Add(l);
            fields.Controls.Add(c);
            if (c is NumericUpDown)
            {
                ((NumericUpDown)c).Maximum = 255;
                ((NumericUpDown)c).ValueChanged += delegate { Store(); };
            }
            else if (c is CheckBox)
            {
                ((CheckBox)c).CheckedChanged += delegate { Store(); };
            }
            else
            {
                ((ComboBox)c).SelectedIndexChanged += delegate { Store(); };
            }
            return y + 28;
        }

        /// <summary>
        /// Setting SelectedIndex fires ShowFields only when the index changes, and the explicit
        /// call covers the case where it stays the same.
        /// </summary>
        public void showDisplaySettings(int n)
        {
            settingsList.SelectedIndex = n;
            ShowFields();
        }

        private void ShowFields()
        {
            int n = settingsList.SelectedIndex;
            // Before loading there is nothing to show.
            if (n < 0 || displaySettings[n] == null)
            {
                return;
            }
            DisplaySettings s = displaySettings[n];
            // Without the flag, each assignment below would call Store with half-updated fields
            // and mark the record modified.
            showing = true;
            bool[] on = { s.enableLayer1, s.enableLayer2, s.enableLayer3, s.enableLayer4, s.enableSprites };
            for (int i = 0; i < 5; i++)
            {
                layers[i].Checked = on[i];
            }
            mosaicLevel.Value = s.mosaicLevel;
            mosaicLayers[0].Checked = s.mosaicLayer1;
            mosaicLayers[1].Checked = s.mosaicLayer2;
            mosaicLayers[2].Checked = s.mosaicLayer3;
            transparency.SelectedIndex = Array.IndexOf(transparencies, s.transparencySettings);
            overSprites.Checked = s.transparentOverSprites;
            transparencyMode.Value = s.transparencyMode;
            background[0].Value = s.backgroundRed;
            background[1].Value = s.backgroundGreen;
            background[2].Value = s.backgroundBlue;
            swatch.BackColor = System.Drawing.Color.FromArgb(s.backgroundRed, s.backgroundGreen, s.backgroundBlue);
            showing = false;
        }

        private void Store()
        {
            int n = settingsList.SelectedIndex;
            // Store runs on every single change, and it copies all fields each time, not only the
            // one that changed.
            if (showing || n < 0)
            {
                return;
            }
            DisplaySettings s = displaySettings[n];
            s.enableLayer1 = layers[0].Checked;
            s.enableLayer2 = layers[1].Checked;
            s.enableLayer3 = layers[2].Checked;
            s.enableLayer4 = layers[3].Checked;
            s.enableSprites = layers[4].Checked;
            s.mosaicLevel = (byte)mosaicLevel.Value;
            s.mosaicLayer1 = mosaicLayers[0].Checked;
            s.mosaicLayer2 = mosaicLayers[1].Checked;
            s.mosaicLayer3 = mosaicLayers[2].Checked;
            s.transparencySettings = transparencies[transparency.SelectedIndex];
            s.transparentOverSprites = overSprites.Checked;
            s.transparencyMode = (byte)transparencyMode.Value;
            s.backgroundRed = (byte)background[0].Value;
            s.backgroundGreen = (byte)background[1].Value;
            s.backgroundBlue = (byte)background[2].Value;
            // Any edit marks the record modified, even one that sets a value back to what it was.
            s.modified = true;
            // The swatch shows the 0 to 255 components directly as RGB.
            swatch.BackColor = System.Drawing.Color.FromArgb(s.backgroundRed, s.backgroundGreen, s.backgroundBlue);
        }

    }
}
