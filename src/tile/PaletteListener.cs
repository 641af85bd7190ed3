/*
 * Callbacks PaletteControl makes for palette edits, colour changes and new selections.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.tile
{
    public interface PaletteListener
    {
        void paletteModified();
        void workingColorModified(int r, int g, int b);
        void selectedIndexChanged(int palIndex);
    }
}
