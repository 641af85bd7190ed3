/*
 * Paints the ROM bytes by hand into a picture box, one row of 16 bytes per ROW_HEIGHT pixels. The
 * scroll bar's Value is the first visible row. LoadFromRom must run first; it keeps the ROM's own
 * array, so edits change it in place. SelectByte is the one place that clamps the selection,
 * resets the half-byte state and scrolls the row into view; clicks, go-to, arrow keys and typing
 * all route through it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows the loaded ROM's bytes (the 512-byte header included) as rows of an offset, 16 bytes
    /// in hex and the same bytes as text. A click or "Go to" selects a byte; hex digits typed then
    /// overwrite it, high half first, and move on to the next byte. Changes go straight into the
    /// ROM data that Save project and Export to ROM write.
    /// </summary>
    public class HexEditor : UserControl
    {
        /// <summary>
        /// TEXT_X works out to 70 + 16 × 22 + 12 = 434, the left edge of the text column.
        /// </summary>
        private const int ROW_HEIGHT = 16, HEX_X = 70, HEX_W = 22, TEXT_X = HEX_X + 16 * HEX_W + 12, CHAR_W = 9;

        private byte[] data;
        private int selected = 0;
        /// <summary>
        /// This flag is true once the high digit of the selected byte has been typed, so the next
        /// digit goes to the low half.
        /// </summary>
        private bool lowNybble = false;

        private PictureBox view;
        private VScrollBar scroll;
        private TextBox gotoBox;
        private Button gotoButton;
        private Font font = new Font(FontFamily.GenericMonospace, 9F);

        public HexEditor()
        {
            Label label = new Label();
            label.Text = "Go to offset (hex):";
            label.Location = new Point(8, 10);
            label.AutoSize = true;
            gotoBox = new TextBox();
            gotoBox.Location = new Point(120, 6);
            gotoBox.Width = 80;
            gotoButton = new Button();
            gotoButton.Text = "Go";
            gotoButton.Location = new Point(206, 5);
            gotoButton.Click += new EventHandler(gotoButton_Click);
            gotoBox.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                    gotoButton.PerformClick();
            };
            view = new PictureBox();
            view.Location = new Point(0, 36);
            view.BackColor = Color.White;
            view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            view.Paint += new PaintEventHandler(view_Paint);
            view.MouseDown += new MouseEventHandler(view_MouseDown);
            view.Resize += delegate { SetScrollRange(); view.Invalidate(); };
            scroll = new VScrollBar();
            scroll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            scroll.ValueChanged += delegate { view.Invalidate(); };
            // The width fits the text column plus the scroll bar: 434 + 16 × 9 + 30 = 608.
            this.Size = new Size(TEXT_X + 16 * CHAR_W + 30, 500);
            view.Size = new Size(this.Width - 17, this.Height - 36);
            scroll.Bounds = new Rectangle(this.Width - 17, 36, 17, this.Height - 36);
            this.Controls.AddRange(new Control[] { label, gotoBox, gotoButton, view, scroll });
            this.Dock = DockStyle.Fill;
        }

        public void LoadFromRom()
        {
            data = Form1.currentRom.data;
            selected = 0;
            lowNybble = false;
            SetScrollRange();
            scroll.Value = 0;
            view.Invalidate();
        }

        private int VisibleRows()
        {
            // Never returns 0, so paging and the scroll range always move by at least one row.
            return Math.Max(1, view.Height / ROW_HEIGHT);
        }

        private void SetScrollRange()
        {
            if (data == null)
                return;
            scroll.LargeChange = VisibleRows();
            // A WinForms scroll bar only reaches Maximum − LargeChange + 1, so LargeChange − 1 is
            // added to make the last row reachable. For 100 bytes (7 rows) with 20 visible,
            // Maximum is 6 + 19 = 25, and the highest reachable Value is 25 − 20 + 1 = 6.
            scroll.Maximum = (data.Length + 15) / 16 - 1 + scroll.LargeChange - 1;
        }

        private void SelectByte(int offset)
        {
            // Moving past either end stays on the first or last byte.
            selected = Math.Max(0, Math.Min(offset, data.Length - 1));
            lowNybble = false;
            int row = selected / 16;
            // The view scrolls only when the row is off screen. A row below the view becomes the
            // bottom row, capped at the highest reachable Value.
            if (row < scroll.Value)
                scroll.Value = row;
            else if (row >= scroll.Value + VisibleRows())
                scroll.Value = Math.Min(row - VisibleRows() + 1, scroll.Maximum - scroll.LargeChange + 1);
            view.Invalidate();
        }

        private void gotoButton_Click(object sender, EventArgs e)
        {
            int offset;
            // Removes "0x" and "$", so "$1F0" parses as 0x1F0 = 496.
            string text = gotoBox.Text.Trim().Replace("0x", "").Replace("$", "");
            if (!int.TryParse(text, NumberStyles.HexNumber, null, out offset) || offset >= data.Length)
            {
                LoggingServer.log("Not an offset in the ROM: " + gotoBox.Text);
                return;
            }
            SelectByte(offset);
            // After SelectByte, the row is moved to the top of the view. Focusing the scroll bar
            // takes focus from the go-to box, so typed digits reach ProcessCmdKey.
            scroll.Value = Math.Min(offset / 16, scroll.Maximum - scroll.LargeChange + 1);
            scroll.Focus();
        }

        private void view_MouseDown(object sender, MouseEventArgs e)
        {
            int col;
            if (e.X >= HEX_X && e.X < HEX_X + 16 * HEX_W)
                col = (e.X - HEX_X) / HEX_W;
            else if (e.X >= TEXT_X && e.X < TEXT_X + 16 * CHAR_W)
                col = (e.X - TEXT_X) / CHAR_W;
            else
                return;
            // The row comes from Y and the column from X in either pane. A click past the last
            // byte is clamped by SelectByte.
            SelectByte((scroll.Value + e.Y / ROW_HEIGHT) * 16 + col);
            scroll.Focus();
        }

        /// <summary>
        /// Hex digits and the moving keys act on the view whenever the go-to box has no focus.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (data == null || gotoBox.Focused)
                return base.ProcessCmdKey(ref msg, keyData);
            int digit = -1;
            if (keyData >= Keys.D0 && keyData <= Keys.D9)
                digit = keyData - Keys.D0;
            else if (keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9)
                digit = keyData - Keys.NumPad0;
            else if ((keyData & ~Keys.Shift) >= Keys.A && (keyData & ~Keys.Shift) <= Keys.F)
                digit = (keyData & ~Keys.Shift) - Keys.A + 10;
            if (digit >= 0)
            {
                if (lowNybble)
                {
                    // Typing 7 on 0x3C gives 0x7C; typing 1 then gives 0x71 and moves to the next
                    // byte.
                    data[selected] = (byte)((data[selected] & 0xF0) | digit);
                    SelectByte(selected + 1);
                }
                else
                {
                    data[selected] = (byte)((data[selected] & 0x0F) | (digit << 4));
                    lowNybble = true;
                    view.Invalidate();
                }
                return true;
            }
            switch (keyData)
            {
                case Keys.Left: SelectByte(selected - 1); return true;
                case Keys.Right: SelectByte(selected + 1); return true;
                case Keys.Up: SelectByte(selected - 16); return true;
                case Keys.Down: SelectByte(selected + 16); return true;
                // Page keys move by one screenful of rows.
                case Keys.PageUp: SelectByte(selected - 16 * VisibleRows()); return true;
                case Keys.PageDown: SelectByte(selected + 16 * VisibleRows()); return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void view_Paint(object sender, PaintEventArgs e)
        {
            if (data == null)
                return;
            Graphics g = e.Graphics;
            // The <= draws one extra row so that a partly visible bottom row is filled.
            for (int r = 0; r <= VisibleRows(); r++)
            {
                int offset = (scroll.Value + r) * 16;
                int y = r * ROW_HEIGHT;
                if (offset >= data.Length)
                    break;
                g.DrawString(offset.ToString("X6"), font, Brushes.Gray, 4, y);
                for (int i = 0; i < 16 && offset + i < data.Length; i++)
                {
                    byte b = data[offset + i];
                    if (offset + i == selected)
                    {
                        g.FillRectangle(Brushes.LightBlue, HEX_X + i * HEX_W - 1, y, HEX_W - 2, ROW_HEIGHT);
                        g.FillRectangle(Brushes.LightBlue, TEXT_X + i * CHAR_W, y, CHAR_W, ROW_HEIGHT);
                    }
                    g.DrawString(b.ToString("X2"), font, Brushes.Black, HEX_X + i * HEX_W, y);
                    // Only printable ASCII is shown as a character, and everything else as a dot.
                    // The game's own text table is not used here.
                    g.DrawString(b >= 0x20 && b < 0x7F ? ((char)b).ToString() : ".", font, Brushes.DarkGreen, TEXT_X + i * CHAR_W - 2, y);
                }
            }
        }
    }
}
