using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator
{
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

        public SpellEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
        }

        public void ShowSpell(int n)
        {
            // TODO [stats]
        }

    }
}
