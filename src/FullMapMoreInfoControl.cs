using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class FullMapMoreInfoControl : UserControl
    {
        public FullMapEditorControl mapcontrol;

        public void UpdateInfo()
        {
            // TODO [fullmaps]
        }

    }
}
