/*
 * The World map node: the map at one screen pixel a tile pixel (scrolling), and at the right the
 * tiles to pick from at double size. A click or a drag on the map puts the chosen tile; each
 * press of the button is one step that undo takes back. Loads the map from the project's
 * "worldmap" entry or else from the ROM, and saves it to the project, to the ROM, to a .s_w file
 * (WorldMap.Serialize) and to a PNG.
 */
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapEditorControl : UserControl
    {
        private Panel mapPanel;
        private PictureBox mapBox;
        private PictureBox tilesBox;
        private Label tileLabel;
        private Button landableButton;

        private Bitmap mapImage;
        private byte[] mapBuffer;
        private int selectedTile;

        /// <summary>
        /// Cells put since the last draw; DrawMap(false, ...) redraws only these.
        /// </summary>
        private List<int> changedCells = new List<int>();

        /// <summary>
        /// One entry per mouse press that changed the map: its {cell, old tile} pairs in order.
        /// </summary>
        private Stack<List<int[]>> undoStack = new Stack<List<int[]>>();
        private List<int[]> stroke = new List<int[]>();

        public WorldMapEditorControl()
        {
            Dock = DockStyle.Fill;
            mapPanel = new Panel();
            mapPanel.AutoScroll = true;
            mapPanel.Dock = DockStyle.Fill;
            mapBox = new PictureBox();
            mapBox.Name = "mapBox";
            mapBox.SizeMode = PictureBoxSizeMode.AutoSize;
            mapBox.MouseDown += new MouseEventHandler(mapBox_MouseDown);
            mapBox.MouseMove += new MouseEventHandler(mapBox_MouseMove);
            mapPanel.Controls.Add(mapBox);

            Panel side = new Panel();
            side.Dock = DockStyle.Right;
            side.Width = 270;
            tilesBox = new PictureBox();
            tilesBox.Name = "tilesBox";
            tilesBox.Location = new Point(4, 4);
            tilesBox.SizeMode = PictureBoxSizeMode.AutoSize;
            tilesBox.MouseDown += new MouseEventHandler(tilesBox_MouseDown);
            tileLabel = new Label();
            tileLabel.Location = new Point(4, 266);
            tileLabel.AutoSize = true;
            landableButton = new Button();
            landableButton.Text = "Landable...";
            landableButton.Location = new Point(4, 290);
            landableButton.Width = 100;
            landableButton.Click += new EventHandler(landableButton_Click);
            side.Controls.Add(tilesBox);
            side.Controls.Add(tileLabel);
            side.Controls.Add(landableButton);

            Controls.Add(mapPanel);
            Controls.Add(side);
            WorldMap.changed += new EventHandler(worldMapChanged);
        }

        private void worldMapChanged(object sender, EventArgs e)
        {
            if (sender != this && Parent != null)
            {
                DrawMap(true, true);
            }
        }

        public void undo()
        {
            if (undoStack.Count == 0)
            {
                return;
            }
            List<int[]> last = undoStack.Pop();
            for (int i = last.Count - 1; i >= 0; i--)
            {
                WorldMap.current.map[last[i][0]] = (byte)last[i][1];
                changedCells.Add(last[i][0]);
            }
            WorldMap.current.setModified(this);
            DrawMap(false, false);
        }

        /// <summary>
        /// whole: draws every cell, else only the cells changed since the last draw; tiles: the
        /// tiles may have changed, so the tile view is drawn again too.
        /// </summary>
        public void DrawMap(bool whole, bool tiles)
        {
            WorldMap w = WorldMap.current;
            if (mapImage == null || mapImage.Width != w.width * 8 || mapImage.Height != w.height * 8)
            {
                mapImage = new Bitmap(w.width * 8, w.height * 8);
                mapBuffer = new byte[w.width * 8 * w.height * 8 * 4];
                whole = true;
            }
            if (whole)
            {
                changedCells.Clear();
                for (int cell = 0; cell < w.map.Length; cell++)
                {
                    changedCells.Add(cell);
                }
            }
            foreach (int cell in changedCells)
            {
                w.DrawTile(w.map[cell], mapBuffer, w.width * 8, cell % w.width * 8, cell / w.width * 8, 1);
            }
            changedCells.Clear();
            Util.CopyBufferToImage(mapBuffer, mapImage);
            mapBox.Image = mapImage;
            mapBox.Invalidate();
            if (tiles)
            {
                RefreshTileView();
            }
        }

        public void RefreshTileView()
        {
            tilesBox.Image = WorldMap.current.DrawTileGrid(2, selectedTile);
            tileLabel.Text = "Tile " + selectedTile;
        }

        private void tilesBox_MouseDown(object sender, MouseEventArgs e)
        {
            int t = e.Y / 16 * 16 + e.X / 16;
            if (t < WorldMap.current.tiles.Length)
            {
                selectedTile = t;
                RefreshTileView();
            }
        }

        private void mapBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                stroke = new List<int[]>();
                putTile(e.X, e.Y);
            }
        }

        private void mapBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                putTile(e.X, e.Y);
            }
        }

        private void putTile(int x, int y)
        {
            WorldMap w = WorldMap.current;
            // While the button is held the mouse may leave the map.
            if (x < 0 || y < 0 || x >= w.width * 8 || y >= w.height * 8)
            {
                return;
            }
            int cell = y / 8 * w.width + x / 8;
            if (w.map[cell] == selectedTile)
            {
                return;
            }
            if (stroke.Count == 0)
            {
                undoStack.Push(stroke);
            }
            stroke.Add(new int[] { cell, w.map[cell] });
            w.map[cell] = (byte)selectedTile;
            changedCells.Add(cell);
            w.setModified(this);
            DrawMap(false, false);
        }

        private void landableButton_Click(object sender, EventArgs e)
        {
            Form1.instance.ShowLandable(selectedTile);
        }

        public void LoadWorldMap(ProjectFile p)
        {
            WorldMapContainedFile f = p.getFileById<WorldMapContainedFile>(typeof(WorldMapContainedFile), 1);
            if (f != null)
            {
                WorldMap.current = f.decodeWorldMap();
                // Marked so that Export to ROM writes the project's map.
                WorldMap.current.modified = true;
            }
            else
            {
                WorldMap.current = WorldMap.LoadFromRom(Form1.currentRom);
            }
            undoStack.Clear();
        }

        public void SaveWorldMapToProject(ProjectFile p)
        {
            if (WorldMap.current.modified)
            {
                p.addFile(new WorldMapContainedFile(WorldMap.current));
            }
        }

        public void SaveWorldMap(BinaryWriter w)
        {
            if (WorldMap.current.modified)
            {
                WorldMap.current.SaveToRom(w);
            }
        }

        public void WriteToFile(BinaryWriter w)
        {
            w.Write(WorldMap.current.Serialize());
        }

        public void ReadFromFile(BinaryReader r)
        {
            WorldMap m = WorldMap.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (m == null)
            {
                Form1.instance.StatusMessage("Not a world map file.");
                return;
            }
            WorldMap.current = m;
            undoStack.Clear();
            m.setModified(this);
            DrawMap(true, true);
        }

        public void WriteToPng(string fileName)
        {
            DrawMap(true, false);
            mapImage.Save(fileName, ImageFormat.Png);
        }
    }
}
