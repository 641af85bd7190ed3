/*
 * Keeps a selected colour index into an SNESPalette and keeps the three boxes in step with it.
 * select and setPalette fill the boxes from the palette, and a box edit writes all three channels
 * back and notifies every listener. The palette holds 8-bit channel values, and the boxes show
 * them divided by 8. While no palette is set, clicks still change the selection, but painting,
 * filling and writing do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.tile
{
    /// <summary>
    /// Shows the colours of one palette as swatches, 8 to a row: all 16, or only the first 8 when
    /// set to 3 colour bits. A click selects a colour, whose red, green and blue (SNES 0-31 steps)
    /// show in three boxes below; changing them writes the colour into the palette. Listeners hear
    /// of each selection and each colour change.
    /// </summary>
    public class PaletteControl : UserControl
    {
        private const int SWATCH = 20;

        private List<PaletteListener> listeners = new List<PaletteListener>();
        private SNESPalette palette;
        private int colorBits = 4;
        private int selected;

        /// <summary>
        /// Set while the boxes are filled from the palette, so that filling them writes nothing.
        /// </summary>
        private bool updating;

        private NumericUpDown[] rgb = new NumericUpDown[3];

        public PaletteControl()
        {
            this.DoubleBuffered = true;
            string[] names = { "R", "G", "B" };
            for (int i = 0; i < 3; i++)
            {
                Label l = new Label();
                l.Text = names[i];
                l.AutoSize = true;
                // The boxes sit in one row below the two swatch rows (2 x 20 = 40 pixels), 62
                // pixels apart, each 14 pixels right of its label.
                l.Location = new Point(i * 62, 2 * SWATCH + 10);
                this.Controls.Add(l);
                this.rgb[i] = new NumericUpDown();
                this.rgb[i].Maximum = 31;
                this.rgb[i].Location = new Point(i * 62 + 14, 2 * SWATCH + 7);
                this.rgb[i].Size = new Size(44, 20);
                this.rgb[i].ValueChanged += new EventHandler(this.rgb_ValueChanged);
                this.Controls.Add(this.rgb[i]);
            }
        }

        public void addListener(PaletteListener l)
        {
            this.listeners.Add(l);
        }

        /// <summary>
        /// A selection past the last colour shown moves back to colour 0.
        /// </summary>
        public void setColorBits(int bits)
        {
            this.colorBits = bits;
            // With 3 bits only indices 0-7 show, so a selection of 12 would point at a hidden
            // colour.
            if (this.selected >= (1 << bits))
            {
                this.select(0);
            }
            this.Invalidate();
        }

        public void setPalette(SNESPalette p)
        {
            this.palette = p;
            this.showColor();
            this.Invalidate();
        }

        private void select(int index)
        {
            this.selected = index;
            this.showColor();
            this.Invalidate();
            foreach (PaletteListener l in this.listeners)
            {
                l.selectedIndexChanged(index);
            }
        }

        private void showColor()
        {
            if (this.palette == null)
            {
                return;
            }
            this.updating = true;
            for (int i = 0; i < 3; i++)
            {
                // Integer division drops the low three bits: a stored 205 shows as 25.
                this.rgb[i].Value = this.palette.data[this.selected, i] / 8;
            }
            this.updating = false;
        }

        private void rgb_ValueChanged(object sender, EventArgs e)
        {
            if (this.updating || this.palette == null)
            {
                return;
            }
            for (int i = 0; i < 3; i++)
            {
                // All three channels are rewritten, so editing only red still turns a stored green
                // of 205 into 25 x 8 = 200.
                this.palette.data[this.selected, i] = (byte)((int)this.rgb[i].Value * 8);
            }
            this.Invalidate();
            foreach (PaletteListener l in this.listeners)
            {
                // Each listener hears the 8-bit values now stored, then paletteModified.
                l.workingColorModified(this.palette.data[this.selected, 0], this.palette.data[this.selected, 1], this.palette.data[this.selected, 2]);
                l.paletteModified();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The index is row times 8 plus column: a click at (45, 25) is row 1, column 2, index
            // 10. The checks drop clicks right of the 8 columns, below the 2 rows, or on colours
            // hidden by colorBits.
            int index = e.Y / SWATCH * 8 + e.X / SWATCH;
            if (e.X < 8 * SWATCH && e.Y < 2 * SWATCH && index < (1 << this.colorBits))
            {
                this.select(index);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.palette == null)
            {
                return;
            }
            for (int i = 0; i < (1 << this.colorBits); i++)
            {
                // Each swatch is 19 pixels square, leaving a 1-pixel gap on a 20-pixel grid.
                Rectangle r = new Rectangle(i % 8 * SWATCH, i / 8 * SWATCH, SWATCH - 1, SWATCH - 1);
                Color c = Color.FromArgb(this.palette.data[i, 0], this.palette.data[i, 1], this.palette.data[i, 2]);
                e.Graphics.FillRectangle(new SolidBrush(c), r);
                if (i == this.selected)
                {
                    // The selected swatch gets a black outline with a white one just inside it.
                    e.Graphics.DrawRectangle(Pens.Black, r);
                    e.Graphics.DrawRectangle(Pens.White, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                }
            }
        }
    }
}
