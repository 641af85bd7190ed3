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

        public void ShowDoor(int n)
        {
            // TODO [doors]
        }

    }
}
