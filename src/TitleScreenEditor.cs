using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class TitleScreenEditor : UserControl
    {
        public void Draw()
        {
            // TODO [misc]
        }

        public void LoadTitleScreen(ProjectFile p)
        {
            // TODO [misc]
        }

        public void LoadTreeGraphic(RomContainedFile rom)
        {
            // TODO [misc]
        }

        public void SaveToProject(ProjectFile p)
        {
            // TODO [misc]
        }

        public void SaveToRom(BinaryWriter w)
        {
            // TODO [misc]
        }

    }
}
