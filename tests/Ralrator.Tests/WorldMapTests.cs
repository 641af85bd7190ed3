/*
 * Exercises the world map editors on a project built from TestRom.Build, whose map has tile 1 in
 * cells 0 and 129 and tile 0 everywhere else. The three colour constants are the ROM's SNES
 * colours scaled to 8 bits, so a pixel read from a picture box shows which tile, colour and
 * palette was drawn. Most tests open the project through Open, select a tree node, send mouse
 * events to picture boxes by name and then check WorldMap.current. The last test saves, reopens
 * and exports the project instead.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    public class WorldMapTests : IDisposable
    {
        /// <summary>
        /// A 5-bit SNES channel of 31 becomes 31 × 8 = 248, so 0x03E0 is Green, 0x7C00 is Blue and
        /// 0x7FFF is White.
        /// </summary>
        private static readonly int Green = Color.FromArgb(0, 248, 0).ToArgb(), Blue = Color.FromArgb(0, 0, 248).ToArgb(),
            White = Color.FromArgb(248, 248, 248).ToArgb();

        /// <summary>Leaves the window as the other tests expect it: no project, no node, the tree off.</summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        private static T Editor<T>(string field)
        {
            return TestApp.Get<T>(TestApp.Form, field);
        }

        /// <summary>
        /// The form's static project and ROM are set before LoadWorldMap, all on the UI thread.
        /// </summary>
        private static ProjectFile Open(ProjectFile p)
        {
            TestApp.UI(() =>
            {
                Form1.currentProject = p;
                Form1.currentRom = p.getRom();
                Editor<WorldMapEditorControl>("worldMapEditor").LoadWorldMap(p);
            });
            return p;
        }

        private static ProjectFile NewProject(byte[] rom)
        {
            ProjectFile p = new ProjectFile(Path.Combine(TestApp.Dir, "worldmap.som"));
            p.addFile(new RomContainedFile("rom.smc", rom));
            return Open(p);
        }

        private static void Select(string node)
        {
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
                // Clearing first turns a reselection of the node already selected into a real
                // change, so the form reacts to it again.
                tree.SelectedNode = null;
                tree.SelectedNode = tree.Nodes.Find(node, true)[0];
            });
        }

        /// <summary>
        /// With move set, the event is a mouse move with the left button held, which paints like a
        /// drag.
        /// </summary>
        private static void Click(object editor, string box, int x, int y, bool move = false)
        {
            TestApp.UI(() => TestApp.Call(TestApp.Get<PictureBox>(editor, box), move ? "OnMouseMove" : "OnMouseDown",
                new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)));
        }

        /// <summary>
        /// Returned through ToArgb so it compares with the int colour constants.
        /// </summary>
        private static int Pixel(object editor, string box, int x, int y)
        {
            return TestApp.UI(() => ((Bitmap)TestApp.Get<PictureBox>(editor, box).Image).GetPixel(x, y).ToArgb());
        }

        /// <summary>
        /// Read anew on each use, so a test sees a map that a load has replaced.
        /// </summary>
        private static WorldMap Map
        {
            get { return WorldMap.current; }
        }

        [Fact]
        public void MapNodeDrawsTheMapAClickAndADragPutTheChosenTileAndCtrlZTakesThemBack()
        {
            NewProject(TestRom.Build());
            WorldMapEditorControl ed = Editor<WorldMapEditorControl>("worldMapEditor");
            Select("worldMapMapNode");
            // The map is drawn at 8 pixels a cell: (0, 0) is the blue frame of tile 1 in cell 0,
            // (8, 0) is cell 1's green tile 0, and (12, 12) is the white centre of cell 129, row 1
            // column 1 at 128 cells a row.
            Assert.Equal(Blue, Pixel(ed, "mapBox", 0, 0));
            Assert.Equal(Green, Pixel(ed, "mapBox", 8, 0));
            Assert.Equal(White, Pixel(ed, "mapBox", 12, 12));

            // Tiles in tilesBox are 16 pixels wide, so x 21 picks tile 1.
            Click(ed, "tilesBox", 16 + 5, 5);
            // A press on cell 2 and a move onto cell 3 both put tile 1.
            Click(ed, "mapBox", 2 * 8 + 1, 1);
            Click(ed, "mapBox", 3 * 8 + 1, 1, true);
            Assert.Equal(new byte[] { 1, 0, 1, 1 }, new[] { Map.map[0], Map.map[1], Map.map[2], Map.map[3] });
            Assert.Equal(Blue, Pixel(ed, "mapBox", 3 * 8, 0));
            Assert.True(Map.modified);

            // One Ctrl+Z undoes both cells, so the press and the drag form a single undo step.
            TestApp.UI(() => TestApp.Call(TestApp.Form, "Form1_KeyDown", TestApp.Form, new KeyEventArgs(Keys.Control | Keys.Z)));
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, new[] { Map.map[0], Map.map[1], Map.map[2], Map.map[3] });
            Assert.Equal(Green, Pixel(ed, "mapBox", 3 * 8, 0));
        }

        [Fact]
        public void TileNodePaintsAPixelAndSetsThePaletteAndTheShownMapRedraws()
        {
            NewProject(TestRom.Build());
            Select("worldMapMapNode");
            WorldMapTileEditor ed = Editor<WorldMapTileEditor>("worldMapTileEditor");
            // Drawn on demand because the tile editor's node was not selected; tile 0 is selected
            // and shows green at (30, 30).
            TestApp.UI(() => { ed.DrawTiles(); ed.updateSelection(); });
            Assert.Equal(Green, Pixel(ed, "tileBox", 30, 30));

            Click(ed, "tilesBox", 16 + 5, 5);
            // Tile 1's centre is colour 3, which is white.
            Assert.Equal(White, Pixel(ed, "tileBox", 30, 30));
            // Colour swatches are 24 pixels wide, so x 53 picks colour 2.
            Click(ed, "colorsBox", 2 * 24 + 5, 5);
            Click(ed, "tileBox", 30, 30);
            // (30, 30) is pixel row 1, column 1, index 9, and the map redraws cell 0 with that
            // pixel in blue.
            Assert.Equal(2, Map.tiles[1].data[9]);
            Assert.Equal(Blue, Pixel(Editor<WorldMapEditorControl>("worldMapEditor"), "mapBox", 1, 1));

            TestApp.UI(() => TestApp.Get<NumericUpDown>(ed, "paletteUpDown").Value = 0);
            Assert.Equal(0, Map.tilePalettes[1]);
            // Tile 1 now uses palette 0, which sets no colour 2, so the pixel is black; the mask
            // drops alpha.
            Assert.Equal(0, Pixel(Editor<WorldMapEditorControl>("worldMapEditor"), "mapBox", 1, 1) & 0xFFFFFF);
            Assert.True(Map.modified);
        }

        [Fact]
        public void PaletteNodeShowsAColourAsSnesValuesAndChangesIt()
        {
            NewProject(TestRom.Build());
            Select("worldMapPalettesNode");
            WorldMapPaletteEditor ed = Editor<WorldMapPaletteEditor>("worldMapPaletteEditor");
            // Rows are palettes and swatches are 20 pixels, so (50, 30) is palette 1 colour 2,
            // which is blue.
            Assert.Equal(Blue, Pixel(ed, "palettesBox", 2 * 20 + 10, 20 + 10));
            // Colour 3 is white, 31 in each SNES channel.
            Click(ed, "palettesBox", 3 * 20 + 10, 20 + 10);
            NumericUpDown[] rgb = TestApp.Get<NumericUpDown[]>(ed, "rgbUpDowns");
            Assert.Equal(31, TestApp.UI(() => rgb[0].Value));

            TestApp.UI(() => rgb[0].Value = 4);
            // Red 4 is stored as 32 in [colour, channel], and green keeps 248.
            Assert.Equal(32, Map.palettes[1].data[3, 0]);
            Assert.Equal(248, Map.palettes[1].data[3, 1]);
            Assert.Equal(Color.FromArgb(32, 248, 248).ToArgb(), Pixel(ed, "palettesBox", 3 * 20 + 10, 20 + 10));
            Assert.True(Map.modified);
        }

        [Fact]
        public void LandableButtonShowsTheChosenTileAndAClickTogglesIt()
        {
            NewProject(TestRom.Build());
            Select("worldMapMapNode");
            WorldMapEditorControl map = Editor<WorldMapEditorControl>("worldMapEditor");
            // Picks tile 1 on the map node; the button then opens the landable node with that
            // tile.
            Click(map, "tilesBox", 16 + 5, 5);
            TestApp.UI(() => TestApp.Get<Button>(map, "landableButton").PerformClick());
            WorldMapLandableEditor ed = Editor<WorldMapLandableEditor>("landableEditor");
            Assert.Equal("landableNode", TestApp.UI(() => TestApp.Get<TreeView>(TestApp.Form, "categoriesTree").SelectedNode.Name));
            Assert.StartsWith("Tile 1: not landable", TestApp.UI(() => TestApp.Get<Label>(ed, "tileLabel").Text));
            // Tiles are 24 pixels wide here, and a lime pixel marks a landable tile: tile 0 is
            // landable, tile 1 is not.
            Assert.Equal(Color.Lime.ToArgb(), Pixel(ed, "tilesBox", 3, 12));
            Assert.NotEqual(Color.Lime.ToArgb(), Pixel(ed, "tilesBox", 24 + 3, 12));

            // Each click toggles a tile: tile 1 on, then tile 0 off.
            Click(ed, "tilesBox", 24 + 12, 12);
            Assert.True(Map.landable[1]);
            Assert.Equal(Color.Lime.ToArgb(), Pixel(ed, "tilesBox", 24 + 3, 12));
            Click(ed, "tilesBox", 12, 12);
            Assert.False(Map.landable[0]);
            Assert.True(Map.modified);
        }

        [Fact]
        public void AnExportedS_wFileBringsTheMapBackAPngShowsItAndABadFileIsRefused()
        {
            NewProject(TestRom.Build());
            WorldMapEditorControl ed = Editor<WorldMapEditorControl>("worldMapEditor");
            string path = Path.Combine(TestApp.Dir, "map.s_w");
            // Exports an .s_w file, then spoils a map cell and a tile pixel so the import can be
            // seen restoring them.
            TestApp.UI(() => { using (BinaryWriter w = new BinaryWriter(File.Create(path))) ed.WriteToFile(w); });
            Map.map[0] = 0;
            Map.tiles[1].data[0] = 0;
            TestApp.UI(() => { using (BinaryReader r = new BinaryReader(File.OpenRead(path))) ed.ReadFromFile(r); });
            Assert.Equal(1, Map.map[0]);
            // Pixel 0 of tile 1 is frame colour 2.
            Assert.Equal(2, Map.tiles[1].data[0]);
            Assert.True(Map.modified);

            string png = Path.Combine(TestApp.Dir, "map.png");
            TestApp.UI(() => ed.WriteToPng(png));
            using (Bitmap b = new Bitmap(png))
            {
                // 128 cells of 8 pixels make 1024 pixels a side, with the same three pixels as on
                // screen.
                Assert.Equal(new Size(1024, 1024), b.Size);
                Assert.Equal(Blue, b.GetPixel(0, 0).ToArgb());
                Assert.Equal(Green, b.GetPixel(8, 0).ToArgb());
                Assert.Equal(White, b.GetPixel(12, 12).ToArgb());
            }

            byte[] bad = File.ReadAllBytes(path);
            // A changed first byte makes the file refused; Map stays the same object, so nothing
            // was loaded.
            bad[0] = 2;
            WorldMap before = Map;
            TestApp.UI(() => ed.ReadFromFile(new BinaryReader(new MemoryStream(bad))));
            Assert.Same(before, Map);
            Assert.Contains("Not a world map file.", TestApp.Messages());
        }

        [Fact]
        public void EditsSurviveSaveAndReopenAndReachTheExportedRomAndAnUnmodifiedMapIsNotSaved()
        {
            string path = TestApp.NewProject(TestRom.Build(), "worldmap");
            // Nothing has changed yet, so the save stores no worldmap file.
            TestApp.SaveProject();
            Assert.Null(Form1.currentProject.getFile("worldmap"));

            Map.map[5] = 1;
            Map.tiles[0].data[3] = 4;
            Map.palettes[0].data[1, 2] = 64;
            Map.tilePalettes[0] = 1;
            Map.landable[1] = true;
            // The fields are set directly, so setModified marks the map and the next save includes
            // it.
            Map.setModified(null);
            TestApp.SaveProject();
            TestApp.OpenProject(path);
            // The map read back from the saved project still counts as modified.
            Assert.True(Map.modified);
            byte[] rom = TestApp.ExportRom();

            // The reopened map and one decoded from the exported ROM must both hold the edits and
            // the untouched ROM values: cell 0, green 248 of palette 0 colour 1, tile 1's palette
            // 1 and tile 0's landable flag.
            foreach (WorldMap m in new[] { Map, WorldMap.LoadFromRom(new RomContainedFile("rom.smc", rom)) })
            {
                Assert.Equal(1, m.map[5]);
                Assert.Equal(1, m.map[0]);
                Assert.Equal(4, m.tiles[0].data[3]);
                Assert.Equal(64, m.palettes[0].data[1, 2]);
                Assert.Equal(248, m.palettes[0].data[1, 1]);
                Assert.Equal(new byte[] { 1, 1 }, new[] { m.tilePalettes[0], m.tilePalettes[1] });
                Assert.True(m.landable[0] && m.landable[1]);
            }
        }
    }
}
