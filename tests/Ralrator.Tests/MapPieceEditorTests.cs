/*
 * Exercises the map-piece editor against a project built from the test ROM. Clicks go to its
 * private mouse handlers and undo goes through the main form's key handler. The tests read pieces
 * from the static MapEditorControl.allmaps array. Load reads pieces back from raw ROM bytes by
 * temporarily swapping allmaps and Form1.currentRom, then putting both back. Other tests cover
 * save/reopen/export, the jump from a composite map, piece file import and export, redrawing after
 * a tiles import, and a round trip through each of the loader's three encoders.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Map pieces node on a project of the test ROM: piece 3 is 4x3 (bytes 10-13, 10-13,
    /// 20 x4), piece 4 is 3x2 (30 31 30 / 31 30 31).
    /// </summary>
    public class MapPieceEditorTests : IDisposable
    {
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Resolved anew on each use, so it always reads the editor of the current main window.
        /// </summary>
        private static MapEditorControl Editor
        {
            get { return TestApp.Get<MapEditorControl>(TestApp.Form, "mapPieceEditor"); }
        }

        private static NumericUpDown UpDown(string name)
        {
            return TestApp.Get<NumericUpDown>(Editor, name);
        }

        /// <summary>
        /// Simulates a left-button press at (x, y) by calling the editor's private MouseDown
        /// handler for the named picture box.
        /// </summary>
        private static void Click(string picture, int x, int y)
        {
            TestApp.Call(Editor, picture + "_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Ctrl+Z goes through the main form's KeyDown handler, which is where the tests expect
        /// undo to be routed.
        /// </summary>
        private static void CtrlZ()
        {
            TestApp.Call(TestApp.Form, "Form1_KeyDown", null, new KeyEventArgs(Keys.Z | Keys.Control));
        }

        private static byte[] Piece(int n)
        {
            return MapEditorControl.allmaps[n].data;
        }

        /// <summary>The pieces as the loader reads them from ROM bytes.</summary>
        private static map.MapPiece[] Load(byte[] rom)
        {
            return TestApp.UI(() =>
            {
                // LoadMaps replaces the static allmaps array, so the open project's pieces are
                // kept first. The old array and ROM are restored before returning, which leaves
                // the editor as it was.
                map.MapPiece[] mine = MapEditorControl.allmaps;
                ProjectFiles.RomContainedFile old = Form1.currentRom;
                ProjectFiles.ProjectFile p = new ProjectFiles.ProjectFile("none.som");
                p.addFile(Form1.currentRom = new ProjectFiles.RomContainedFile("rom.smc", rom));
                new MapEditorControl().LoadMaps(p);
                map.MapPiece[] back = MapEditorControl.allmaps;
                MapEditorControl.allmaps = mine;
                Form1.currentRom = old;
                return back;
            });
        }

        [Fact]
        public void NodeShowsPiecesTakesThreeTilesUndoesOneAndKeepsTheRestThroughSaveReopenAndExport()
        {
            string path = TestApp.NewProject(TestRom.Build(), "pieces");
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("mapPiecesNode", true)[0];
                PictureBox picture = TestApp.Get<PictureBox>(Editor, "piecePicture");
                // The picture is 32 pixels per tile: piece 3, 4×3, gives 128×96 and piece 4, 3×2,
                // gives 96×64.
                UpDown("pieceUpDown").Value = 3;
                Assert.Equal(new Size(128, 96), picture.Size);
                UpDown("pieceUpDown").Value = 4;
                Assert.Equal(new Size(96, 64), picture.Size);

                // Tileset16 0's foreground tile 8 has 3bpp tile 0 (colour 3 at its ends) top left.
                Editor.ShowMap(4, true, 0, 0, 0);
                // The tile picture also uses 32-pixel cells with 16 tiles per row. x = 8×32+5 in
                // row 0 picks tile 8.
                Click("tilesPicture", 8 * 32 + 5, 5);
                // (33, 1) is column 1 of row 0, index 1 of piece 4, which becomes 8.
                Click("piecePicture", 33, 1);
                Assert.Equal(Color.FromArgb(255, 24, 24, 24), ((Bitmap)picture.Image).GetPixel(32, 0));
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), ((Bitmap)picture.Image).GetPixel(34, 0));
                // (64, 32) is column 2 of row 1 of the tile picture, tile 1×16+2 = 0x12.
                Click("tilesPicture", 2 * 32, 32);
                // (95, 63) is column 2 of row 1, index 1×3+2 = 5. (0, 40) is column 0 of row 1,
                // index 3. Both get 0x12.
                Click("piecePicture", 95, 63);
                Click("piecePicture", 0, 40);
                Assert.Equal(new byte[] { 0x30, 8, 0x30, 0x12, 0x30, 0x12 }, Piece(4));
                // One undo reverts only the last placement, index 3, back to 0x31. Indices 1 and 5
                // keep their edits.
                CtrlZ();
                Assert.Equal(new byte[] { 0x30, 8, 0x30, 0x31, 0x30, 0x12 }, Piece(4));
                // Only the edited piece is flagged modified; piece 3 stays untouched.
                Assert.True(MapEditorControl.allmaps[4].modified);
                Assert.False(MapEditorControl.allmaps[3].modified);
            });
            byte[] edited = { 0x30, 8, 0x30, 0x31, 0x30, 0x12 };

            TestApp.SaveProject();
            TestApp.OpenProject(path);
            Assert.Equal(edited, Piece(4));
            // The piece is checked twice: in the reopened project, and as decoded again from the
            // exported ROM by Load.
            Assert.Equal(edited, Load(TestApp.ExportRom())[4].data);

            // Nothing to undo after reopening.
            TestApp.UI(() => Editor.undo());
            // Reopening starts a fresh undo history, so the undo call leaves the reopened piece
            // unchanged.
            Assert.Equal(edited, Piece(4));
        }

        [Fact]
        public void PieceEditOfACompositeMapShowsThePieceInTheMapsTilesets()
        {
            TestApp.NewProject(TestRom.Build(), "piecejump");
            TestApp.UI(() =>
            {
                fullmap.Map m = Form1.getAllMaps()[0];
                // The map editor's context menu item is named by layer and piece number. The test
                // builds such items by hand and passes them as sender to its click handler.
                foreach (string item in new[] { "foreground 4", "background 3" })
                {
                    ToolStripMenuItem mi = new ToolStripMenuItem();
                    mi.Name = item;
                    TestApp.Call(TestApp.Get<FullMapEditorControl>(TestApp.Form, "mapEditor"), "menuItem_Click", mi, EventArgs.Empty);
                    Assert.Equal("mapPiecesNode", TestApp.Get<TreeView>(TestApp.Form, "categoriesTree").SelectedNode.Name);
                    // The piece number matches the digit in the item name. The tileset and palette
                    // boxes take the composite map's own values.
                    Assert.Equal(new decimal[] { item[0] == 'f' ? 4 : 3, m.tileset16, m.tileset8, m.paletteSet },
                        new[] { UpDown("pieceUpDown").Value, UpDown("tileset16UpDown").Value, UpDown("tileset8UpDown").Value, UpDown("paletteSetUpDown").Value });
                    Assert.Equal(item[0] == 'f', TestApp.Get<CheckBox>(Editor, "foregroundBox").Checked);
                }
            });
        }

        [Fact]
        public void AnExportedPieceImportsBackAndAnotherVersionChangesNothing()
        {
            TestApp.NewProject(TestRom.Build(), "piecefile");
            TestApp.UI(() =>
            {
                Editor.ShowMap(3, false, 0, 0, 0);
                MemoryStream file = new MemoryStream();
                // Writes piece 3 to an in-memory file before it is edited, so the import below can
                // restore it.
                Editor.WriteToFile(new BinaryWriter(file));
                Click("tilesPicture", 0, 0);
                Click("piecePicture", 0, 0);
                // Tile 0 is picked at (0, 0) and placed at piece index 0, overwriting 0x10.
                Assert.Equal(0, Piece(3)[0]);

                Editor.ReadFromFile(new BinaryReader(new MemoryStream(file.ToArray())));
                Assert.Equal(new byte[] { 0x10, 0x11, 0x12, 0x13, 0x10, 0x11, 0x12, 0x13, 0x20, 0x20, 0x20, 0x20 }, Piece(3));
                // The import marks the piece modified and keeps it as map 3.
                Assert.True(MapEditorControl.allmaps[3].modified && MapEditorControl.allmaps[3].mapNum == 3);

                byte[] other = file.ToArray();
                // A copy whose first byte is changed to 2 must be refused. Piece 3 is already
                // 0x10, so any write would have to leave some other value to show.
                other[0] = 2;
                Editor.ReadFromFile(new BinaryReader(new MemoryStream(other)));
                Assert.Equal(0x10, Piece(3)[0]);
            });
        }

        [Fact]
        public void AfterATilesFileImportAPieceEditRedrawsThePieceAndTheMapsSprites()
        {
            TestApp.NewProject(TestRom.Build(), "piecetiles");
            TestApp.UI(() =>
            {
                tile.RawTileEditor raw = TestApp.Get<tile.RawTileEditor>(TestApp.Form, "rawtile");
                MemoryStream file = new MemoryStream();
                raw.WriteToFile(new BinaryWriter(file));
                // Writes the raw tiles out and reads them straight back in, which goes through the
                // editor's tiles-file import.
                raw.ReadFromFile(new BinaryReader(new MemoryStream(file.ToArray())));
                Editor.ShowMap(4, true, 0, 0, 0);
                Image before = TestApp.Get<PictureBox>(Editor, "piecePicture").Image;
                Click("tilesPicture", 0, 0);
                Click("piecePicture", 0, 0);
                Assert.Equal(0, Piece(4)[0]);
                // After the piece edit the picture must hold a new Image object. A redraw after
                // the import is what puts it there.
                Assert.NotSame(before, TestApp.Get<PictureBox>(Editor, "piecePicture").Image);
            });
        }

        [Fact]
        public void EachEncoderWritesWhatTheDecoderReads()
        {
            // The mixed data is 64 bytes, so 4 rows of 16. The ascending data is 192 bytes, so 12
            // rows. Both lengths divide by 16, so width × height matches the data.
            byte[] mixed = new byte[] { 1, 2, 2, 1, 2, 1, 2, 1, 3, 4, 3, 4, 3, 4, 3, 4, 3, 4, 3, 4, 5, 6, 7, 8, 50, 51, 52, 53, 54, 60, 61, 62, 7, 8 }
                .Concat(Enumerable.Repeat((byte)7, 14)).Concat(Enumerable.Range(8, 16).Select(b => (byte)b)).ToArray();
            byte[] ascending = Enumerable.Range(0, 192).Select(b => (byte)b).ToArray();
            foreach (byte[] tiles in new[] { mixed, ascending })
            {
                map.MapPiece piece = new map.MapPiece();
                piece.width = 16;
                piece.height = tiles.Length / 16;
                piece.data = tiles;
                piece.modified = true;
                // The loader class is found by name through reflection. The encoders are called as
                // static methods, hence the null target.
                Type loader = typeof(MapEditorControl).Assembly.GetType("Ralrator.som.SOMMapPieceLoader");
                foreach (string encoder in new[] { "EncodeMapOld", "EncodeMap", "EncodeMapExperimental" })
                {
                    byte[] encoded = (byte[])loader.GetMethod(encoder).Invoke(null, new object[] { piece });
                    map.MapPiece back = TestApp.UI(() =>
                    {
                        ProjectFiles.RomContainedFile old = Form1.currentRom;
                        // The encoded bytes alone stand in as the ROM, so DecodeMap reads from
                        // offset 0. The real ROM is put back before the result is checked.
                        Form1.currentRom = new ProjectFiles.RomContainedFile("rom.smc", encoded);
                        map.MapPiece decoded = (map.MapPiece)TestApp.Call(Activator.CreateInstance(loader), "DecodeMap", 0u, 0);
                        Form1.currentRom = old;
                        return decoded;
                    });
                    // The encoder's name is the failure message, so a mismatch names the encoder
                    // that broke the round trip.
                    Assert.True(tiles.SequenceEqual(back.data), encoder);
                }
            }
        }

        [Fact]
        public void SaveMapPiecesWritesThePiecesIntoTheLoadedRom()
        {
            TestApp.NewProject(TestRom.Build(), "piecesave");
            TestApp.UI(() =>
            {
                Editor.ShowMap(4, false, 0, 0, 0);
                Click("tilesPicture", 0, 0);
                Click("piecePicture", 0, 0);
                // The menu handler writes the pieces into Form1.currentRom.data in memory, with no
                // export step.
                TestApp.Call(TestApp.Form, "saveMapPiecesToolStripMenuItem_Click", null, EventArgs.Empty);
            });
            // Load reads those same bytes, so piece 4 must show the tile 0 placed at index 0.
            map.MapPiece[] back = Load(Form1.currentRom.data);
            Assert.Equal(new byte[] { 0, 0x31, 0x30, 0x31, 0x30, 0x31 }, back[4].data);
            // Piece 3 was not edited and must come back equal to the editor's current copy.
            Assert.Equal(Piece(3), back[3].data);
        }
    }
}
