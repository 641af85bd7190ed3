using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    public class MiscTests : IDisposable
    {
        private static Form1 Form { get { return TestApp.Form; } }

        // The main window is left without the tests' project, as the other tests expect it.
        private readonly ProjectFile oldProject = Form1.currentProject;
        private readonly RomContainedFile oldRom = Form1.currentRom;
        private readonly bool oldEnabled = TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled);

        public void Dispose()
        {
            TestApp.UI(() =>
            {
                Form1.currentProject = oldProject;
                Form1.currentRom = oldRom;
                Field<TreeView>("categoriesTree").Enabled = oldEnabled;
            });
        }

        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(Form, name);
        }

        /// <summary>Selects a node of the main tree by its name; returns what panel2 shows.</summary>
        private static Control Select(string node)
        {
            return TestApp.UI(() =>
            {
                TreeView tree = Field<TreeView>("categoriesTree");
                tree.SelectedNode = tree.Nodes.Find(node, true)[0];
                Panel panel = Field<Panel>("panel2");
                return panel.Controls.Count > 0 ? panel.Controls[0] : null;
            });
        }

        /// <summary>
        /// A project of the test ROM, loaded as OpenROM loads this part's editors.
        /// </summary>
        private static ProjectFile Load(string name)
        {
            ProjectFile project = new ProjectFile(Path.Combine(TestApp.Dir, name + ".som"));
            project.addFile(new RomContainedFile("rom.smc", TestRom.Build()));
            project.write();
            return Reopen(project.sourceFileName);
        }

        private static ProjectFile Reopen(string path)
        {
            ProjectFile project = new ProjectFile(path);
            project.load();
            TestApp.UI(() =>
            {
                Form1.currentProject = project;
                Form1.currentRom = project.getRom();
                Form.LoadMopsPatches();
                Field<TitleScreenEditor>("title").LoadTitleScreen(project);
                Field<TitleScreenEditor>("title").LoadTreeGraphic(project.getRom());
                Field<HexEditor>("hex").LoadFromRom();
                Field<TreeView>("categoriesTree").Enabled = true;
            });
            return project;
        }

        private static byte[] Export(System.Action<BinaryWriter> save)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Form1.currentRom.data);
            TestApp.UI(() => save(w));
            return ms.ToArray();
        }

        [Fact]
        public void TitleScreenShowsItsMapAndAChangedColourSurvivesSaveReopenAndExport()
        {
            ProjectFile project = Load("title");
            TitleScreenEditor title = (TitleScreenEditor)Select("titleNode");
            Color Pixel(int x, int y) => TestApp.UI(() => ((Bitmap)TestApp.Get<PictureBox>(title, "screenBox").Image).GetPixel(x * 2, y * 2));
            Assert.Equal(Color.FromArgb(248, 248, 248), Pixel(3, 3));
            Assert.Equal(Color.FromArgb(0, 0, 248), Pixel(9, 0));    // tile 2 flipped in x: colour 3 on the left
            Assert.Equal(Color.FromArgb(248, 0, 0), Pixel(14, 7));
            Assert.Equal(Color.FromArgb(0, 248, 0), TestApp.UI(() => ((Bitmap)TestApp.Get<PictureBox>(title, "treeBox").Image).GetPixel(20, 2)));

            TestApp.UI(() =>
            {
                TestApp.Call(title, "paletteBox_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 2 * 16 + 3, 16 + 3, 0));
                TestApp.Get<NumericUpDown[]>(title, "rgb")[1].Value = 10;
                title.SaveToProject(project);
                project.write();
            });
            Assert.Equal(Color.FromArgb(248, 80, 0), Pixel(14, 7));

            ProjectFile reopened = Reopen(project.sourceFileName);
            byte[] rom = Export(w => Field<TitleScreenEditor>("title").SaveToRom(w));
            Assert.Equal(0x1F | 10 << 5, rom[TestRom.TitlePalettes + 36] | rom[TestRom.TitlePalettes + 37] << 8);
            Assert.Equal(0x7C00, rom[TestRom.TitlePalettes + 38] | rom[TestRom.TitlePalettes + 39] << 8);

            // An untouched title screen writes nothing.
            Load("title2");
            rom = Export(w => { w.Seek(TestRom.TitlePalettes, SeekOrigin.Begin); w.Write(new byte[256]); Field<TitleScreenEditor>("title").SaveToRom(w); });
            Assert.Equal(0, rom[TestRom.TitlePalettes + 36]);
        }

        [Fact]
        public void HexEditorGoesToAnOffsetAndATypedByteChangesTheRom()
        {
            ProjectFile project = Load("hex");
            HexEditor hex = (HexEditor)Select("Hex Editor");
            TestApp.UI(() =>
            {
                TestApp.Get<TextBox>(hex, "gotoBox").Text = "1B2201";
                TestApp.Get<Button>(hex, "gotoButton").PerformClick();
                Message m = new Message();
                foreach (Keys k in new[] { Keys.A | Keys.Shift, Keys.D5, Keys.Right, Keys.NumPad7 })
                    TestApp.Call(hex, "ProcessCmdKey", m, k);
                Assert.Equal(0x1B2203, TestApp.Get<int>(hex, "selected"));
                Assert.Equal(0x1B2200 / 16, TestApp.Get<VScrollBar>(hex, "scroll").Value);

                TestApp.Get<TextBox>(hex, "gotoBox").Text = "400200";
                TestApp.Get<Button>(hex, "gotoButton").PerformClick();
                Assert.Equal(0x1B2203, TestApp.Get<int>(hex, "selected"));
            });
            for (int i = 0; i < 50 && !TestApp.Messages().Contains("Not an offset in the ROM: 400200"); i++) { }
            string all = TestApp.Messages(); Assert.True(all.Contains("Not an offset in the ROM: 400200"), all.Substring(Math.Max(0, all.Length - 600)));
            byte[] rom = Export(w => { });
            Assert.Equal(new byte[] { 0xA5, 0x02, 0x74 }, rom.Skip(0x1B2201).Take(3).ToArray());
        }

        [Fact]
        public void PatchesWriteTheirOnValuesWhenCheckedAndTheirOffValuesWhenCleared()
        {
            Load("patches");
            Patches view = (Patches)Select("Pre-defined changes");
            ListView list = TestApp.Get<ListView>(view, "list");
            TestApp.UI(() =>
            {
                Assert.Equal(new[] { "Test change", "Mode 7 corners fix" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                Assert.StartsWith("Turns off the improved mode 7 corners", list.Items[1].SubItems[1].Text);
                list.Items[1].Checked = true;
                Assert.Equal(0x08, Form1.currentRom.data[0x92A4]);
                list.Items[0].Checked = true;
                Assert.Equal(1, Form1.currentRom.data[0x1FF]);
                list.Items[1].Checked = false;
                Assert.Equal(0x00, Form1.currentRom.data[0x92A4]);
            });

            // Loaded again on a ROM holding the test change: listed once, checked.
            TestApp.UI(() => Form.LoadMopsPatches());
            TestApp.UI(() => Assert.Equal(new[] { true, false }, list.Items.Cast<ListViewItem>().Select(i => i.Checked).ToArray()));
        }

        [Fact]
        public void HelpNodesShowTheirPagesAndNodesWithoutAnEditorAPlainNotice()
        {
            Load("help");
            string[,] pages = { { "8x8TileHelpNode", "8x8 Tiles" }, { "16x16TileHelpNode", "16x16 Tiles" }, { "doorsHelpNode", "Doors" },
                { "displaySettingsHelpNode", "Display Settings" }, { "eventsHelpNode", "Events" }, { "mapsHelpNode", "Maps" }, { "paletteSetHelpNode", "Palette Sets" } };
            for (int i = 0; i < pages.GetLength(0); i++)
            {
                HelpControl help = (HelpControl)Select(pages[i, 0]);
                Assert.Equal(pages[i, 1], TestApp.UI(() => TestApp.Get<Label>(help, "heading").Text));
                string text = TestApp.UI(() => TestApp.Get<RichTextBox>(help, "text").Text);
                Assert.Matches("^[A-Z]", text);
                Assert.Contains("\n- ", text);
                Assert.DoesNotContain("<", text);
            }
            Assert.IsType<UnfinishedSectionControl>(Select("helpRootNode"));
        }

        [Fact]
        public void MusicAndMapPieceEditorsPopOutWithTheirMenusAndComeBackWhenClosed()
        {
            Load("popout");
            string[,] editors = { { "musicNode", "musicEditor", "musicToolStripMenuItem" }, { "mapPiecesNode", "mapPieceEditor", "mapPieceToolStripMenuItem" } };
            for (int i = 0; i < 2; i++)
            {
                Control editor = Field<Control>(editors[i, 1]);
                ToolStripMenuItem menu = Field<ToolStripMenuItem>(editors[i, 2]);
                Select(editors[i, 0]);
                TestApp.UI(() => TestApp.Get<Button>(Form, "button1").PerformClick());
                Form window = TestApp.UI(() => editor.FindForm());
                TestApp.UI(() =>
                {
                    Assert.NotSame(Form, window);
                    Assert.True(window.Visible);
                    Assert.Same(window, menu.Owner.FindForm());
                    Assert.DoesNotContain(menu, Field<MenuStrip>("menuStrip1").Items.Cast<ToolStripItem>());
                    Assert.Empty(Field<Panel>("panel2").Controls);
                });
                Select("titleNode");
                TestApp.UI(() =>
                {
                    ToolStrip popped = menu.Owner;
                    Assert.Same(window, popped.FindForm());
                    window.Close();
                    Assert.Null(editor.Parent);
                    Assert.Empty(popped.Items);
                });
                Assert.Same(editor, Select(editors[i, 0]));
                TestApp.UI(() => Assert.Same(Field<MenuStrip>("menuStrip1"), menu.Owner));
            }
        }
    }
}
