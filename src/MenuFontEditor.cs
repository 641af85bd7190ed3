/*
 * Holds the menu font in the static font field and edits it: LoadFont fills it from the project's
 * font file or else from the ROM, RenderFont draws the whole glyph sheet and the selected glyph
 * enlarged, and clicks select a glyph or flip one of its pixels, setting modified. LoadMenus reads
 * the ring menu icon tiles and palettes; DrawRingMenuTile shows the chosen icon in currentPalette,
 * which stays null until SetPalette runs, and DrawIcon renders any icon for other views. The
 * project and ROM save methods write only a modified font, and GlyphRow packs the rows for both
 * the ROM and the text file.
 */
using Ralrator.ProjectFiles;
using Ralrator.menufont;
using System.IO;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The menu font (glyphs of 8x12 pixels, one bit each, at menuFont.glyphsStart: 12 bytes a
    /// glyph, a byte a row, bit 7 the left pixel) and the ring menu icons (16x16, four 4bpp tiles
    /// each in SNESTile rows at menuIcons.tilesStart, with SNESPalette raw data at
    /// menuIcons.palettesStart).
    /// </summary>
    public class MenuFontEditor : UserControl
    {
        /// <summary>
        /// Pixels are indexed data[glyph, x, y], 1 for ink; being static, every instance shares
        /// this one font.
        /// </summary>
        public static Somfont font;

        // True when the font differs from the ROM's (edited, imported or taken from the project).
        public bool modified;

        /// <summary>
        /// On the sheet each glyph cell is 8*2 by 12*2, so 16x24 pixels, 16 cells a row.
        /// </summary>
        private const int GLYPHS_PER_ROW = 16;
        private const int GLYPHS_ZOOM = 2;
        private const int GLYPH_ZOOM = 16;
        private const int ICON_ZOOM = 8;

        private int selectedChar;
        /// <summary>
        /// Four tiles per icon, icon n at 4n to 4n+3; empty until LoadMenus, so the icon drawing
        /// returns early.
        /// </summary>
        private SNESTile[] iconTiles = new SNESTile[0];
        private SNESPalette[] palettes = new SNESPalette[0];
        /// <summary>
        /// Null until SetPalette picks a palette, and DrawRingMenuTile draws nothing before then.
        /// </summary>
        private SNESPalette currentPalette;

        private PictureBox glyphsBox = new PictureBox();
        private PictureBox glyphBox = new PictureBox();
        private PictureBox iconBox = new PictureBox();
        private NumericUpDown iconNum = new NumericUpDown();
        private NumericUpDown paletteNum = new NumericUpDown();
        private Label glyphLabel = new Label();

        public MenuFontEditor()
        {
            glyphsBox.Location = new Point(8, 8);
            glyphsBox.MouseDown += glyphsBox_MouseDown;
            glyphLabel.Location = new Point(8, 164);
            glyphLabel.AutoSize = true;
            glyphBox.Location = new Point(8, 184);
            // 16 screen pixels per font pixel: 128x192, which glyphBox_MouseDown divides back by
            // GLYPH_ZOOM.
            glyphBox.Size = new Size(8 * GLYPH_ZOOM, 12 * GLYPH_ZOOM);
            glyphBox.MouseDown += glyphBox_MouseDown;

            Label iconLabel = new Label();
            iconLabel.Text = "Ring menu icon";
            iconLabel.Location = new Point(300, 10);
            iconLabel.AutoSize = true;
            iconNum.Location = new Point(400, 8);
            iconNum.Width = 60;
            iconNum.ValueChanged += delegate { DrawRingMenuTile(); };
            Label paletteLabel = new Label();
            paletteLabel.Text = "Palette";
            paletteLabel.Location = new Point(300, 38);
            paletteLabel.AutoSize = true;
            paletteNum.Location = new Point(400, 36);
            paletteNum.Width = 60;
            paletteNum.ValueChanged += delegate { SetPalette(); };
            iconBox.Location = new Point(300, 68);
            iconBox.Size = new Size(16 * ICON_ZOOM, 16 * ICON_ZOOM);

            Controls.AddRange(new Control[] { glyphsBox, glyphLabel, glyphBox, iconLabel, iconNum, paletteLabel, paletteNum, iconBox });
        }

        public void LoadFont(ProjectFile p)
        {
            selectedChar = 0;
            // A font file with id 1 in the project takes precedence over the ROM's glyphs.
            FontContainedFile f = p.getFileById<FontContainedFile>(typeof(FontContainedFile), 1);
            if (f != null)
            {
                Somfont decoded = f.decodeFont();
                if (decoded != null)
                {
                    font = decoded;
                    // Kept modified, so that the export writes it to the ROM again.
                    modified = true;
                    return;
                }
            }
            // Fallback: 12 bytes per glyph read in order from glyphsStart; Somfont's array size
            // sets the glyph count.
            RomContainedFile rom = p.getRom();
            font = new Somfont();
            rom.Seek(RegionSettings.getValue("menuFont.glyphsStart"));
            for (int c = 0; c < font.getData().GetLength(0); c++)
            {
                for (int y = 0; y < 12; y++)
                {
                    byte row = rom.ReadByte();
                    for (int x = 0; x < 8; x++)
                    {
                        // Row byte 0xC0 gives pixels x=0 and x=1 set: (0xC0>>7)&1 and (0xC0>>6)&1
                        // are 1, the rest 0.
                        font.setData(c, x, y, (byte)((row >> (7 - x)) & 1));
                    }
                }
            }
            // A font read from the ROM matches it, so both save steps skip it.
            modified = false;
        }

        public void LoadMenus(ProjectFile p)
        {
            RomContainedFile rom = p.getRom();
            int numIcons = RegionSettings.getValue("menuIcons.numIcons");
            // Each row of 16 tiles holds four icons; 10 icons give 3 rows, 48 tiles.
            int rows = (numIcons + 3) / 4;
            iconTiles = new SNESTile[rows * 16];
            rom.Seek(RegionSettings.getValue("menuIcons.tilesStart"));
            for (int row = 0; row < rows; row++)
            {
                // A 4bpp tile is 32 bytes, so a row of 16 tiles is 512 bytes.
                SNESTile.LoadTileRow4bppBuffer(rom.ReadBytes(16 * 32)).CopyTo(iconTiles, row * 16);
            }
            palettes = new SNESPalette[RegionSettings.getValue("menuIcons.numPalettes")];
            rom.Seek(RegionSettings.getValue("menuIcons.palettesStart"));
            for (int i = 0; i < palettes.Length; i++)
            {
                palettes[i] = new SNESPalette();
                // A 16-colour palette of 2-byte colours takes 32 bytes.
                palettes[i].FromRawData(rom.ReadBytes(32));
            }
            iconNum.Value = 0;
            paletteNum.Value = 0;
            // Math.Max keeps the maximum at 0 when nothing is loaded.
            iconNum.Maximum = Math.Max(0, numIcons - 1);
            paletteNum.Maximum = Math.Max(0, palettes.Length - 1);
        }

        public void RenderFont()
        {
            if (font == null)
                return;
            byte[,,] data = font.getData();
            int num = data.GetLength(0);
            int cell = 8 * GLYPHS_ZOOM;
            int rowHeight = 12 * GLYPHS_ZOOM;
            // The +1 lets the right and bottom frame lines fit; 256 glyphs give 257x385.
            Bitmap all = new Bitmap(GLYPHS_PER_ROW * cell + 1, ((num + GLYPHS_PER_ROW - 1) / GLYPHS_PER_ROW) * rowHeight + 1);
            Graphics g = Graphics.FromImage(all);
            g.Clear(Color.White);
            for (int c = 0; c < num; c++)
            {
                int left = (c % GLYPHS_PER_ROW) * cell;
                int top = (c / GLYPHS_PER_ROW) * rowHeight;
                DrawGlyph(g, data, c, left, top, GLYPHS_ZOOM);
                // Neighbouring frames share edges; the selected glyph's frame is red.
                g.DrawRectangle(c == selectedChar ? Pens.Red : Pens.LightGray, left, top, cell, rowHeight);
            }
            g.Dispose();
            glyphsBox.Size = all.Size;
            glyphsBox.Image = all;

            Bitmap one = new Bitmap(8 * GLYPH_ZOOM, 12 * GLYPH_ZOOM);
            g = Graphics.FromImage(one);
            g.Clear(Color.White);
            DrawGlyph(g, data, selectedChar, 0, 0, GLYPH_ZOOM);
            // Grid lines every GLYPH_ZOOM pixels mark the glyph's 8x12 pixels.
            for (int x = 1; x < 8; x++)
                g.DrawLine(Pens.LightGray, x * GLYPH_ZOOM, 0, x * GLYPH_ZOOM, one.Height);
            for (int y = 1; y < 12; y++)
                g.DrawLine(Pens.LightGray, 0, y * GLYPH_ZOOM, one.Width, y * GLYPH_ZOOM);
            g.Dispose();
            glyphBox.Image = one;
            // Glyph 65 shows as "Glyph 65 (0x41)".
            glyphLabel.Text = "Glyph " + selectedChar + " (0x" + selectedChar.ToString("X2") + ")";
        }

        private void DrawGlyph(Graphics g, byte[,,] data, int c, int left, int top, int zoom)
        {
            for (int x = 0; x < 8; x++)
            {
                for (int y = 0; y < 12; y++)
                {
                    // Each ink pixel becomes a zoom by zoom black square.
                    if (data[c, x, y] == 1)
                        g.FillRectangle(Brushes.Black, left + x * zoom, top + y * zoom, zoom, zoom);
                }
            }
        }

        private void glyphsBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A click at (40, 30) is row 30/24=1, column 40/16=2, so glyph 18; a cell past the
            // last glyph changes nothing.
            int c = (e.Y / (12 * GLYPHS_ZOOM)) * GLYPHS_PER_ROW + e.X / (8 * GLYPHS_ZOOM);
            if (c < font.getData().GetLength(0))
            {
                selectedChar = c;
                RenderFont();
            }
        }

        // A click sets a clear pixel of the selected glyph and clears a set one.
        private void glyphBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A click at (50, 100) is font pixel 3, 6.
            int x = e.X / GLYPH_ZOOM;
            int y = e.Y / GLYPH_ZOOM;
            if (x > 7 || y > 11)
                return;
            // 1 minus the value turns 0 into 1 and 1 into 0.
            font.setData(selectedChar, x, y, (byte)(1 - font.getData()[selectedChar, x, y]));
            modified = true;
            RenderFont();
        }

        public void DrawRingMenuTile()
        {
            if (currentPalette == null || iconTiles.Length == 0)
                return;
            Bitmap b = new Bitmap(16 * ICON_ZOOM, 16 * ICON_ZOOM);
            Graphics g = Graphics.FromImage(b);
            g.Clear(Color.White);
            // Icon 3 uses tiles 12 to 15; tile i goes to column i%2 and row i/2, so tile 1 is top
            // right and tile 2 bottom left.
            int first = (int)iconNum.Value * 4;
            for (int i = 0; i < 4; i++)
            {
                iconTiles[first + i].Draw((i % 2) * 8, (i / 2) * 8, ICON_ZOOM, g, currentPalette, false, false);
            }
            g.Dispose();
            iconBox.Image = b;
        }

        public void SetPalette()
        {
            if (palettes.Length == 0)
                return;
            // The value stays within the palettes because LoadMenus sets paletteNum.Maximum to the
            // last one.
            currentPalette = palettes[(int)paletteNum.Value];
            DrawRingMenuTile();
        }

        public void ShowRingMenuIcon(int icon, int palette)
        {
            // NumericUpDown throws when a value exceeds its Maximum, so icon and palette must lie
            // within what LoadMenus read.
            iconNum.Value = icon;
            paletteNum.Value = palette;
            // Called directly because ValueChanged fires only when a value actually changes.
            SetPalette();
        }

        /// <summary>
        /// Icon icon in palette palette, zoomed, for the item views; null when either is not
        /// loaded.
        /// </summary>
        public Bitmap DrawIcon(int icon, int palette, int zoom)
        {
            // The icon's last tile 4n+3 must exist; with 48 tiles, icons 0 to 11 draw.
            if (icon * 4 + 3 >= iconTiles.Length || palette >= palettes.Length)
                return null;
            Bitmap b = new Bitmap(16 * zoom, 16 * zoom);
            Graphics g = Graphics.FromImage(b);
            g.Clear(Color.White);
            for (int i = 0; i < 4; i++)
            {
                iconTiles[icon * 4 + i].Draw((i % 2) * 8, (i / 2) * 8, zoom, g, palettes[palette], false, false);
            }
            g.Dispose();
            return b;
        }

        public void SaveMenuFontToProject(ProjectFile p)
        {
            // Only a changed font goes into the project, so an unchanged one is read from the ROM
            // on the next load.
            if (modified)
            {
                p.addFile(new FontContainedFile(font));
            }
        }

        public void SaveFont(BinaryWriter w, RomContainedFile rom)
        {
            if (!modified)
                return;
            byte[,,] data = font.getData();
            // Same place and layout that LoadFont reads: 12 row bytes per glyph, in glyph order.
            w.BaseStream.Seek(RegionSettings.getValue("menuFont.glyphsStart"), SeekOrigin.Begin);
            for (int c = 0; c < data.GetLength(0); c++)
            {
                for (int y = 0; y < 12; y++)
                {
                    w.Write(GlyphRow(data, c, y));
                }
            }
        }

        private static byte GlyphRow(byte[,,] data, int c, int y)
        {
            int row = 0;
            for (int x = 0; x < 8; x++)
            {
                // Inverse of the loading shift: pixels 0 and 1 set give 0xC0.
                row |= data[c, x, y] << (7 - x);
            }
            return (byte)row;
        }

        // Asks for an installed font and its size.
        public void ImportTTF()
        {
            FontDialog dialog = new FontDialog();
            // The dialog opens on an 8-point sans-serif font.
            dialog.Font = new Font(FontFamily.GenericSansSerif, 8);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                ImportTTF(dialog.Font);
            }
        }

        /// <summary>
        /// Draws each character of the game's character set (the bytes charTranslate turns into
        /// text, not '_' for a non-text byte nor '>' for the name code) into its glyph, in black
        /// on white without smoothing; a dark pixel is ink.
        /// </summary>
        public void ImportTTF(Font ttf)
        {
            int num = font.getData().GetLength(0);
            Bitmap b = new Bitmap(8, 12);
            Graphics g = Graphics.FromImage(b);
            // One bit per pixel turns smoothing off, so every pixel comes out black or white.
            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            // Typographic format leaves out the padding GDI+ adds around strings, so the measured
            // width fits the glyph.
            StringFormat format = StringFormat.GenericTypographic;
            // The baseline goes under row 9, leaving two rows for descenders.
            float top = 10 - ttf.FontFamily.GetCellAscent(ttf.Style) * ttf.GetHeight(g) / ttf.FontFamily.GetLineSpacing(ttf.Style);
            // With 12 pixels line spacing and ascent 80% of it, ascent is 9.6 pixels and top is
            // 0.4.
            for (int i = 0; i < 256; i++)
            {
                char ch = GlobalOffsetsAndStuff.charTranslate((byte)i);
                // charTranslate gives the character for byte i and charTranslateDisplay gives its
                // glyph index.
                int c = GlobalOffsetsAndStuff.charTranslateDisplay(ch);
                if (ch == '_' || ch == '>' || char.IsControl(ch) || c >= num)
                    continue;
                g.Clear(Color.White);
                SizeF size = g.MeasureString(ch.ToString(), ttf, 8, format);
                // Centred in the 8 pixels; a wider character starts at 0 and is cut off at the
                // right.
                g.DrawString(ch.ToString(), ttf, Brushes.Black, Math.Max(0, (8 - size.Width) / 2), top, format);
                for (int x = 0; x < 8; x++)
                {
                    for (int y = 0; y < 12; y++)
                    {
                        // Brightness under 0.5 counts as ink, the inverse of drawing black on
                        // white.
                        font.setData(c, x, y, (byte)(b.GetPixel(x, y).GetBrightness() < 0.5f ? 1 : 0));
                    }
                }
            }
            g.Dispose();
            modified = true;
            RenderFont();
        }

        // The font file: a line "glyph.N=" per glyph, followed by its 12 rows in hex (top row
        // first, bit 7 the left pixel).
        public void WriteToFile(BinaryWriter w)
        {
            byte[,,] data = font.getData();
            StringBuilder sb = new StringBuilder("# Menu font: 12 rows of 8 pixels a glyph, top row first, bit 7 = left pixel\n");
            for (int c = 0; c < data.GetLength(0); c++)
            {
                sb.Append("glyph." + c + "=");
                for (int y = 0; y < 12; y++)
                {
                    // Each glyph line ends with 24 hex digits, "C0" for a row with its two left
                    // pixels set.
                    sb.Append(GlyphRow(data, c, y).ToString("X2"));
                }
                sb.Append("\n");
            }
            w.Write(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        // The Somfont.Serialize layout.
        public void ReadFromFileOld(BinaryReader r)
        {
            // DeSerialize gives null when the data does not decode, and the font is then left as
            // it is.
            Somfont f = Somfont.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (f == null)
                return;
            font = f;
            modified = true;
            RenderFont();
        }

        // The WriteToFile format; glyphs the file lacks stay as they are.
        public void ReadFromFileNew(BinaryReader r)
        {
            // Keys are read as "glyph.N"; each value needs at least 24 characters for the
            // Substring calls.
            Dictionary<string, string> values = new PropertyFileReader().readByteArray(r.ReadBytes((int)r.BaseStream.Length));
            for (int c = 0; c < font.getData().GetLength(0); c++)
            {
                string rows;
                if (!values.TryGetValue("glyph." + c, out rows))
                    continue;
                for (int y = 0; y < 12; y++)
                {
                    // "C0" parses as 0xC0, unpacked with the same shifts LoadFont uses.
                    byte row = Convert.ToByte(rows.Substring(y * 2, 2), 16);
                    for (int x = 0; x < 8; x++)
                    {
                        font.setData(c, x, y, (byte)((row >> (7 - x)) & 1));
                    }
                }
            }
            modified = true;
            RenderFont();
        }

    }
}
