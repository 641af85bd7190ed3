using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The spells in a list, named from the event text; the selected one's fields and its ring menu
    /// icon (tile and palette references). A change marks the editor modified; nothing saves spells.
    /// </summary>
    public class SpellEditor : UserControl
    {
        public bool modified;
        public List<Ralrator.som.SpellData> spells = new List<Ralrator.som.SpellData>();
        public List<SNESTile> spellTiles = new List<SNESTile>();
        public List<SNESPalette> spellEffectPalettes = new List<SNESPalette>();
        public SpriteEditor.sprite[] spellSprites = new SpriteEditor.sprite[GlobalOffsetsAndStuff.numSpellSprites];
        public List<int> spellTileRefs = new List<int>();
        public List<int> spellPaletteRefs = new List<int>();
        public List<int> elementTileRefs = new List<int>();
        public List<int> elementPaletteRefs = new List<int>();

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;

        private ListBox itemList = new ListBox();
        private FlowLayoutPanel fieldsPanel = new FlowLayoutPanel();
        private NumericUpDown tileRef = new NumericUpDown();
        private NumericUpDown paletteRef = new NumericUpDown();
        private PictureBox icon = new PictureBox();
        private bool updating;

        public SpellEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
            Util.LayOutItemView(this, itemList, fieldsPanel, tileRef, paletteRef, icon);
            itemList.SelectedIndexChanged += delegate { ShowSelected(); };
            tileRef.ValueChanged += delegate { RefChanged(); };
            paletteRef.ValueChanged += delegate { RefChanged(); };
        }

        public void ShowSpell(int n)
        {
            itemList.Items.Clear();
            for (int i = 0; i < spells.Count; i++)
                itemList.Items.Add(i + " " + Util.EventText(eventEditor.getEvents(), RegionSettings.getValue("spells.firstNameEvent") + i));
            itemList.SelectedIndex = n;
        }

        private void ShowSelected()
        {
            int n = itemList.SelectedIndex;
            Util.ShowFields(fieldsPanel, spells[n], delegate { modified = true; });
            updating = true;
            tileRef.Value = spellTileRefs[n];
            paletteRef.Value = spellPaletteRefs[n];
            updating = false;
            DrawIcon();
        }

        private void RefChanged()
        {
            if (updating)
                return;
            spellTileRefs[itemList.SelectedIndex] = (int)tileRef.Value;
            spellPaletteRefs[itemList.SelectedIndex] = (int)paletteRef.Value;
            modified = true;
            DrawIcon();
        }

        private void DrawIcon()
        {
            icon.Image = menuFont.DrawIcon((int)tileRef.Value, (int)paletteRef.Value, 2);
        }
    }
}
