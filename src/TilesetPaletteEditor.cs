/*
 * Edits the colours of the TileManager's tileset palettes, one colour at a time. DrawPalette
 * paints eight rows of 16 swatches from getPalette(set, row) and frames the selected cell.
 * GetColor copies that colour's three channels, scaled from bytes to 0-31, into the boxes under
 * the updating flag. A box change takes the reverse path in rgb_ValueChanged: it writes the scaled
 * values into the SNESPalette and sets palettesModified, which decides whether
 * SavePalettesToProject adds a file. setTileManager must be called first, as each path returns
 * early until the manager holds more than seven palettes.
 */
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows the eight palettes of one palette set, sixteen colours each, as rows of swatches.
    /// A click selects a colour, whose red, green and blue (SNES 0-31 steps) show in three boxes;
    /// changing them writes the colour and marks the palettes modified for saving. Row 7 is the
    /// palette that getPalette(set, 7) returns, which is row 0 of the next set.
    /// </summary>
    public class TilesetPaletteEditor : UserControl
    {
        private TileManager tileManager;

        /// <summary>
        /// Pixel size of one swatch cell; only 19 pixels are painted, so a one-pixel gap forms the
        /// grid lines.
        /// </summary>
        private const int SWATCH = 20;

        /// <summary>
        /// Row 0-7 and column 0-15 of the selected colour; both are kept when the set changes.
        /// </summary>
        private int selectedPalette;
        private int selectedColor;

        /// <summary>
        /// Set while the colour boxes are filled from the palette, so that filling them writes
        /// nothing.
        /// </summary>
        private bool updating;

        private NumericUpDown setUpDown = new NumericUpDown();
        private PictureBox palettePicture = new PictureBox();
        private Label selectedLabel = new Label();
        /// <summary>
        /// Red, green and blue boxes in that order, matching index 0-2 of the second dimension of
        /// SNESPalette.data.
        /// </summary>
        private NumericUpDown[] rgb = new NumericUpDown[3];

        public TilesetPaletteEditor()
        {
            Tileset8Editor.AddTitle(this, "Tileset Palettes");
            Tileset8Editor.AddUpDown(this, "Palette set", this.setUpDown, 20, 42, new EventHandler(this.setUpDown_ValueChanged));
            this.palettePicture.Location = new Point(20, 72);
            this.palettePicture.Size = new Size(16 * SWATCH, 8 * SWATCH);
            this.palettePicture.MouseDown += new MouseEventHandler(this.palettePicture_MouseDown);
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Location = new Point(20, 72 + 8 * SWATCH + 10);
            this.Controls.AddRange(new Control[] { this.palettePicture, this.selectedLabel });
            string[] names = { "R", "G", "B" };
            for (int i = 0; i < 3; i++)
            {
                Label l = new Label();
                l.Text = names[i];
                l.AutoSize = true;
                l.Location = new Point(20 + i * 70, 72 + 8 * SWATCH + 37);
                this.rgb[i] = new NumericUpDown();
                this.rgb[i].Maximum = 31;
                this.rgb[i].Location = new Point(36 + i * 70, 72 + 8 * SWATCH + 35);
                this.rgb[i].Size = new Size(44, 20);
                this.rgb[i].ValueChanged += new EventHandler(this.rgb_ValueChanged);
                this.Controls.Add(l);
                this.Controls.Add(this.rgb[i]);
            }
            this.Size = new Size(400, 300);
        }

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            showPaletteSet(0);
        }

        public void SavePalettesToProject(ProjectFile p)
        {
            // All palettes go into one file, which is added only once palettesModified is set.
            if (tileManager.palettesModified)
            {
                p.addFile(new TilesetPalettesContainedFile(tileManager));
            }
        }

        public void DrawPalette()
        {
            if (this.tileManager == null || this.tileManager.palettes.Count <= 7)
            {
                return;
            }
            // n*7+1 palettes hold n sets of seven plus the extra palette that row 7 of the last
            // set reads.
            this.setUpDown.Maximum = (this.tileManager.palettes.Count - 1) / 7 - 1;
            Bitmap b = new Bitmap(16 * SWATCH, 8 * SWATCH);
            Graphics g = Graphics.FromImage(b);
            for (int pal = 0; pal < 8; pal++)
            {
                SNESPalette p = this.tileManager.getPalette((int)this.setUpDown.Value, pal);
                for (int c = 0; c < 16; c++)
                {
                    // Channels are stored red, green, blue, so they pass to FromArgb in that
                    // order, with full alpha.
                    Color col = Color.FromArgb(p.data[c, 0], p.data[c, 1], p.data[c, 2]);
                    g.FillRectangle(new SolidBrush(col), c * SWATCH, pal * SWATCH, SWATCH - 1, SWATCH - 1);
                }
            }
            // The frame uses the selected cell's painted rectangle: black on its edge and white
            // one pixel inside it.
            Rectangle r = new Rectangle(this.selectedColor * SWATCH, this.selectedPalette * SWATCH, SWATCH - 1, SWATCH - 1);
            g.DrawRectangle(Pens.Black, r);
            g.DrawRectangle(Pens.White, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
            this.palettePicture.Image = b;
            this.selectedLabel.Text = "Palette " + this.selectedPalette + ", colour " + this.selectedColor;
        }

        /// <summary>
        /// Fills the colour boxes from the selected colour.
        /// </summary>
        public void GetColor()
        {
            if (this.tileManager == null || this.tileManager.palettes.Count <= 7)
            {
                return;
            }
            SNESPalette p = this.tileManager.getPalette((int)this.setUpDown.Value, this.selectedPalette);
            this.updating = true;
            for (int i = 0; i < 3; i++)
            {
                // Channels are stored as bytes, and dividing by 8 maps them to SNES steps: 200
                // becomes 25 and 255 becomes 31.
                this.rgb[i].Value = p.data[this.selectedColor, i] / 8;
            }
            this.updating = false;
        }

        public void showPaletteSet(int set)
        {
            this.setUpDown.Value = set;
            this.DrawPalette();
            this.GetColor();
        }

        public void showTilesetPalette(int set, int palette)
        {
            // Set before showPaletteSet so that the redraw and the boxes use this row; the
            // selected column is kept.
            this.selectedPalette = palette;
            this.showPaletteSet(set);
        }

        private void setUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Row and column stay the same, so the boxes are refilled with the colour in that same
            // cell of the new set.
            this.DrawPalette();
            this.GetColor();
        }

        private void palettePicture_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks to the right of or below the 16 by 8 grid are ignored; a click at (45, 130)
            // selects colour 2 of palette 6.
            if (e.X >= 16 * SWATCH || e.Y >= 8 * SWATCH)
            {
                return;
            }
            this.selectedColor = e.X / SWATCH;
            this.selectedPalette = e.Y / SWATCH;
            this.DrawPalette();
            this.GetColor();
        }

        private void rgb_ValueChanged(object sender, EventArgs e)
        {
            if (this.updating || this.tileManager == null || this.tileManager.palettes.Count <= 7)
            {
                return;
            }
            SNESPalette p = this.tileManager.getPalette((int)this.setUpDown.Value, this.selectedPalette);
            for (int i = 0; i < 3; i++)
            {
                // All three channels are rewritten from the boxes, each multiplied by 8, so 31
                // gives 248; a channel stored as 255 becomes 248 once any box of that colour
                // changes.
                p.data[this.selectedColor, i] = (byte)((int)this.rgb[i].Value * 8);
            }
            this.tileManager.palettesModified = true;
            this.DrawPalette();
        }

        /// <summary>
        /// Writes every palette, in the project's TilesetPalettesContainedFile format.
        /// </summary>
        public void WriteToFile(BinaryWriter w)
        {
            w.Write(new TilesetPalettesContainedFile(this.tileManager).data);
        }

        public void ReadFromFile(BinaryReader r)
        {
            // The whole stream becomes one buffer; decodePalettes loads it into the manager, and
            // the view is refreshed only when it reports success.
            TilesetPalettesContainedFile file = new TilesetPalettesContainedFile("", r.ReadBytes((int)r.BaseStream.Length));
            if (file.decodePalettes(this.tileManager))
            {
                this.DrawPalette();
                this.GetColor();
            }
        }

    }
}
