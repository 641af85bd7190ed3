using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralrator.menufont;
using Xunit;

namespace Ralrator.Tests
{
    public class MenuFontTests
    {
        private static MenuFontEditor Editor
        {
            get { return TestApp.Get<MenuFontEditor>(TestApp.Form, "menufont"); }
        }

        // Opens a project of the test ROM as OpenROM loads the font and the menus.
        private static MenuFontEditor Open(ProjectFiles.ProjectFile p)
        {
            MenuFontEditor ed = Editor;
            TestApp.UI(() =>
            {
                Form1.currentProject = p;
                Form1.currentRom = p.getRom();
                ed.LoadFont(p);
                ed.LoadMenus(p);
                ed.DrawRingMenuTile();
                ed.SetPalette();
                ed.RenderFont();
            });
            return ed;
        }

        private static ProjectFiles.ProjectFile NewProject(byte[] rom)
        {
            ProjectFiles.ProjectFile p = new ProjectFiles.ProjectFile(Path.Combine(TestApp.Dir, "font.som"));
            p.addFile(new ProjectFiles.RomContainedFile("rom.smc", rom));
            return p;
        }

        private static void ClickPixel(MenuFontEditor ed, string box, int x, int y)
        {
            TestApp.UI(() => TestApp.Call(TestApp.Get<PictureBox>(ed, box), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)));
        }

        private static byte Ink(int c, int x, int y)
        {
            return MenuFontEditor.font.getData()[c, x, y];
        }

        [Fact]
        public void MenuShowsGlyphsAndIconsInTwoPalettesAndAClickTogglesAPixel()
        {
            MenuFontEditor ed = Open(NewProject(TestRom.Build()));
            Assert.Equal(1, Ink(1, 3, 1));
            Assert.Equal(0, Ink(1, 0, 1));
            Bitmap all = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "glyphsBox").Image.Clone());
            Assert.Equal(Color.Black.ToArgb(), all.GetPixel(16 + 3 * 2, 1 * 2).ToArgb());

            TestApp.UI(() => Form1.instance.ShowRingMenuIcon(0, 1));
            Bitmap icon = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "iconBox").Image.Clone());
            Assert.Equal(Color.FromArgb(248, 248, 248).ToArgb(), icon.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(128, 128, 0).ToArgb(), icon.GetPixel(64, 64).ToArgb());
            TestApp.UI(() => ed.ShowRingMenuIcon(1, 0));
            icon = TestApp.UI(() => (Bitmap)TestApp.Get<PictureBox>(ed, "iconBox").Image.Clone());
            Assert.Equal(Color.FromArgb(0, 0, 248).ToArgb(), icon.GetPixel(100, 100).ToArgb());

            Assert.False(ed.modified);
            ClickPixel(ed, "glyphsBox", 2 * 16 + 3, 5);
            ClickPixel(ed, "glyphBox", 0 * 16 + 5, 4 * 16 + 5);
            ClickPixel(ed, "glyphBox", 1 * 16 + 5, 4 * 16 + 5);
            Assert.Equal(1, Ink(2, 0, 4));
            Assert.Equal(0, Ink(2, 1, 4));
            Assert.True(ed.modified);
        }

        [Fact]
        public void AnExportedFontFileRestoresAnEditAndAnS_fFileImportsUnlessItsVersionIsBad()
        {
            MenuFontEditor ed = Open(NewProject(TestRom.Build()));
            string path = Path.Combine(TestApp.Dir, "font.properties");
            TestApp.UI(() => { using (BinaryWriter w = new BinaryWriter(File.Create(path))) ed.WriteToFile(w); });
            Assert.Contains("glyph.1=00182442427E424242000000\n", File.ReadAllText(path));
            MenuFontEditor.font.setData(1, 3, 1, 0);
            TestApp.UI(() => { using (BinaryReader r = new BinaryReader(File.OpenRead(path))) ed.ReadFromFileNew(r); });
            Assert.Equal(1, Ink(1, 3, 1));

            Somfont f = new Somfont();
            f.setData(5, 2, 2, 1);
            byte[] sf = f.Serialize();
            TestApp.UI(() => ed.ReadFromFileOld(new BinaryReader(new MemoryStream(sf))));
            Assert.Equal(1, Ink(5, 2, 2));
            Assert.Equal(0, Ink(1, 3, 1));
            sf[0] = 2;
            TestApp.UI(() => ed.ReadFromFileOld(new BinaryReader(new MemoryStream(sf))));
            Assert.Equal(1, Ink(5, 2, 2));
        }

        [Fact]
        public void AGlyphEditSurvivesSaveAndReopenAndReachesTheExportedRom()
        {
            ProjectFiles.ProjectFile p = NewProject(TestRom.Build());
            MenuFontEditor ed = Open(p);
            ClickPixel(ed, "glyphBox", 5, 5);
            TestApp.UI(() => ed.SaveMenuFontToProject(p));
            p.write();
            ProjectFiles.ProjectFile reopened = new ProjectFiles.ProjectFile(p.sourceFileName);
            reopened.load();
            Open(reopened);
            Assert.Equal(1, Ink(0, 0, 0));
            Assert.True(ed.modified);

            byte[] rom = (byte[])reopened.getRom().data.Clone();
            MemoryStream ms = new MemoryStream(rom);
            TestApp.UI(() => ed.SaveFont(new BinaryWriter(ms), reopened.getRom()));
            Assert.Equal(0x80, rom[TestRom.GlyphsStart]);
            Open(NewProject(rom));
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
            Somfont old = MenuFontEditor.font;
            MenuFontEditor.font = f;
            Bitmap b = new Bitmap(40, 20);
            Util.renderSomText(b, 2, 3, Color.Red, Color.Blue, "AA", false);
            MenuFontEditor.font = old;
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(10, 3).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(17, 14).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(11, 3).ToArgb());
            Assert.Equal(0, b.GetPixel(0, 0).ToArgb());
            Assert.Equal(0, b.GetPixel(2, 15).ToArgb());
        }
    }
}
