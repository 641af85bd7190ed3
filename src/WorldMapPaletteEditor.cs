using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapPaletteEditor : UserControl
    {
        public void UpdatePaletteView()
        {
            // TODO [worldmap]
        }

    }
}
