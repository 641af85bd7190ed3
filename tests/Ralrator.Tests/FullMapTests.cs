/*
 * Tests the composite map editor on projects built from the test ROM. It covers the drawn map's
 * pixels and size, scrolling by bar, wheel and drag, and edits made through the property tree and
 * the right-click menu. It also checks that edits survive saving, reopening, ROM export, .sfm
 * streams and PNG. Show opens the node on map 0 and returns the form's editor, and Ctl finds a
 * property control by its path of tree texts. Load builds a second editor from exported bytes, so
 * ROM contents can be checked apart from the form's project.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Composite maps node on a project of the test ROM: map 0 is 8x42 tiles (pieces at 0,0
    /// and 5,40, one on layer 2), map 1 43x4 (a piece at 40,2).
    /// </summary>
    public class FullMapTests : IDisposable
    {
        public void Dispose()
        {
            TestApp.Reset();
        }

        private static T F<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        private static T G<T>(object o, string name)
        {
            return TestApp.Get<T>(o, name);
        }

        /// <summary>Opens the node; the editor.</summary>
        private static FullMapEditorControl Show(string project)
        {
            TestApp.NewProject(TestRom.Build(), project);
            return TestApp.UI(() =>
            {
                TreeView tree = F<TreeView>("categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("fullMapsNode", true)[0];
                // Map 0 is picked outright so every test starts from the same map.
                G<NumericUpDown>(F<object>("mapEditor"), "mapNumberUpDown").Value = 0;
                return F<FullMapEditorControl>("mapEditor");
            });
        }

        /// <summary>The control beside the node reached by these texts in the property tree.</summary>
        private static T Ctl<T>(FullMapEditorControl ed, params string[] path) where T : Control
        {
            // The walk starts below the tree's first root node; each text picks the first child
            // whose text matches it exactly.
            TreeNodeCollection nodes = G<TreeView>(ed, "customTreeView1").Nodes[0].Nodes;
            TreeNode n = null;
            foreach (string p in path)
            {
                n = nodes.Cast<TreeNode>().First(x => x.Text == p);
                nodes = n.Nodes;
            }
            // mappedControls ties a tree node to the controls shown beside it; the first one of
            // type T is returned.
            return G<Dictionary<TreeNode, List<Control>>>(G<object>(ed, "customTreeView1"), "mappedControls")[n].OfType<T>().First();
        }

        /// <summary>A pixel of the whole map drawn, as 0xRRGGBB.</summary>
        private static int Pixel(FullMapEditorControl ed, int x, int y)
        {
            // Alpha is masked off so colors compare as 0xRRGGBB; for example, opaque red
            // 0xFFFF0000 gives 0xFF0000.
            return G<Bitmap>(ed, "fullMap").GetPixel(x, y).ToArgb() & 0xFFFFFF;
        }

        private static MouseEventArgs At(int x, int y, MouseButtons b = MouseButtons.Left)
        {
            return new MouseEventArgs(b, 1, x, y, 0);
        }

        [Fact]
        public void MapsShowTheirPartsAndScrollByBarWheelAndDrag()
        {
            FullMapEditorControl ed = Show("fullmaps");
            TestApp.UI(() =>
            {
                // Tiles are 16 pixels square, so map 0's 8x42 tiles draw as 128x672.
                Assert.Equal(new Size(128, 672), G<Bitmap>(ed, "fullMap").Size);
                Assert.Equal(0x0000FF, Pixel(ed, 8, 8));                    // trigger 1 at 0,0
                Assert.Equal(0x201038, Pixel(ed, 16 + 5, 20));              // piece 1 in palette set 4 (background 0x00001F)
                Assert.Equal(0xFF0000, Pixel(ed, 8, 40));                   // tile 0x20 is a full collision
                Assert.Equal(0x480000, Pixel(ed, 6 * 16 + 2, 4 * 16 + 2));  // monster 0's sprite
                Assert.Equal(0xFFFFFF, Pixel(ed, 5 * 16, 40 * 16 + 8));     // a piece border
                Assert.Equal(0x00001F, Pixel(ed, 100, 100));

                // A piece edit redraws the shown map if it places the piece (3 = piece 1).
                Bitmap before = G<Bitmap>(ed, "fullMap");
                // The changed piece data comes first; piece 5 is not placed in map 0, so its
                // change must leave the very same bitmap object.
                MapEditorControl.allmaps[3].data[4] = 0x20;
                TestApp.Form.MapPieceChanged(5);
                Assert.Same(before, G<Bitmap>(ed, "fullMap"));
                TestApp.Form.MapPieceChanged(3);
                // Piece 1 is redrawn with the new tile 0x20, a full collision, so the pixel at
                // 8,24 turns red.
                Assert.Equal(0xFF0000, Pixel(ed, 8, 24));

                G<NumericUpDown>(ed, "mapNumberUpDown").Value = 1;
                // Map 1 is 43x4 tiles, which draws as 688x64 pixels.
                Assert.Equal(new Size(688, 64), G<Bitmap>(ed, "fullMap").Size);
                PictureBox pb = G<PictureBox>(ed, "pictureBox1");
                // The bar named somEditVScroll2 drives hscroll; after 20 steps, the shown image
                // must be the full map moved 20 pixels to the left.
                G<SomEditVScroll>(ed, "somEditVScroll2").StepDown(20);
                Assert.Equal(20, G<int>(ed, "hscroll"));
                Bitmap shown = (Bitmap)pb.Image;
                Assert.All(Enumerable.Range(0, shown.Width), x => Assert.Equal(Pixel(ed, x + 20, 8), shown.GetPixel(x, 8).ToArgb() & 0xFFFFFF));

                // The wheel in the lower left half scrolls sideways; WParam as 64-bit Windows gives it.
                Cursor.Position = pb.PointToScreen(new Point(10, pb.Height - 10));
                // 0x20A is WM_MOUSEWHEEL; the high 16 bits of WParam, 0xFF88, are a delta of -120,
                // one notch backward, and the low bits hold no keys. That notch must move hscroll
                // from 20 to 52, 32 pixels.
                Message m = Message.Create(TestApp.Form.Handle, 0x20A, new IntPtr(0xFF880000L), IntPtr.Zero);
                Assert.True(TestApp.Form.PreFilterMessage(ref m));
                Assert.Equal(52, G<int>(ed, "hscroll"));

                // Dragging from x 200 to 170 moves the map with the mouse, so hscroll rises by 30
                // to 82; a move after the button is up must change nothing.
                TestApp.Call(ed, "pictureBox1_MouseDown", pb, At(200, 10));
                ed.MapMouseMove(pb, At(170, 10));
                TestApp.Call(ed, "pictureBox1_MouseUp", pb, At(170, 10));
                ed.MapMouseMove(pb, At(100, 10));
                Assert.Equal(82, G<int>(ed, "hscroll"));
            });
        }

        [Fact]
        public void TreeEditsRedrawAndOutliveSaveReopenAndExport()
        {
            FullMapEditorControl ed = Show("fullmapedit");
            string path = Path.Combine(TestApp.Dir, "fullmapedit.som");
            TestApp.UI(() =>
            {
                Ctl<NumericUpDown>(ed, "8x8 Tileset: ").Value = 2;
                Ctl<ComboBox>(ed, "Has walk-on trigger: ").SelectedItem = "No";
                // Moving layer 1's piece 2 to row 10 is expected to leave map 0 12 tiles high, 192
                // pixels.
                Ctl<NumericUpDown>(ed, "Layer 1 map pieces:", "Background piece2", "Y: ").Value = 10;
                Assert.Equal(12 * 16, G<Bitmap>(ed, "fullMap").Height);
                TestApp.Call(Ctl<Button>(ed, "Map objects:"), "OnClick", EventArgs.Empty);
                Assert.Equal(0x280000, Pixel(ed, 16 + 2, 16 + 2));        // the new monster at 1,1
                // After these clicks on the object and trigger buttons, the map must hold the
                // object at 6,4, the new one at 1,1, and two triggers, as the checks after export
                // show.
                TestApp.Call(Ctl<Button>(ed, "Map objects:", "Object 1"), "OnClick", EventArgs.Empty);
                TestApp.Call(Ctl<Button>(ed, "Map triggers: ", "Trigger 2"), "OnClick", EventArgs.Empty);
                TestApp.Call(Ctl<Button>(ed, "Map triggers: "), "OnClick", EventArgs.Empty);
                Ctl<ComboBox>(ed, "Map triggers: ", "Trigger 2", "Trigger type: ").SelectedItem = TriggerTypeEnum.DOOR;
                // A door trigger's value is stored above 0x800, so value 0x123 must come back as
                // data 0x923.
                Ctl<NumericUpDown>(ed, "Map triggers: ", "Trigger 2", "Trigger value: ").Value = 0x123;
            });
            byte[] exported = TestApp.SaveReopenExport(path);

            FullMapEditorControl back = Load(exported);
            foreach (Map m in new[] { ed.allmaps[0], back.allmaps[0] })
            {
                // Each check runs both on the form's editor after reopening and on an editor
                // loaded from the exported ROM; the last checks cover fields that no edit touched.
                Assert.True(m.tileset8 == 2 && !m.hasWalkonEvent && ((PiecePlacement)m.bgpieces[1]).y == 10);
                Assert.Equal(new[] { "2 6,4", "0 1,1" }, m.objects.Cast<ObjectPlacement>().Select(o => o.ev + " " + o.x + "," + o.y));
                Assert.Equal(new[] { 1, 0x923 }, m.triggers.Cast<Trigger>().Select(t => (int)t.data));
                Assert.True(m.specialEventType == SpecialEventTileNumberEnum.TILE_BF && m.specialEvents[0].data == 3 && m.npcpal == 5 && m.displaySettingsIndex == 1 && m.flammieAvailable);
            }
            Assert.True(back.allmaps[1].hostile && back.allmaps[1].objects.Count == 1);
        }

        [Fact]
        public void TreeEditsKeepTheKindOfWhatTheyChange()
        {
            FullMapEditorControl ed = Show("fullmapkinds");
            TestApp.UI(() =>
            {
                // Object 1 is an NPC of graphic set 0x85, shown as 5.
                Ctl<NumericUpDown>(ed, "Map objects:", "Object 1", "Graphics Set: ").Value = 6;
                // Only the low part of the graphic set is shown and edited; 6 keeps the 0x80 bit,
                // giving 0x86.
                Assert.Equal(0x86, ((ObjectPlacement)ed.allmaps[0].objects[0]).graphicSet);

                // A new type starts at its lowest value, and the value box takes that type's range.
                Ctl<ComboBox>(ed, "Walk-on trigger type: ").SelectedItem = TriggerTypeEnum.SOMEDIT_RETURN_DOOR;
                NumericUpDown walkon = Ctl<NumericUpDown>(ed, "Walk-on trigger value: ");
                // SOMEDIT_RETURN_DOOR allows only value 0 and stores 0x1000; DOOR allows 0 to
                // 0x3FF and stores 0x800 for value 0.
                Assert.True(walkon.Maximum == 0 && walkon.Value == 0 && ed.allmaps[0].walkOnEvent.data == 0x1000);
                Ctl<ComboBox>(ed, "Map triggers: ", "Trigger 2", "Trigger type: ").SelectedItem = TriggerTypeEnum.DOOR;
                NumericUpDown trigger = Ctl<NumericUpDown>(ed, "Map triggers: ", "Trigger 2", "Trigger value: ");
                Assert.True(trigger.Maximum == 0x3FF && trigger.Value == 0 && ((Trigger)ed.allmaps[0].triggers[1]).data == 0x800);
            });
        }

        /// <summary>A new editor with the maps of ROM bytes.</summary>
        private static FullMapEditorControl Load(byte[] rom)
        {
            return TestApp.UI(() =>
            {
                // The new editor shares the form's display settings editor, door editor and tile
                // manager.
                FullMapEditorControl b = new FullMapEditorControl(F<DisplaySettingsEditor>("displaySettingsEditor"), F<DoorEditorControl>("doorEditor"));
                b.setTileManager(F<TileManager>("tileManager"));
                // Form1.currentRom is pointed at the exported ROM while loading and set back
                // afterwards, so the form's project stays current for later steps.
                RomContainedFile old = Form1.currentRom;
                ProjectFile p = TestApp.Rom(rom);
                Form1.currentRom = p.getRom();
                b.LoadFullMaps(p);
                Form1.currentRom = old;
                return b;
            });
        }

        [Fact]
        public void ExportClearsUnsetFlagsAndCountsEveryTriggerOfAMap()
        {
            FullMapEditorControl ed = Show("fullmapflags");
            // fixTriggers is private; it is set only for this export and cleared in finally even
            // when the export throws, because the same editor stays in use.
            FieldInfo fix = typeof(FullMapEditorControl).GetField("fixTriggers", BindingFlags.Instance | BindingFlags.NonPublic);
            byte[] exported;
            try
            {
                TestApp.UI(() =>
                {
                    Ctl<ComboBox>(ed, "Flammie available: ").SelectedItem = "No";
                    Ctl<ComboBox>(ed, "Special event location: ").SelectedItem = SpecialEventTileNumberEnum.TILE_BD;
                    fix.SetValue(ed, true);
                });
                exported = TestApp.ExportRom();
            }
            finally
            {
                fix.SetValue(ed, false);
            }
            Assert.False(Load(exported).allmaps[0].flammieAvailable);

            // The trigger count list is read by the code a jump at 47174 leads to: 2 triggers, the
            // walk-on trigger and 3 special events.
            Func<int, int> file = at => (exported[at] | exported[at + 1] << 8 | exported[at + 2] << 16) - 0xC00000 + 512;
            // The value after the byte at 47174 leads to a table; the pointer stored 57 bytes into
            // that table leads to the count byte.
            Assert.Equal(6, exported[file(file(47175) + 57)]);
        }

        [Fact]
        public void MapExportsToSfmAndBackAndToPng()
        {
            FullMapEditorControl ed = Show("fullmapfile");
            TestApp.UI(() =>
            {
                G<NumericUpDown>(ed, "mapNumberUpDown").Value = 1;
                // The map's serialized bytes from before any edit are the reference that reading
                // the file must restore.
                byte[] before = ed.allmaps[1].Serialize();
                MemoryStream ms = new MemoryStream();
                ed.WriteToFile(new BinaryWriter(ms));
                Ctl<NumericUpDown>(ed, "Layer 1 map pieces:", "Background piece1", "X: ").Value = 3;
                Ctl<NumericUpDown>(ed, "16x16 Tileset: ").Value = 1;
                // Reading the stream back must undo the X and tileset edits, mark the map
                // modified, and rebuild the tree and the drawing.
                ed.ReadFromFile(new BinaryReader(new MemoryStream(ms.ToArray())));
                Assert.Equal(before, ed.allmaps[1].Serialize());
                Assert.True(ed.allmaps[1].useLayer2Collision && ed.allmaps[1].modified);
                Assert.Equal("Background piece1", G<TreeView>(ed, "customTreeView1").Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Layer 1 map pieces:").Nodes[0].Text);
                Assert.Equal(688, G<Bitmap>(ed, "fullMap").Width);

                string png = Path.Combine(TestApp.Dir, "map1.png");
                // The saved PNG must have the map's size and the same colors as the drawn bitmap.
                ed.WriteToPng(png);
                using (Bitmap b = new Bitmap(png))
                {
                    Assert.Equal(new Size(688, 64), b.Size);
                    Assert.Equal(Pixel(ed, 650, 40), b.GetPixel(650, 40).ToArgb() & 0xFFFFFF);
                }
            });
        }

        /// <summary>The context menu shown: Mono keeps every tool strip in a list.</summary>
        private static ContextMenuStrip Menu()
        {
            // toolstrips is a private static list of weak references; Target is null for collected
            // strips, and OfType drops those along with strips that are not context menus.
            List<WeakReference> all = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The last visible context menu is taken to be the one just opened.
            return all.Select(w => w.Target).OfType<ContextMenuStrip>().Last(c => c.Visible);
        }

        [Fact]
        public void RightClickMenuJumpsToWhatItNames()
        {
            FullMapEditorControl ed = Show("fullmapjump");
            TestApp.UI(() =>
            {
                PictureBox pb = G<PictureBox>(ed, "pictureBox1");
                // Each jump first reselects the composite map node, since the previous jump left
                // another node selected. It then right-clicks the middle of tile x,y (x*16+8,
                // y*16+8) and clicks the first item whose text starts with 'item'.
                Func<int, int, string, string> jump = (x, y, item) =>
                {
                    TreeView tree = F<TreeView>("categoriesTree");
                    tree.SelectedNode = tree.Nodes.Find("fullMapsNode", true)[0];
                    ed.MapMouseClick(pb, At(x * 16 + 8, y * 16 + 8, MouseButtons.Right));
                    ContextMenuStrip menu = Menu();
                    menu.Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith(item)).PerformClick();
                    // The menu is closed so the next jump does not find it visible.
                    menu.Close();
                    return tree.SelectedNode.Name;
                };
                // The menu at tile 0,2 names tileset8 3, 16x16 tile 0x20, piece 3 and collision
                // type 2, and each of these items opens its own view.
                Assert.Equal("8x8Node", jump(0, 2, "Tileset8 3"));
                Assert.Equal(3m, G<NumericUpDown>(F<object>("tile8"), "tilesetUpDown").Value);
                Assert.Equal("16x16Node", jump(0, 2, "16x16 Layer1 Tile [x20]"));
                Assert.Equal(0x20, G<int>(F<object>("tile16"), "selectedTile"));
                Assert.Equal("mapPiecesNode", jump(0, 2, "Piece 3"));
                Assert.Equal("collisionNode", jump(0, 2, "Layer 1 Collision Type [x2]"));
                // Object and trigger items stay on the composite map node and select a property of
                // that object or trigger in the editor's tree.
                Assert.Equal("fullMapsNode", jump(6, 4, "Object 2"));
                Assert.Equal("Object 2", G<TreeView>(ed, "customTreeView1").SelectedNode.Parent.Text);
                Assert.Equal("fullMapsNode", jump(1, 0, "Trigger 2"));
                Assert.Equal("Trigger 2", G<TreeView>(ed, "customTreeView1").SelectedNode.Parent.Text);
            });
        }
    }
}
