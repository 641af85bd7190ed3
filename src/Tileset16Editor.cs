/*
 * Edits one 16x16 tileset of the tile manager: three up-downs choose the tileset, the 8x8 tileset
 * it is drawn from and the palette set, and each change redraws. DrawTileset draws twelve rows
 * starting at the scroll bar's row, frames the selected tile, draws that tile at four times size
 * and fills the part controls under the updating flag. A user edit of those controls reaches
 * tile_Changed, which writes all four parts back, marks the set modified and redraws.
 * setTileManager must come before anything draws, since setLimits returns false until tilesets,
 * 8x8 tilesets and palettes are loaded.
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
    /// Shows the 384 tiles of one 16x16 tileset, 16 to a row at double size, twelve rows at a
    /// time (one page holds tiles 0-191, the next 192-383), built from the slots of a chosen 8x8
    /// tileset in a chosen palette set. A click selects a tile, whose four 8x8 parts (top left,
    /// top right, bottom left, bottom right) show their slot, palette, flips and foreground flag
    /// for editing; each change marks the tileset modified for saving.
    /// </summary>
    public class Tileset16Editor : UserControl, SomeditVScrollable
    {
        private TileManager tileManager;

        /// <summary>
        /// Rows shown at once; each row is 16 tiles of 32 view pixels.
        /// </summary>
        private const int ROWS = 12;

        /// <summary>
        /// The index, 0 to 383, in the shown tileset; it is kept when the tileset changes.
        /// </summary>
        private int selectedTile;

        /// <summary>
        /// The first row shown, from the scroll bar.
        /// </summary>
        private int scrollRow;

        /// <summary>
        /// Set while the part controls are filled from the tile, so that filling them writes
        /// nothing.
        /// </summary>
        private bool updating;

        private NumericUpDown tilesetUpDown = new NumericUpDown();
        private NumericUpDown tileset8UpDown = new NumericUpDown();
        private NumericUpDown paletteSetUpDown = new NumericUpDown();
        private PictureBox tilesPicture = new PictureBox();
        private SomEditVScroll scroll = new SomEditVScroll();
        private Label selectedLabel = new Label();
        private PictureBox tilePicture = new PictureBox();
        private NumericUpDown[] slotUpDowns = new NumericUpDown[4];
        private NumericUpDown[] paletteUpDowns = new NumericUpDown[4];
        private CheckBox[] hflipBoxes = new CheckBox[4];
        private CheckBox[] vflipBoxes = new CheckBox[4];
        private CheckBox[] fgBoxes = new CheckBox[4];

        public Tileset16Editor()
        {
            Tileset8Editor.AddTitle(this, "16x16 Tilesets");
            // Any of the three view choices redraws with the new tileset, 8x8 tileset or palette
            // set.
            EventHandler view = new EventHandler(this.view_Changed);
            Tileset8Editor.AddUpDown(this, "Tileset", this.tilesetUpDown, 20, 44, view);
            Tileset8Editor.AddUpDown(this, "8x8 tileset", this.tileset8UpDown, 160, 44, view);
            Tileset8Editor.AddUpDown(this, "Palette set", this.paletteSetUpDown, 300, 44, view);
            this.tilesPicture.Location = new Point(20, 72);
            this.tilesPicture.Size = new Size(512, ROWS * 32);
            this.tilesPicture.MouseDown += new MouseEventHandler(this.tilesPicture_MouseDown);
            this.scroll.Location = new Point(536, 72);
            this.scroll.Size = new Size(8, ROWS * 32);
            this.scroll.setScrollable(this);
            // The scroll bar counts rows: 24 rows of 16 tiles with 12 visible, so its value runs 0
            // to 12, and a step moves one row.
            this.scroll.setTotalHeight(24);
            this.scroll.setViewableHeight(ROWS);
            this.scroll.setScrollAmount(1);
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Location = new Point(560, 72);
            this.tilePicture.Location = new Point(560, 95);
            this.tilePicture.Size = new Size(64, 64);
            this.Controls.AddRange(new Control[] { this.tilesPicture, this.scroll, this.selectedLabel, this.tilePicture });
            string[] names = { "Top left", "Top right", "Bottom left", "Bottom right" };
            EventHandler changed = new EventHandler(this.tile_Changed);
            for (int q = 0; q < 4; q++)
            {
                int y = 175 + q * 75;
                Label l = new Label();
                l.Text = names[q];
                l.AutoSize = true;
                l.Font = new Font(this.Font, FontStyle.Bold);
                l.Location = new Point(560, y);
                this.Controls.Add(l);
                this.slotUpDowns[q] = new NumericUpDown();
                // Each part's slot runs 0 to 1023 and its palette 0 to 7.
                this.slotUpDowns[q].Maximum = 1023;
                Tileset8Editor.AddUpDown(this, "8x8 tile", this.slotUpDowns[q], 560, y + 20, changed);
                this.paletteUpDowns[q] = new NumericUpDown();
                this.paletteUpDowns[q].Maximum = 7;
                Tileset8Editor.AddUpDown(this, "Palette", this.paletteUpDowns[q], 700, y + 20, changed);
                this.hflipBoxes[q] = new CheckBox();
                this.vflipBoxes[q] = new CheckBox();
                this.fgBoxes[q] = new CheckBox();
                CheckBox[] boxes = { this.hflipBoxes[q], this.vflipBoxes[q], this.fgBoxes[q] };
                string[] texts = { "H flip", "V flip", "Foreground" };
                for (int i = 0; i < 3; i++)
                {
                    boxes[i].Text = texts[i];
                    boxes[i].AutoSize = true;
                    boxes[i].Location = new Point(560 + i * 75, y + 45);
                    boxes[i].CheckedChanged += changed;
                    this.Controls.Add(boxes[i]);
                }
                LinkLabel edit = new LinkLabel();
                edit.Text = "Edit 8x8 tile";
                edit.AutoSize = true;
                edit.Location = new Point(840, y + 22);
                edit.Tag = q;
                edit.Click += new EventHandler(this.edit_Click);
                this.Controls.Add(edit);
            }
            this.Size = new Size(960, 480);
            // The tiles may have been edited elsewhere since the view was last shown.
            this.ParentChanged += delegate { this.DrawTileset(); };
        }

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            // Shows tileset 0 with 8x8 tileset 0 and palette set 0.
            ShowTileset(0, 0, 0);
        }

        public void SaveTilesetsToProject(ProjectFile p)
        {
            // Adds a project file only for modified tilesets, from 0 to numTileset16s - 1.
            for (int i = 0; i < GlobalOffsetsAndStuff.numTileset16s; i++)
            {
                Tileset16 t = tileManager.getTileset16(i);
                if (t.modified)
                {
                    p.addFile(new Tileset16ContainedFile(t));
                }
            }
        }

        public void ShowTileset(int tileset16, int tileset8, int paletteSet)
        {
            // setLimits runs first so the values fit the new maxima; each Value change raises
            // view_Changed, and the last DrawTileset covers values that did not change.
            this.setLimits();
            this.tilesetUpDown.Value = tileset16;
            this.tileset8UpDown.Value = tileset8;
            this.paletteSetUpDown.Value = paletteSet;
            this.DrawTileset();
        }

        /// <summary>
        /// The composite map passes the tile as its map pieces number it, with foreground true
        /// when the map's layer adds 192, so tile 5 with foreground is tile 197.
        /// </summary>
        public void ShowTile(int tile, int tileset16, int tileset8, int paletteSet, bool foreground)
        {
            this.selectedTile = tile + (foreground ? 192 : 0);
            // setValue calls back even when the row is unchanged, so scrollRow follows: tile 197
            // gives row 12, showing tiles 192 to 383, and tile 100 gives row 6, showing 96 to 287.
            this.scroll.setValue(this.selectedTile / 16);
            this.ShowTileset(tileset16, tileset8, paletteSet);
        }

        /// <summary>
        /// Writes the shown tileset, in the project's Tileset16ContainedFile format.
        /// </summary>
        public void WriteToFile(BinaryWriter w)
        {
            w.Write(this.tileManager.getTileset16((int)this.tilesetUpDown.Value).Serialize());
        }

        /// <summary>
        /// Replaces the shown tileset with the file's.
        /// </summary>
        public void ReadFromFile(BinaryReader r)
        {
            int index = (int)this.tilesetUpDown.Value;
            // The whole stream is read as the file's bytes.
            Tileset16ContainedFile file = new Tileset16ContainedFile("", r.ReadBytes((int)r.BaseStream.Length), index);
            Tileset16 t = file.decodeTileset16();
            // The decoded set takes the shown index and is marked modified, so
            // SaveTilesetsToProject writes it.
            t.tileset16Index = index;
            t.modified = true;
            this.tileManager.setTileset16(index, t);
            this.DrawTileset();
        }

        public void vScrollChanged(SomEditVScroll s, int v)
        {
            // v is the first row shown, 0 to 12.
            this.scrollRow = v;
            this.DrawTileset();
        }

        public void hScrollChanged(SomEditVScroll s, int v)
        {
        }

        /// <summary>
        /// Fits the choices to what is loaded; false while nothing is.
        /// </summary>
        private bool setLimits()
        {
            // With fewer than eight palettes there is no palette set; until all three lists exist,
            // nothing draws or writes.
            if (this.tileManager == null || this.tileManager.tileset16s.Count == 0 || this.tileManager.tileset8s.Count == 0 || this.tileManager.palettes.Count <= 7)
            {
                return false;
            }
            this.tilesetUpDown.Maximum = this.tileManager.tileset16s.Count - 1;
            this.tileset8UpDown.Maximum = this.tileManager.tileset8s.Count - 1;
            // Palettes are grouped in sets of seven: 57 palettes give a maximum of 56 / 7 - 1 = 7,
            // which is eight sets.
            this.paletteSetUpDown.Maximum = (this.tileManager.palettes.Count - 1) / 7 - 1;
            return true;
        }

        /// <summary>
        /// m is the scale; quarter q sits at column q % 2 and row q / 2, 8 * m pixels apart, so at
        /// scale 2 the bottom right quarter starts 16, 16 from x, y. Each quarter takes its own
        /// palette from the chosen set.
        /// </summary>
        private void DrawTile16(Tile16 t, byte[] buffer, int width, int x, int y, int m)
        {
            Tileset8 ts8 = this.tileManager.getTileset8((int)this.tileset8UpDown.Value);
            for (int q = 0; q < 4; q++)
            {
                Tile8WithinTile16 part = t.getTile(q);
                SNESPalette p = this.tileManager.getPalette((int)this.paletteSetUpDown.Value, part.palette);
                Tileset8Editor.DrawTile8(this.tileManager, ts8, part.tile, p, part.hflip, part.vflip, buffer, width, x + q % 2 * 8 * m, y + q / 2 * 8 * m, m);
            }
        }

        private void DrawTileset()
        {
            if (!this.setLimits())
            {
                return;
            }
            Tileset16 ts = this.tileManager.getTileset16((int)this.tilesetUpDown.Value);
            // The buffer is 512 by 384 pixels at 4 bytes each.
            byte[] buffer = new byte[512 * ROWS * 32 * 4];
            // The loop stops at the set's tile count as well as at the view's 192 tiles, so a
            // short set leaves the rest blank.
            for (int i = 0; i < ROWS * 16 && this.scrollRow * 16 + i < ts.tiles.Count; i++)
            {
                this.DrawTile16(ts.getTile(this.scrollRow * 16 + i), buffer, 512, i % 16 * 32, i / 16 * 32, 2);
            }
            Bitmap b = Tileset8Editor.ToBitmap(buffer, 512, ROWS * 32);
            // The selection is placed relative to the view: tile 200 with scroll row 6 is 104,
            // drawn at column 8, row 6, which is 256, 192.
            int shown = this.selectedTile - this.scrollRow * 16;
            if (shown >= 0 && shown < ROWS * 16)
            {
                Tileset8Editor.DrawSelection(b, shown % 16 * 32, shown / 16 * 32, 32);
            }
            this.tilesPicture.Image = b;

            // The selected tile is drawn at scale 4 into its own 64 by 64 picture.
            Tile16 t = ts.getTile(this.selectedTile);
            byte[] one = new byte[64 * 64 * 4];
            this.DrawTile16(t, one, 64, 0, 0, 4);
            this.tilePicture.Image = Tileset8Editor.ToBitmap(one, 64, 64);
            this.selectedLabel.Text = "Tile " + this.selectedTile;
            // Setting these controls raises tile_Changed; updating stops it from writing the
            // values back.
            this.updating = true;
            for (int q = 0; q < 4; q++)
            {
                Tile8WithinTile16 part = t.getTile(q);
                this.slotUpDowns[q].Value = part.tile;
                this.paletteUpDowns[q].Value = part.palette;
                this.hflipBoxes[q].Checked = part.hflip;
                this.vflipBoxes[q].Checked = part.vflip;
                this.fgBoxes[q].Checked = part.drawFgLayer;
            }
            this.updating = false;
        }

        private void view_Changed(object sender, EventArgs e)
        {
            this.DrawTileset();
        }

        private void tilesPicture_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks outside the 512 by 384 grid are ignored.
            if (e.X < 0 || e.X >= 512 || e.Y < 0 || e.Y >= ROWS * 32)
            {
                return;
            }
            // Row and column of 32 pixels, plus the scroll row: a click at 70, 40 with scroll row
            // 12 selects (1 + 12) * 16 + 2 = 210.
            this.selectedTile = (e.Y / 32 + this.scrollRow) * 16 + e.X / 32;
            this.DrawTileset();
        }

        private void tile_Changed(object sender, EventArgs e)
        {
            if (this.updating || !this.setLimits())
            {
                return;
            }
            Tileset16 ts = this.tileManager.getTileset16((int)this.tilesetUpDown.Value);
            Tile16 t = ts.getTile(this.selectedTile);
            // All four parts are rewritten from the controls, whichever one changed.
            for (int q = 0; q < 4; q++)
            {
                Tile8WithinTile16 part = t.getTile(q);
                part.setTileIndex((ushort)this.slotUpDowns[q].Value);
                part.setPalette((byte)this.paletteUpDowns[q].Value);
                part.setHFlip(this.hflipBoxes[q].Checked);
                part.setVFlip(this.vflipBoxes[q].Checked);
                part.setDrawFgLayer(this.fgBoxes[q].Checked);
            }
            // modified makes SaveTilesetsToProject include this set.
            ts.modified = true;
            this.DrawTileset();
        }

        private void edit_Click(object sender, EventArgs e)
        {
            // The link's Tag holds its quarter, 0 to 3; the 8x8 editor receives the 8x8 tileset,
            // that quarter's slot, the palette set and that quarter's palette.
            int q = (int)((Control)sender).Tag;
            Form1.instance.Show8x8Tile((int)this.tileset8UpDown.Value, (int)this.slotUpDowns[q].Value, (int)this.paletteSetUpDown.Value, (int)this.paletteUpDowns[q].Value);
        }

    }
}
