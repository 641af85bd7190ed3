using System.Collections.Generic;
using System.Collections;

namespace Ralrator
{
    /// <summary>
    /// The armors in the item view; a change marks the editor modified, so that SomArmorLoader
    /// saves the armors.
    /// </summary>
    public class ArmorEditor : ItemEditor
    {
        public List<Ralrator.som.ArmorData> armors = new List<Ralrator.som.ArmorData>();
        public List<byte> armorTileRefs = new List<byte>();
        public List<byte> armorPaletteRefs = new List<byte>();

        public ArmorEditor(EventEditorControl eventEditor, MenuFontEditor menuFont)
            : base(eventEditor, menuFont, "armor.firstNameEvent")
        {
        }

        protected override IList Items { get { return armors; } }
        protected override IList TileRefs { get { return armorTileRefs; } }
        protected override IList PaletteRefs { get { return armorPaletteRefs; } }

        public void ShowArmor(int n)
        {
            ShowItem(n);
        }
    }
}
