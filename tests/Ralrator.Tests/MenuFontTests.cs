/*
 * Tests the menu font editor and the shared static MenuFontEditor.font. It checks the glyph and
 * icon drawing, and clicks that select a glyph and change single pixels. It also covers the
 * properties-file and older serialized-font imports, drawing a TrueType font into the glyphs, a
 * glyph edit through save, reopen and export, and Util.renderSomText. Ink reads pixels straight
 * from the font's data array as [glyph, x, y]. The text test swaps the static font and puts it
 * back before asserting.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Ralrator.menufont;
using Xunit;

namespace Ralrator.Tests
{
    public class MenuFontTests : IDisposable
    {
        private static MenuFontEditor Editor
        {
            get { return TestApp.Get<MenuFontEditor>(TestApp.Form, "menufont"); }
        }

        public void Dispose()
        {
            TestApp.Reset();
        }

        private static void ClickPixel(MenuFontEditor ed, string box, int x, int y)
        {
            // Calls the picture box's protected OnMouseDown, so the editor's own mouse handler
            // sees a left click at (x, y).
            TestApp.UI(() => TestApp.Call(TestApp.Get<PictureBox>(ed, box), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)));
        }

        private static byte Ink(int c, int x, int y)
        {
            // 1 means an inked pixel, 0 a blank one.
            return MenuFontEditor.font.getData()[c, x, y];
        }

        [Fact]
        public void MenuShowsGlyphsAndIconsInTwoPalettesAndAClickTogglesAPixel()
        {
            TestApp.NewProject(TestRom.Build(), "font");
            MenuFontEditor ed = Editor;
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("menuNode", true)[0];
                Assert.Contains(ed, TestApp.Get<Panel>(TestApp.Form, "panel2").Controls.Cast<Control>());
                Assert.Contains(TestApp.Get<ToolStripMenuItem>(TestApp.Form, "menuFontToolStripMenuItem"), TestApp.Get<MenuStrip>(TestApp.Form, "menuStrip1").Items.Cast<ToolStripItem>());
            });
            Assert.Equal(1, Ink(1, 3, 1));
            Assert.Equal(0, Ink(1, 0, 1));
            Bitmap all = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "glyphsBox").Image.Clone());
            // In the glyph sheet each glyph is 16 pixels wide, drawn at double size. Glyph 1's
            // pixel (3, 1) lands at x = 16+3×2, y = 1×2.
            Assert.Equal(Color.Black.ToArgb(), all.GetPixel(16 + 3 * 2, 1 * 2).ToArgb());

            // Called once through the main form and once directly on the editor below. Both paths
            // must redraw the icon box.
            TestApp.UI(() => Form1.instance.ShowRingMenuIcon(0, 1));
            Bitmap icon = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "iconBox").Image.Clone());
            Assert.Equal(Color.FromArgb(248, 248, 248).ToArgb(), icon.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(128, 128, 0).ToArgb(), icon.GetPixel(64, 64).ToArgb());
            TestApp.UI(() => ed.ShowRingMenuIcon(1, 0));
            icon = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "iconBox").Image.Clone());
            Assert.Equal(Color.FromArgb(0, 0, 248).ToArgb(), icon.GetPixel(100, 100).ToArgb());

            Assert.False(ed.modified);
            // x = 2×16+3 falls in the third 16-pixel cell, which selects glyph 2 for the enlarged
            // glyph box.
            ClickPixel(ed, "glyphsBox", 2 * 16 + 3, 5);
            // The glyph box draws each font pixel as a 16-pixel square. (5, 69) hits pixel (0, 4)
            // and (21, 69) hits pixel (1, 4) of glyph 2.
            ClickPixel(ed, "glyphBox", 0 * 16 + 5, 4 * 16 + 5);
            ClickPixel(ed, "glyphBox", 1 * 16 + 5, 4 * 16 + 5);
            Assert.Equal(1, Ink(2, 0, 4));
            Assert.Equal(0, Ink(2, 1, 4));
            Assert.True(ed.modified);
        }

        [Fact]
        public void AnExportedFontFileRestoresAnEditAndAnS_fFileImportsUnlessItsVersionIsBad()
        {
            TestApp.NewProject(TestRom.Build(), "fontfiles");
            MenuFontEditor ed = Editor;
            string path = Path.Combine(TestApp.Dir, "font.properties");
            TestApp.UI(() => { using (BinaryWriter w = new BinaryWriter(File.Create(path))) ed.WriteToFile(w); });
            Assert.Contains("glyph.1=00182442427E424242000000\n", File.ReadAllText(path));
            MenuFontEditor.font.setData(1, 3, 1, 0);
            // The new-format reader restores the whole glyph from the properties text, including
            // the cleared pixel (3, 1) of glyph 1.
            TestApp.UI(() => { using (BinaryReader r = new BinaryReader(File.OpenRead(path))) ed.ReadFromFileNew(r); });
            Assert.Equal(1, Ink(1, 3, 1));
            // From the menu, while another program reads the file.
            MenuFontEditor.font.setData(1, 3, 1, 0);
            // The file is held open read-only with read sharing while the menu imports it. The
            // import must open it without asking for write or exclusive access.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                ProjectTests.Menu("sOMEditPropertiesFileToolStripMenuItem", path);
            Assert.Equal(1, Ink(1, 3, 1));

            Somfont f = new Somfont();
            f.setData(5, 2, 2, 1);
            byte[] sf = f.Serialize();
            // The old-format import replaces the whole font with the serialized one. Glyph 5 gains
            // its pixel and glyph 1 loses the one restored above.
            TestApp.UI(() => ed.ReadFromFileOld(new BinaryReader(new MemoryStream(sf))));
            Assert.Equal(1, Ink(5, 2, 2));
            Assert.Equal(0, Ink(1, 3, 1));
            // With the first byte changed to 2, the import is refused and the font from the
            // previous import stays.
            sf[0] = 2;
            TestApp.UI(() => ed.ReadFromFileOld(new BinaryReader(new MemoryStream(sf))));
            Assert.Equal(1, Ink(5, 2, 2));
        }

        [Fact]
        public void ATtfFontIsDrawnIntoTheGlyphsOfTheCharacterSet()
        {
            TestApp.NewProject(TestRom.Build(), "fontttf");
            MenuFontEditor ed = Editor;
            int a = GlobalOffsetsAndStuff.charTranslateDisplay('A'), space = GlobalOffsetsAndStuff.charTranslateDisplay(' ');
            // The font is drawn into the glyphs of the character set. 'A' and ' ' are looked up
            // through the game's character translation.
            TestApp.UI(() => ed.ImportTTF(new Font("DejaVu Sans", 8)));
            int ink = 0;
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 12; y++)
                {
                    ink += Ink(a, x, y);
                    Assert.Equal(0, Ink(space, x, y));
                }
            // An 8×12 glyph has 96 pixels. Between 10 and 40 inked pixels shows that an 'A' was
            // drawn without filling the cell, while the space stays empty.
            Assert.InRange(ink, 10, 40);
            Assert.True(ed.modified);
        }

        [Fact]
        public void AGlyphEditSurvivesSaveAndReopenAndReachesTheExportedRom()
        {
            string path = TestApp.NewProject(TestRom.Build(), "fontsave");
            MenuFontEditor ed = Editor;
            // (5, 5) falls in the first 16-pixel cell of the glyph box, pixel (0, 0) of glyph 0.
            ClickPixel(ed, "glyphBox", 5, 5);
            TestApp.SaveProject();
            TestApp.NewProject(TestRom.Build(), "fontother");
            // A new project reloads the font from an unedited ROM, so the pixel reads 0 until the
            // saved project is opened again.
            Assert.Equal(0, Ink(0, 0, 0));
            TestApp.OpenProject(path);
            Assert.Equal(1, Ink(0, 0, 0));

            byte[] rom = TestApp.ExportRom();
            // The edited pixel reaches the first glyph byte of the exported ROM.
            Assert.Equal(0x80, rom[TestRom.GlyphsStart]);
            // New project refuses an exported ROM (version 15): the loader reads it in place.
            ProjectFiles.ProjectFile exported = new ProjectFiles.ProjectFile(Path.Combine(TestApp.Dir, "fontexported.som"));
            exported.addFile(new ProjectFiles.RomContainedFile("rom.smc", rom));
            TestApp.UI(() => ed.LoadFont(exported));
            Assert.Equal(1, Ink(0, 0, 0));
            Assert.Equal(1, Ink(1, 3, 1));
            Assert.False(ed.modified);
        }

        [Fact]
        public void SomTextDrawsTheGlyphOfEachCharacterInOneRowPerLine()
        {
            Somfont f = new Somfont();
            int a = GlobalOffsetsAndStuff.charTranslateDisplay('A');
            f.setData(a, 0, 0, 1);
            f.setData(a, 7, 11, 1);
            // renderSomText draws from the static font, so the test font is swapped in and the old
            // one put back before any assertion can throw.
            Somfont old = MenuFontEditor.font;
            MenuFontEditor.font = f;
            Bitmap b = new Bitmap(40, 20);
            Util.renderSomText(b, 2, 3, Color.Red, Color.Blue, "AA", false);
            MenuFontEditor.font = old;
            // Each character advances 8 pixels. The second 'A' starts at x = 2+8 = 10, so its
            // pixel (0, 0) is drawn at (10, 3).
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(10, 3).ToArgb());
            // Pixel (7, 11) of the second 'A' is at (10+7, 3+11) = (17, 14).
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(17, 14).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(11, 3).ToArgb());
            Assert.Equal(0, b.GetPixel(0, 0).ToArgb());
            // (0, 0) lies outside the text and (2, 15) lies just below its 12 rows (3+12). Both
            // keep the bitmap's zero colour.
            Assert.Equal(0, b.GetPixel(2, 15).ToArgb());
        }
    }
}
