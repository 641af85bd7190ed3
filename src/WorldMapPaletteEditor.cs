/*
 * The World map palettes node: each palette a row of its 16 colours (a click selects one), and
 * the selected colour's red, green and blue as the SNES stores them (0-31), which can be changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Draws every world map palette as a row of 16 squares with a frame around the selected
    /// colour. The selected colour's red, green and blue are edited in the 0 to 31 range.
    /// </summary>
    public class WorldMapPaletteEditor : UserControl
    {
        /// <summary>
        /// Side of one colour square in pixels; 16 squares make the grid 320 pixels wide, which is
        /// why the label and fields start at x 340.
        /// </summary>
        private const int CELL = 20;

        private PictureBox palettesBox;
        /// <summary>
        /// Index 0 is red, 1 is green and 2 is blue, matching the third index of data.
        /// </summary>
        private NumericUpDown[] rgbUpDowns = new NumericUpDown[3];
        private Label colorLabel;

        private int selectedPalette;
        private int selectedColor;
        /// <summary>
        /// Set while UpdatePaletteView fills the fields, so rgbUpDown_ValueChanged does not write
        /// those values back or redraw again.
        /// </summary>
        private bool updating;

        public WorldMapPaletteEditor()
        {
            Dock = DockStyle.Fill;
            palettesBox = new PictureBox();
            palettesBox.Name = "palettesBox";
            palettesBox.Location = new Point(4, 4);
            palettesBox.SizeMode = PictureBoxSizeMode.AutoSize;
            palettesBox.MouseDown += new MouseEventHandler(palettesBox_MouseDown);
            Controls.Add(palettesBox);
            colorLabel = new Label();
            colorLabel.Location = new Point(340, 4);
            colorLabel.AutoSize = true;
            Controls.Add(colorLabel);
            string[] names = { "Red", "Green", "Blue" };
            for (int i = 0; i < 3; i++)
            {
                Label l = new Label();
                l.Text = names[i];
                l.Location = new Point(340, 32 + i * 28);
                l.AutoSize = true;
                Controls.Add(l);
                rgbUpDowns[i] = new NumericUpDown();
                // 31 is the top of the 5-bit range; data stores each value multiplied by 8.
                rgbUpDowns[i].Maximum = 31;
                rgbUpDowns[i].Location = new Point(400, 30 + i * 28);
                rgbUpDowns[i].Width = 60;
                rgbUpDowns[i].ValueChanged += new EventHandler(rgbUpDown_ValueChanged);
                Controls.Add(rgbUpDowns[i]);
            }
            WorldMap.changed += new EventHandler(worldMapChanged);
        }

        private void worldMapChanged(object sender, EventArgs e)
        {
            // Skips changes whose sender is this editor, since it has already redrawn them, and
            // skips them while the control has no parent.
            if (sender != this && Parent != null)
            {
                UpdatePaletteView();
            }
        }

        public void UpdatePaletteView()
        {
            WorldMap w = WorldMap.current;
            // With 8 palettes, for example, the image is 320 by 160 pixels.
            Bitmap b = new Bitmap(16 * CELL, w.palettes.Length * CELL);
            Graphics g = Graphics.FromImage(b);
            for (int p = 0; p < w.palettes.Length; p++)
            {
                for (int i = 0; i < 16; i++)
                {
                    g.FillRectangle(new SolidBrush(w.getColor(p, i)), i * CELL, p * CELL, CELL, CELL);
                }
            }
            g.Dispose();
            // The selection frame is drawn after the Graphics is disposed, over the chosen cell at
            // column selectedColor and row selectedPalette.
            WorldMap.DrawSelection(b, selectedColor * CELL, selectedPalette * CELL, CELL);
            palettesBox.Image = b;

            colorLabel.Text = "Palette " + selectedPalette + ", colour " + selectedColor;
            updating = true;
            for (int i = 0; i < 3; i++)
            {
                // Integer division drops the low 3 bits, so a stored 248 shows as 31 and a stored
                // 13 shows as 1.
                rgbUpDowns[i].Value = w.palettes[selectedPalette].data[selectedColor, i] / 8;
            }
            updating = false;
        }

        private void palettesBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the row is checked; a click below the last palette is ignored.
            if (e.Y / CELL < WorldMap.current.palettes.Length)
            {
                selectedPalette = e.Y / CELL;
                selectedColor = e.X / CELL;
                UpdatePaletteView();
            }
        }

        private void rgbUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (!updating)
            {
                for (int i = 0; i < 3; i++)
                {
                    // All three components are written, not only the one that changed, each
                    // multiplied by 8, so 31 becomes 248.
                    WorldMap.current.palettes[selectedPalette].data[selectedColor, i] = (byte)(rgbUpDowns[i].Value * 8);
                }
                // Passes this editor as the sender, which worldMapChanged compares against.
                WorldMap.current.setModified(this);
                // Redraws here, since worldMapChanged skips changes sent by this editor.
                UpdatePaletteView();
            }
        }
    }
}
