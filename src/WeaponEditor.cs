using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class WeaponEditor : UserControl
    {
        public bool modified;
        public List<Ralrator.som.WeaponData> weapons = new List<Ralrator.som.WeaponData>();
        public List<int> weaponTileRefs = new List<int>();
        public List<int> weaponPaletteRefs = new List<int>();

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;

        public WeaponEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
        }

        public void ShowWeapon(int n)
        {
            // TODO [stats]
        }

    }
}
