/*
 * Holds the spells and their tiles, palettes, sprites and reference lists, and hands spells,
 * spellTileRefs and spellPaletteRefs to ItemEditor through the Items, TileRefs and PaletteRefs
 * overrides, so the shared item view lists and draws spells. The base also receives the event
 * editor, the menu font and the setting name "spells.firstNameEvent". ShowSpell selects a spell by
 * passing its index straight to ShowItem.
 */
using System.Collections.Generic;
using System.Collections;

namespace Ralrator
{
    /// <summary>
    /// The spells in the item view; a change marks the editor modified; nothing saves spells.
    /// </summary>
    public class SpellEditor : ItemEditor
    {
        public List<Ralrator.som.SpellData> spells = new List<Ralrator.som.SpellData>();
        public List<SNESTile> spellTiles = new List<SNESTile>();
        public List<SNESPalette> spellEffectPalettes = new List<SNESPalette>();
        public SpriteEditor.sprite[] spellSprites = new SpriteEditor.sprite[GlobalOffsetsAndStuff.numSpellSprites];
        public List<int> spellTileRefs = new List<int>();
        public List<int> spellPaletteRefs = new List<int>();
        /// <summary>
        /// The element reference lists are filled and read elsewhere; they are not handed to the
        /// base class.
        /// </summary>
        public List<int> elementTileRefs = new List<int>();
        public List<int> elementPaletteRefs = new List<int>();

        public SpellEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
            : base(eventEditor, menuFont, "spells.firstNameEvent")
        {
        }

        protected override IList Items { get { return spells; } }
        protected override IList TileRefs { get { return spellTileRefs; } }
        protected override IList PaletteRefs { get { return spellPaletteRefs; } }

        public void ShowSpell(int n)
        {
            ShowItem(n);
        }
    }
}
