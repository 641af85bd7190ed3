using System;
using System.Drawing;
using System.IO;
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
        public void Dispose()
        {
            TestApp.UI(() =>
            {
                Form1.currentProject = null;
                Form1.currentRom = null;
                F<TreeView>("categoriesTree").Enabled = false;
                TestApp.Call(TestApp.Form, "refreshWindowTitle");
            });
        }

        private static T F<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        private static T G<T>(object o, string name)
        {
            return TestApp.Get<T>(o, name);
        }

        private static MouseEventArgs At(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        private static Color Grey(int c)
        {
            return Color.FromArgb(c * 8, c * 8, c * 8);
        }

        private static Color Pixel(object editor, string picture, int x, int y)
        {
            Color c = ((Bitmap)G<PictureBox>(editor, picture).Image).GetPixel(x, y);
            return Color.FromArgb(c.R, c.G, c.B);
        }

        private static void Select(string node)
        {
            TreeView tree = F<TreeView>("categoriesTree");
            tree.SelectedNode = tree.Nodes.Find(node, true)[0];
        }

        private static string SelectedNode()
        {
            return F<TreeView>("categoriesTree").SelectedNode.Name;
        }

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
                s.setTotalHeight(1000);
                s.setViewableHeight(100);
                s.setGranularity(32);
                s.StepDown();
                Assert.Equal("v32", r.last);
                s.setScrollAmount(16);
                s.StepDown();
                Assert.Equal("v48", r.last);
                s.StepDown(5000);
                Assert.Equal("v900", r.last);
                s.StepUp(5000);
                s.StepUp();
                Assert.Equal("v0 4", r.last + " " + r.calls);
                s.setValue(0);
                Assert.Equal(5, r.calls);

                // The thumb is 10 of the 100 pixels; dragged to 45 it stands for 450, kept at a
                // multiple of 32. A click below the thumb pages down by the viewable size.
                TestApp.Call(s, "OnMouseDown", At(0, 2));
                TestApp.Call(s, "OnMouseMove", At(0, 47));
                TestApp.Call(s, "OnMouseUp", At(0, 47));
                Assert.Equal("v448", r.last);
                TestApp.Call(s, "OnMouseDown", At(0, 90));
                Assert.Equal("v548", r.last);

                s.setHorizontal(true);
                s.StepUp(8);
                Assert.Equal("h540", r.last);
            });
        }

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
