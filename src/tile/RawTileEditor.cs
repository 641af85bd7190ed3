/*
 * Shows a grid of raw game tiles in one of three sets (16-colour, 8-colour or animated) under a
 * palette the user picks, and lets one tile be edited and written back. Clicks, the mouse wheel
 * and the scroll bar move `raw_vscroll` and `selected_raw_index`. `DrawRawTiles` renders the grid
 * from those and the mode flags, and `RefreshTile` loads a copy of the selected tile into the
 * single-tile editor. The Ok button stores that tile into the `TileManager` and sets the modified
 * flags that project saving checks. `setTileManager` must be called before `init` or any drawing,
 * since every draw reads from the manager.
 */
using Ralrator.ProjectFiles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.tile
{
	public class RawTileEditor : UserControl, PaletteListener, MouseWheelControl
	{
		private TileManager tileManager;

		/// <summary>
		/// Index within the current tile set of the tile shown in the single-tile editor; the Ok
		/// button writes to this index.
		/// </summary>
		private int selected_raw_index;

		/// <summary>
		/// Index of the first tile in the top visible row; the scroll callback keeps it a multiple
		/// of 16, one row.
		/// </summary>
		protected int raw_vscroll;

		/// <summary>
		/// Together with `draw_animated` this picks the tile set: animated wins, otherwise true
		/// means 16-colour and false means 8-colour.
		/// </summary>
		private bool draw_16color = true;

		private bool draw_animated;

		/// <summary>
		/// Back buffer of 16×16 tiles, each drawn at double size (16×16 pixels); it is reused on
		/// every redraw.
		/// </summary>
		private Bitmap tilesBitmap = new Bitmap(256, 256);

		/// <summary>
		/// Palette number (0–7 from its up-down) and, in `paletteSet`, palette set (0–127); both
		/// are passed to `getPalette` for every draw.
		/// </summary>
		public int paletteNumber;

		private int paletteSet;

		private int palIndex;

		public bool rawTilesModified;

		private IContainer components = null;

		private NumericUpDown paletteSetUpDown;

		private RadioButton radioButton3;

		private SomEditVScroll somEditVScroll1;

		private Button button2;

		private NumericUpDown paletteUpDown;

		private Label label7;

		private RadioButton radioButton2;

		private RadioButton radioButton1;

		private PictureBox pictureBox3;

		private Label label5;

		private SingleTileControl singleTileControl1;

		private PaletteControl paletteControl1;

		private Button button1;

		private Label label1;

		private CheckBox checkBox1;

		public RawTileEditor()
		{
			this.InitializeComponent();
			this.pictureBox3.MouseUp += new MouseEventHandler(this.pictureBox3_MouseUp);
			this.somEditVScroll1.setScrollable(new RawTileEditor.ScrollCallback(this));
			this.paletteControl1.addListener(this);
		}

		public void paletteModified()
		{
			this.tileManager.palettesModified = true;
			this.singleTileControl1.Draw();
			this.DrawRawTiles();
		}

		public void workingColorModified(int r, int g, int b)
		{
		}

		public void selectedIndexChanged(int palIndex)
		{
			this.palIndex = palIndex;
			this.singleTileControl1.setPalIndex(palIndex);
		}

		public bool MouseWheel(MouseWheelDir dir, Point location)
		{
			bool result;
			if (Util.MouseWheelOverControl(location, this.pictureBox3))
			{
				if (dir == MouseWheelDir.DOWN)
				{
					this.somEditVScroll1.StepDown();
				}
				else
				{
					this.somEditVScroll1.StepUp();
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void setTileManager(TileManager mgr)
		{
			this.tileManager = mgr;
		}

		public void init()
		{
			// Scroll units are tile indices; the extra 16 leaves room for one more row below the
			// last tile.
			this.somEditVScroll1.setTotalHeight(this.tileManager.num4BPPTiles() + 16);
			this.somEditVScroll1.setViewableHeight(this.pictureBox3.Height);
			this.somEditVScroll1.setScrollAmount(16);
			this.somEditVScroll1.setValue(0);
			this.singleTileControl1.setEditable();
			this.RefreshTile();
			this.UpdatePalette();
		}

		private void pictureBox3_MouseUp(object sender, MouseEventArgs e)
		{
			// Each tile cell is 16 pixels, so a click at (40, 20) with `raw_vscroll` 32 gives
			// column 2, row 1, index 16 + 2 + 32 = 50.
			int scr_x = e.X / 16;
			int scr_y = e.Y / 16;
			this.selected_raw_index = scr_y * 16 + scr_x + this.raw_vscroll;
			// A click past the set's end selects its last tile, which the editor then shows and
			// the Ok button writes.
			if (this.draw_animated)
			{
				if (this.selected_raw_index > this.tileManager.numAnimatedTiles() - 1)
				{
					this.selected_raw_index = this.tileManager.numAnimatedTiles() - 1;
				}
			}
			else if (this.draw_16color)
			{
				if (this.selected_raw_index > this.tileManager.num4BPPTiles() - 1)
				{
					this.selected_raw_index = this.tileManager.num4BPPTiles() - 1;
				}
			}
			else if (this.selected_raw_index > this.tileManager.num3BPPTiles() - 1)
			{
				this.selected_raw_index = this.tileManager.num3BPPTiles() - 1;
			}
			this.RefreshTile();
			this.DrawRawTiles();
		}

		public void ShowRawAnimatedTile(int tileNum, int paletteSet, int palette)
		{
			this.radioButton3.Checked = true;
			this.paletteSetUpDown.Value = paletteSet;
			this.paletteUpDown.Value = palette;
			// The index is set after the mode and palette controls, whose change handlers redraw,
			// so the final draws below show this tile.
			this.selected_raw_index = tileNum;
			this.DrawRawTiles();
			this.UpdatePalette();
			this.RefreshTile();
		}

		public void ShowRaw3BPPTile(int tileNum, int paletteSet, int palette, bool upperHalf)
		{
			this.checkBox1.Checked = upperHalf;
			this.radioButton2.Checked = true;
			this.paletteSetUpDown.Value = paletteSet;
			this.paletteUpDown.Value = palette;
			this.selected_raw_index = tileNum;
			this.DrawRawTiles();
			this.UpdatePalette();
			this.RefreshTile();
		}

		public void ShowRaw4BPPTile(int tileNum, int paletteSet, int palette)
		{
			this.radioButton1.Checked = true;
			this.paletteSetUpDown.Value = paletteSet;
			this.paletteUpDown.Value = palette;
			this.selected_raw_index = tileNum;
			this.DrawRawTiles();
			this.UpdatePalette();
			this.RefreshTile();
		}

		public void UpdatePalette()
		{
			SNESPalette p = this.tileManager.getPalette(this.paletteSet, this.paletteNumber);
			// Animated tiles use 16 colours like 4BPP ones; only the 8-colour set limits the
			// palette view to 3 bits.
			if (this.draw_animated)
			{
				this.paletteControl1.setColorBits(4);
			}
			else if (this.draw_16color)
			{
				this.paletteControl1.setColorBits(4);
			}
			else
			{
				this.paletteControl1.setColorBits(3);
			}
			this.paletteControl1.setPalette(p);
			this.singleTileControl1.setPalette(p);
		}

		public void RefreshTile()
		{
			int curr_tile_index = this.selected_raw_index;
			int tile_limit = this.tileManager.num4BPPTiles();
			if (this.draw_animated)
			{
				tile_limit = this.tileManager.numAnimatedTiles();
			}
			else if (!this.draw_16color)
			{
				tile_limit = this.tileManager.num3BPPTiles();
			}
			// An index past the end leaves the editor unchanged rather than fetching a missing
			// tile.
			if (curr_tile_index < tile_limit)
			{
				SNESTile snes_tile = null;
				if (this.draw_animated)
				{
					snes_tile = this.tileManager.getAnimatedTile(curr_tile_index);
				}
				else if (this.draw_16color)
				{
					snes_tile = this.tileManager.get4BPPTile(curr_tile_index);
				}
				else
				{
					snes_tile = this.tileManager.get3BPPTile(curr_tile_index);
				}
				SNESPalette palette_in_use = this.tileManager.getPalette(this.paletteSet, this.paletteNumber);
				// A copy is handed over so edits stay in the editor until the Ok button stores
				// them through `set*Tile`.
				this.singleTileControl1.setTile(snes_tile.copy());
				this.singleTileControl1.setPalette(palette_in_use);
			}
		}

		public void DrawRawTiles()
		{
			for (int y1 = 0; y1 < 256; y1++)
			{
				for (int x1 = 0; x1 < 256; x1++)
				{
					// Halving maps screen pixels to tile pixels. For example, pixel (37, 50) with
					// scroll 0 gives tile pixel (18, 25), which is tile column 2, row 3 (index
					// 50), at texel (2, 1).
					int x2 = x1 / 2;
					int y2 = y1 / 2;
					int x = x2 / 8;
					// `raw_vscroll` counts tiles, so dividing by 16 turns it into a row offset.
					int y = y2 / 8 + this.raw_vscroll / 16;
					int index = y * 16 + x;
					int tile_limit = this.tileManager.num4BPPTiles();
					if (this.draw_animated)
					{
						tile_limit = this.tileManager.numAnimatedTiles();
					}
					else if (!this.draw_16color)
					{
						tile_limit = this.tileManager.num3BPPTiles();
					}
					if (index < tile_limit)
					{
						int tile_x = x2 % 8;
						int tile_y = y2 % 8;
						SNESTile snes_tile = null;
						if (this.draw_animated)
						{
							snes_tile = this.tileManager.getAnimatedTile(index);
						}
						else if (this.draw_16color)
						{
							snes_tile = this.tileManager.get4BPPTile(index);
						}
						else
						{
							snes_tile = this.tileManager.get3BPPTile(index);
						}
						SNESPalette palette_in_use = this.tileManager.getPalette(this.paletteSet, this.paletteNumber);
						int data_index = snes_tile.data[tile_y * 8 + tile_x];
						if (!this.draw_16color && !this.draw_animated && this.checkBox1.Checked)
						{
							// In 8-colour mode with the checkbox on, colour indices 0–7 are
							// shifted to palette entries 8–15.
							data_index += 8;
						}
						byte R = palette_in_use.data[data_index, 0];
						byte G = palette_in_use.data[data_index, 1];
						byte B = palette_in_use.data[data_index, 2];
						Color c = Color.FromArgb(R, G, B);
						this.tilesBitmap.SetPixel(x1, y1, c);
					}
					else
					{
						this.tilesBitmap.SetPixel(x1, y1, Color.Black);
					}
				}
			}
			if (this.selected_raw_index >= this.raw_vscroll && this.selected_raw_index < 1024 + this.raw_vscroll)
			{
				// Because `raw_vscroll` is a whole number of rows, the column comes straight from
				// the index and the row from the offset past the first visible tile.
				int sel_box_x = this.selected_raw_index % 16 * 16;
				int sel_box_y = (this.selected_raw_index - this.raw_vscroll) / 16 * 16;
				Graphics g2 = Graphics.FromImage(this.tilesBitmap);
				// A black outer box with a white inner box stays visible over both light and dark
				// tiles.
				g2.DrawRectangle(Pens.Black, new Rectangle(sel_box_x, sel_box_y, 16, 16));
				g2.DrawRectangle(Pens.White, new Rectangle(sel_box_x + 1, sel_box_y + 1, 14, 14));
				g2.Dispose();
			}
			this.pictureBox3.Image = this.tilesBitmap;
			this.pictureBox3.Refresh();
		}

		private void paletteSetUpDown_ValueChanged(object sender, EventArgs e)
		{
			this.paletteSet = (int)this.paletteSetUpDown.Value;
			this.DrawRawTiles();
			this.UpdatePalette();
		}

		private void paletteUpDown_ValueChanged(object sender, EventArgs e)
		{
			this.paletteNumber = (int)this.paletteUpDown.Value;
			this.DrawRawTiles();
			this.UpdatePalette();
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			// This handler fires both when the button is checked and when it is unchecked, so the
			// mode flags are read again from the buttons rather than toggled. The view also
			// returns to the top because the set's length changes.
			this.raw_vscroll = 0;
			this.somEditVScroll1.setValue(0);
			this.somEditVScroll1.setTotalHeight(this.tileManager.num4BPPTiles() + 16);
			this.draw_16color = this.radioButton1.Checked;
			this.draw_animated = this.radioButton3.Checked;
			// The upper-half palette option only applies to 8-colour tiles.
			this.checkBox1.Visible = (!this.draw_16color && !this.draw_animated);
			this.UpdatePalette();
			this.DrawRawTiles();
		}

		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			this.raw_vscroll = 0;
			this.somEditVScroll1.setValue(0);
			this.somEditVScroll1.setTotalHeight(this.tileManager.num3BPPTiles() + 16);
			this.draw_16color = !this.radioButton2.Checked;
			this.draw_animated = this.radioButton3.Checked;
			this.checkBox1.Visible = (!this.draw_16color && !this.draw_animated);
			this.UpdatePalette();
			this.DrawRawTiles();
		}

		private void radioButton3_CheckedChanged(object sender, EventArgs e)
		{
			this.raw_vscroll = 0;
			this.somEditVScroll1.setValue(0);
			this.somEditVScroll1.setTotalHeight(this.tileManager.numAnimatedTiles() + 16);
			this.draw_animated = this.radioButton3.Checked;
			this.checkBox1.Visible = (!this.draw_16color && !this.draw_animated);
			this.UpdatePalette();
			this.DrawRawTiles();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			SNESTile newTile = this.singleTileControl1.getTile();
			if (this.draw_animated)
			{
				this.tileManager.setAnimatedTile(this.selected_raw_index, newTile);
			}
			else if (this.draw_16color)
			{
				this.tileManager.set4BPPTile(this.selected_raw_index, newTile);
			}
			else
			{
				this.tileManager.set3BPPTile(this.selected_raw_index, newTile);
			}
			// `tileManager.tilesModified` is the flag `SaveTilesToProject` checks;
			// `rawTilesModified` is left public for the code that hosts this panel.
			this.tileManager.tilesModified = true;
			this.rawTilesModified = true;
			this.DrawRawTiles();
		}

		public void SaveTilesToProject(ProjectFile project)
		{
			// Only an edited tile set is added to the project.
			if (this.tileManager.tilesModified)
			{
				TileContainedFile tcf = new TileContainedFile(this.tileManager);
				project.addFile(tcf);
			}
		}

		public void WriteToFile(System.IO.BinaryWriter b)
		{
			TileContainedFile tcf = new TileContainedFile(this.tileManager);
			b.Write(tcf.data);
		}

		public void ReadFromFile(System.IO.BinaryReader b)
		{
			// The whole stream length is read as one tile file.
			TileContainedFile tcf = new TileContainedFile("", b.ReadBytes((int)b.BaseStream.Length));
			// A tile file holds no sprite tiles: those of the ROM stay.
			List<SNESTile> sprites = new List<SNESTile>(this.tileManager.allCharSpriteTiles);
			try
			{
				// The grid and editor are redrawn only when decoding reports success. A thrown
				// exception is logged, and the panel keeps showing what it drew before.
				bool success = tcf.decodeTiles(this.tileManager);
				if (success)
				{
					this.DrawRawTiles();
					this.RefreshTile();
				}
			}
			catch (Exception e)
			{
				LoggingServer.log(string.Concat(e));
			}
			this.tileManager.allCharSpriteTiles.Clear();
			this.tileManager.allCharSpriteTiles.AddRange(sprites);
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps the single-tile editor on the same palette half as the grid.
			this.singleTileControl1.setB1(this.checkBox1.Checked);
			this.singleTileControl1.Draw();
			this.DrawRawTiles();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.paletteSetUpDown = new NumericUpDown();
			this.radioButton3 = new RadioButton();
			this.button2 = new Button();
			this.paletteUpDown = new NumericUpDown();
			this.label7 = new Label();
			this.radioButton2 = new RadioButton();
			this.radioButton1 = new RadioButton();
			this.pictureBox3 = new PictureBox();
			this.label5 = new Label();
			this.button1 = new Button();
			this.paletteControl1 = new PaletteControl();
			this.singleTileControl1 = new SingleTileControl();
			this.somEditVScroll1 = new SomEditVScroll();
			this.label1 = new Label();
			this.checkBox1 = new CheckBox();
			((ISupportInitialize)this.paletteSetUpDown).BeginInit();
			((ISupportInitialize)this.paletteUpDown).BeginInit();
			((ISupportInitialize)this.pictureBox3).BeginInit();
			base.SuspendLayout();
			this.paletteSetUpDown.Location = new Point(142, 322);
			int[] array = new int[4];
			array[0] = 127;
			this.paletteSetUpDown.Maximum = new decimal(array);
			this.paletteSetUpDown.Name = "paletteSetUpDown";
			this.paletteSetUpDown.Size = new Size(52, 20);
			this.paletteSetUpDown.TabIndex = 94;
			this.paletteSetUpDown.ValueChanged += new EventHandler(this.paletteSetUpDown_ValueChanged);
			this.radioButton3.AutoSize = true;
			this.radioButton3.Location = new Point(200, 296);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new Size(94, 17);
			this.radioButton3.TabIndex = 93;
			this.radioButton3.Text = "Animated Tiles";
			this.radioButton3.UseVisualStyleBackColor = true;
			this.radioButton3.CheckedChanged += new EventHandler(this.radioButton3_CheckedChanged);
			this.button2.Location = new Point(200, 323);
			this.button2.Name = "button2";
			this.button2.Size = new Size(75, 23);
			this.button2.TabIndex = 91;
			this.button2.Text = "Edit Palette";
			this.button2.UseVisualStyleBackColor = true;
			this.paletteUpDown.Location = new Point(142, 343);
			int[] array2 = new int[4];
			array2[0] = 7;
			this.paletteUpDown.Maximum = new decimal(array2);
			this.paletteUpDown.Name = "paletteUpDown";
			this.paletteUpDown.Size = new Size(52, 20);
			this.paletteUpDown.TabIndex = 90;
			this.paletteUpDown.ValueChanged += new EventHandler(this.paletteUpDown_ValueChanged);
			this.label7.AutoSize = true;
			this.label7.Location = new Point(23, 325);
			this.label7.Name = "label7";
			this.label7.Size = new Size(117, 13);
			this.label7.TabIndex = 89;
			this.label7.Text = "Show using Palette Set";
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new Point(111, 296);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new Size(83, 17);
			this.radioButton2.TabIndex = 88;
			this.radioButton2.Text = "8 Color Tiles";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new EventHandler(this.radioButton2_CheckedChanged);
			this.radioButton1.AutoSize = true;
			this.radioButton1.Checked = true;
			this.radioButton1.Location = new Point(17, 296);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new Size(89, 17);
			this.radioButton1.TabIndex = 87;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "16 Color Tiles";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
			this.pictureBox3.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox3.Location = new Point(14, 34);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new Size(256, 256);
			this.pictureBox3.TabIndex = 86;
			this.pictureBox3.TabStop = false;
			this.label5.AutoSize = true;
			this.label5.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label5.Location = new Point(19, 9);
			this.label5.Name = "label5";
			this.label5.Size = new Size(90, 20);
			this.label5.TabIndex = 95;
			this.label5.Text = "Tile Editor";
			this.button1.Location = new Point(520, 293);
			this.button1.Name = "button1";
			this.button1.Size = new Size(40, 23);
			this.button1.TabIndex = 98;
			this.button1.Text = "Ok";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.paletteControl1.Location = new Point(304, 296);
			this.paletteControl1.Name = "paletteControl1";
			this.paletteControl1.Size = new Size(215, 90);
			this.paletteControl1.TabIndex = 97;
			this.singleTileControl1.BorderStyle = BorderStyle.FixedSingle;
			this.singleTileControl1.Location = new Point(304, 34);
			this.singleTileControl1.Name = "singleTileControl1";
			this.singleTileControl1.Size = new Size(256, 256);
			this.singleTileControl1.TabIndex = 96;
			this.somEditVScroll1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.somEditVScroll1.Location = new Point(276, 34);
			this.somEditVScroll1.Name = "somEditVScroll1";
			this.somEditVScroll1.Size = new Size(8, 256);
			this.somEditVScroll1.TabIndex = 92;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(69, 345);
			this.label1.Name = "label1";
			this.label1.Size = new Size(71, 13);
			this.label1.TabIndex = 99;
			this.label1.Text = "and Palette #";
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new Point(61, 367);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new Size(180, 17);
			this.checkBox1.TabIndex = 100;
			this.checkBox1.Text = "Show with second half of palette";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.Visible = false;
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.checkBox1);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.paletteControl1);
			base.Controls.Add(this.singleTileControl1);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.paletteSetUpDown);
			base.Controls.Add(this.radioButton3);
			base.Controls.Add(this.somEditVScroll1);
			base.Controls.Add(this.button2);
			base.Controls.Add(this.paletteUpDown);
			base.Controls.Add(this.label7);
			base.Controls.Add(this.radioButton2);
			base.Controls.Add(this.radioButton1);
			base.Controls.Add(this.pictureBox3);
			base.Name = "RawTileEditor";
			base.Size = new Size(584, 392);
			((ISupportInitialize)this.paletteSetUpDown).EndInit();
			((ISupportInitialize)this.paletteUpDown).EndInit();
			((ISupportInitialize)this.pictureBox3).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public class ScrollCallback : SomeditVScrollable
		{
			private RawTileEditor ed;

			public ScrollCallback(RawTileEditor ed)
			{
				this.ed = ed;
			}

			public void vScrollChanged(SomEditVScroll source, int newValue)
			{
				if (newValue < 0)
				{
					newValue = 0;
				}
				// Negative values become 0, and values are rounded down to a whole row. For
				// example, 37 becomes 32, so the top row shows tiles 32–47.
				this.ed.raw_vscroll = newValue / 16 * 16;
				this.ed.DrawRawTiles();
			}

			public void hScrollChanged(SomEditVScroll source, int newValue)
			{
			}
		}
	}
}
