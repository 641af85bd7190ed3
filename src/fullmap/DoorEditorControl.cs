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

        public void LoadDoors(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveDoorsToProject(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveDoors(BinaryWriter w)
        {
            // TODO [loaders]
        }

        public void ShowDoor(int n)
        {
            // TODO [doors]
        }

    }
}
