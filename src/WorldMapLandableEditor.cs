/*
 * The Landable tiles node: the world map tiles at triple size, a green frame on each tile that
 * can be landed on. A click on a tile selects it and toggles its flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapLandableEditor : UserControl
    {
        /// <summary>
        /// On-screen edge of a tile: SIZE / 8 = 3 is the scale given to DrawTileGrid, and the same
        /// 24 turns click positions back into tile numbers, so both stay in step.
        /// </summary>
        private const int SIZE = 24;

        private PictureBox tilesBox;
        private Label tileLabel;
        private int selectedTile;

        public WorldMapLandableEditor()
        {
            Dock = DockStyle.Fill;
            AutoScroll = true;
            tileLabel = new Label();
            tileLabel.Location = new Point(4, 4);
            tileLabel.AutoSize = true;
            tilesBox = new PictureBox();
            tilesBox.Name = "tilesBox";
            tilesBox.Location = new Point(4, 26);
            tilesBox.SizeMode = PictureBoxSizeMode.AutoSize;
            tilesBox.MouseDown += new MouseEventHandler(tilesBox_MouseDown);
            Controls.Add(tileLabel);
            Controls.Add(tilesBox);
            WorldMap.changed += new EventHandler(worldMapChanged);
        }

        private void worldMapChanged(object sender, EventArgs e)
        {
            // Its own edits are skipped because the click handler redraws directly; a control with
            // no Parent is not in the window and skips redrawing.
            if (sender != this && Parent != null)
            {
                DrawTiles();
                DrawLandables();
            }
        }

        public void DrawTiles()
        {
            // DrawTileGrid returns a new Bitmap each call, so DrawLandables must follow to put the
            // frames back.
            tilesBox.Image = WorldMap.current.DrawTileGrid(SIZE / 8, selectedTile);
        }

        /// <summary>
        /// Frames the landable tiles on the image DrawTiles made.
        /// </summary>
        public void DrawLandables()
        {
            WorldMap w = WorldMap.current;
            Graphics g = Graphics.FromImage(tilesBox.Image);
            Pen pen = new Pen(Color.Lime, 2);
            for (int t = 0; t < w.landable.Length; t++)
            {
                if (w.landable[t])
                {
                    // Tile 17 (column 1, row 1) gets an 18-pixel square at (27, 27), inset inside
                    // the selection box.
                    g.DrawRectangle(pen, t % 16 * SIZE + 3, t / 16 * SIZE + 3, SIZE - 6, SIZE - 6);
                }
            }
            g.Dispose();
            tilesBox.Invalidate();
            // selectedTile must be below landable.Length here; ShowTile passes its argument
            // through unchecked.
            tileLabel.Text = "Tile " + selectedTile + (w.landable[selectedTile] ? ": landable" : ": not landable") + " (a click toggles)";
        }

        public void ShowTile(int tile)
        {
            selectedTile = tile;
            DrawTiles();
            DrawLandables();
        }

        private void tilesBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A click at (50, 30) gives row 1, column 2, so tile 18; clicks past the last tile are
            // ignored.
            int t = e.Y / SIZE * 16 + e.X / SIZE;
            if (t < WorldMap.current.landable.Length)
            {
                selectedTile = t;
                WorldMap.current.landable[t] = !WorldMap.current.landable[t];
                // Passing this lets the other editors redraw while this control's handler skips,
                // leaving the two calls below to redraw it.
                WorldMap.current.setModified(this);
                DrawTiles();
                DrawLandables();
            }
        }
    }
}
