/*
 * Covers the title-screen editor, the hex editor, the pre-defined changes list, help pages,
 * popping editors out into their own windows, and a few helpers in Util and Serializable. Each
 * test selects a node of the main tree through Select and works on the control that node puts into
 * panel2. xUnit builds a new instance for every test. The fields capture the current project, ROM
 * and the tree's enabled state at construction, and Dispose restores them on the UI thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// Captured in the constructor, before the test opens any project.
        /// </summary>
        private readonly RomContainedFile oldRom = Form1.currentRom;
        /// <summary>
        /// Read on the UI thread because the tree belongs to the main window.
        /// </summary>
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
                // Returns null when the node puts nothing into panel2.
                return panel.Controls.Count > 0 ? panel.Controls[0] : null;
            });
        }

        [Fact]
        public void TitleScreenShowsItsMapAndAChangedColourSurvivesSaveReopenAndExport()
        {
            TestApp.NewProject(TestRom.Build(), "title");
            TitleScreenEditor title = (TitleScreenEditor)Select("titleNode");
            // The screen box draws the title at double size, so screen pixel (x, y) is read at
            // (2x, 2y).
            Color Pixel(int x, int y) => TestApp.UI(() => ((Bitmap)TestApp.Get<PictureBox>(title, "screenBox").Image).GetPixel(x * 2, y * 2));
            Assert.Equal(Color.FromArgb(248, 248, 248), Pixel(3, 3));
            Assert.Equal(Color.FromArgb(0, 0, 248), Pixel(9, 0));    // tile 2 flipped in x: colour 3 on the left
            Assert.Equal(Color.FromArgb(248, 0, 0), Pixel(14, 7));
            Assert.Equal(Color.FromArgb(0, 248, 0), TestApp.UI(() => ((Bitmap)TestApp.Get<PictureBox>(title, "treeBox").Image).GetPixel(20, 2)));

            TestApp.UI(() =>
            {
                // (35, 19) in 16-pixel palette cells is column 2 of row 1, colour 1×16+2 = 18. Its
                // two ROM bytes are at TitlePalettes + 36 and + 37.
                TestApp.Call(title, "paletteBox_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 2 * 16 + 3, 16 + 3, 0));
                // Sets green to 10. The displayed green is 10×8 = 80, while red stays at 248 from
                // its 5-bit value 0x1F.
                TestApp.Get<NumericUpDown[]>(title, "rgb")[1].Value = 10;
            });
            TestApp.UI(() => Form.SaveProject()); // File > Save project (TestApp.SaveProject finds two overloads)
            Assert.Equal(Color.FromArgb(248, 80, 0), Pixel(14, 7));

            TestApp.OpenProject(Path.Combine(TestApp.Dir, "title.som"));
            // Dropping the picture forces the reselected node to redraw from the reopened project.
            TestApp.UI(() => TestApp.Get<PictureBox>(title, "screenBox").Image = null);
            Select("titleNode");
            Assert.Equal(Color.FromArgb(248, 80, 0), Pixel(14, 7));
            byte[] rom = TestApp.ExportRom();
            // The colour is stored as 15-bit BGR, little-endian. Red 0x1F sits in bits 0 to 4 and
            // green 10 in bits 5 to 9.
            Assert.Equal(0x1F | 10 << 5, rom[TestRom.TitlePalettes + 36] | rom[TestRom.TitlePalettes + 37] << 8);
            // The neighbouring colour 19 is unchanged.
            Assert.Equal(0x7C00, rom[TestRom.TitlePalettes + 38] | rom[TestRom.TitlePalettes + 39] << 8);

            // An untouched title screen writes nothing.
            TestApp.NewProject(TestRom.Build(), "title2");
            // The byte is changed straight in the loaded ROM. It surviving the export proves the
            // untouched title editor wrote nothing over it.
            TestApp.UI(() => Form1.currentRom.data[TestRom.TitlePalettes + 36] = 0x55);
            Assert.Equal(0x55, TestApp.ExportRom()[TestRom.TitlePalettes + 36]);
        }

        [Fact]
        public void HexEditorGoesToAnOffsetAndATypedByteChangesTheRom()
        {
            TestApp.NewProject(TestRom.Build(), "hex");
            HexEditor hex = (HexEditor)Select("Hex Editor");
            TestApp.UI(() =>
            {
                // The offset is typed in hex.
                TestApp.Get<TextBox>(hex, "gotoBox").Text = "1B2201";
                TestApp.Get<Button>(hex, "gotoButton").PerformClick();
                Message m = new Message();
                // Typed keys go through ProcessCmdKey. Shift+A and 5 type A5; Right moves on;
                // numpad 7 types a further digit.
                foreach (Keys k in new[] { Keys.A | Keys.Shift, Keys.D5, Keys.Right, Keys.NumPad7 })
                    TestApp.Call(hex, "ProcessCmdKey", m, k);
                // The selection ends at 0x1B2203 after these keys.
                Assert.Equal(0x1B2203, TestApp.Get<int>(hex, "selected"));
                // The scroll bar counts 16-byte rows, so it sits on the row starting at 0x1B2200.
                Assert.Equal(0x1B2200 / 16, TestApp.Get<VScrollBar>(hex, "scroll").Value);

                TestApp.Get<TextBox>(hex, "gotoBox").Text = "400200";
                TestApp.Get<Button>(hex, "gotoButton").PerformClick();
                // 400200 is rejected and the selection stays where it was.
                Assert.Equal(0x1B2203, TestApp.Get<int>(hex, "selected"));
            });
            // Spins up to 50 reads of the messages, with no sleep, for the rejection text to
            // arrive.
            for (int i = 0; i < 50 && !TestApp.Messages().Contains("Not an offset in the ROM: 400200"); i++) { }
            // On failure the last 600 characters of the messages are shown.
            string all = TestApp.Messages(); Assert.True(all.Contains("Not an offset in the ROM: 400200"), all.Substring(Math.Max(0, all.Length - 600)));
            byte[] rom = TestApp.ExportRom();
            Assert.Equal(new byte[] { 0xA5, 0x02, 0x74 }, rom.Skip(0x1B2201).Take(3).ToArray());
        }

        [Fact]
        public void PatchesWriteTheirOnValuesWhenCheckedAndTheirOffValuesWhenCleared()
        {
            TestApp.NewProject(TestRom.Build(), "patches");
            Patches view = (Patches)Select("Pre-defined changes");
            ListView list = TestApp.Get<ListView>(view, "list");
            TestApp.UI(() =>
            {
                Assert.Equal(new[] { "Test change", "Mode 7 corners fix" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                Assert.StartsWith("Turns off the improved mode 7 corners", list.Items[1].SubItems[1].Text);
                list.Items[1].Checked = true;
                // Checking an item writes its on value into Form1.currentRom.data at once.
                Assert.Equal(0x08, Form1.currentRom.data[0x92A4]);
                list.Items[0].Checked = true;
                Assert.Equal(1, Form1.currentRom.data[0x1FF]);
                // Unchecking writes the off value back.
                list.Items[1].Checked = false;
                Assert.Equal(0x00, Form1.currentRom.data[0x92A4]);
            });

            // Loaded again on a ROM holding the test change: listed once, checked.
            TestApp.UI(() => Form.LoadMopsPatches());
            // Reloading reads the ROM. The test change is found already applied and listed
            // checked, while the cleared fix stays unchecked.
            TestApp.UI(() => Assert.Equal(new[] { true, false }, list.Items.Cast<ListViewItem>().Select(i => i.Checked).ToArray()));
        }

        [Fact]
        public void HelpNodesShowTheirPagesAndNodesWithoutAnEditorAPlainNotice()
        {
            TestApp.NewProject(TestRom.Build(), "help");
            string[,] pages = { { "8x8TileHelpNode", "8x8 Tiles" }, { "16x16TileHelpNode", "16x16 Tiles" }, { "doorsHelpNode", "Doors" },
                { "displaySettingsHelpNode", "Display Settings" }, { "eventsHelpNode", "Events" }, { "mapsHelpNode", "Maps" }, { "paletteSetHelpNode", "Palette Sets" } };
            for (int i = 0; i < pages.GetLength(0); i++)
            {
                HelpControl help = (HelpControl)Select(pages[i, 0]);
                Assert.Equal(pages[i, 1], TestApp.UI(() => TestApp.Get<Label>(help, "heading").Text));
                string text = TestApp.UI(() => TestApp.Get<RichTextBox>(help, "text").Text);
                // Each page must start with a capital letter and contain a "- " list line after a
                // line break. No '<' may be left, so no markup reaches the text.
                Assert.Matches("^[A-Z]", text);
                Assert.Contains("\n- ", text);
                Assert.DoesNotContain("<", text);
            }
            // The help root has no page and shows the generic unfinished-section control.
            Assert.IsType<UnfinishedSectionControl>(Select("helpRootNode"));
        }

        [Fact]
        public void MusicAndMapPieceEditorsPopOutWithTheirMenusAndComeBackWhenClosed()
        {
            TestApp.NewProject(TestRom.Build(), "popout");
            string[,] editors = { { "musicNode", "musicEditor", "musicToolStripMenuItem" }, { "mapPiecesNode", "mapPieceEditor", "mapPieceToolStripMenuItem" } };
            for (int i = 0; i < 2; i++)
            {
                Control editor = Field<Control>(editors[i, 1]);
                ToolStripMenuItem menu = Field<ToolStripMenuItem>(editors[i, 2]);
                Select(editors[i, 0]);
                // button1 moves the editor on screen into its own window and takes its menu along.
                TestApp.UI(() => TestApp.Get<Button>(Form, "button1").PerformClick());
                Form window = TestApp.UI(() => editor.FindForm());
                TestApp.UI(() =>
                {
                    Assert.NotSame(Form, window);
                    Assert.True(window.Visible);
                    // The editor's menu item now belongs to a tool strip in the new window and is
                    // gone from the main menu.
                    Assert.Same(window, menu.Owner.FindForm());
                    Assert.DoesNotContain(menu, Field<MenuStrip>("menuStrip1").Items.Cast<ToolStripItem>());
                    Assert.Empty(Field<Panel>("panel2").Controls);
                });
                // Selecting another node leaves the popped-out editor and its menu in their
                // window.
                Select("titleNode");
                TestApp.UI(() =>
                {
                    ToolStrip popped = menu.Owner;
                    Assert.Same(window, popped.FindForm());
                    window.Close();
                    // Closing the window detaches the editor and empties the popped tool strip.
                    Assert.Null(editor.Parent);
                    Assert.Empty(popped.Items);
                });
                // Reselecting the node shows the same editor instance again, and its menu returns
                // to the main menu strip.
                Assert.Same(editor, Select(editors[i, 0]));
                TestApp.UI(() => Assert.Same(Field<MenuStrip>("menuStrip1"), menu.Owner));
            }
        }

        [Fact]
        public void HelpersFindAStaticDeSerializeRotateIntoAnotherVariableAndCallTheFormFromAnotherThread()
        {
            Ralrator.menufont.Somfont font = new Ralrator.menufont.Somfont(2);
            font.setData(1, 2, 3, 1);
            // DeSerialize is private and static, so it is found and called through reflection.
            MethodInfo helper = typeof(Serializable<Ralrator.menufont.Somfont>).GetMethod("DeSerialize", BindingFlags.NonPublic | BindingFlags.Static);
            Ralrator.menufont.Somfont read = (Ralrator.menufont.Somfont)helper.Invoke(null, new object[] { font.Serialize() });
            Assert.Equal(1, read.getData()[1, 2, 3]);

            int source = 1, dest = 2;
            // With source 1 and dest 2 the call returns false and leaves source 2 and dest 5.
            Assert.False(Util.ByteRotate(ref source, ref dest, true, true));
            Assert.Equal(new[] { 2, 5 }, new[] { source, dest });
            source = 4;
            dest = 2;
            Util.ByteRotate(ref source, ref dest, false, false);
            Assert.Equal(new[] { 2, 1 }, new[] { source, dest });
            int same = 0x81;
            // Passing one variable as both arguments still works: 0x81 ends at 3 and the call
            // returns true.
            Assert.True(Util.ByteRotate(ref same, ref same, true, true));
            Assert.Equal(3, same);

            // Called from the test thread rather than the UI thread. StatusMessage must still be
            // dispatched to the form so the text reaches the messages.
            Util.CallFormMethod(Form, System.Windows.Threading.DispatcherPriority.Normal, "StatusMessage", new object[] { "queued from a worker" });
            Assert.Contains("queued from a worker", TestApp.Messages());
        }
    }
}
