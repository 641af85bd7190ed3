using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Ralrator.tile;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// [project]: the File flows, and round trips ROM to project to ROM of the tiles, palettes,
    /// tilesets, collisions, items and misc settings.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        private static Form1 Form
        {
            get { return TestApp.Form; }
        }

        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(Form, name);
        }

        /// <summary>Leaves the window as the other tests expect it: no project, the tree off.</summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>The message box once it shows text (the log thread writes it late).</summary>
        private static string WaitForMessage(string text)
        {
            for (int i = 0; i < 100 && !TestApp.Messages().Contains(text); i++)
                Thread.Sleep(50);
            return TestApp.Messages();
        }

        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        }

        /// <summary>
        /// Clicks a menu item and answers the dialogs it opens, in turn, as a user does: a file
        /// dialog gets the path typed as its file name, a message box the button of that text.
        /// </summary>
        private static void Menu(string item, params string[] answers)
        {
            IAsyncResult done = Form.BeginInvoke(new Action(() => TestApp.Get<ToolStripMenuItem>(Form, item).PerformClick()));
            List<Form> answered = new List<Form>();
            foreach (string answer in answers)
            {
                Form dialog = null;
                for (int i = 0; i < 200 && dialog == null; i++)
                {
                    Thread.Sleep(50);
                    dialog = TestApp.UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && !answered.Contains(f)));
                }
                answered.Add(dialog);
                TestApp.UI(() =>
                {
                    ComboBox name = All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (name != null)
                        name.Text = answer;
                    All(dialog).OfType<Button>().First(b => name != null ? b.Text == "Open" || b.Text == "Save" : b.Text == answer).PerformClick();
                });
            }
            Form.EndInvoke(done);
        }

        private static string Path(string name)
        {
            return System.IO.Path.Combine(TestApp.Dir, name);
        }

        [Fact]
        public void NewProjectWritesTheSomHoldingTheRomLoadsItAndEnablesTheTree()
        {
            byte[] rom = TestRom.Build();
            string romPath = TestRom.Write(rom, "menu.smc");
            string som = Path("menu-new.som");
            Menu("newProjectToolStripMenuItem", romPath, som);

            Assert.Contains("menu.smc loaded", WaitForMessage("menu.smc loaded"));
            Assert.DoesNotContain("Exception", TestApp.Messages());
            ProjectFile written = new ProjectFile(som);
            Assert.True(written.load());
            Assert.Equal(rom, written.getRom().data);
            TestApp.UI(() =>
            {
                Assert.True(Field<TreeView>("categoriesTree").Enabled);
                Assert.Contains(som, Form.Text);
                Assert.Equal(som, Field<ToolStripMenuItem>("openRecentToolStripMenuItem").DropDownItems[0].Text);
            });
            Assert.Same(Form1.currentRom, Form1.currentProject.getRom());
            Form1.RomWrite.Seek(0x300200, SeekOrigin.Begin);
            Form1.RomWrite.Write((byte)7);
            Assert.Equal(7, Form1.currentRom.data[0x300200]);
            Assert.Equal(0x12, Field<TileManager>("tileManager").collisionTableEntries[0].b1);
        }

        [Fact]
        public void NewProjectRefusesAWrongSizeAnotherGameAndAnUnsupportedRegionAndFreesTheFile()
        {
            byte[] other = TestRom.Build();
            other[512] = 0;
            byte[] region = TestRom.Build();
            region[66009] = 0x30;
            byte[][] roms = { new byte[TestRom.Size + 1], other, region };
            string[] expected = { "does not have the size", "is not a ROM of the game", "Unsupported ROM: Region: Unknown" };
            string path = Path("refused.smc");
            for (int i = 0; i < 3; i++)
            {
                File.WriteAllBytes(path, roms[i]);
                Menu("newProjectToolStripMenuItem", path);
                Assert.Contains(expected[i], WaitForMessage(expected[i]));
                Assert.Null(Form1.currentProject);
            }
            File.WriteAllBytes(path, TestRom.Build());
            Menu("newProjectToolStripMenuItem", path, Path("refused.som"));
            Menu("newProjectToolStripMenuItem", path, Path("refused2.som"));
            Assert.Equal(Path("refused2.som"), Form1.currentProject.sourceFileName);
            Assert.DoesNotContain("Exception", TestApp.Messages());
        }

        [Fact]
        public void OpenProjectFromTheMenuAndFromTheCommandLine()
        {
            string path = TestApp.NewProject(TestRom.Build(), "open");
            Dispose();
            Menu("openProjectToolStripMenuItem", path);
            Assert.Equal(path, Form1.currentProject.sourceFileName);
            Assert.True(TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled));

            Form1 started = TestApp.Restart(path);
            Assert.Contains(path, started.Text);
            Assert.True(TestApp.Get<TreeView>(started, "categoriesTree").Enabled);
        }

        [Fact]
        public void OpenRecentListsTheLastProjectsFirstAcrossARestartAndOpensThem()
        {
            string first = TestApp.NewProject(TestRom.Build(), "recent1");
            string second = TestApp.NewProject(TestRom.Build(), "recent2");
            Form1 started = TestApp.Restart();
            ToolStripItemCollection items = TestApp.Get<ToolStripMenuItem>(started, "openRecentToolStripMenuItem").DropDownItems;
            Assert.Equal(second, items[0].Text);
            Assert.Equal(first, items[1].Text);

            Dispose();
            TestApp.UI(() => Field<ToolStripMenuItem>("openRecentToolStripMenuItem").DropDownItems[1].PerformClick());
            Assert.Equal(first, Form1.currentProject.sourceFileName);
        }

        [Fact]
        public void ExportAddsAMissingHeaderPadsToTheNextSizeAndMakesExHiRomPast32Mbit()
        {
            byte[] rom = TestRom.Build();
            TestApp.NewProject(rom, "export");
            string file = Path("export.smc");
            Menu("exportToROMToolStripMenuItem", file);
            byte[] exported = File.ReadAllBytes(file);
            Assert.Equal(0x601000, exported.Length);
            Assert.Equal(0x0F, exported[66011]);
            Assert.Equal(0x25, exported[0x101D5]);
            Assert.Equal(0x0D, exported[0x101D7]);
            Assert.Equal(exported.Skip(0x8200).Take(0x8000), exported.Skip(0x408200).Take(0x8000));
            Assert.Equal(rom.Take(0x8200), exported.Take(0x8200));

            byte[] headerless = rom.Skip(512).Take(0x200000).ToArray();
            TestApp.UI(() => Form1.currentRom = new RomContainedFile("rom.smc", headerless));
            exported = TestApp.ExportRom();
            Assert.Equal(0x300100, exported.Length);
            Assert.Equal(new byte[] { 0, 1, 0, 0x80, 0xCC, 0x80, 0 }, exported.Take(7));
            Assert.Equal(headerless.Take(0x1000), exported.Skip(512).Take(0x1000));
            Menu("newProjectToolStripMenuItem", TestRom.Write(exported, "exported16.smc"));
            Assert.Contains("Unsupported ROM: Region: USA Version: 15", WaitForMessage("Version: 15"));
        }

        [Fact]
        public void OpenRomChecksSizeAndJumpExpandsA16MbitRomOnYesAndSavesTheProjectBesideIt()
        {
            byte[] small = TestRom.Build().Take(2097664).ToArray();
            string rom = TestRom.Write(small, "legacy.smc");
            string odd = TestRom.Write(new byte[1000], "odd.smc");
            byte[] other = TestRom.Build();
            other[513] = 0;
            string notGame = TestRom.Write(other, "legacy-other.smc");

            Menu("openROMToolStripMenuItem", odd);
            Assert.Contains("did not match a known size", WaitForMessage("known size"));
            Menu("openROMToolStripMenuItem", notGame);
            Assert.Contains("was not", WaitForMessage("was not"));
            Menu("openROMToolStripMenuItem", rom, "No");
            Assert.Equal(2097664, new FileInfo(rom).Length);
            Assert.Null(Form1.currentProject);

            Menu("openROMToolStripMenuItem", rom, "Yes");
            Assert.Equal(TestRom.Size, new FileInfo(rom).Length);
            Assert.True(TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled));
            Assert.Equal(5, Field<ArmorEditor>("armorEditor").armors[0].def);
            string som = Path("legacy.som");
            Assert.Equal(som, Form1.currentProject.sourceFileName);
            TestApp.Click("saveProjectToolStripMenuItem");
            ProjectFile saved = new ProjectFile(som);
            Assert.True(saved.load());
            Assert.Equal(File.ReadAllBytes(rom), saved.getRom().data);
        }

        [Fact]
        public void TilesAndPalettesRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "tiles");
            TileManager tm = Field<TileManager>("tileManager");
            tm.get4BPPTile(1).data[9] = 15;
            tm.get3BPPTile(0).data[63] = 6;
            tm.getAnimatedTile(1).data[0] = 3;
            tm.tilesModified = true;
            tm.getPalette(1).data[3, 0] = 248;
            tm.palettesModified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            Assert.Equal(15, tm.get4BPPTile(1).data[9]);
            Assert.Equal(248, tm.getPalette(1).data[3, 0]);
            TileManager back = new TileManager();
            back.LoadTilesets(TestApp.Rom(exported));
            Assert.Equal(15, back.get4BPPTile(1).data[9]);
            Assert.Equal(6, back.get3BPPTile(0).data[63]);
            Assert.Equal(3, back.getAnimatedTile(1).data[0]);
            Assert.Equal(248, back.getPalette(1).data[3, 0]);
            Assert.Equal(tm.getPalette(0).ToRawData(), back.getPalette(0).ToRawData());
        }

        [Fact]
        public void Tileset8RoundTripKeepsRunsBitsAndAnimatedColumns()
        {
            string path = TestApp.NewProject(TestRom.Build(), "tileset8");
            Tileset8 t = Field<TileManager>("tileManager").getTileset8(1);
            Assert.Equal(new[] { 5, 6, 7, 1 }, Enumerable.Range(0, 4).Select(i => (int)t.getTile(i).getTileIndex()));
            Assert.Null(t.getTile(4));
            Assert.Null(t.getTile(1024));
            Assert.Equal(AnimationInfoEnum.getByRomValue(3), t.getTile(0x360 + 32 * 3).animInfo);
            Assert.Equal(48 + 3 * 4, t.getTile(0x364 + 32 * 3).getTileIndex());
            t.addTile(4, new Tile8(9, 3) { b2 = true });
            t.modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            TileManager back = new TileManager();
            back.LoadTilesets(TestApp.Rom(exported));
            foreach (TileManager m in new[] { Field<TileManager>("tileManager"), back })
            {
                Tileset8 r = m.getTileset8(1);
                Assert.Equal(9, r.getTile(4).getTileIndex());
                Assert.True(r.getTile(4).getBpp() == 3 && r.getTile(4).b2 && !r.getTile(4).b1);
                Assert.Null(r.getTile(5));
                Assert.Equal(3, r.getTile(0x367 + 32 * 3).animInfo.getRomValue());
                Tileset8 z = m.getTileset8(0);
                Assert.True(z.getTile(18).b1 && z.getTile(18).getBpp() == 4);
                Assert.Equal(1, z.getTile(17).getTileIndex());
                Assert.Equal(16 + 3 * 4, z.getTile(0x364 + 96).getTileIndex());
                Assert.Equal(2, z.getTile(0x364).animInfo.getRomValue());
                Assert.Equal(0, m.getTileset8(36).getTile(0).getTileIndex());
            }
        }

        [Fact]
        public void Tileset16AndCollisionsRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "tileset16");
            TileManager tm = Field<TileManager>("tileManager");
            Tile8WithinTile16 corner = tm.getTileset16(0).getTile(7).getTile(2);
            corner.setTileIndex(0x2FF);
            corner.setHFlip(true);
            tm.getTileset16(0).getTile(8).setCollision(new SomCollisionType(16));
            tm.getTileset16(0).modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            Assert.Equal(CollisionTypeEnum.SIGN, tm.getTileset16(0).getTile(8).getCollisionType().getTypeEnum());
            Assert.Equal(16, exported[TestRom.CollisionTypes + 8]);
            Assert.Equal(10, exported[TestRom.CollisionTypes]);
            Assert.Equal(16, exported[TestRom.CollisionTypes + 384 + 5]);
            TileManager back = new TileManager();
            back.LoadTilesets(TestApp.Rom(exported));
            foreach (TileManager m in new[] { tm, back })
            {
                Tile8WithinTile16 c = m.getTileset16(0).getTile(7).getTile(2);
                Assert.True(c.getTileIndex() == 0x2FF && c.isHFlipped() && c.getPalette() == 7);
                for (int t = 0; t < 384; t++)
                    for (int z = 0; z < 4; z++)
                        if (t != 7 || z != 2)
                            Assert.Equal(TestRom.Tileset16Tile(t, z), m.getTileset16(0).getTile(t).getTile(z).getTileIndex());
                for (int e = 0; e < 1536; e++)
                    Assert.Equal(TestRom.Tileset16Set1Tile(e), m.getTileset16(1).getTile(e / 4).getTile(e % 4).getTileIndex());
                Tile8WithinTile16 last = m.getTileset16(1).getTile(383).getTile(3);
                Assert.True(last.isHFlipped() && last.getPalette() == 1);
                Assert.Equal(1, m.getTileset16(31).getTile(0).getTile(0).getTileIndex());
            }
        }

        [Fact]
        public void ArmorWeaponsAndSpellsRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "items");
            ArmorEditor armor = Field<ArmorEditor>("armorEditor");
            WeaponEditor weapons = Field<WeaponEditor>("weaponEditor");
            armor.armors[1].def = 40;
            armor.armors[1].moogleResist = true;
            armor.armorTileRefs[1] = 77;
            armor.modified = true;
            weapons.weapons[0].atk = 55;
            weapons.weaponPaletteRefs[1] = 66;
            weapons.modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            Assert.Equal(62, armor.armorTileRefs.Count);
            Assert.Equal(190, weapons.weaponTileRefs.Count);
            Assert.Equal(42, Field<SpellEditor>("spellEditor").spellTileRefs.Count);
            ArmorEditor a = TestApp.UI(() => new ArmorEditor(null, null));
            new som.SomArmorLoader(a).LoadArmor(TestApp.Rom(exported));
            WeaponEditor w = TestApp.UI(() => new WeaponEditor(null, null));
            new som.SomWeaponLoader(w).LoadWeapons(TestApp.Rom(exported));
            SpellEditor s = TestApp.UI(() => new SpellEditor(null, null));
            new som.SomSpellLoader(s).LoadSpells(TestApp.Rom(exported));
            foreach (ArmorEditor e in new[] { armor, a })
            {
                Assert.True(e.armors[1].def == 40 && e.armors[1].moogleResist && e.armorTileRefs[1] == 77);
                Assert.True(e.armors[0].def == 5 && e.armors[0].strBoost && e.armors[0].unknownByte == 6 && e.armorPaletteRefs[1] == 10);
            }
            foreach (WeaponEditor e in new[] { weapons, w })
            {
                Assert.True(e.weapons[0].atk == 55 && e.weaponPaletteRefs[1] == 66 && e.weapons[1].hitRate == 99);
                Assert.True(e.weapons[0].affectsStr == 2 && e.weapons[0].affectsCon == 1 && e.weapons[0].effectiveAgainstHumanoid);
            }
            Assert.Equal(0xFE, exported[TestRom.Weapons + 2]);
            Assert.True(s.spells[0].tileStart == 25 && s.spells[1].mpCost == 10 && s.spells[0].multiTarget && s.spells[1].eleLuna);
            Assert.True(s.spellTileRefs[1] == 8 && s.elementPaletteRefs[1] == 5 && s.spellTiles.Count == 512);
            Assert.Equal(new ushort[] { 0x20, 0x21, 0x22, 0x23 }, s.spellSprites[1].tiles[0].tiles);
            Assert.Equal(0x27, s.spellSprites[1].tiles[1].tiles[3]);
        }

        [Fact]
        public void MiscSettingsRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "misc");
            MiscSettings misc = Field<MiscSettings>("miscSettingsEditor");
            TestApp.UI(() =>
            {
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 0;
                Assert.Equal(0x12, TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value);
                TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value = 0x34;
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 6;
                TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value = 5;
            });
            byte[] exported = TestApp.SaveReopenExport(path);

            TestApp.UI(() =>
            {
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 0;
                Assert.Equal(0x34, TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value);
            });
            Assert.Equal(0x34, exported[TestRom.StartDoor]);
            Assert.Equal(new byte[] { 5, 133, 5, 133 }, new[] { exported[0xB91A], exported[0xB920], exported[0xB928], exported[0xB92E] });
        }

        [Fact]
        public void WriteOffsetsFillTheBlocksInListOrderThenTheSpacePastTheRom()
        {
            RomExpansionController c = RomExpansionController.getInstance();
            c.reset();
            List<ContiguousDataBlock> blocks = new List<ContiguousDataBlock> { new ContiguousDataBlock(0x1000, 0x1100), new ContiguousDataBlock(0x800, 0x900) };
            Assert.Equal(0x1000u, c.getNextWriteOffset(blocks, 0x1000, 0x100));
            Assert.Equal(0x1080u, c.getNextWriteOffset(blocks, 0x1080, 0x10));
            Assert.Equal(0x800u, c.getNextWriteOffset(blocks, 0x10F8, 0x10));
            Assert.Equal(0x800u, c.getNextWriteOffset(blocks, 0x1100, 0x100));
            Assert.Equal(0x1000u, c.getNextWriteOffset(blocks, 0x10, 0x20));
            Assert.Equal(0x200100u, c.getNextWriteOffset(blocks, 0x880, 0x100));
            Assert.Equal(0x200200, c.requestSpace(8));
            Assert.Equal(0x200208u, c.getNextWriteOffset(blocks, 0x200208, 4));
            c.reset();
            Assert.Equal(0x200100, c.requestSpace(1));
        }
    }
}
