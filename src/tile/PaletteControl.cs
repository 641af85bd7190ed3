using System;
using System.Windows.Forms;

namespace Ralrator.tile
{
    public class PaletteControl : UserControl
    {
        public void addListener(PaletteListener l)
        {
            // TODO [tiles]
        }

        public void setColorBits(int bits)
        {
            // TODO [tiles]
        }

        public void setPalette(SNESPalette p)
        {
            // TODO [tiles]
        }

    }
}
