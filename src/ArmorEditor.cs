using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class ArmorEditor : UserControl
    {
        public bool modified;
        public List<Ralrator.som.ArmorData> armors = new List<Ralrator.som.ArmorData>();
        public List<byte> armorTileRefs = new List<byte>();
        public List<byte> armorPaletteRefs = new List<byte>();

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;

        public ArmorEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
        }

        public void ShowArmor(int n)
        {
            // TODO [stats]
        }

    }
}
