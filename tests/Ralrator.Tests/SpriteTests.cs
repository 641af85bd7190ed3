/*
 * Tests the Sprites view, the drawing of a character's standing frame into a composite map's pixel
 * buffer, and how sprite edits reach the exported ROM. Each test starts a project over
 * TestRom.Build() and Dispose resets the window. Edits go through the view's number boxes on the
 * UI thread, and the exported bytes are read back with Frame, which follows the frame pointer
 * table as the ROM does.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Sprites node's view, a character drawn as composite maps draw objects, and
    /// changed parts in the exported ROM.
    /// </summary>
    public class SpriteTests : IDisposable
    {
        private static Form1 Form
        {
            get { return TestApp.Form; }
        }

        private static SpriteEditor Editor
        {
            get { return TestApp.Get<SpriteEditor>(Form, "spriteEditor"); }
        }

        private static void Set(string upDown, int value)
        {
            // Setting Value raises the box's change handling, which redraws framePicture and
            // updates the sprite being edited.
            TestApp.UI(() => TestApp.Get<NumericUpDown>(Editor, upDown).Value = value);
        }

        /// <summary>Frame f's sprite in a ROM, found through the frame pointer table.</summary>
        private static SpriteEditor.sprite Frame(byte[] rom, int f)
        {
            RomContainedFile file = new RomContainedFile("rom.smc", rom);
            // Each pointer is two bytes, high byte first, added to 0x110200; bytes 0xDE, 0x00 give
            // 0xDE00, so the sprite is read at 0x11E000.
            file.Seek(0x110200 + rom[TestRom.FramePointers + f * 2] * 256 + rom[TestRom.FramePointers + f * 2 + 1]);
            return Util.MakeSprite(file);
        }

        public void Dispose()
        {
            TestApp.Reset();
        }

        [Fact]
        public void SpritesNodeShowsEachCharactersFramesAndAMovedPartIsExported()
        {
            byte[] rom = TestRom.Build();
            TestApp.NewProject(rom, "sprites");
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("spritesNode", true)[0];
                Assert.Contains(Editor, TestApp.Get<Panel>(Form, "panel2").Controls.Cast<Control>());
            });
            PictureBox view = TestApp.Get<PictureBox>(Editor, "framePicture");
            // character 0, frame 0: tile 1 (colour 2, red) at the right of the upper part
            Assert.Equal(Color.FromArgb(16, 0, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(162, 66)));
            // Frame 1 of character 0 draws red 72 at 130, 130, a pixel that frame 0 does not test.
            Set("frameUpDown", 1);
            Assert.Equal(Color.FromArgb(72, 0, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(130, 130)));
            Set("characterUpDown", 1);
            // Character 1 has two frames, so frameUpDown can reach 1 but no further.
            Assert.Equal("2 frames", TestApp.Get<Label>(Editor, "infoLabel").Text);
            Set("frameUpDown", 1);
            Assert.Equal(Color.FromArgb(0, 8, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(130, 66)));

            Set("partUpDown", 1);
            Set("xUpDown", -4);
            // Moving part 1 four pixels left moves its pixel from x = 130 to 114 on the view, so
            // one sprite pixel appears as four view pixels.
            Assert.Equal(Color.FromArgb(0, 72, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(114, 130)));
            Assert.True(Editor.modified[1]);

            byte[] exported = TestApp.ExportRom();
            // Character 1's frame 1 is frame 3 in the pointer table.
            SpriteEditor.sprite moved = Frame(exported, 3);
            // An x of -4 is stored as the byte 0xFC, and part 0 keeps y -16 as 0xF0.
            Assert.Equal(0xFC, moved.tiles[1].x);
            Assert.Equal(0xF0, moved.tiles[0].y);
            Assert.Equal(new ushort[] { 0x100, 0x120, 0x140, 0x160 }, moved.tiles[1].tiles);
            // The nine stored bytes of the moved part's record are compared as exported, ending in
            // the new x byte 0xFC.
            Assert.Equal(new byte[] { 2, 3, 0x40, 0x83, 0x40, 0xF0, 0, 0, 0xFC }, exported.Skip(TestRom.CharSprites + 19).Take(9));
        }

        [Fact]
        public void ACharactersStandingFrameForTheDirectionIsDrawnIntoTheMapBuffer()
        {
            TestApp.NewProject(TestRom.Build(), "sprites-draw");
            byte[] buffer = new byte[64 * 64 * 3];
            Assert.True(Form.drawNpcOrEnemy(DirectionEnum.DOWN, buffer, 64, 64, 0, 16, 32));
            // The buffer has three bytes per pixel at (row * 64 + column) * 3, and red 16 from the
            // view shows as the third byte, so it holds blue, green, red.
            Assert.Equal(new byte[] { 0, 0, 16 }, buffer.Skip((16 * 64 + 24) * 3).Take(3));
            Assert.Equal(new byte[] { 0, 0, 56 }, buffer.Skip((40 * 64 + 16) * 3).Take(3));
            Assert.True(Form.drawNpcOrEnemy(DirectionEnum.LEFT, buffer, 64, 64, 0, 0, 0));
            Assert.Equal(new byte[] { 0, 0, 72 }, buffer.Skip(0).Take(3));
            // For character 2 facing UP nothing is drawn and false is returned.
            Assert.False(Form.drawNpcOrEnemy(DirectionEnum.UP, buffer, 64, 64, 2, 0, 0));
        }

        [Fact]
        public void ANewTileThatSplitsARunMovesTheSpriteToSpareSpaceAndRepointsItsFrame()
        {
            byte[] rom = TestRom.Build();
            TestApp.NewProject(rom, "sprites-tile");
            Set("partUpDown", 1);
            // Tile 9 breaks part 1's run of tiles, so the sprite needs more room than its old
            // place.
            Set("tileUpDown", 9);
            byte[] exported = TestApp.ExportRom();
            // Frame 0's pointer now reads 0xDE00, the sprite's new place.
            Assert.Equal(new byte[] { 0xDE, 0x00 }, exported.Skip(TestRom.FramePointers).Take(2));
            SpriteEditor.sprite s = Frame(exported, 0);
            Assert.Equal(new ushort[] { 0, 0x20, 0x40, 0x60 }, s.tiles[0].tiles);
            Assert.Equal(new ushort[] { 0x120, 0x140, 0x160, 0x180 }, s.tiles[1].tiles);
            Assert.Equal(0xF0, s.tiles[0].y);
            // The first seven bytes at CharSprites stay as in the source ROM.
            Assert.Equal(rom.Skip(TestRom.CharSprites).Take(7), exported.Skip(TestRom.CharSprites).Take(7));
        }
    }
}
