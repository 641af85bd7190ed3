/*
 * Checks the character stats, enemy stats, armor, weapon and spell views: what they list from
 * TestRom.Build(), how an edit marks its editor modified, and that edits survive Save project,
 * reopening and Export to ROM. Views are reached by private field name through Field, and tree
 * selection is done inside UI because it swaps the editor shown in panel2. Exported bytes are
 * checked at fixed offsets from TestRom's tables, and armor and weapons are also reloaded from the
 * exported ROM by their loaders.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The character and enemy stats, armor, weapon and spell views; their edits through
    /// Save project, reopen and Export.
    /// </summary>
    public class StatsTests : IDisposable
    {
        private static Form1 Form
        {
            get { return TestApp.Form; }
        }

        /// <summary>
        /// Reads a field by name from the object's type or any base type, public or not.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return TestApp.Get<T>(o, name);
        }

        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>Selects a node of the tree, as a click does; true when its editor shows.</summary>
        private static bool Select(string node, Control editor)
        {
            TreeView tree = Field<TreeView>(Form, "categoriesTree");
            // Find searches the whole tree, and the first match is selected, which fires the same
            // handler a click does.
            tree.SelectedNode = tree.Nodes.Find(node, true)[0];
            return Field<Panel>(Form, "panel2").Controls.Contains(editor);
        }

        /// <summary>The number box of a field in an item view.</summary>
        private static NumericUpDown Num(Control editor, string field)
        {
            // Controls.Find searches nested controls too, and the first control found with that
            // name is used.
            return (NumericUpDown)editor.Controls.Find(field, true)[0];
        }

        [Fact]
        public void CharacterStatEditsAreMarkedKeptBySaveStatsAndSavedAndExported()
        {
            string path = TestApp.NewProject(TestRom.Build(), "stats-chars");
            CharStatEditor stats = Field<CharStatEditor>(Form, "charstats");
            DataGridView grid = Field<DataGridView>(stats, "grid");
            TestApp.UI(() =>
            {
                Assert.True(Select("characterStatsNode", stats));
                Field<ComboBox>(stats, "characterBox").SelectedIndex = 1;
                // Character 1's first row, shown once the combo box switches character.
                Assert.Equal(new object[] { 400, 5, 2, 3, 4, 5, 6, 0 }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal(140000, grid.Rows[2].Cells[7].Value);
                Assert.False(stats.modified);
                // 70000 is above 16 bits and is clamped to 65535, which is shown in red and marks
                // the editor modified.
                grid.Rows[1].Cells[0].Value = 70000;
                Assert.Equal(65535, grid.Rows[1].Cells[0].Value);
                Assert.Equal(Color.Red, grid.Rows[1].Cells[0].Style.ForeColor);
                Assert.True(stats.modified);
                grid.CurrentCell = grid.Rows[2].Cells[1];
                grid.BeginEdit(true);
                // The text is left in the open cell editor; Save stats must pick it up, as the
                // exported 77 below shows.
                grid.EditingControl.Text = "77";
            });
            TestApp.Click("saveStatsToolStripMenuItem");
            TestApp.SaveProject();
            TestApp.OpenProject(path);
            // The modified flag survives save and reopen, so export still writes these stats.
            Assert.True(stats.modified);
            // Record 1 starts at byte 11 of 11-byte records, and 65535 is stored low byte first as
            // 0xFF, 0xFF.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 6 }, stats.tables[1].Skip(11).Take(3));
            byte[] rom = TestApp.ExportRom();
            // 77 is expected at byte 2 of record 101 of the exported stats.
            Assert.Equal(77, rom[TestRom.CharStats + 101 * 11 + 2]);
            Assert.Equal(new byte[] { 0xFF, 0xFF }, rom.Skip(TestRom.CharStats + 100 * 11).Take(2));
            Assert.Equal(0x70, rom[TestRom.CharStats + 199 * 11 + 8]);
        }

        [Fact]
        public void EnemyStatsAreListedAndAChangeMarksThem()
        {
            TestApp.NewProject(TestRom.Build(), "stats-enemies");
            EnemyStatsEditor enemies = Field<EnemyStatsEditor>(Form, "enemystats");
            DataGridView grid = Field<DataGridView>(enemies, "grid");
            TestApp.UI(() =>
            {
                Assert.True(Select("enemyStatsNode", enemies));
                Assert.Equal(128, grid.Rows.Count);
                Assert.Equal(new object[] { 12, 300, 30, 40, 50, 60, 70, 80, 1000, 10000 }, grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal(40, grid.Rows[0].Cells[1].Value);
                // Row headers join the index and the name, with an empty name giving "2 ".
                Assert.Equal(new object[] { "0 Goblin", "1 Bat", "2 " }, grid.Rows.Cast<DataGridViewRow>().Take(3).Select(r => r.HeaderCell.Value));
                // 513 is 0x0201 and lands low byte first at bytes 11 and 12 of record 0 as 1, 2.
                grid.Rows[0].Cells[9].Value = 513;
            });
            Assert.True(enemies.modified);
            Assert.Equal(new byte[] { 1, 2 }, enemies.records.Skip(11).Take(2));
        }

        [Fact]
        public void ItemFieldsChangedInTheViewsAreSavedAndExportedAndShowWeaponJumps()
        {
            string path = TestApp.NewProject(TestRom.Build(), "stats-items");
            ArmorEditor armor = Field<ArmorEditor>(Form, "armorEditor");
            WeaponEditor weapons = Field<WeaponEditor>(Form, "weaponEditor");
            SpellEditor spells = Field<SpellEditor>(Form, "spellEditor");
            TestApp.UI(() =>
            {
                Assert.True(Select("armorNode", armor));
                Assert.Equal(5, Num(armor, "def").Value);
                armor.ShowArmor(1);
                Assert.Equal(new object[] { "0 Cap", "1 Mail", "2 " }, Field<ListBox>(armor, "itemList").Items.Cast<object>().Take(3));
                Assert.Equal(12, Num(armor, "def").Value);
                Assert.True(((CheckBox)armor.Controls.Find("char1CanWear", true)[0]).Checked);
                Assert.False(armor.modified);
                Num(armor, "def").Value = 44;
                PictureBox icon = Field<PictureBox>(armor, "icon");
                // The icon stays empty until palette and tile references are set.
                Assert.Null(icon.Image);
                Field<NumericUpDown>(armor, "paletteRef").Value = 1;
                Field<NumericUpDown>(armor, "tileRef").Value = 1;
                Assert.Equal(Color.FromArgb(248, 128, 128), ((Bitmap)icon.Image).GetPixel(1, 1));

                Assert.True(Select("spellsNode", spells));
                // Spell fields as loaded from the ROM, checked before Heal's cost is changed.
                Assert.True(spells.spells[0].tileStart == 25 && spells.spells[1].mpCost == 10 && spells.spells[0].multiTarget && spells.spells[1].eleLuna);
                Assert.True(spells.spellTileRefs[1] == 8 && spells.elementPaletteRefs[1] == 5 && spells.spellTiles.Count == 512);
                Assert.Equal(new ushort[] { 0x20, 0x21, 0x22, 0x23 }, spells.spellSprites[1].tiles[0].tiles);
                Assert.Equal(0x27, spells.spellSprites[1].tiles[1].tiles[3]);
                // Number of icon tile references each editor loaded: 62 armors, 190 weapons, 42
                // spells.
                Assert.Equal(new[] { 62, 190, 42 }, new[] { armor.armorTileRefs.Count, weapons.weaponTileRefs.Count, spells.spellTileRefs.Count });
                spells.ShowSpell(1);
                Assert.Equal("1 Heal", Field<ListBox>(spells, "itemList").SelectedItem);
                Num(spells, "mpCost").Value = 12;
                Assert.True(spells.modified && spells.spells[1].mpCost == 12);

                // ShowWeapon selects weaponNode in the tree, shows the weapon view and picks
                // weapon 1.
                Form.ShowWeapon(1);
                Assert.Equal("weaponNode", Field<TreeView>(Form, "categoriesTree").SelectedNode.Name);
                Assert.Contains(weapons, Field<Panel>(Form, "panel2").Controls.Cast<Control>());
                Assert.Equal(99, Num(weapons, "hitRate").Value);
                Assert.Equal("1 Spear", Field<ListBox>(weapons, "itemList").SelectedItem);
                Assert.Equal(3, Num(weapons, "affectsAgi").Maximum);
                ((CheckBox)weapons.Controls.Find("causeStone", true)[0]).Checked = true;
            });
            Assert.True(armor.modified && weapons.modified);
            TestApp.SaveProject();
            TestApp.OpenProject(path);
            // Save and reopen must keep each list of tile and palette references at its full
            // length.
            Assert.Equal(new[] { 62, 62, 190, 190, 42, 42, 8 }, new[] { armor.armorTileRefs.Count, armor.armorPaletteRefs.Count, weapons.weaponTileRefs.Count,
                weapons.weaponPaletteRefs.Count, spells.spellTileRefs.Count, spells.spellPaletteRefs.Count, spells.elementTileRefs.Count });
            byte[] rom = TestApp.ExportRom();
            // Fresh editors are built on the UI thread and filled by the ROM loaders from the
            // exported bytes, so the loop below checks the open editors and the reloaded ones
            // alike.
            ArmorEditor a = TestApp.UI(() => new ArmorEditor(null, null));
            new som.SomArmorLoader(a).LoadArmor(TestApp.Rom(rom));
            WeaponEditor w = TestApp.UI(() => new WeaponEditor(null, null));
            new som.SomWeaponLoader(w).LoadWeapons(TestApp.Rom(rom));
            foreach (ArmorEditor e in new[] { armor, a })
            {
                Assert.Equal(new[] { 44, 1, 1 }, new int[] { e.armors[1].def, e.armorPaletteRefs[1], e.armorTileRefs[1] });
                // Fields not edited must come through export unchanged.
                Assert.True(e.armors[0].def == 5 && e.armors[0].strBoost && e.armors[0].unknownByte == 6);
            }
            foreach (WeaponEditor e in new[] { weapons, w })
                Assert.True(e.weapons[1].causeStone && e.weapons[1].causeDeath && e.weapons[0].affectsStr == 2 && e.weapons[0].affectsCon == 1 && e.weapons[0].effectiveAgainstHumanoid);
            Assert.Equal(0xFE, rom[TestRom.Weapons + 2]);
        }
    }
}
