using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapLandableEditor : UserControl
    {
        public void DrawTiles()
        {
            // TODO [worldmap]
        }

        public void DrawLandables()
        {
            // TODO [worldmap]
        }

        public void ShowTile(int tile)
        {
            // TODO [worldmap]
        }

    }
}
