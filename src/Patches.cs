using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class Patches : UserControl
    {
        public void LoadPatchFile(BinaryReader r)
        {
            // TODO [misc]
        }

    }
}
