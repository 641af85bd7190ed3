/*
 * Loads the title screen's tiles, tile map and palettes, plus the tree graphic's tiles and
 * palette, from the ROM and RegionSettings offsets, then draws both at double size.
 * LoadTitleScreen and LoadTreeGraphic must run before Draw, since Draw reads tiles, palettes and
 * treeTiles without null checks. Clicking the palette strip selects a colour and loads it into the
 * R/G/B boxes. Editing a box writes the colour back and sets modified, which is the only state
 * SaveToProject and SaveToRom check.
 */
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows the title screen (32x28 tiles of its tile map) and the tree graphic, and lets the
    /// user change the colours of the title screen's palettes. Only the palettes are saved: to the
    /// project's "titleScreen" section and, when modified, to the ROM.
    /// </summary>
    public class TitleScreenEditor : UserControl
    {
        private SNESTile[] tiles;
        /// <summary>
        /// One 16-bit entry per tile of the 32x28 screen, in rows of 32, read little-endian from
        /// the ROM.
        /// </summary>
        private ushort[] map = new ushort[32 * 28];
        private SNESPalette[] palettes;
        private SNESTile[] treeTiles;
        private SNESPalette treePalette = new SNESPalette();
        private bool modified = false;
        private int selectedPalette = 0, selectedColor = 0;
        /// <summary>
        /// Set while Draw loads the R/G/B boxes, so rgb_ValueChanged neither writes the colour back
        /// nor marks the palettes modified. Without it Draw would call itself again through the
        /// handler.
        /// </summary>
        private bool ignoreValueChanges = false;

        private PictureBox screenBox, paletteBox, treeBox;
        private NumericUpDown[] rgb = new NumericUpDown[3];

        public TitleScreenEditor()
        {
            Label title = new Label();
            title.Text = "Title Screen";
            title.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            title.Location = new Point(10, 9);
            title.AutoSize = true;
            screenBox = new PictureBox();
            screenBox.Location = new Point(10, 40);
            screenBox.Size = new Size(512, 448);
            paletteBox = new PictureBox();
            paletteBox.Location = new Point(540, 40);
            paletteBox.Size = new Size(256, 128);
            paletteBox.MouseDown += new MouseEventHandler(paletteBox_MouseDown);
            treeBox = new PictureBox();
            treeBox.Location = new Point(540, 240);
            this.Controls.AddRange(new Control[] { title, screenBox, paletteBox, treeBox });
            string[] names = { "R", "G", "B" };
            for (int i = 0; i < 3; i++)
            {
                Label l = new Label();
                l.Text = names[i];
                l.Location = new Point(540 + i * 85, 184);
                l.Size = new Size(16, 20);
                rgb[i] = new NumericUpDown();
                rgb[i].Maximum = 31;
                rgb[i].Location = new Point(556 + i * 85, 180);
                rgb[i].Size = new Size(50, 20);
                rgb[i].ValueChanged += new EventHandler(rgb_ValueChanged);
                this.Controls.Add(l);
                this.Controls.Add(rgb[i]);
            }
            Label tree = new Label();
            tree.Text = "Tree";
            tree.Location = new Point(540, 218);
            tree.AutoSize = true;
            this.Controls.Add(tree);
            this.AutoScroll = true;
        }

        public void Draw()
        {
            byte[] buffer = new byte[256 * 224 * 3];
            // Each entry follows the SNES tile map layout: bits 0-9 tile, bits 10-12 palette, bit
            // 14 handed to DrawToBuffer, bit 15 vertical flip. For example 0x8C05 gives tile 5,
            // palette 3, flipped vertically. Tile and palette indices wrap by modulo instead of
            // failing when out of range.
            for (int i = 0; i < map.Length; i++)
            {
                SNESTile t = tiles[(map[i] & 0x3FF) % tiles.Length];
                if ((map[i] & 0x8000) != 0)
                {
                    // The flip goes into a new tile so the shared tile in tiles stays unchanged
                    // for other entries; each 8-byte row y lands at row 7 - y.
                    SNESTile flipped = new SNESTile();
                    for (int y = 0; y < 8; y++)
                        Array.Copy(t.data, y * 8, flipped.data, (7 - y) * 8, 8);
                    t = flipped;
                }
                t.DrawToBuffer((i % 32) * 8, (i / 32) * 8, buffer, 256, 224, palettes[((map[i] >> 10) & 7) % palettes.Length], true, (map[i] & 0x4000) != 0);
            }
            screenBox.Image = Scaled(buffer, 256, 224);

            int w = RegionSettings.getValue("tree.width");
            int h = RegionSettings.getValue("tree.height");
            buffer = new byte[w * 8 * h * 8 * 3];
            // Draws only as many tiles as both the loaded tiles and width x height allow;
            // LoadTreeGraphic loads extra tiles to fill whole rows of 16.
            for (int i = 0; i < treeTiles.Length && i < w * h; i++)
                treeTiles[i].DrawToBuffer((i % w) * 8, (i / w) * 8, buffer, w * 8, h * 8, treePalette, true, false);
            treeBox.Image = Scaled(buffer, w * 8, h * 8);
            treeBox.Size = treeBox.Image.Size;

            Bitmap pal = new Bitmap(256, 16 * palettes.Length);
            using (Graphics g = Graphics.FromImage(pal))
            {
                for (int p = 0; p < palettes.Length; p++)
                    for (int c = 0; c < 16; c++)
                        using (SolidBrush b = new SolidBrush(Color.FromArgb(palettes[p].data[c, 0], palettes[p].data[c, 1], palettes[p].data[c, 2])))
                            g.FillRectangle(b, c * 16, p * 16, 16, 16);
                // The outline marks the selected colour: column selectedColor, row
                // selectedPalette, 16 pixels per cell.
                g.DrawRectangle(Pens.White, selectedColor * 16, selectedPalette * 16, 15, 15);
            }
            paletteBox.Size = pal.Size;
            paletteBox.Image = pal;
            ignoreValueChanges = true;
            for (int i = 0; i < 3; i++)
                rgb[i].Value = palettes[selectedPalette].data[selectedColor, i] / 8;
            ignoreValueChanges = false;
        }

        private static Bitmap Scaled(byte[] buffer, int width, int height)
        {
            Bitmap b = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Util.CopyBufferToImage(buffer, b);
            Bitmap big = new Bitmap(width * 2, height * 2);
            using (Graphics g = Graphics.FromImage(big))
            {
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                // With nearest-neighbour sampling and half-pixel offset, each source pixel becomes
                // an exact 2x2 block, with no blurring or shift at the edges.
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(b, 0, 0, width * 2, height * 2);
            }
            return big;
        }

        private void paletteBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks past the strip are clamped. For example a click at (100, 40) selects colour 6
            // of palette 2.
            selectedColor = Math.Min(e.X / 16, 15);
            selectedPalette = Math.Min(e.Y / 16, palettes.Length - 1);
            Draw();
        }

        private void rgb_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreValueChanges)
                return;
            for (int i = 0; i < 3; i++)
                palettes[selectedPalette].data[selectedColor, i] = (byte)(rgb[i].Value * 8);
            modified = true;
            Draw();
        }

        /// <summary>
        /// Tiles and tile map come from the ROM; the palettes from the project's "titleScreen"
        /// section when it holds them, else from the ROM.
        /// </summary>
        public void LoadTitleScreen(ProjectFile p)
        {
            RomContainedFile rom = p.getRom();
            int rows = RegionSettings.getValue("title.numTileRows");
            tiles = new SNESTile[rows * 16];
            rom.Seek(RegionSettings.getValue("title.tilesStart"));
            for (int r = 0; r < rows; r++)
                SNESTile.LoadTileRow4bppBuffer(rom.ReadBytes(16 * 32)).CopyTo(tiles, r * 16);
            rom.Seek(RegionSettings.getValue("title.mapStart"));
            for (int i = 0; i < map.Length; i++)
                map[i] = rom.ReadUInt16();

            byte[] raw;
            palettes = new SNESPalette[RegionSettings.getValue("title.numPalettes")];
            // Palettes taken from the project count as modified at once, so SaveToRom writes them
            // back on every export even when they are not edited this session.
            modified = p.hasProjectSettings("titleScreen") && p.getProjectSettings("titleScreen").containsKey("palettes");
            if (modified)
            {
                raw = ProjectSettingsContainedFile.decodeByteArray(p.getProjectSettings("titleScreen").getProperty("palettes"));
            }
            else
            {
                rom.Seek(RegionSettings.getValue("title.palettesStart"));
                raw = rom.ReadBytes(palettes.Length * 32);
            }
            for (int i = 0; i < palettes.Length; i++)
            {
                palettes[i] = new SNESPalette();
                byte[] one = new byte[32];
                // The raw data must hold at least 32 bytes per palette; a shorter array saved in
                // the project makes Array.Copy throw.
                Array.Copy(raw, i * 32, one, 0, 32);
                palettes[i].FromRawData(one);
            }
            // Reset because a new palette count could leave the old selection out of range in
            // Draw.
            selectedPalette = selectedColor = 0;
        }

        public void LoadTreeGraphic(RomContainedFile rom)
        {
            int count = RegionSettings.getValue("tree.width") * RegionSettings.getValue("tree.height");
            // Rounded up to whole rows of 16 because tiles load a row at a time. For example 5x3
            // gives 15 tiles, so one row of 16 is read.
            treeTiles = new SNESTile[(count + 15) / 16 * 16];
            rom.Seek(RegionSettings.getValue("tree.tilesStart"));
            for (int r = 0; r < treeTiles.Length / 16; r++)
                SNESTile.LoadTileRow4bppBuffer(rom.ReadBytes(16 * 32)).CopyTo(treeTiles, r * 16);
            rom.Seek(RegionSettings.getValue("tree.paletteStart"));
            treePalette.FromRawData(rom.ReadBytes(32));
        }

        private byte[] RawPalettes()
        {
            byte[] raw = new byte[palettes.Length * 32];
            for (int i = 0; i < palettes.Length; i++)
                palettes[i].ToRawData().CopyTo(raw, i * 32);
            return raw;
        }

        public void SaveToProject(ProjectFile p)
        {
            // Nothing is stored unless the palettes were edited or came from the project; the
            // tiles and map are never saved.
            if (modified)
                p.getProjectSettings("titleScreen").setProperty("palettes", ProjectSettingsContainedFile.encodeByteArray(RawPalettes()));
        }

        public void SaveToRom(BinaryWriter w)
        {
            if (!modified)
                return;
            // The palettes go back to the same offset they were read from in LoadTitleScreen, as
            // numPalettes x 32 bytes.
            w.Seek(RegionSettings.getValue("title.palettesStart"), SeekOrigin.Begin);
            w.Write(RawPalettes());
        }

    }
}
