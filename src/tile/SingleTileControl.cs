using System;
using System.Windows.Forms;

namespace Ralrator.tile
{
    public class SingleTileControl : UserControl
    {
        public void setPalIndex(int palIndex)
        {
            // TODO [tiles]
        }

        public void setEditable()
        {
            // TODO [tiles]
        }

        public void setTile(SNESTile t)
        {
            // TODO [tiles]
        }

        public SNESTile getTile()
        {
            // TODO [tiles]
            return null;
        }

        public void setPalette(SNESPalette p)
        {
            // TODO [tiles]
        }

        public void setB1(bool b1)
        {
            // TODO [tiles]
        }

        public void Draw()
        {
            // TODO [tiles]
        }

    }
}
