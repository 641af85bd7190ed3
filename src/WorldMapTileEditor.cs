using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapTileEditor : UserControl
    {
        public void DrawTiles()
        {
            // TODO [worldmap]
        }

        public void updateSelection()
        {
            // TODO [worldmap]
        }

    }
}
