using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The armors in a list, named from the event text; the selected one's fields and its ring menu
    /// icon (tile and palette references). A change marks the editor modified, so that
    /// SomArmorLoader saves the armors.
    /// </summary>
    public class ArmorEditor : UserControl
    {
        public bool modified;
        public List<Ralrator.som.ArmorData> armors = new List<Ralrator.som.ArmorData>();
        public List<byte> armorTileRefs = new List<byte>();
        public List<byte> armorPaletteRefs = new List<byte>();

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;

        private ListBox itemList = new ListBox();
        private FlowLayoutPanel fieldsPanel = new FlowLayoutPanel();
        private NumericUpDown tileRef = new NumericUpDown();
        private NumericUpDown paletteRef = new NumericUpDown();
        private PictureBox icon = new PictureBox();
        private bool updating;

        public ArmorEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
            this.Dock = DockStyle.Fill;
            Util.LayOutItemView(this, itemList, fieldsPanel, tileRef, paletteRef, icon);
            itemList.SelectedIndexChanged += delegate { ShowSelected(); };
            tileRef.ValueChanged += delegate { RefChanged(); };
            paletteRef.ValueChanged += delegate { RefChanged(); };
        }

        public void ShowArmor(int n)
        {
            itemList.Items.Clear();
            for (int i = 0; i < armors.Count; i++)
                itemList.Items.Add(i + " " + Util.EventText(eventEditor.getEvents(), RegionSettings.getValue("armor.firstNameEvent") + i));
            itemList.SelectedIndex = n;
        }

        private void ShowSelected()
        {
            int n = itemList.SelectedIndex;
            Util.ShowFields(fieldsPanel, armors[n], delegate { modified = true; });
            updating = true;
            tileRef.Value = armorTileRefs[n];
            paletteRef.Value = armorPaletteRefs[n];
            updating = false;
            DrawIcon();
        }

        private void RefChanged()
        {
            if (updating)
                return;
            armorTileRefs[itemList.SelectedIndex] = (byte)tileRef.Value;
            armorPaletteRefs[itemList.SelectedIndex] = (byte)paletteRef.Value;
            modified = true;
            DrawIcon();
        }

        private void DrawIcon()
        {
            icon.Image = menuFont.DrawIcon((int)tileRef.Value, (int)paletteRef.Value, 2);
        }
    }
}
