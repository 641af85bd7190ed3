/*
 * Drives the tile editors of the main form on a project built from TestRom.Build, reaching private
 * fields and handlers by name through TestApp.Get and TestApp.Call, with most steps run inside
 * TestApp.UI. Expected colours follow from the ROM's grey palettes, so a pixel read from an
 * editor's bitmap shows which tile, palette and colour were chosen. A test selects a tree node or
 * calls a form jump, works the controls, then checks the TileManager. The save test reopens the
 * saved project and then a project of the exported ROM, and runs CheckEdits on both.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralrator.tile;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Raw tiles, Tileset palettes, 8x8 and 16x16 nodes on a project of the test ROM, whose
    /// palette 0 is a grey ramp (colour c is c*8 in each channel) and palette 1 continues it from
    /// 120.
    /// </summary>
    public class TileEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after each test; resetting TestApp keeps one test's project and
        /// selection out of the next.
        /// </summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Reads the form member with this name through TestApp.Get, as type T.
        /// </summary>
        private static T F<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        /// <summary>
        /// The same lookup on any object, used for the controls inside an editor.
        /// </summary>
        private static T G<T>(object o, string name)
        {
            return TestApp.Get<T>(o, name);
        }

        /// <summary>
        /// A single left-button click at (x, y), passed to mouse handlers that are invoked by name.
        /// </summary>
        private static MouseEventArgs At(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>
        /// Colour c of the ROM's grey ramp; for example Grey(12) is (96, 96, 96), and palette 1's
        /// colour 0 is Grey(15) because that palette begins at 120.
        /// </summary>
        private static Color Grey(int c)
        {
            return Color.FromArgb(c * 8, c * 8, c * 8);
        }

        /// <summary>
        /// Reads one pixel of a picture box's bitmap and rebuilds it from R, G and B, so alpha is
        /// 255 and the result compares equal to Grey or Color.FromArgb of the same channels.
        /// </summary>
        private static Color Pixel(object editor, string picture, int x, int y)
        {
            Color c = ((Bitmap)G<PictureBox>(editor, picture).Image).GetPixel(x, y);
            return Color.FromArgb(c.R, c.G, c.B);
        }

        /// <summary>
        /// Finds the node by name at any depth; indexing [0] throws if no node has that name, which
        /// fails the test.
        /// </summary>
        private static void Select(string node)
        {
            TreeView tree = F<TreeView>("categoriesTree");
            tree.SelectedNode = tree.Nodes.Find(node, true)[0];
        }

        private static string SelectedNode()
        {
            return F<TreeView>("categoriesTree").SelectedNode.Name;
        }

        /// <summary>
        /// Collects what an editor's WriteToFile writes into a byte array, so the import test can
        /// feed it back through a MemoryStream.
        /// </summary>
        private static byte[] Export(Action<BinaryWriter> write)
        {
            MemoryStream ms = new MemoryStream();
            write(new BinaryWriter(ms));
            return ms.ToArray();
        }

        [Fact]
        public void ScrollBarClampsStepsDragsToItsGranularityAndCallsBackItsSide()
        {
            TestApp.UI(() =>
            {
                SomEditVScroll s = new SomEditVScroll();
                s.Size = new Size(8, 100);
                Recorder r = new Recorder();
                s.setScrollable(r);
                // With 1000 total and 100 viewable, the value ranges from 0 to 900.
                s.setTotalHeight(1000);
                s.setViewableHeight(100);
                s.setGranularity(32);
                // With granularity 32, a step moves 32 until setScrollAmount sets the step; the
                // next step then goes from 32 to 48 and is not rounded to a multiple of 32.
                s.StepDown();
                Assert.Equal("v32", r.last);
                s.setScrollAmount(16);
                s.StepDown();
                Assert.Equal("v48", r.last);
                // Steps clamp: 5000 down stops at 900, and 5000 up stops at 0.
                s.StepDown(5000);
                Assert.Equal("v900", r.last);
                s.StepUp(5000);
                s.StepUp();
                // The count is still 4, so the step up from 0 made no callback because the value
                // could not move.
                Assert.Equal("v0 4", r.last + " " + r.calls);
                s.setValue(0);
                // setValue(0) raises the count to 5 although the value is already 0, so setting a
                // value calls back even when it does not change.
                Assert.Equal(5, r.calls);

                // The thumb is 10 of the 100 pixels; dragged to 45 it stands for 450, kept at a
                // multiple of 32. A click below the thumb pages down by the viewable size.
                TestApp.Call(s, "OnMouseDown", At(0, 2));
                // The press at 2 lands on the thumb, which covers 0 to 10 while the value is 0.
                TestApp.Call(s, "OnMouseMove", At(0, 47));
                TestApp.Call(s, "OnMouseUp", At(0, 47));
                // 448 is 14 × 32, the largest multiple of 32 not over 450.
                Assert.Equal("v448", r.last);
                // At 448 the thumb covers about 45 to 55, so 90 lies below it and paging by 100
                // gives 548.
                TestApp.Call(s, "OnMouseDown", At(0, 90));
                Assert.Equal("v548", r.last);

                // Horizontal mode keeps the value and sends callbacks to hScrollChanged; a step of
                // 8 up gives 540.
                s.setHorizontal(true);
                s.StepUp(8);
                Assert.Equal("h540", r.last);
            });
        }

        [Fact]
        public void RawTilesNodeShowsTwoTilesAndOkStoresAPaintedPixel()
        {
            TestApp.NewProject(TestRom.Build(), "rawtiles");
            TestApp.UI(() =>
            {
                Select("rawTilesNode");
                TileManager tm = F<TileManager>("tileManager");
                RawTileEditor raw = F<RawTileEditor>("rawtile");
                SingleTileControl single = G<SingleTileControl>(raw, "singleTileControl1");
                // Raw tiles are drawn at twice their size, 16 pixels apart, so (6, 6) is inside
                // tile 0, which the test ROM fills with colour 1.
                raw.ShowRaw4BPPTile(0, 0, 0);
                Assert.Equal(Grey(1), Pixel(raw, "pictureBox3", 6, 6));
                // x 20 falls in the second 16-pixel column, so the release selects tile 1 and
                // loads it into the single-tile control.
                TestApp.Call(raw, "pictureBox3_MouseUp", null, At(20, 4));
                // The control holds tile 1's data and not tile 0's, which shows the click chose
                // the tile by column.
                Assert.Equal(tm.get4BPPTile(1).data, single.getTile().data);
                Assert.NotEqual(tm.get4BPPTile(0).data, single.getTile().data);

                // Colour 12 is the fifth swatch of the second row; pixel (1, 2) stays in the
                // editor until Ok.
                TestApp.Call(G<PaletteControl>(raw, "paletteControl1"), "OnMouseDown", At(4 * 20 + 5, 25));
                // (40, 80) hits pixel (1, 2) of the enlarged tile, index 2 × 8 + 1 = 17 in the
                // row-major data.
                TestApp.Call(single, "OnMouseDown", At(40, 80));
                Assert.Equal(12, single.getTile().data[17]);
                // The TileManager's tile keeps its old colour 4 until Ok copies the edit back.
                Assert.Equal(4, tm.get4BPPTile(1).data[17]);
                G<Button>(raw, "button1").PerformClick();
                Assert.Equal(12, tm.get4BPPTile(1).data[17]);
                Assert.True(tm.tilesModified);
                // Pixel (1, 2) of tile 1 is drawn at (16 + 1 × 2, 2 × 2) = (18, 4).
                Assert.Equal(Grey(12), Pixel(raw, "pictureBox3", 16 + 2, 4));

                // A colour edited here is drawn and saved with the palettes.
                tm.palettesModified = false;
                // The flag was cleared first so this assert shows that this edit set it; rgb[2] is
                // blue, so colour 12, grey 96, becomes (96, 96, 0).
                TestApp.Get<NumericUpDown[]>(G<PaletteControl>(raw, "paletteControl1"), "rgb")[2].Value = 0;
                Assert.Equal(Color.FromArgb(96, 96, 0), Pixel(raw, "pictureBox3", 16 + 2, 4));
                Assert.True(tm.palettesModified);

                // One step scrolls one 16-pixel row of tiles.
                G<SomEditVScroll>(raw, "somEditVScroll1").StepDown();
                Assert.Equal(16, G<int>(raw, "raw_vscroll"));

                // The animated set's bar ends at its own last row; a click past its last tile
                // selects that tile and shows it, so Ok writes it back unchanged.
                raw.ShowRawAnimatedTile(0, 0, 0);
                // Stepping far down clamps at the set's end; the expected value is the animated
                // tile count plus one row, less the picture height, rounded down to a whole
                // 16-pixel row.
                G<SomEditVScroll>(raw, "somEditVScroll1").StepDown(5000);
                int h = G<PictureBox>(raw, "pictureBox3").Height;
                Assert.Equal((tm.numAnimatedTiles() + 16 - h) / 16 * 16, G<int>(raw, "raw_vscroll"));
                // x 250 is column 15, the last of 16, and h - 4 is the bottom row, past the set's
                // last tile.
                TestApp.Call(raw, "pictureBox3_MouseUp", null, At(250, h - 4));
                // Cloned so the later comparison is against the data as it was before Ok.
                byte[] last = (byte[])tm.getAnimatedTile(tm.numAnimatedTiles() - 1).data.Clone();
                Assert.NotEqual(tm.getAnimatedTile(0).data, last);
                Assert.Equal(last, single.getTile().data);
                G<Button>(raw, "button1").PerformClick();
                Assert.Equal(last, tm.getAnimatedTile(tm.numAnimatedTiles() - 1).data);
            });
        }

        [Fact]
        public void PalettesNodeShowsTwoSetsAndAColourEditIsDrawnAndMarked()
        {
            TestApp.NewProject(TestRom.Build(), "palettes");
            TestApp.UI(() =>
            {
                Select("tilesetPalettesNode");
                TileManager tm = F<TileManager>("tileManager");
                TilesetPaletteEditor ed = F<TilesetPaletteEditor>("tilesetpal");
                // Swatches are 20 pixels wide with one row per palette: (25, 5) is palette 0
                // colour 1, and (5, 25) is palette 1 colour 0, which is 120, or Grey(15).
                ed.showPaletteSet(0);
                Assert.Equal(Grey(1), Pixel(ed, "palettePicture", 25, 5));
                Assert.Equal(Grey(15), Pixel(ed, "palettePicture", 5, 25));
                // Set 1's palette 0 colour 1 is black, so changing the set redraws from other
                // data.
                G<NumericUpDown>(ed, "setUpDown").Value = 1;
                Assert.Equal(Grey(0), Pixel(ed, "palettePicture", 25, 5));
                G<NumericUpDown>(ed, "setUpDown").Value = 0;

                // (45, 25) picks palette 1 colour 2, grey 136, whose green in SNES units is 136 /
                // 8 = 17.
                TestApp.Call(ed, "palettePicture_MouseDown", null, At(2 * 20 + 5, 25));
                NumericUpDown[] rgb = G<NumericUpDown[]>(ed, "rgb");
                Assert.Equal(17, (int)rgb[1].Value);
                // Red 31 is stored as 31 × 8 = 248 in the palette's [colour, channel] data.
                rgb[0].Value = 31;
                Assert.Equal(248, tm.getPalette(1).data[2, 0]);
                Assert.True(tm.palettesModified);
                Assert.Equal(Color.FromArgb(248, 136, 136), Pixel(ed, "palettePicture", 45, 25));
            });
        }

        [Fact]
        public void Tileset8NodeShowsTwoTilesetsAndEditsASlotsRawTileDepthAndHalf()
        {
            TestApp.NewProject(TestRom.Build(), "tileset8");
            TestApp.UI(() =>
            {
                Select("8x8Node");
                TileManager tm = F<TileManager>("tileManager");
                Tileset8Editor ed = F<Tileset8Editor>("tile8");
                // Tileset 0's first slot shows colour 1 at (4, 4); tileset 1's first slot is
                // black.
                ed.ShowTile(0, 0, 0, 0);
                Assert.Equal(Grey(1), Pixel(ed, "tilesPicture", 4, 4));
                ed.ShowTileset(1, 0);
                Assert.Equal(Grey(0), Pixel(ed, "tilesPicture", 4, 4));
                // Showing a tileset does not mark it modified.
                Assert.False(tm.getTileset8(1).modified);

                // (2, 2) selects slot 0 of tileset 1, which refers to raw tile 5.
                TestApp.Call(ed, "tilesPicture_MouseDown", null, At(2, 2));
                Assert.Equal(5, (int)G<NumericUpDown>(ed, "rawUpDown").Value);
                // Setting the raw index writes through to the slot, marks the tileset modified and
                // redraws the slot with raw tile 0's colour 1.
                G<NumericUpDown>(ed, "rawUpDown").Value = 0;
                Assert.Equal(0, tm.getTileset8(1).getTile(0).tileIndex);
                Assert.True(tm.getTileset8(1).modified);
                Assert.Equal(Grey(1), Pixel(ed, "tilesPicture", 4, 4));

                // 3bpp tile 0 has colour 3 at its left edge; with b1 it takes colour 11.
                G<RadioButton>(ed, "bpp3Radio").Checked = true;
                G<CheckBox>(ed, "b1CheckBox").Checked = true;
                Assert.Equal(3, tm.getTileset8(1).getTile(0).getBpp());
                Assert.Equal(Grey(11), Pixel(ed, "tilePicture", 2, 20));
            });
        }

        [Fact]
        public void Tileset16NodeShowsTwoTilesetsAndEditsAPartsSlotPaletteAndFlags()
        {
            TestApp.NewProject(TestRom.Build(), "tileset16");
            TestApp.UI(() =>
            {
                Select("16x16Node");
                TileManager tm = F<TileManager>("tileManager");
                Tileset16Editor ed = F<Tileset16Editor>("tile16");
                // Part 0 of tileset16 1's tile 0 takes its slot from TestRom.Tileset16Set1Tile(0)
                // and is flipped horizontally.
                ed.ShowTileset(1, 0, 0);
                TestApp.Call(ed, "tilesPicture_MouseDown", null, At(2, 2));
                Assert.Equal(TestRom.Tileset16Set1Tile(0), (int)G<NumericUpDown[]>(ed, "slotUpDowns")[0].Value);
                Assert.True(G<CheckBox[]>(ed, "hflipBoxes")[0].Checked);

                // Tile 196 of tileset16 0 starts with slot 0 (colour 1) in palette 4, which is
                // black; the second page starts with it.
                ed.ShowTileset(0, 0, 0);
                // Twelve steps scroll twelve rows of 16 tiles; at 32 pixels a tile, x 130 is
                // column 4, so the click selects 12 × 16 + 4 = 196.
                G<SomEditVScroll>(ed, "scroll").StepDown(12);
                TestApp.Call(ed, "tilesPicture_MouseDown", null, At(130, 2));
                Assert.Equal("Tile 196", G<Label>(ed, "selectedLabel").Text);
                Assert.Equal(0, (int)G<NumericUpDown[]>(ed, "slotUpDowns")[0].Value);
                Assert.Equal(Grey(0), Pixel(ed, "tilesPicture", 132, 4));
                // Palette 0 and a vertical flip are written into part 0 of tile 196, which marks
                // tileset16 0 modified and redraws the part with colour 1.
                G<NumericUpDown[]>(ed, "paletteUpDowns")[0].Value = 0;
                G<CheckBox[]>(ed, "vflipBoxes")[0].Checked = true;
                Tile8WithinTile16 part = tm.getTileset16(0).getTile(196).getTile(0);
                Assert.Equal(0, part.getPalette());
                Assert.True(part.isVFlipped());
                Assert.True(tm.getTileset16(0).modified);
                Assert.Equal(Grey(1), Pixel(ed, "tilesPicture", 132, 4));
            });
        }

        [Fact]
        public void FormJumpsShowTheAskedTilesetTileAndPaletteInTheirNodes()
        {
            TestApp.NewProject(TestRom.Build(), "jumps");
            TestApp.UI(() =>
            {
                Form1 form = TestApp.Form;
                Tileset8Editor t8 = F<Tileset8Editor>("tile8");
                Tileset16Editor t16 = F<Tileset16Editor>("tile16");
                TilesetPaletteEditor pal = F<TilesetPaletteEditor>("tilesetpal");

                // The three values land in the tileset, tileset8 and palette set up-downs, and the
                // 16x16 node is selected.
                form.ShowTileset16(1, 1, 2);
                Assert.Equal("16x16Node", SelectedNode());
                Assert.Equal(new decimal[] { 1, 1, 2 }, new[] { G<NumericUpDown>(t16, "tilesetUpDown").Value, G<NumericUpDown>(t16, "tileset8UpDown").Value, G<NumericUpDown>(t16, "paletteSetUpDown").Value });
                // Tile 197 is 12 × 16 + 5, so the view scrolls to row 12.
                form.ShowTile16(5, 0, 1, 3, true);
                Assert.Equal("Tile 197", G<Label>(t16, "selectedLabel").Text);
                Assert.Equal(12, G<int>(t16, "scrollRow"));

                form.ShowTileset8(1, 2);
                Assert.Equal("8x8Node", SelectedNode());
                Assert.Equal(new decimal[] { 1, 2 }, new[] { G<NumericUpDown>(t8, "tilesetUpDown").Value, G<NumericUpDown>(t8, "paletteSetUpDown").Value });
                // Selects tile 17 with palette 5 in the 8x8 node.
                form.Show8x8Tile(0, 17, 4, 5);
                Assert.Equal("Tile 17", G<Label>(t8, "selectedLabel").Text);
                Assert.Equal(5, G<NumericUpDown>(t8, "paletteUpDown").Value);

                // The editors' own jumps: a 16x16 part to its 8x8 slot, an 8-colour slot to its
                // raw tile.
                t16.ShowTile(4, 0, 0, 0, false);
                // Part 1 of tile 4 is pointed at slot 16; the Label's Tag of 1 tells edit_Click
                // which part to follow.
                G<NumericUpDown[]>(t16, "slotUpDowns")[1].Value = 16;
                TestApp.Call(t16, "edit_Click", new Label { Tag = 1 }, null);
                Assert.Equal("8x8Node", SelectedNode());
                Assert.Equal("Tile 16", G<Label>(t8, "selectedLabel").Text);
                // The checked radioButton2 and the loaded data of 3bpp tile 0 show that the jump
                // took slot 16 to its raw tile.
                G<Button>(t8, "rawButton").PerformClick();
                Assert.Equal("rawTilesNode", SelectedNode());
                RawTileEditor raw = F<RawTileEditor>("rawtile");
                Assert.True(G<RadioButton>(raw, "radioButton2").Checked);
                Assert.Equal(F<TileManager>("tileManager").get3BPPTile(0).data, G<SingleTileControl>(raw, "singleTileControl1").getTile().data);

                form.showPaletteSet(3);
                Assert.Equal("tilesetPalettesNode", SelectedNode());
                Assert.Equal(3, G<NumericUpDown>(pal, "setUpDown").Value);
                // Picks palette set 4 and palette 6 within it, and the label names the palette.
                form.showTilesetPalette(4, 6);
                Assert.Equal(4, G<NumericUpDown>(pal, "setUpDown").Value);
                Assert.StartsWith("Palette 6,", G<Label>(pal, "selectedLabel").Text);
            });
        }

        [Fact]
        public void EachKindExportsToItsFileAndTheImportBringsTheItemBack()
        {
            TestApp.NewProject(TestRom.Build(), "files");
            TestApp.UI(() =>
            {
                TileManager tm = F<TileManager>("tileManager");
                RawTileEditor raw = F<RawTileEditor>("rawtile");
                TilesetPaletteEditor pal = F<TilesetPaletteEditor>("tilesetpal");
                Tileset8Editor t8 = F<Tileset8Editor>("tile8");
                Tileset16Editor t16 = F<Tileset16Editor>("tile16");
                // The tileset editors export the set they show, so both are put on set 1 before
                // the four exports.
                t8.ShowTileset(1, 0);
                t16.ShowTileset(1, 0, 0);
                byte[] tiles = Export(raw.WriteToFile), palettes = Export(pal.WriteToFile), set8 = Export(t8.WriteToFile), set16 = Export(t16.WriteToFile);

                // Each item is changed after the export so the import's effect can be seen.
                tm.get4BPPTile(1).data[0] = 9;
                tm.getPalette(1).data[2, 0] = 0;
                tm.getTileset8(1).getTile(0).tileIndex = 9;
                tm.getTileset16(1).getTile(0).getTile(0).setTileIndex(9);

                raw.ReadFromFile(new BinaryReader(new MemoryStream(tiles)));
                pal.ReadFromFile(new BinaryReader(new MemoryStream(palettes)));
                t8.ReadFromFile(new BinaryReader(new MemoryStream(set8)));
                t16.ReadFromFile(new BinaryReader(new MemoryStream(set16)));
                // All four items return to their exported values: raw byte 8, red 136, slot index
                // 5 and the ROM's part index.
                Assert.Equal(8, tm.get4BPPTile(1).data[0]);
                Assert.Equal(136, tm.getPalette(1).data[2, 0]);
                Assert.Equal(5, tm.getTileset8(1).getTile(0).tileIndex);
                Assert.Equal(TestRom.Tileset16Set1Tile(0), tm.getTileset16(1).getTile(0).getTile(0).getTileIndex());
                // Import marks both tilesets modified and leaves the tileset 8 editor on index 1,
                // the set it showed.
                Assert.True(tm.getTileset8(1).modified && tm.getTileset16(1).modified);
                Assert.Equal(1, tm.getTileset8(1).tileset8Index);

                // A cut file changes nothing.
                Assert.ThrowsAny<Exception>(() => t16.ReadFromFile(new BinaryReader(new MemoryStream(set16, 0, 100))));
                // Only the first 100 bytes were given; the read threw and the part index still
                // holds the ROM value, so none of the file was applied.
                Assert.Equal(TestRom.Tileset16Set1Tile(0), tm.getTileset16(1).getTile(0).getTile(0).getTileIndex());
            });
        }

        [Fact]
        public void EditsInTheFourNodesSurviveSaveAndReopenAndReachTheExportedRom()
        {
            string path = TestApp.NewProject(TestRom.Build(), "tilesave");
            TileManager tm = F<TileManager>("tileManager");
            // Captured before any edit, because items that no edit touches must come back byte for
            // byte after each round trip.
            byte[][] kept = { tm.get3BPPTile(0).data, tm.getAnimatedTile(1).data, tm.getPalette(0).ToRawData() };
            TestApp.UI(() =>
            {
                RawTileEditor raw = F<RawTileEditor>("rawtile");
                raw.ShowRaw4BPPTile(0, 0, 0);
                // The same pixel edit as in the raw tiles test: tile 1, colour 12, pixel index 17,
                // kept by Ok.
                TestApp.Call(raw, "pictureBox3_MouseUp", null, At(20, 4));
                TestApp.Call(G<PaletteControl>(raw, "paletteControl1"), "OnMouseDown", At(4 * 20 + 5, 25));
                TestApp.Call(G<SingleTileControl>(raw, "singleTileControl1"), "OnMouseDown", At(40, 80));
                G<Button>(raw, "button1").PerformClick();

                TilesetPaletteEditor pal = F<TilesetPaletteEditor>("tilesetpal");
                // Palette 1 of set 0, colour 2, with red set to 31, which is stored as 248.
                pal.showTilesetPalette(0, 1);
                TestApp.Call(pal, "palettePicture_MouseDown", null, At(2 * 20 + 5, 25));
                G<NumericUpDown[]>(pal, "rgb")[0].Value = 31;

                Tileset8Editor t8 = F<Tileset8Editor>("tile8");
                // Slot 1 of tileset8 1 is pointed at raw tile 9, the second value of the {5, 9, 7,
                // 1} that CheckEdits expects.
                t8.ShowTile(1, 1, 0, 0);
                G<NumericUpDown>(t8, "rawUpDown").Value = 9;

                Tileset16Editor t16 = F<Tileset16Editor>("tile16");
                // Part 2 of tileset16 0's tile 4 gets palette 6.
                t16.ShowTile(4, 0, 0, 0, false);
                G<NumericUpDown[]>(t16, "paletteUpDowns")[2].Value = 6;
            });
            // Saves the project and reopens it from the path NewProject returned.
            TestApp.UI(() => TestApp.Form.SaveProject());
            TestApp.OpenProject(path);
            CheckEdits(kept);

            // The exported ROM starts a fresh project, so the edits must have been encoded into
            // ROM data and not only into the project file.
            byte[] rom = TestApp.ExportRom();
            rom[66011] = 0; // export marks the ROM version 15, which has no offsets file
            TestApp.NewProject(rom, "tileexported");
            CheckEdits(kept);
        }

        /// <summary>The edits, and what the encoders must keep: runs, bits, animated columns, page lines.</summary>
        private static void CheckEdits(byte[][] kept)
        {
            TestApp.UI(() =>
            {
                TileManager tm = F<TileManager>("tileManager");
                Assert.Equal(12, tm.get4BPPTile(1).data[17]);
                Assert.Equal(248, tm.getPalette(1).data[2, 0]);
                // The items no edit touched still match what was captured before the edits.
                Assert.Equal(kept, new[] { tm.get3BPPTile(0).data, tm.getAnimatedTile(1).data, tm.getPalette(0).ToRawData() });

                Tileset8 t8 = tm.getTileset8(1), z = tm.getTileset8(0);
                // Tileset8 1 has four slots; the fifth is null.
                Assert.Equal(new[] { 5, 9, 7, 1 }, Enumerable.Range(0, 4).Select(i => (int)t8.getTile(i).getTileIndex()));
                Assert.Null(t8.getTile(4));
                Assert.Equal(3, t8.getTile(0x367 + 32 * 3).animInfo.getRomValue());
                Assert.True(z.getTile(18).b1 && z.getTile(18).getBpp() == 4 && z.getTile(17).getTileIndex() == 1);
                Assert.Equal(16 + 3 * 4, z.getTile(0x364 + 96).getTileIndex());
                Assert.Equal(2, z.getTile(0x364).animInfo.getRomValue());
                Assert.Equal(0, tm.getTileset8(36).getTile(0).getTileIndex());

                Assert.Equal(6, tm.getTileset16(0).getTile(4).getTile(2).getPalette());
                // Every part index of tileset16 0 matches TestRom's values; the only edit in this
                // set was a palette.
                for (int t = 0; t < 384; t++)
                    for (int c = 0; c < 4; c++)
                        Assert.Equal(TestRom.Tileset16Tile(t, c), tm.getTileset16(0).getTile(t).getTile(c).getTileIndex());
                // Entry e is part e % 4 of tile e / 4, so 1536 entries cover all 384 tiles of set
                // 1.
                for (int e = 0; e < 1536; e++)
                    Assert.Equal(TestRom.Tileset16Set1Tile(e), tm.getTileset16(1).getTile(e / 4).getTile(e % 4).getTileIndex());
                // Tile 383 part 3 is the last entry, and its flip and palette must survive as
                // well.
                Tile8WithinTile16 last = tm.getTileset16(1).getTile(383).getTile(3);
                Assert.True(last.isHFlipped() && last.getPalette() == 1);
                Assert.Equal(1, tm.getTileset16(31).getTile(0).getTile(0).getTileIndex());
            });
        }

        /// <summary>
        /// Records each callback as "v" or "h" plus the value and counts them, so a test can see
        /// which side was called back and whether any call happened.
        /// </summary>
        private class Recorder : SomeditVScrollable
        {
            public string last;
            public int calls;

            public void vScrollChanged(SomEditVScroll s, int v)
            {
                this.last = "v" + v;
                this.calls++;
            }

            public void hScrollChanged(SomEditVScroll s, int v)
            {
                this.last = "h" + v;
                this.calls++;
            }
        }
    }
}
