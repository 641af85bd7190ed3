using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator.fullmap
{
    public class DisplaySettingsEditor : UserControl
    {
        public DisplaySettings[] displaySettings = new DisplaySettings[64];

        public void loadDisplaySettings(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveSettingsToProject(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveDisplaySettings(BinaryWriter w)
        {
            // TODO [loaders]
        }

        public void showDisplaySettings(int n)
        {
            // TODO [doors]
        }

    }
}
