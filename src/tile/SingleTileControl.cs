/*
 * Holds a tile, a palette and a palette index, and repaints whenever the tile or palette is set or
 * Draw is called. OnPaint reads tile.data as 64 row-major palette indices, each drawn as a square
 * cell. Once setEditable has been called, a left-button press or drag writes palIndex into the
 * cell under the pointer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.tile
{
    /// <summary>
    /// Draws one 8x8 tile enlarged to fill the control, in a palette; with b1 set the colours 0-7
    /// come from the upper half of the palette (an 8-colour tile). Once made editable, the left
    /// mouse button paints pixels with the selected palette index.
    /// </summary>
    public class SingleTileControl : UserControl
    {
        private SNESTile tile;
        private SNESPalette palette;
        private int palIndex;
        private bool editable;
        private bool b1;

        public SingleTileControl()
        {
            this.DoubleBuffered = true;
        }

        public void setPalIndex(int palIndex)
        {
            this.palIndex = palIndex;
        }

        public void setEditable()
        {
            this.editable = true;
        }

        public void setTile(SNESTile t)
        {
            this.tile = t;
            this.Draw();
        }

        public SNESTile getTile()
        {
            return this.tile;
        }

        public void setPalette(SNESPalette p)
        {
            this.palette = p;
            this.Draw();
        }

        /// <summary>
        /// Does not repaint; call Draw after it for the change to show.
        /// </summary>
        public void setB1(bool b1)
        {
            this.b1 = b1;
        }

        public void Draw()
        {
            this.Invalidate();
        }

        private int cellSize()
        {
            // The grid uses the shorter side: a 100x70 client gives 70 / 8 = 8-pixel cells, 64
            // pixels square. The cell size is never less than 1.
            return Math.Max(1, Math.Min(this.ClientSize.Width, this.ClientSize.Height) / 8);
        }

        private void paint(MouseEventArgs e)
        {
            int x = e.X / this.cellSize();
            int y = e.Y / this.cellSize();
            // Presses or drags outside the 8x8 grid, such as beside the grid in a non-square
            // control, change nothing.
            if (!this.editable || this.tile == null || e.Button != MouseButtons.Left || x < 0 || x > 7 || y < 0 || y > 7)
            {
                return;
            }
            // Cell (3, 2) is data index 2 x 8 + 3 = 19.
            this.tile.data[y * 8 + x] = (byte)this.palIndex;
            this.Draw();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.paint(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.paint(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.tile == null || this.palette == null)
            {
                return;
            }
            int m = this.cellSize();
            for (int i = 0; i < 64; i++)
            {
                int c = this.tile.data[i];
                if (this.b1 && c < 8)
                {
                    // With b1 set, index 5 draws palette colour 13; indices 8 and above are used
                    // as they are.
                    c += 8;
                }
                Color col = Color.FromArgb(this.palette.data[c, 0], this.palette.data[c, 1], this.palette.data[c, 2]);
                e.Graphics.FillRectangle(new SolidBrush(col), i % 8 * m, i / 8 * m, m, m);
            }
        }
    }
}
