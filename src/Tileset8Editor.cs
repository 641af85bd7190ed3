/*
 * Lets the user browse and edit the 8x8 tilesets held by a TileManager, and supplies layout
 * helpers that the palette editor also calls. Every view or selection change goes through
 * DrawTileset. DrawTileset checks the limits, renders all 1024 slots and the selected slot into
 * byte buffers through DrawTile8, and refills the tile controls under the updating flag. Edits in
 * those controls come back through tile_Changed, which writes the selected Tile8 in place and sets
 * the tileset's modified flag, the flag SaveTilesetsToProject reads. setTileManager must run
 * before init, since every drawing path returns early while no manager is set.
 */
using Ralrator.ProjectFiles;
using Ralrator.tile;
using System.IO;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows the 1024 slots of one 8x8 tileset, 32 to a row at double size, in a chosen palette of
    /// a palette set; slots from 864 on take their raw tile from the animated tiles. A click
    /// selects a slot, whose raw tile index, bit depth, palette half (b1) and flag b2 can then be
    /// changed; each change marks the tileset modified for saving. Empty slots stay black.
    /// </summary>
    public class Tileset8Editor : UserControl
    {
        /// <summary>
        /// Null until setTileManager is called; setLimits treats null as nothing loaded, so drawing
        /// and edits do nothing until then.
        /// </summary>
        private TileManager tileManager;

        /// <summary>
        /// Index of the selected slot, 0-1023, counted row by row at 32 per row; it is kept when
        /// the tileset or palette changes.
        /// </summary>
        private int selectedTile;

        /// <summary>
        /// Set while the tile's controls are filled from it, so that filling them writes nothing.
        /// </summary>
        private bool updating;

        private NumericUpDown tilesetUpDown = new NumericUpDown();
        private NumericUpDown paletteSetUpDown = new NumericUpDown();
        private NumericUpDown paletteUpDown = new NumericUpDown();
        private PictureBox tilesPicture = new PictureBox();
        private Label selectedLabel = new Label();
        private PictureBox tilePicture = new PictureBox();
        private NumericUpDown rawUpDown = new NumericUpDown();
        private RadioButton bpp4Radio = new RadioButton();
        private RadioButton bpp3Radio = new RadioButton();
        private CheckBox b1CheckBox = new CheckBox();
        private CheckBox b2CheckBox = new CheckBox();
        private Button rawButton = new Button();

        public Tileset8Editor()
        {
            Tileset8Editor.AddTitle(this, "8x8 Tilesets");
            Tileset8Editor.AddUpDown(this, "Tileset", this.tilesetUpDown, 20, 44, new EventHandler(this.view_Changed));
            Tileset8Editor.AddUpDown(this, "Palette set", this.paletteSetUpDown, 160, 44, new EventHandler(this.view_Changed));
            Tileset8Editor.AddUpDown(this, "Palette", this.paletteUpDown, 300, 44, new EventHandler(this.view_Changed));
            this.paletteUpDown.Maximum = 7;
            this.tilesPicture.Location = new Point(20, 72);
            this.tilesPicture.Size = new Size(512, 512);
            this.tilesPicture.MouseDown += new MouseEventHandler(this.tilesPicture_MouseDown);
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Location = new Point(550, 72);
            this.tilePicture.Location = new Point(550, 95);
            this.tilePicture.Size = new Size(64, 64);
            this.Controls.AddRange(new Control[] { this.tilesPicture, this.selectedLabel, this.tilePicture });
            Tileset8Editor.AddUpDown(this, "Raw tile", this.rawUpDown, 550, 172, new EventHandler(this.tile_Changed));
            this.rawUpDown.Maximum = 0x1FFF;
            this.bpp4Radio.Text = "16 colours";
            this.bpp3Radio.Text = "8 colours";
            this.b1CheckBox.Text = "Upper half of palette (b1)";
            this.b2CheckBox.Text = "Flag b2";
            ButtonBase[] boxes = { this.bpp4Radio, this.bpp3Radio, this.b1CheckBox, this.b2CheckBox };
            // Stacks the two radios and two checkboxes 24 pixels apart from y=200; the radios
            // share this control as container, so checking one clears the other.
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].AutoSize = true;
                boxes[i].Location = new Point(550, 200 + i * 24);
                this.Controls.Add(boxes[i]);
            }
            // A change to any of these controls writes all of them back into the selected tile
            // through tile_Changed.
            this.bpp4Radio.CheckedChanged += new EventHandler(this.tile_Changed);
            this.bpp3Radio.CheckedChanged += new EventHandler(this.tile_Changed);
            this.b1CheckBox.CheckedChanged += new EventHandler(this.tile_Changed);
            this.b2CheckBox.CheckedChanged += new EventHandler(this.tile_Changed);
            this.rawButton.Text = "Edit raw tile";
            this.rawButton.AutoSize = true;
            this.rawButton.Location = new Point(550, 300);
            this.rawButton.Click += new EventHandler(this.rawButton_Click);
            this.Controls.Add(this.rawButton);
            this.Size = new Size(800, 600);
            // The tiles may have been edited elsewhere since the view was last shown.
            this.ParentChanged += delegate { this.DrawTileset(); };
        }

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            ShowTileset(0, 0);
        }

        public void SaveTilesetsToProject(ProjectFile p)
        {
            // Only tilesets flagged modified, by an edit in tile_Changed or by ReadFromFile,
            // become files in the project.
            for (int i = 0; i < GlobalOffsetsAndStuff.numTileset8s; i++)
            {
                Tileset8 t = tileManager.getTileset8(i);
                if (t.modified)
                {
                    p.addFile(new Tileset8ContainedFile(t));
                }
            }
        }

        public void ShowTileset(int tileset, int paletteSet)
        {
            // Maxima are raised first, because NumericUpDown throws when Value is set above its
            // Maximum; when nothing is loaded they are left as they are.
            this.setLimits();
            // Setting Value fires view_Changed and redraws only when the value differs; the
            // explicit DrawTileset below covers the case where it does not.
            this.tilesetUpDown.Value = tileset;
            this.paletteSetUpDown.Value = paletteSet;
            this.DrawTileset();
        }

        public void ShowTile(int tileset, int tile, int paletteSet, int palette)
        {
            // Selection and palette are set before ShowTileset so that its redraw highlights this
            // slot in this palette.
            this.selectedTile = tile;
            this.paletteUpDown.Value = palette;
            this.ShowTileset(tileset, paletteSet);
        }

        /// <summary>
        /// This editor draws on the window's thread and starts no thread, so there is none to end.
        /// </summary>
        public void abortThread()
        {
        }

        /// <summary>
        /// Writes the shown tileset, in the project's Tileset8ContainedFile format.
        /// </summary>
        public void WriteToFile(BinaryWriter w)
        {
            w.Write(new Tileset8ContainedFile(this.tileManager.getTileset8((int)this.tilesetUpDown.Value)).data);
        }

        /// <summary>
        /// Replaces the shown tileset with the file's.
        /// </summary>
        public void ReadFromFile(BinaryReader r)
        {
            int index = (int)this.tilesetUpDown.Value;
            // The stream's full length is read as one buffer, so the reader must be at the start
            // of the stream to get all of the data.
            Tileset8ContainedFile file = new Tileset8ContainedFile("", r.ReadBytes((int)r.BaseStream.Length), index);
            Tileset8 t = file.decodeTileset8();
            // Flagged modified so that SaveTilesetsToProject stores it with the project; it
            // replaces the tileset at the index currently shown.
            t.modified = true;
            this.tileManager.setTileset8(index, t);
            this.DrawTileset();
        }

        /// <summary>
        /// Adds the editor's bold title at its top left.
        /// </summary>
        internal static void AddTitle(Control parent, string text)
        {
            Label title = new Label();
            title.Text = text;
            title.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold);
            title.AutoSize = true;
            title.Location = new Point(19, 9);
            parent.Controls.Add(title);
        }

        internal static void AddUpDown(Control parent, string text, NumericUpDown upDown, int x, int y, EventHandler changed)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            // The label sits 2 pixels lower than the box to line up with its text, and the box
            // starts 70 pixels to its right; callers space their columns 140 pixels apart to fit
            // both.
            l.Location = new Point(x, y + 2);
            upDown.Location = new Point(x + 70, y);
            upDown.Size = new Size(56, 20);
            upDown.ValueChanged += changed;
            parent.Controls.Add(l);
            parent.Controls.Add(upDown);
        }

        /// <summary>
        /// Draws a slot of an 8x8 tileset into a 32-bit buffer (blue, green, red, alpha) that is
        /// width pixels wide, at (x, y), each tile pixel as an m by m block. An 8-colour tile with b1
        /// takes colours 8-15. An empty slot, or one whose raw tile does not exist, draws nothing.
        /// </summary>
        internal static void DrawTile8(TileManager tm, Tileset8 ts, int slot, SNESPalette p, bool hflip, bool vflip, byte[] buffer, int width, int x, int y, int m)
        {
            Tile8 t8 = ts.getTile(slot);
            if (t8 == null)
            {
                return;
            }
            // The slot is resolved to its raw SNESTile through Tile8WithinTile16 with tm and ts;
            // its data holds 64 colour indices, eight per row, as indexed below.
            SNESTile t = new Tile8WithinTile16((ushort)slot, hflip, vflip, 0, false).getTile(tm, ts);
            if (t == null)
            {
                return;
            }
            // A 3-bit tile has only colours 0-7, so b1 shifts it up by 8 into the upper half of
            // the 16-colour palette; a 4-bit tile uses its indices as they are.
            int plus = (t8.bpp == 3 && t8.b1) ? 8 : 0;
            for (int py = 0; py < 8 * m; py++)
            {
                for (int px = 0; px < 8 * m; px++)
                {
                    // Each output pixel maps back to tile pixel px/m; with m=2, output pixels 0
                    // and 1 both read tile column 0, and with hflip both read column 7.
                    int tx = hflip ? 7 - px / m : px / m;
                    int ty = vflip ? 7 - py / m : py / m;
                    int c = t.data[ty * 8 + tx] + plus;
                    // Four bytes per pixel: slot 33 drawn at x=16, y=16 in a 512-wide buffer
                    // starts at byte (16*512+16)*4 = 32832.
                    int i = ((y + py) * width + x + px) * 4;
                    // Palette entries are stored red, green, blue, but the buffer is blue, green,
                    // red, alpha, so the channels are written in reverse; alpha is set later by
                    // ToBitmap.
                    buffer[i] = p.data[c, 2];
                    buffer[i + 1] = p.data[c, 1];
                    buffer[i + 2] = p.data[c, 0];
                }
            }
        }

        /// <summary>
        /// Mono shows no image for a 24-bit bitmap filled this way, hence 32 bits, all opaque:
        /// what nothing was drawn on is black.
        /// </summary>
        internal static Bitmap ToBitmap(byte[] buffer, int width, int height)
        {
            for (int i = 3; i < buffer.Length; i += 4)
            {
                buffer[i] = 255;
            }
            Bitmap b = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Util.CopyBufferToImage(buffer, b);
            return b;
        }

        internal static void DrawSelection(Bitmap b, int x, int y, int size)
        {
            Graphics g = Graphics.FromImage(b);
            // A black outer frame and a white inner frame keep the marker visible on light and
            // dark tiles; size-1 and size-3 keep both inside the cell, because DrawRectangle
            // covers width plus one pixels.
            g.DrawRectangle(Pens.Black, x, y, size - 1, size - 1);
            g.DrawRectangle(Pens.White, x + 1, y + 1, size - 3, size - 3);
        }

        /// <summary>
        /// Fits the choices to what is loaded; false while nothing is.
        /// </summary>
        private bool setLimits()
        {
            // At least eight palettes are needed, since one set reads seven of its own plus the
            // next one as palette 7.
            if (this.tileManager == null || this.tileManager.tileset8s.Count == 0 || this.tileManager.palettes.Count <= 7)
            {
                return false;
            }
            this.tilesetUpDown.Maximum = this.tileManager.tileset8s.Count - 1;
            // With 22 palettes this gives 21/7-1 = 2, allowing sets 0-2; with 8 palettes it gives
            // 0, a single set.
            this.paletteSetUpDown.Maximum = (this.tileManager.palettes.Count - 1) / 7 - 1;
            return true;
        }

        private void DrawTileset()
        {
            if (!this.setLimits())
            {
                return;
            }
            Tileset8 ts = this.tileManager.getTileset8((int)this.tilesetUpDown.Value);
            SNESPalette p = this.tileManager.getPalette((int)this.paletteSetUpDown.Value, (int)this.paletteUpDown.Value);
            // 32 slots of 16 pixels make a 512-pixel row, and 32 such rows cover all 1024 slots.
            byte[] buffer = new byte[512 * 512 * 4];
            for (int slot = 0; slot < 1024; slot++)
            {
                // Slot 34 lands at column 2, row 1, so its top left is (32, 16), drawn at twice
                // size.
                Tileset8Editor.DrawTile8(this.tileManager, ts, slot, p, false, false, buffer, 512, slot % 32 * 16, slot / 32 * 16, 2);
            }
            Bitmap b = Tileset8Editor.ToBitmap(buffer, 512, 512);
            Tileset8Editor.DrawSelection(b, this.selectedTile % 32 * 16, this.selectedTile / 32 * 16, 16);
            this.tilesPicture.Image = b;

            byte[] one = new byte[64 * 64 * 4];
            // The selected slot is drawn again on its own at eight times size, filling the 64 by
            // 64 preview.
            Tileset8Editor.DrawTile8(this.tileManager, ts, this.selectedTile, p, false, false, one, 64, 0, 0, 8);
            this.tilePicture.Image = Tileset8Editor.ToBitmap(one, 64, 64);

            Tile8 t8 = ts.getTile(this.selectedTile);
            this.selectedLabel.Text = "Tile " + this.selectedTile + (this.selectedTile >= 864 ? " (animated)" : "") + (t8 == null ? ": empty" : "");
            // Without this flag, each control set below would call tile_Changed and write the tile
            // back from half-filled controls, for example the new bpp with the previous tile's b1.
            this.updating = true;
            foreach (Control c in new Control[] { this.rawUpDown, this.bpp4Radio, this.bpp3Radio, this.b1CheckBox, this.b2CheckBox, this.rawButton })
            {
                // An empty slot has no Tile8 to edit, so its controls are disabled, which keeps
                // tile_Changed and rawButton_Click from working on a null tile.
                c.Enabled = t8 != null;
            }
            if (t8 != null)
            {
                this.rawUpDown.Value = t8.tileIndex;
                this.bpp3Radio.Checked = t8.bpp == 3;
                // The radios are set as a pair, so any bpp other than 3 shows as 16 colours.
                this.bpp4Radio.Checked = t8.bpp != 3;
                this.b1CheckBox.Checked = t8.b1;
                this.b2CheckBox.Checked = t8.b2;
            }
            this.updating = false;
        }

        private void view_Changed(object sender, EventArgs e)
        {
            this.DrawTileset();
        }

        private void tilesPicture_MouseDown(object sender, MouseEventArgs e)
        {
            // A click outside the 512-pixel grid would give a slot beyond 0-1023.
            if (e.X < 0 || e.X >= 512 || e.Y < 0 || e.Y >= 512)
            {
                return;
            }
            // A click at (40, 20) selects row 1, column 2, which is slot 1*32+2 = 34.
            this.selectedTile = e.Y / 16 * 32 + e.X / 16;
            this.DrawTileset();
        }

        private void tile_Changed(object sender, EventArgs e)
        {
            if (this.updating || !this.setLimits())
            {
                return;
            }
            Tileset8 ts = this.tileManager.getTileset8((int)this.tilesetUpDown.Value);
            Tile8 t8 = ts.getTile(this.selectedTile);
            // All controls are written back together on each change, so after any change the tile
            // matches what the controls show.
            t8.tileIndex = (ushort)this.rawUpDown.Value;
            t8.bpp = this.bpp3Radio.Checked ? 3 : 4;
            t8.b1 = this.b1CheckBox.Checked;
            t8.b2 = this.b2CheckBox.Checked;
            ts.modified = true;
            this.DrawTileset();
        }

        private void rawButton_Click(object sender, EventArgs e)
        {
            Tile8 t8 = this.tileManager.getTileset8((int)this.tilesetUpDown.Value).getTile(this.selectedTile);
            int set = (int)this.paletteSetUpDown.Value;
            int pal = (int)this.paletteUpDown.Value;
            // Slots from 864 on open the animated raw tile; other slots open by bit depth, and the
            // 8-colour editor also gets b1 so it uses the same palette half.
            if (this.selectedTile >= 864)
            {
                Form1.instance.ShowRawAnimatedTile(t8.tileIndex, set, pal);
            }
            else if (t8.bpp == 3)
            {
                Form1.instance.ShowRaw3BPPTile(t8.tileIndex, set, pal, t8.b1);
            }
            else
            {
                Form1.instance.ShowRaw4BPPTile(t8.tileIndex, set, pal);
            }
        }

    }
}
