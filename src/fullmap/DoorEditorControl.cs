/*
 * Edits door records: LoadDoors takes them from the project's door file when there is one, and
 * otherwise reads 1024 of them from the ROM. The control lists the doors and shows the selected
 * door's fields in boxes that write straight back into the Door objects. The modified flag gates
 * both saves, so nothing is written until the doors came from the project or a box was edited.
 * LoadDoors does not refresh the list itself; ShowDoor or a new parent does.
 */
using System.Collections.Generic;
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator.fullmap
{
    public class DoorEditorControl : UserControl
    {
        public List<Door> allDoors = new List<Door>();
        /// <summary>
        /// Set by an edit, and when the doors come from the project: the doors then go into the
        /// project and the ROM.
        /// </summary>
        public bool modified;

        /// <summary>
        /// A missing door file leaves doors null, so the ROM is read instead and modified stays
        /// false.
        /// </summary>
        public void LoadDoors(ProjectFile p)
        {
            DoorContainedFile f = p.getFileById<DoorContainedFile>(typeof(DoorContainedFile), 1);
            List<Door> doors = f == null ? null : f.decodeDoors();
            modified = doors != null;
            if (doors == null)
            {
                RomContainedFile rom = p.getRom();
                rom.Seek(RegionSettings.getValue("doors.start"));
                doors = new List<Door>();
                // Each ROM record is a flag byte, a 16-bit target map, then x, y and transition
                // type bytes. Only bit 0 of the flag byte is kept, so a flag byte of 0x03 loads as
                // ignoreCollision true and SaveDoors writes it back as 1.
                for (int i = 0; i < 1024; i++)
                {
                    Door d = new Door();
                    d.ignoreCollision = (rom.ReadByte() & 1) != 0;
                    d.targetMap = rom.ReadUInt16();
                    d.targetX = rom.ReadByte();
                    d.targetY = rom.ReadByte();
                    d.transitionType = rom.ReadByte();
                    doors.Add(d);
                }
            }
            allDoors = doors;
        }

        /// <summary>
        /// With modified false the project gets no door file, and the next LoadDoors reads the ROM
        /// again.
        /// </summary>
        public void SaveDoorsToProject(ProjectFile p)
        {
            if (modified)
            {
                p.addFile(new DoorContainedFile(allDoors));
            }
        }

        public void SaveDoors(BinaryWriter w)
        {
            if (!modified)
            {
                return;
            }
            // Writes every door in allDoors from doors.start, in the same field order LoadDoors
            // reads.
            w.Seek(RegionSettings.getValue("doors.start"), SeekOrigin.Begin);
            foreach (Door d in allDoors)
            {
                w.Write((byte)(d.ignoreCollision ? 1 : 0));
                w.Write(d.targetMap);
                w.Write(d.targetX);
                w.Write(d.targetY);
                w.Write(d.transitionType);
            }
        }

        // The view: the doors, and the selected one's target map, x and y, transition type and
        // ignore-collision flag.
        private ListBox doorList = new ListBox();
        private NumericUpDown targetMap = new NumericUpDown();
        private NumericUpDown targetX = new NumericUpDown();
        private NumericUpDown targetY = new NumericUpDown();
        private NumericUpDown transitionType = new NumericUpDown();
        private CheckBox ignoreCollision = new CheckBox();
        private LinkLabel mapLink = new LinkLabel();
        private bool showing;

        public DoorEditorControl()
        {
            Panel fields = new Panel();
            fields.Dock = DockStyle.Fill;
            int y = 8;
            foreach (Control c in new Control[] { targetMap, targetX, targetY, transitionType, ignoreCollision })
            {
                Label l = new Label();
                l.Text = c == targetMap ? "Target map:" : c == targetX ? "Target x:" : c == targetY ? "Target y:"
                    : c == transitionType ? "Transition type:" : "Ignore collision:";
                l.Location = new System.Drawing.Point(8, y + 3);
                l.AutoSize = true;
                c.Location = new System.Drawing.Point(130, y);
                c.Width = 80;
                fields.Controls.Add(l);
                fields.Controls.Add(c);
                y += 28;
            }
            // These maximums match the casts in Store, so every box value fits its ushort or byte.
            targetMap.Maximum = ushort.MaxValue;
            targetX.Maximum = targetY.Maximum = transitionType.Maximum = 255;
            transitionType.Hexadecimal = true;
            mapLink.Text = "View map";
            mapLink.Location = new System.Drawing.Point(220, 11);
            mapLink.AutoSize = true;
            // Opens the full map for the map number currently in the target map box.
            mapLink.Click += delegate { Form1.instance.ShowFullMap((int)targetMap.Value); };
            fields.Controls.Add(mapLink);
            doorList.Dock = DockStyle.Left;
            doorList.Width = 220;
            // The Fill panel is added before the Left-docked list so that the list takes its
            // 220-pixel strip and the panel fills the rest.
            this.Controls.Add(fields);
            this.Controls.Add(doorList);
            doorList.SelectedIndexChanged += delegate { ShowFields(); };
            foreach (NumericUpDown n in new[] { targetMap, targetX, targetY, transitionType })
            {
                n.ValueChanged += delegate { Store(); };
            }
            ignoreCollision.CheckedChanged += delegate { Store(); };
            // The doors may have been loaded since the view was last shown.
            this.ParentChanged += delegate { ShowDoor(Math.Max(doorList.SelectedIndex, 0)); };
        }

        private static string Describe(int n, Door d)
        {
            // Numbers the door in three hex digits: door 26 going to map 5 at (10, 12) reads "Door
            // 0x01A: map 5 (10, 12)".
            return "Door 0x" + n.ToString("X3") + ": map " + d.targetMap + " (" + d.targetX + ", " + d.targetY + ")";
        }

        public void ShowDoor(int n)
        {
            doorList.BeginUpdate();
            doorList.Items.Clear();
            for (int i = 0; i < allDoors.Count; i++)
            {
                doorList.Items.Add(Describe(i, allDoors[i]));
            }
            doorList.EndUpdate();
            // Clear dropped the selection, so an n past the end selects nothing; the explicit
            // ShowFields then leaves the boxes with their old values.
            if (n < allDoors.Count)
            {
                doorList.SelectedIndex = n;
            }
            ShowFields();
        }

        private void ShowFields()
        {
            int n = doorList.SelectedIndex;
            // showing stays set while the five boxes are filled, because each assignment fires
            // Store. Without it, Store would copy the half-updated boxes into the door and set
            // modified.
            showing = true;
            if (n >= 0)
            {
                Door d = allDoors[n];
                targetMap.Value = d.targetMap;
                targetX.Value = d.targetX;
                targetY.Value = d.targetY;
                transitionType.Value = d.transitionType;
                ignoreCollision.Checked = d.ignoreCollision;
            }
            showing = false;
        }

        private void Store()
        {
            int n = doorList.SelectedIndex;
            if (showing || n < 0)
            {
                return;
            }
            // A change to any one box copies all five boxes into the door, then redraws the list
            // text so the new map and position show at once.
            Door d = allDoors[n];
            d.targetMap = (ushort)targetMap.Value;
            d.targetX = (byte)targetX.Value;
            d.targetY = (byte)targetY.Value;
            d.transitionType = (byte)transitionType.Value;
            d.ignoreCollision = ignoreCollision.Checked;
            modified = true;
            doorList.Items[n] = Describe(n, d);
        }

    }
}
