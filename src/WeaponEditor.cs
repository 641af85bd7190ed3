using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The weapons in a list, named from the event text; the selected one's fields and its ring menu
    /// icon (tile and palette references). A change marks the editor modified, so that
    /// SomWeaponLoader saves the weapons.
    /// </summary>
    public class WeaponEditor : UserControl
    {
        public bool modified;
        public List<Ralrator.som.WeaponData> weapons = new List<Ralrator.som.WeaponData>();
        public List<int> weaponTileRefs = new List<int>();
        public List<int> weaponPaletteRefs = new List<int>();

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;

        private ListBox itemList = new ListBox();
        private FlowLayoutPanel fieldsPanel = new FlowLayoutPanel();
        private NumericUpDown tileRef = new NumericUpDown();
        private NumericUpDown paletteRef = new NumericUpDown();
        private PictureBox icon = new PictureBox();
        private bool updating;

        public WeaponEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
            this.Dock = DockStyle.Fill;
            Util.LayOutItemView(this, itemList, fieldsPanel, tileRef, paletteRef, icon);
            itemList.SelectedIndexChanged += delegate { ShowSelected(); };
            tileRef.ValueChanged += delegate { RefChanged(); };
            paletteRef.ValueChanged += delegate { RefChanged(); };
        }

        public void ShowWeapon(int n)
        {
            itemList.Items.Clear();
            for (int i = 0; i < weapons.Count; i++)
                itemList.Items.Add(i + " " + Util.EventText(eventEditor.getEvents(), RegionSettings.getValue("weapons.firstNameEvent") + i));
            itemList.SelectedIndex = n;
        }

        private void ShowSelected()
        {
            int n = itemList.SelectedIndex;
            Util.ShowFields(fieldsPanel, weapons[n], delegate { modified = true; });
            // two bits each in the record
            foreach (string s in new string[] { "affectsAgi", "affectsCon", "affectsInt", "affectsWis", "affectsStr" })
                ((NumericUpDown)fieldsPanel.Controls.Find(s, true)[0]).Maximum = 3;
            updating = true;
            tileRef.Value = weaponTileRefs[n];
            paletteRef.Value = weaponPaletteRefs[n];
            updating = false;
            DrawIcon();
        }

        private void RefChanged()
        {
            if (updating)
                return;
            weaponTileRefs[itemList.SelectedIndex] = (int)tileRef.Value;
            weaponPaletteRefs[itemList.SelectedIndex] = (int)paletteRef.Value;
            modified = true;
            DrawIcon();
        }

        private void DrawIcon()
        {
            icon.Image = menuFont.DrawIcon((int)tileRef.Value, (int)paletteRef.Value, 2);
        }
    }
}
