/*
 * The World map tiles node: the tiles at double size (a click selects one), the selected tile
 * enlarged (a click or drag paints the chosen colour), its palette's colours (a click chooses
 * one) and the palette number of the tile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Edits the world map tiles: a grid of all tiles, the selected tile enlarged for painting, its
    /// palette's 16 colours and its palette number. Each change is written into WorldMap.current
    /// and then redrawn.
    /// </summary>
    public class WorldMapTileEditor : UserControl
    {
        /// <summary>
        /// Zoom of the enlarged tile: one tile pixel is drawn as 24 by 24 screen pixels, so an 8 by
        /// 8 tile fills 192 by 192.
        /// </summary>
        private const int PIXEL = 24;

        private PictureBox tilesBox;
        private PictureBox tileBox;
        private PictureBox colorsBox;
        private NumericUpDown paletteUpDown;
        private Label tileLabel;

        private int selectedTile;
        /// <summary>
        /// Index of the colour within the tile's palette, from 0 to 15; painting writes this index
        /// into the tile.
        /// </summary>
        private int selectedColor = 1;
        /// <summary>
        /// Set while updateSelection sets paletteUpDown, so the handler does not store the palette
        /// back.
        /// </summary>
        private bool updating;

        public WorldMapTileEditor()
        {
            Dock = DockStyle.Fill;
            AutoScroll = true;
            tilesBox = new PictureBox();
            tilesBox.Name = "tilesBox";
            tilesBox.Location = new Point(4, 4);
            tilesBox.SizeMode = PictureBoxSizeMode.AutoSize;
            tilesBox.MouseDown += new MouseEventHandler(tilesBox_MouseDown);
            tileBox = new PictureBox();
            tileBox.Name = "tileBox";
            tileBox.Location = new Point(270, 4);
            tileBox.Size = new Size(8 * PIXEL, 8 * PIXEL);
            tileBox.MouseDown += new MouseEventHandler(tileBox_Mouse);
            tileBox.MouseMove += new MouseEventHandler(tileBox_Mouse);
            colorsBox = new PictureBox();
            colorsBox.Name = "colorsBox";
            colorsBox.Location = new Point(270, 8 * PIXEL + 10);
            colorsBox.Size = new Size(8 * PIXEL, 2 * PIXEL);
            colorsBox.MouseDown += new MouseEventHandler(colorsBox_MouseDown);
            tileLabel = new Label();
            tileLabel.Location = new Point(270, 10 * PIXEL + 16);
            tileLabel.AutoSize = true;
            Label paletteLabel = new Label();
            paletteLabel.Text = "Palette";
            paletteLabel.Location = new Point(270, 10 * PIXEL + 42);
            paletteLabel.AutoSize = true;
            paletteUpDown = new NumericUpDown();
            paletteUpDown.Location = new Point(330, 10 * PIXEL + 40);
            paletteUpDown.Width = 60;
            paletteUpDown.ValueChanged += new EventHandler(paletteUpDown_ValueChanged);
            Controls.Add(tilesBox);
            Controls.Add(tileBox);
            Controls.Add(colorsBox);
            Controls.Add(tileLabel);
            Controls.Add(paletteLabel);
            Controls.Add(paletteUpDown);
            WorldMap.changed += new EventHandler(worldMapChanged);
        }

        private void worldMapChanged(object sender, EventArgs e)
        {
            // Changes sent by this editor are skipped because this editor has already redrawn
            // after making them.
            if (sender != this && Parent != null)
            {
                DrawTiles();
                updateSelection();
            }
        }

        public void DrawTiles()
        {
            // Drawn at scale 2, so each 8-pixel tile takes 16 screen pixels, the size
            // tilesBox_MouseDown divides by.
            tilesBox.Image = WorldMap.current.DrawTileGrid(2, selectedTile);
        }

        public void updateSelection()
        {
            WorldMap w = WorldMap.current;
            int palette = w.tilePalettes[selectedTile];
            Bitmap tile = new Bitmap(8 * PIXEL, 8 * PIXEL);
            // Uses 4 bytes per pixel: 192 * 192 * 4 = 147456 bytes, with a row width of 192 passed
            // to DrawTile.
            byte[] buffer = new byte[8 * PIXEL * 8 * PIXEL * 4];
            w.DrawTile(selectedTile, buffer, 8 * PIXEL, 0, 0, PIXEL);
            Util.CopyBufferToImage(buffer, tile);
            tileBox.Image = tile;

            Bitmap colors = new Bitmap(8 * PIXEL, 2 * PIXEL);
            Graphics g = Graphics.FromImage(colors);
            for (int i = 0; i < 16; i++)
            {
                // Lays the 16 colours out in two rows of 8: colour i goes in column i % 8 and row
                // i / 8, so colour 11 is at column 3, row 1.
                g.FillRectangle(new SolidBrush(w.getColor(palette, i)), i % 8 * PIXEL, i / 8 * PIXEL, PIXEL, PIXEL);
            }
            g.Dispose();
            WorldMap.DrawSelection(colors, selectedColor % 8 * PIXEL, selectedColor / 8 * PIXEL, PIXEL);
            colorsBox.Image = colors;

            tileLabel.Text = "Tile " + selectedTile + ", colour " + selectedColor;
            updating = true;
            // Maximum is set before Value so that a palette number above the old maximum does not
            // make NumericUpDown throw.
            paletteUpDown.Maximum = w.palettes.Length - 1;
            paletteUpDown.Value = palette;
            updating = false;
        }

        private void tilesBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The grid has 16 tiles per row, each 16 pixels across: a click at (40, 20) is row 1,
            // column 2, which is tile 18.
            int t = e.Y / 16 * 16 + e.X / 16;
            if (t < WorldMap.current.tiles.Length)
            {
                selectedTile = t;
                DrawTiles();
                updateSelection();
            }
        }

        /// <summary>
        /// The same handler serves MouseDown and MouseMove, so dragging with the left button paints
        /// every pixel it crosses.
        /// </summary>
        private void tileBox_Mouse(object sender, MouseEventArgs e)
        {
            int x = e.X / PIXEL;
            int y = e.Y / PIXEL;
            // While the button is held the mouse may leave the tile.
            if (e.Button != MouseButtons.Left || x < 0 || y < 0 || x > 7 || y > 7)
            {
                return;
            }
            SNESTile tile = WorldMap.current.tiles[selectedTile];
            // Only a pixel that changes sets modified and redraws, so dragging over pixels of the
            // same colour does nothing.
            if (tile.data[y * 8 + x] != selectedColor)
            {
                tile.data[y * 8 + x] = (byte)selectedColor;
                WorldMap.current.setModified(this);
                DrawTiles();
                updateSelection();
            }
        }

        private void colorsBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The inverse of the two-row layout: a click at (60, 30) is row 1, column 2, which is
            // colour 10.
            selectedColor = e.Y / PIXEL * 8 + e.X / PIXEL;
            updateSelection();
        }

        private void paletteUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (!updating)
            {
                // Sets the palette number of the selected tile only.
                WorldMap.current.tilePalettes[selectedTile] = (byte)paletteUpDown.Value;
                WorldMap.current.setModified(this);
                DrawTiles();
                updateSelection();
            }
        }
    }
}
