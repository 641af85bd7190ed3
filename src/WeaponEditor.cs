using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The weapons in the item view; a change marks the editor modified, so that SomWeaponLoader
    /// saves the weapons.
    /// </summary>
    public class WeaponEditor : ItemEditor
    {
        public List<Ralrator.som.WeaponData> weapons = new List<Ralrator.som.WeaponData>();
        public List<int> weaponTileRefs = new List<int>();
        public List<int> weaponPaletteRefs = new List<int>();

        public WeaponEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
            : base(eventEditor, menuFont, "weapons.firstNameEvent")
        {
        }

        protected override IList Items { get { return weapons; } }
        protected override IList TileRefs { get { return weaponTileRefs; } }
        protected override IList PaletteRefs { get { return weaponPaletteRefs; } }

        public void ShowWeapon(int n)
        {
            ShowItem(n);
        }

        protected override void ShowSelected()
        {
            base.ShowSelected();
            // two bits each in the record
            foreach (string s in new string[] { "affectsAgi", "affectsCon", "affectsInt", "affectsWis", "affectsStr" })
                ((NumericUpDown)fieldsPanel.Controls.Find(s, true)[0]).Maximum = 3;
        }
    }
}
