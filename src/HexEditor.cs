using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class HexEditor : UserControl
    {
        public void LoadFromRom()
        {
            // TODO [misc]
        }

    }
}
