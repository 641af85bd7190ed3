using Ralrator.map;
using Ralrator.ProjectFiles;
using Ralrator.som;
using Ralrator.tile;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows one map piece drawn at double size from its 16x16 tiles in a chosen 16x16 tileset,
    /// 8x8 tileset and palette set; foreground pieces take their tiles from 192 on, as the
    /// composite map draws them. Beside it the tileset's tiles that a piece byte can name: a click
    /// there picks one, a click on the piece puts it there. Each change can be undone, marks the
    /// piece modified and tells the composite map.
    /// </summary>
    public class MapEditorControl : UserControl
    {
        /// <summary>
        /// Indexed by piece number + 2; entries 0-2 stay null. The loader's own array, so edits
        /// made here are the ones it saves.
        /// </summary>
        public static MapPiece[] allmaps;
        private SOMMapPieceLoader loader;
        private TileManager tileManager;

        /// <summary>
        /// The piece number and a copy of the piece from before each change, the last on top.
        /// </summary>
        private Stack<KeyValuePair<int, MapPiece>> undoStack = new Stack<KeyValuePair<int, MapPiece>>();

        private byte selectedTile;

        private NumericUpDown pieceUpDown = new NumericUpDown();
        private NumericUpDown tileset16UpDown = new NumericUpDown();
        private NumericUpDown tileset8UpDown = new NumericUpDown();
        private NumericUpDown paletteSetUpDown = new NumericUpDown();
        private CheckBox foregroundBox = new CheckBox();
        private Label selectedLabel = new Label();
        private Panel piecePanel = new Panel();
        private PictureBox piecePicture = new PictureBox();
        private PictureBox tilesPicture = new PictureBox();

        public MapEditorControl()
        {
            Tileset8Editor.AddTitle(this, "Map Pieces");
            EventHandler view = new EventHandler(this.view_Changed);
            Tileset8Editor.AddUpDown(this, "Piece", this.pieceUpDown, 20, 44, view);
            Tileset8Editor.AddUpDown(this, "Tileset16", this.tileset16UpDown, 160, 44, view);
            Tileset8Editor.AddUpDown(this, "8x8 tileset", this.tileset8UpDown, 300, 44, view);
            Tileset8Editor.AddUpDown(this, "Palette set", this.paletteSetUpDown, 440, 44, view);
            this.foregroundBox.Text = "Foreground";
            this.foregroundBox.AutoSize = true;
            this.foregroundBox.Location = new Point(580, 45);
            this.foregroundBox.CheckedChanged += view;
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Location = new Point(680, 47);
            this.piecePanel.Location = new Point(20, 72);
            this.piecePanel.Size = new Size(400, 512);
            this.piecePanel.AutoScroll = true;
            this.piecePanel.Controls.Add(this.piecePicture);
            this.piecePicture.MouseDown += new MouseEventHandler(this.piecePicture_MouseDown);
            this.tilesPicture.Location = new Point(430, 72);
            this.tilesPicture.Size = new Size(512, 512);
            this.tilesPicture.MouseDown += new MouseEventHandler(this.tilesPicture_MouseDown);
            this.Controls.AddRange(new Control[] { this.foregroundBox, this.selectedLabel, this.piecePanel, this.tilesPicture });
            this.Size = new Size(960, 600);
            // The tiles may have been edited elsewhere since the view was last shown.
            this.ParentChanged += delegate { this.DrawPiece(); };
        }

        public void setTileManager(TileManager t)
        {
            tileManager = t;
        }

        public void LoadMaps(ProjectFile p)
        {
            loader = new SOMMapPieceLoader();
            loader.LoadMaps(p);
            allmaps = loader.allmaps;
            undoStack.Clear();
            this.DrawPiece();
        }

        public void SaveMapPiecesToProject(ProjectFile p)
        {
            loader.SaveMapPiecesToProject(p);
        }

        public void SaveMapPieces(BinaryWriter w)
        {
            loader.SaveMaps(w);
        }

        /// <summary>
        /// Puts back the piece as it was before the last change, and shows it.
        /// </summary>
        public void undo()
        {
            if (undoStack.Count == 0)
            {
                return;
            }
            KeyValuePair<int, MapPiece> last = undoStack.Pop();
            this.SetPiece(last.Key, last.Value);
            this.pieceUpDown.Value = last.Key;
            this.DrawPiece();
        }

        public void ShowMap(int map, bool foreground, int tileset16, int tileset8, int paletteSet)
        {
            if (!this.setLimits())
            {
                return;
            }
            this.pieceUpDown.Value = map;
            this.foregroundBox.Checked = foreground;
            this.tileset16UpDown.Value = tileset16;
            this.tileset8UpDown.Value = tileset8;
            this.paletteSetUpDown.Value = paletteSet;
            this.DrawPiece();
        }

        /// <summary>
        /// "Save map pieces": writes the pieces into the loaded ROM's data, as Export to ROM does.
        /// </summary>
        public void SaveMaps()
        {
            RomExpansionController.getInstance().reset();
            loader.SaveMaps(Form1.RomWrite);
        }

        /// <summary>
        /// Writes the shown piece, in the project's MapPieceContainedFile format.
        /// </summary>
        public void WriteToFile(BinaryWriter w)
        {
            w.Write(allmaps[(int)this.pieceUpDown.Value].Serialize());
        }

        /// <summary>
        /// Replaces the shown piece with the file's; a file of another version changes nothing.
        /// </summary>
        public void ReadFromFile(BinaryReader r)
        {
            MapPiece p = MapPiece.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (p == null)
            {
                return;
            }
            int n = (int)this.pieceUpDown.Value;
            this.undoStack.Push(new KeyValuePair<int, MapPiece>(n, allmaps[n].clone()));
            this.SetPiece(n, p);
            this.DrawPiece();
        }

        /// <summary>
        /// Makes p piece n, marked modified for saving, and has the composite maps redrawn.
        /// </summary>
        private void SetPiece(int n, MapPiece p)
        {
            p.mapNum = n;
            p.modified = true;
            allmaps[n] = p;
            Form1.instance.MapPieceChanged(n);
        }

        /// <summary>
        /// Fits the choices to what is loaded; false while nothing is.
        /// </summary>
        private bool setLimits()
        {
            if (allmaps == null || this.tileManager == null || this.tileManager.tileset16s.Count == 0 || this.tileManager.tileset8s.Count == 0 || this.tileManager.palettes.Count <= 7)
            {
                return false;
            }
            this.pieceUpDown.Minimum = 3;
            this.pieceUpDown.Maximum = allmaps.Length - 1;
            this.tileset16UpDown.Maximum = this.tileManager.tileset16s.Count - 1;
            this.tileset8UpDown.Maximum = this.tileManager.tileset8s.Count - 1;
            this.paletteSetUpDown.Maximum = (this.tileManager.palettes.Count - 1) / 7 - 1;
            return true;
        }

        /// <summary>
        /// Draws the tileset's tile for piece byte b at x, y (m times 16 pixels); one past the
        /// tileset stays black.
        /// </summary>
        private void DrawTile16(int b, byte[] buffer, int width, int x, int y, int m)
        {
            Tileset16 ts = this.tileManager.getTileset16((int)this.tileset16UpDown.Value);
            int index = b + (this.foregroundBox.Checked ? 192 : 0);
            if (index >= ts.tiles.Count)
            {
                return;
            }
            Tileset8 ts8 = this.tileManager.getTileset8((int)this.tileset8UpDown.Value);
            for (int q = 0; q < 4; q++)
            {
                Tile8WithinTile16 part = ts.getTile(index).getTile(q);
                SNESPalette p = this.tileManager.getPalette((int)this.paletteSetUpDown.Value, part.palette);
                Tileset8Editor.DrawTile8(this.tileManager, ts8, part.tile, p, part.hflip, part.vflip, buffer, width, x + q % 2 * 8 * m, y + q / 2 * 8 * m, m);
            }
        }

        private void DrawPiece()
        {
            if (!this.setLimits())
            {
                return;
            }
            MapPiece piece = allmaps[(int)this.pieceUpDown.Value];
            int w = Math.Max(piece.width * 32, 1);
            int h = Math.Max(piece.height * 32, 1);
            byte[] buffer = new byte[w * h * 4];
            for (int i = 0; i < piece.width * piece.height; i++)
            {
                this.DrawTile16(piece.data[i], buffer, w, i % piece.width * 32, i / piece.width * 32, 2);
            }
            this.piecePicture.Size = new Size(w, h);
            this.piecePicture.Image = Tileset8Editor.ToBitmap(buffer, w, h);

            buffer = new byte[512 * 512 * 4];
            for (int i = 0; i < 256; i++)
            {
                this.DrawTile16(i, buffer, 512, i % 16 * 32, i / 16 * 32, 2);
            }
            Bitmap b = Tileset8Editor.ToBitmap(buffer, 512, 512);
            Tileset8Editor.DrawSelection(b, this.selectedTile % 16 * 32, this.selectedTile / 16 * 32, 32);
            this.tilesPicture.Image = b;
            this.selectedLabel.Text = "Piece " + piece.width + "x" + piece.height + ", tile " + this.selectedTile + " chosen";
        }

        private void view_Changed(object sender, EventArgs e)
        {
            this.DrawPiece();
        }

        private void tilesPicture_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.X < 0 || e.X >= 512 || e.Y < 0 || e.Y >= 512)
            {
                return;
            }
            this.selectedTile = (byte)(e.Y / 32 * 16 + e.X / 32);
            this.DrawPiece();
        }

        private void piecePicture_MouseDown(object sender, MouseEventArgs e)
        {
            int n = (int)this.pieceUpDown.Value;
            MapPiece piece = allmaps[n];
            if (e.X < 0 || e.X >= piece.width * 32 || e.Y < 0 || e.Y >= piece.height * 32)
            {
                return;
            }
            this.undoStack.Push(new KeyValuePair<int, MapPiece>(n, piece.clone()));
            piece.data[e.Y / 32 * piece.width + e.X / 32] = this.selectedTile;
            this.SetPiece(n, piece);
            this.DrawPiece();
        }

    }
}
