using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class CharStatEditor : UserControl
    {
        public void UpdateStatsView()
        {
            // TODO [stats]
        }

        public void loadStats(ProjectFile p)
        {
            // TODO [stats]
        }

        public void SaveStats()
        {
            // TODO [stats]
        }

        public void SaveToProject(ProjectFile p)
        {
            // TODO [stats]
        }

        public void SaveToRom(BinaryWriter w)
        {
            // TODO [stats]
        }

    }
}
