/*
 * Gathers stateless static helpers used across the program: decoding two packed sprite layouts
 * from a RomContainedFile into SpriteEditor.sprite objects, mapping control positions between
 * parent, screen and form coordinates, drawing text, collision-type glyphs, lines, filled boxes
 * and rectangle outlines, and pushing property sets or method calls onto a control's UI thread by
 * reflection. Drawing comes in two forms that share one pixel layout. The Bitmap variants write
 * rows through LockBits. The *Buffer variants write into a caller's byte array of 3 bytes per
 * pixel in blue, green, red order, with rows of width*3 bytes, and CopyBufferToImage later copies
 * such an array into a bitmap in one pass. Every method here that calls LockBits first locks on
 * the Bitmap object, so callers that lock the same bitmap serialize their writes. The rest are
 * small helpers: 8-bit shifts that report the bit moved out, collision descriptions, an event's
 * first text argument and a reflective field editor for a panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Ralrator.ProjectFiles;
using System.Windows.Threading;


namespace Ralrator
{
    /// <summary>
    /// Holds no fields, so its methods share no state. The only cross-method rules are the packed
    /// BGR buffer layout and the lock taken on a Bitmap before its bits are locked.
    /// </summary>
    public static class Util
    {
        //gives a sprite object given the current rom location, all based on GetSprite(ref int pos);
        public static SpriteEditor.sprite MakeSprite(RomContainedFile rom)
        {
            // The record is read in three parts, in this order: a header byte, run pairs until
            // every 8x8 slot of every tile16 is filled, and then one y,x byte pair per tile16.
            // When the header flag is set, two more bytes follow.
            SpriteEditor.sprite s = new SpriteEditor.sprite();

            // Local switch for the LoggingServer traces below. Setting it to true logs every
            // decoded field for this call only.
            bool debug = false;
            rom.readPos();
            // Bit 0x40 of the header marks a trailing byte pair, and the low nibble gives the
            // tile16 count, 0 to 15. For example, head 0x43 gives the flag plus 3 tile16s, which
            // need 12 slots and then 6 position bytes.
            byte head = rom.ReadByte();
            // originalData receives every byte this method consumes, in read order, including the
            // header, the run pairs, the positions and the optional trailing pair.
            s.originalData.Add(head);
            bool xflip = false;
            if ((head & 0x40) > 0) xflip = true;
            // With num 0 no tiles are created and the run and position loops are skipped, so only
            // the header and, when flagged, the trailing pair are read.
            int num = head & 0xF;
            if (debug) LoggingServer.log("tile16s = " + num);

            // The tile16s are created up front so the run loop can write into s.tiles[i / 4]
            // without checking whether an entry exists.
            s.tiles = new List<SpriteEditor.tile16>();
            int j;
            for (j = 0; j < num; j++)
            {
                s.tiles.Add(new SpriteEditor.tile16());
            }
            // i counts 8x8 slots across the whole sprite, four per tile16, and only the inner run
            // loop advances it. For example, i = 6 addresses tile16 1, slot 2.
            for (int i = 0; i < num * 4; )
            {
                byte data1 = rom.ReadByte();
                byte data2 = rom.ReadByte();
                s.originalData.Add(data1);
                s.originalData.Add(data2);
                if (debug)
                    LoggingServer.log("data1 = " + data1.ToString("X") + " data2 = " + data2.ToString("X"));
                // The low nibble of data1 is the run length minus one, so one pair fills 1 to 16
                // consecutive slots.
                int number = (data1 & 0xF) + 1;
                if (debug) LoggingServer.log("num = " + number.ToString("X"));
                bool iter = false;
                // Bit 0x40 of data2 chooses between a counting run, where each slot is 32 higher
                // than the one before, and a run that repeats one value.
                if ((data2 & 0x40) > 0)
                    iter = true;
                if (debug) LoggingServer.log("iter = " + iter);
                // Joins the two bytes little-endian, doubles the result and keeps bits 5 to 14, so
                // the value is a multiple of 32. The run-length nibble and the flag bit both fall
                // outside the mask. Example: data1 0x23, data2 0x41 gives 0x4123 * 2 = 0x8246, and
                // 0x8246 & 0x7FE0 = 0x0240. The run then holds 4 slots: 0x240, 0x260, 0x280 and
                // 0x2A0.
                int origpos = ((((data2 * 256) + data1) * 2) & 0x7FE0);
                if (debug) LoggingServer.log("origpos = " + origpos.ToString("X"));
                // k only offsets the value in counting runs. The slot position comes from i, so
                // runs continue across tile16 boundaries.
                for (int k = 0; k < number; k++)
                {
                    if (iter)
                        s.tiles[i / 4].tiles[i % 4] = (ushort)(origpos + (k * 32));
                    else
                        s.tiles[i / 4].tiles[i % 4] = (ushort)(origpos);
                    i++;
                    // A run can be longer than the slots that remain. The surplus values are
                    // dropped, but the pair was already read, so the byte count stays the same.
                    if (i >= (num * 4))
                        break;
                }
            }
            // The position block starts only after all num * 4 slots are filled. Each tile16 takes
            // its y byte first and then its x byte.
            for (int i = 0; i < num; i++)
            {
                s.tiles[i].y = rom.ReadByte();
                s.tiles[i].x = rom.ReadByte();
                s.originalData.Add(s.tiles[i].y);
                s.originalData.Add(s.tiles[i].x);
                if (debug) LoggingServer.log("x = " + s.tiles[i].x.ToString("X") + " y = " + s.tiles[i].y.ToString("X"));
            }
            // The trailing pair is consumed and kept in originalData only. No field of the sprite
            // is set from it.
            if (xflip)
            {
                byte data1 = rom.ReadByte();
                byte data2 = rom.ReadByte();
                s.originalData.Add(data1);
                s.originalData.Add(data2);
            }
            return s;
        }

		/// <summary>
		/// c.Location is relative to c.Parent, so the point is taken to screen space through the
		/// parent and then back into the client space of the form that holds c. Both the parent and
		/// the form must exist.
		/// </summary>
		public static Point pointOnWindow(Control c)
		{
			return c.FindForm().PointToClient(c.Parent.PointToScreen(c.Location));

		}

		/// <summary>
		/// Same mapping, but p is any point in the parent's coordinates rather than the control's
		/// own location.
		/// </summary>
		public static Point pointOnWindow(Control c, Point p)
		{
			return c.FindForm().PointToClient(c.Parent.PointToScreen(p));
		}

		public static Point pointOnScreen(Control c)
		{
			// Gives the control's top-left corner in screen coordinates, again through its parent.
			return c.Parent.PointToScreen(c.Location);
		}

        /// <summary>
        /// mwPoint must be in screen coordinates, matching pointOnScreen. The test is against the
        /// control's full width and height.
        /// </summary>
        public static bool MouseWheelOverControl(System.Drawing.Point mwPoint, System.Windows.Forms.Control c)
        {
            Point p = pointOnScreen(c);
            // The bounds are half-open: a control at screen x 100 with width 20 accepts x 100 to
            // 119 but not 120. The same holds for y.
            if (mwPoint.X >= p.X && mwPoint.X < p.X + c.Width)
                if (mwPoint.Y >= p.Y && mwPoint.Y < p.Y + c.Height)
                    return true;
            return false;
        }

        //gives a complete spell sprite, all based on "SpellSprite);
        public static SpriteEditor.sprite MakeSpellSprite(RomContainedFile rom)
        {
            // Spell sprites share the tile16 layout of MakeSprite but pack slots one byte code at
            // a time and keep no originalData. A trailing byte pair is never read here.
            SpriteEditor.sprite s = new SpriteEditor.sprite();

            bool debug = false;
            rom.readPos();
            // Only the low nibble of the first byte is used as the tile16 count. The other bits of
            // that byte are read and discarded.
            int num = rom.ReadByte() & 0xF;
            if (debug) LoggingServer.log("tile16s = " + num);

            s.tiles = new List<SpriteEditor.tile16>();
            int j;
            for (j = 0; j < num; j++)
            {
                s.tiles.Add(new SpriteEditor.tile16());
            }
            // As in MakeSprite, i runs over num * 4 slots, and each code below fills one or more
            // of them in order.
            for (int i = 0; i < num * 4; )
            {
                byte b = rom.ReadByte();
                // Codes with bit 7 set are runs and take a value byte after them. Without bit 7,
                // the code is itself a single slot value.
                if ((b & 0x80) > 0)
                {
                    if ((b & 0x40) > 0)
                    {
                        // Counting run: with bit 6 also set, the next byte is a starting value
                        // that rises by one per slot. Example: C2 10 fills three slots with 0x10,
                        // 0x11 and 0x12.
                        byte n = rom.ReadByte();
                        // k counts down from the low nibble to 0 inclusive, so a run covers (b &
                        // 0xF) + 1 slots. Bits 4 and 5 of a counting-run code are ignored.
                        for (int k = (b & 0xF); k >= 0; k--)
                        {
                            s.tiles[i / 4].tiles[i % 4] = n;
                            i++;
                            // The loop stops before incrementing n, so a run cut short at the last
                            // slot leaves the written values unchanged.
                            if (i >= (num * 4))
                                break;
                            // n is a byte, so a run passing 0xFF continues from 0x00 in the
                            // default unchecked context.
                            n++;
                        }
                    }
                    else
                    {
                        // Repeat run: the six low bits give the count minus one, so one code fills
                        // 1 to 64 slots with a single value. Example: 83 05 fills four slots with
                        // 0x05.
                        int k = b & 0x3F;
                        UInt16 n = rom.ReadByte();
                        // A value byte of 0x7F stands for 0xFFFF in a repeat run, the same as a
                        // lone 0x7F code below. A counting run has no such mapping.
                        if (n == 0x7F)
                            n = 0xFFFF;
                        for (; k >= 0; k--)
                        {
                            s.tiles[i / 4].tiles[i % 4] = n;
                            i++;
                            if (i >= (num * 4))
                                break;
                        }
                    }
                }
                else if (b == 0x7F)
                {
                    // A lone 0x7F code fills one slot with 0xFFFF rather than 0x7F.
                    s.tiles[i / 4].tiles[i % 4] = 0xFFFF;
                    i++;
                }
                else
                {
                    // Any other code from 0x00 to 0x7E is stored as the slot value directly.
                    s.tiles[i / 4].tiles[i % 4] = b;
                    i++;
                }
            }
            // Positions follow the slot codes, y before x, one pair per tile16, just as in
            // MakeSprite.
            for (int i = 0; i < num; i++)
            {
                s.tiles[i].y = rom.ReadByte();
                s.tiles[i].x = rom.ReadByte();
                if (debug) LoggingServer.log("x = " + s.tiles[i].x.ToString("X") + " y = " + s.tiles[i].y.ToString("X"));
            }
            return s;
        }

		/// <summary>
		/// Paints a 12-pixel-high band of bg from (xDraw, yDraw) to the right edge and then draws
		/// the text over it in 9-point Courier New. The transparent argument has no effect on this
		/// path.
		/// </summary>
		public static void renderCourierText(Bitmap b, int xDraw, int yDraw, Color fg, Color bg, string text, bool transparent)
		{
			Graphics g = Graphics.FromImage(b);
			// The width given is the full bitmap width, so the band always runs from xDraw to the
			// right edge; GDI+ clips the part past the edge.
			g.FillRectangle(new SolidBrush(bg), xDraw, yDraw, b.Width, 12);
			// The text origin is 2 pixels above the band's top, which shifts the glyphs upward
			// within the 12-pixel band.
			g.DrawString(text, new Font("Courier New", 9, FontStyle.Regular), new SolidBrush(fg), new Point(xDraw, yDraw - 2));
		}

		/// <summary>
		/// Draws text with the bitmap menu font held in MenuFontEditor. Each character is an
		/// 8-pixel-wide, 12-row cell, written one pixel row at a time into the bitmap.
		/// </summary>
		public static void renderSomText(Bitmap b, int xDraw, int yDraw, Color fg, Color bg, string text, bool transparent)
		{
			// Without a loaded font nothing is drawn. Empty text also returns early, before the
			// zero-size buffer below would be built.
			if (MenuFontEditor.font == null)
				return;
			if (text.Length == 0)
				return;
			// Width in pixels, 8 per character, clipped at the right edge of the bitmap. Example:
			// a 100-pixel bitmap, xDraw 90 and text "AB" give 16, then 16 - (106 - 100) = 10, so
			// only the first 10 columns are drawn.
			int length = text.Length * 8;
			if ((xDraw + text.Length * 8) >= b.Width)
			{
				length -= (xDraw + text.Length * 8) - b.Width;
			}
			// Holds one pixel row of the whole string at 3 bytes per pixel. The buffer is reused
			// for each of the 12 rows.
			int size = length * 3;
			byte[] buffer = new byte[size];

			// Only the width is clipped, so the caller must keep rows yDraw to yDraw + 11 inside
			// the bitmap for LockBits to accept each row rectangle.
			for (int y = 0; y < 12; y++)
			{
				String s = "font indexes = ";
				for (int x = 0; x < length; x++)
				{
					// Within a row, x / 8 selects the character and x % 8 selects the column
					// inside its cell. For example, x = 13 is column 5 of the second character.
					int charpos = x % 8;
					// Characters are first mapped to font indexes by
					// GlobalOffsetsAndStuff.charTranslateDisplay.
					byte index = GlobalOffsetsAndStuff.charTranslateDisplay(text[x / 8]);
					// An index above the region's configured character count is replaced with
					// glyph 0, so the lookup stays within the font table.
					if (index > RegionSettings.getValue("menuFont.numCharacters"))
						index = 0;
					// The font data is indexed as [glyph, column, row]. A value of 1 is a
					// foreground pixel, and any other value takes the background color.
					byte data = MenuFontEditor.font.getData()[index, charpos, y];
					Color temp;
					if (data == 1)
						temp = fg;
					else
						temp = bg;
					// In transparent mode, background pixels inside the bitmap are written as zero
					// bytes instead of bg. Foreground pixels always take fg.
					if (data == 0 && transparent && (xDraw+x < b.Width && yDraw+y < b.Height))
					{
						buffer[x * 3] = 0;
						buffer[x * 3 + 1] = 0;
						buffer[x * 3 + 2] = 0;
					}
					else
					{
						// Bytes go blue, green, red, the memory order of Format24bppRgb pixels.
						buffer[x * 3] = temp.B;
						buffer[x * 3 + 1] = temp.G;
						buffer[x * 3 + 2] = temp.R;
					}
					if (charpos == 0)
						s += " " + index;
				}

				// Shares this lock with the other bitmap writers here, so only one of them holds
				// the bitmap's bits at a time.
				lock (b)
				{
					// Locks only the one-row rectangle for this row and asks for a 24-bit view, so
					// the 3-byte-per-pixel buffer matches whatever format the bitmap is stored in.
					BitmapData bd = b.LockBits(new Rectangle(xDraw, yDraw + y, length, 1),
							System.Drawing.Imaging.ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
					System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bd.Scan0, buffer.Length);
					b.UnlockBits(bd);
				}

			}

		}
		
        private delegate void BufferInvoker(Control formInstance, byte[] buffer, Bitmap b, PictureBox pb);

        /// <summary>
        /// Has the same parameters as SetFormField, so the call can be queued back onto itself with
        /// its arguments unchanged.
        /// </summary>
        private delegate void Invoker(Control formInstance, string attributeName, object value);
        /// <summary>
        /// Sets a named public property on formInstance, first moving the work to the control's UI
        /// thread when called from another thread.
        /// </summary>
        public static void SetFormField(Control formInstance, string attributeName, object value)
        {
            // From another thread, BeginInvoke queues the same call and returns at once. The
            // property is set later on the UI thread, where InvokeRequired is false and the
            // reflection path runs.
            if (formInstance.InvokeRequired)
            {
                //without this the Invoke function will just run forever.  How to prevent: http://msdn.microsoft.com/en-us/library/windows/forms/ms171728.aspx
                formInstance.BeginInvoke(new Invoker(SetFormField), new object[] { formInstance, attributeName, value });
                return;
            }
            // The name is looked up on the runtime type. It must be a public, writable property
            // whose type accepts value, or the lookup or SetValue fails.
            Type t = formInstance.GetType();
            PropertyInfo prop = t.GetProperty(attributeName);
            prop.SetValue(formInstance, value, null);
        }

        //WPF supports DispatcherPriority queued method invokers that the Windows Forms implementation 
        //lacks, at least the brute force methods I know of.  Introducing a new delegate type to pass
        //additional DispatcherPriority information.  The call is queued on the form's own thread, in turn, as
        //a background thread's dispatcher is never run.
        private delegate void MethodInvoker(Control formInstance, System.Windows.Threading.DispatcherPriority priority, string methodName, object[] prm);
        /// <summary>
        /// Has the same parameters as the three-argument CallFormMethod, so that overload can queue
        /// itself.
        /// </summary>
        private delegate void MethodInvokerSimple(Control formInstance, string methodName, object[] prm);
        /// <summary>
        /// Calls a named public method on formInstance on its UI thread. priority travels with the
        /// queued arguments.
        /// </summary>
        public static void CallFormMethod(Control formInstance, System.Windows.Threading.DispatcherPriority priority, string methodName, object[] prm)
        {
                // Off the UI thread, the call is queued with BeginInvoke and this invocation
                // returns before the method runs. Any result or exception appears only on the UI
                // thread.
                if (formInstance.InvokeRequired)
                {
                    //without this the Invoke function will just run forever.  How to prevent: http://msdn.microsoft.com/en-us/library/windows/forms/ms171728.aspx
                    formInstance.BeginInvoke(new MethodInvoker(CallFormMethod), new object[] { formInstance, priority, methodName, prm });
                    return;
                }
                Type t = formInstance.GetType();
                // GetMethod with only a name needs a single public method of that name. An
                // overloaded name makes it throw AmbiguousMatchException. prm must match that
                // method's parameters, and its return value is discarded.
                MethodInfo method = t.GetMethod(methodName);
                method.Invoke(formInstance, prm);
        }

        /// <summary>
        /// Same queue-then-reflect path as the priority overload, but with no priority argument.
        /// </summary>
        public static void CallFormMethod(Control formInstance, string methodName, object[] prm)
        {
            if (formInstance.InvokeRequired)
            {
                //without this the Invoke function will just run forever.  How to prevent: http://msdn.microsoft.com/en-us/library/windows/forms/ms171728.aspx
                formInstance.BeginInvoke(new MethodInvokerSimple(CallFormMethod), new object[] { formInstance, methodName, prm });
                return;
            }
            Type t = formInstance.GetType();
            MethodInfo method = t.GetMethod(methodName);
            method.Invoke(formInstance, prm);
        }

        /// <summary>
        /// Copies a whole packed pixel buffer into image in one block, starting at the first scan
        /// line.
        /// </summary>
        public static void CopyBufferToImage(byte[] buffer, Bitmap image)
        {
            lock (image)
            {
                // The lock covers the full image in its own pixel format. buffer.Length bytes are
                // copied raw, so the buffer must already match the bitmap's stride and must not be
                // longer than stride times height. A 24-bit bitmap pads each row to a multiple of
                // 4 bytes, so a width*3 buffer lines up row for row only when width*3 is such a
                // multiple, for example width 256 giving 768.
                BitmapData bi = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
                System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bi.Scan0, buffer.Length);
                image.UnlockBits(bi);
            }
        }

        /// <summary>
        /// Draws the 16x16 marker for one collision type at pos with GDI+ lines. Endpoints at +16
        /// fall on the first pixel of the next cell.
        /// </summary>
        public static void DrawCollision(Bitmap image, Point pos, tile.CollisionTypeEnum col)
        {
            Graphics g = Graphics.FromImage(image);
	        // No default case: COLLISION_NONE, NEARBY_WARPER_1, NEARBY_WARPER_2 and any other
	        // value without a case draw nothing.
	        switch (col)
	        {
		        // Fully blocking cells get a red X plus a diamond through the four edge midpoints.
		        case tile.CollisionTypeEnum.COLLISION_FULL:
					g.DrawLine(new Pen(Color.Red), pos, new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y), new Point(pos.X + 16, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8));
			        break;
				// First-level wall cells are outlined in dark green. Second-level cells use the
				// same square in gold.
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP1:
					g.DrawLine(new Pen(Color.DarkGreen), new Point(pos.X, pos.Y), new Point(pos.X+16, pos.Y));
					g.DrawLine(new Pen(Color.DarkGreen), new Point(pos.X + 16, pos.Y), new Point(pos.X+16, pos.Y+16));
					g.DrawLine(new Pen(Color.DarkGreen), new Point(pos.X + 16, pos.Y+16), new Point(pos.X, pos.Y+16));
					g.DrawLine(new Pen(Color.DarkGreen), new Point(pos.X, pos.Y+16), new Point(pos.X, pos.Y));
			        break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2:
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y), new Point(pos.X+16, pos.Y));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y + 16), new Point(pos.X, pos.Y));
			        break;
		        // The ledge variant outlines only the lower half, from y + 8 to y + 16.
		        case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_UPPER_LEDGE:
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y+8), new Point(pos.X + 16, pos.Y+8));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y+8), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y + 16), new Point(pos.X, pos.Y+8));
			        break;
		        // The corner variants combine two gold outline edges with the red diagonal and
		        // hatch strokes of the matching COLLISION_LOWER_* marker.
		        case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_LEFT_CORNER:
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 16, pos.Y));
					g.DrawLine(new Pen(Color.Red), pos, new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8));
			        break;
		        case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_RIGHT_CORNER:
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X, pos.Y), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.Gold), new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y + 16), new Point(pos.X + 16, pos.Y + 8));
			        break;
		        // Half-blocked cells draw one red diagonal and two short strokes across the
		        // blocked half, for example the lower-left half here.
		        case tile.CollisionTypeEnum.COLLISION_LOWER_LEFT:
					g.DrawLine(new Pen(Color.Red), pos, new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8));
			        break;
				case tile.CollisionTypeEnum.COLLISION_LOWER_RIGHT:
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y + 16), new Point(pos.X + 16, pos.Y + 8));
			        break;
		        case tile.CollisionTypeEnum.COLLISION_UPPER_RIGHT:
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 16, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y), new Point(pos.X + 16, pos.Y + 8));
			        break;
		        case tile.CollisionTypeEnum.COLLISION_UPPER_LEFT:
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X + 8, pos.Y), new Point(pos.X, pos.Y + 8));
			        break;
		        // Force markers are light green chevrons pointing the way the player is pushed.
		        // There are three chevrons for UNRUNNABLE, two for UNWALKABLE and one for
		        // WALKABLE, in all four directions.
		        case tile.CollisionTypeEnum.FORCE_DOWN_UNRUNNABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y), new Point(pos.X + 8, pos.Y + 4));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 16, pos.Y));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 4), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 4));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y + 12));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 12), new Point(pos.X + 16, pos.Y + 8));
			        break;
				case tile.CollisionTypeEnum.FORCE_DOWN_UNWALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 2), new Point(pos.X + 8, pos.Y + 6));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 6), new Point(pos.X + 16, pos.Y + 2));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 6), new Point(pos.X + 8, pos.Y + 10));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 10), new Point(pos.X + 16, pos.Y + 6));
			        break;
		        case tile.CollisionTypeEnum.FORCE_DOWN_WALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 4), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 4));
			        break;
				case tile.CollisionTypeEnum.FORCE_UP_UNRUNNABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 12));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 12), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 12), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 12));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y + 4));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 16, pos.Y + 8));
			        break;
		        case tile.CollisionTypeEnum.FORCE_UP_UNWALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 14), new Point(pos.X + 8, pos.Y + 10));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 10), new Point(pos.X + 16, pos.Y + 14));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 10), new Point(pos.X + 8, pos.Y + 6));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 6), new Point(pos.X + 16, pos.Y + 10));
			        break;
		        case tile.CollisionTypeEnum.FORCE_UP_WALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y + 12), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 12));
			        break;
				case tile.CollisionTypeEnum.FORCE_LEFT_UNRUNNABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 16, pos.Y), new Point(pos.X + 12, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 12, pos.Y + 8), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 12, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 12, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y), new Point(pos.X + 4, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 4, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16));
			        break;
		        case tile.CollisionTypeEnum.FORCE_LEFT_UNWALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 14, pos.Y), new Point(pos.X + 10, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 10, pos.Y + 8), new Point(pos.X + 14, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 10, pos.Y), new Point(pos.X + 6, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 6, pos.Y + 8), new Point(pos.X + 10, pos.Y + 16));
			        break;
		        case tile.CollisionTypeEnum.FORCE_LEFT_WALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 12, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 12, pos.Y + 16));
			        break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNRUNNABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X, pos.Y), new Point(pos.X + 4, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 4, pos.Y + 8), new Point(pos.X, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 4, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 4, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y), new Point(pos.X + 12, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 12, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16));
			        break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNWALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 2, pos.Y), new Point(pos.X + 6, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 6, pos.Y + 8), new Point(pos.X + 2, pos.Y + 16));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 6, pos.Y), new Point(pos.X + 10, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 10, pos.Y + 8), new Point(pos.X + 6, pos.Y + 16));
			        break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_WALKABLE:
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 4, pos.Y), new Point(pos.X + 8, pos.Y + 8));
					g.DrawLine(new Pen(Color.LightGreen), new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 4, pos.Y + 16));
			        break;
				// STAIRS_DOWN uses three horizontal blue bars. The left and right stair markers
				// use three vertical bars stepped 2 pixels apart, rising toward the named side.
				case tile.CollisionTypeEnum.STAIRS_DOWN:
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 8), new Point(pos.X + 12, pos.Y + 8));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 12, pos.Y + 12));
			        break;
				case tile.CollisionTypeEnum.STAIRS_LEFT:
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 2), new Point(pos.X + 4, pos.Y + 10));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 8, pos.Y + 12));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 12, pos.Y + 6), new Point(pos.X + 12, pos.Y + 14));
			        break;
				case tile.CollisionTypeEnum.STAIRS_RIGHT:
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 12, pos.Y + 2), new Point(pos.X + 12, pos.Y + 10));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 8, pos.Y + 12));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 6), new Point(pos.X + 4, pos.Y + 14));
			        break;
		        // The three hit-count wall types fall through to one orange X, so the remaining
		        // hit count is not visible on the marker.
		        case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_3LEFT:
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_2LEFT:
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_1LEFT:
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
			        break;
				// The destroyable types differ only in the color of the X: yellow for walls, blue
				// for not-wall and red for axe.
				case tile.CollisionTypeEnum.DESTROYABLE_WALL:
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
			        break;
				case tile.CollisionTypeEnum.DESTROYABLE_NOT_WALL:
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
			        break;
				case tile.CollisionTypeEnum.DESTROYABLE_WITH_AXE:
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Red), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
			        break;
		        // Event-like types share an inset square from +4 to +12: yellow for SPECIAL_EVENT,
		        // orange for EXIT, blue for DOOR and green for BUTTON.
		        case tile.CollisionTypeEnum.SPECIAL_EVENT:
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4));
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12));
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12));
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4));
			        break;
				case tile.CollisionTypeEnum.EXIT:
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4));
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12));
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12));
					g.DrawLine(new Pen(Color.Orange), new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4));
			        break;
		        // Draws the same yellow X as DESTROYABLE_WALL, so the two types look identical on
		        // screen.
		        case tile.CollisionTypeEnum.WHIP_POST:
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16));
					g.DrawLine(new Pen(Color.Yellow), new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y));
			        break;
		        case tile.CollisionTypeEnum.DOOR:
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12));
					g.DrawLine(new Pen(Color.Blue), new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4));
			        break;
				case tile.CollisionTypeEnum.BUTTON:
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4));
					break;
				// The sign marker is a full-width green band from y + 4 to y + 12, wider than the
				// inset squares.
				case tile.CollisionTypeEnum.SIGN:
					g.DrawLine(new Pen(Color.Green), new Point(pos.X, pos.Y + 4), new Point(pos.X + 16, pos.Y + 4));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 16, pos.Y + 4), new Point(pos.X + 16, pos.Y + 12));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X + 16, pos.Y + 12), new Point(pos.X, pos.Y + 12));
					g.DrawLine(new Pen(Color.Green), new Point(pos.X, pos.Y + 12), new Point(pos.X, pos.Y + 4));
			        break;
			}

        }

		/// <summary>
		/// Draws the same markers as DrawCollision, case for case and color for color, but into a
		/// packed BGR buffer. Shapes changed in one method need the same change in the other to
		/// stay in step.
		/// </summary>
		public static void DrawCollisionBuffer(byte[] buffer, int bufferWidth, int bufferHeight, Point pos, tile.CollisionTypeEnum col)
		{
			// Every line is opaque, and DrawLineBuffer skips pixels outside the buffer, so a cell
			// partly off the edge is clipped rather than causing an error.
			switch (col)
			{
				case tile.CollisionTypeEnum.COLLISION_FULL:
					Util.DrawLineBuffer(pos, new Point(pos.X + 16, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y), new Point(pos.X + 16, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP1:
					Util.DrawLineBuffer(pos, new Point(pos.X + 16, pos.Y), Color.DarkGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.DarkGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y + 16), Color.DarkGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), pos, Color.DarkGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2:
					Util.DrawLineBuffer(pos, new Point(pos.X + 16, pos.Y), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y + 16), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), pos, Color.Gold, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_UPPER_LEDGE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 8), new Point(pos.X + 16, pos.Y + 8), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 8), new Point(pos.X + 16, pos.Y + 16), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y + 16), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X, pos.Y + 8), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_LEFT_CORNER:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(pos, new Point(pos.X + 16, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_RIGHT_CORNER:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X, pos.Y + 16), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y), Color.Gold, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 16), new Point(pos.X + 16, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_LOWER_LEFT:
					Util.DrawLineBuffer(pos, new Point(pos.X + 16, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 16), new Point(pos.X, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_LOWER_RIGHT:
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 16), new Point(pos.X + 16, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UPPER_RIGHT:
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 16), new Point(pos.X, pos.Y), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y), new Point(pos.X + 16, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.COLLISION_UPPER_LEFT:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y), new Point(pos.X, pos.Y + 8), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_DOWN_UNRUNNABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 8, pos.Y + 4), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 16, pos.Y), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 4), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 4), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y + 12), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 12), new Point(pos.X + 16, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_DOWN_UNWALKABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 2), new Point(pos.X + 8, pos.Y + 6), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 6), new Point(pos.X + 16, pos.Y + 2), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 6), new Point(pos.X + 8, pos.Y + 10), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 10), new Point(pos.X + 16, pos.Y + 6), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_DOWN_WALKABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 4), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 4), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_UP_UNRUNNABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 8, pos.Y + 12), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 12), new Point(pos.X + 16, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 12), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 12), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 8), new Point(pos.X + 8, pos.Y + 4), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 16, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_UP_UNWALKABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 14), new Point(pos.X + 8, pos.Y + 10), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 10), new Point(pos.X + 16, pos.Y + 14), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 10), new Point(pos.X + 8, pos.Y + 6), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 6), new Point(pos.X + 16, pos.Y + 10), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_UP_WALKABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 12), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 16, pos.Y + 12), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_LEFT_UNRUNNABLE:
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y), new Point(pos.X + 12, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 8), new Point(pos.X + 16, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 12, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y), new Point(pos.X + 4, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_LEFT_UNWALKABLE:
					Util.DrawLineBuffer(new Point(pos.X + 14, pos.Y), new Point(pos.X + 10, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 10, pos.Y + 8), new Point(pos.X + 14, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 10, pos.Y), new Point(pos.X + 6, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 6, pos.Y + 8), new Point(pos.X + 10, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_LEFT_WALKABLE:
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 12, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNRUNNABLE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 4, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 8), new Point(pos.X, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 4, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y), new Point(pos.X + 12, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 8), new Point(pos.X + 8, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNWALKABLE:
					Util.DrawLineBuffer(new Point(pos.X + 2, pos.Y), new Point(pos.X + 6, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 6, pos.Y + 8), new Point(pos.X + 2, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 6, pos.Y), new Point(pos.X + 10, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 10, pos.Y + 8), new Point(pos.X + 6, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.FORCE_RIGHT_WALKABLE:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y), new Point(pos.X + 8, pos.Y + 8), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 8), new Point(pos.X + 4, pos.Y + 16), Color.LightGreen, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.STAIRS_DOWN:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 8), new Point(pos.X + 12, pos.Y + 8), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 12, pos.Y + 12), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.STAIRS_LEFT:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 2), new Point(pos.X + 4, pos.Y + 10), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 8, pos.Y + 12), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 6), new Point(pos.X + 12, pos.Y + 14), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.STAIRS_RIGHT:
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 2), new Point(pos.X + 12, pos.Y + 10), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 8, pos.Y + 4), new Point(pos.X + 8, pos.Y + 12), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 6), new Point(pos.X + 4, pos.Y + 14), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					break;
				// As in DrawCollision, the three hit-count types share one orange X.
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_3LEFT:
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_2LEFT:
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_1LEFT:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.DESTROYABLE_WALL:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.DESTROYABLE_NOT_WALL:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.DESTROYABLE_WITH_AXE:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Red, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Red, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.SPECIAL_EVENT:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.EXIT:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4), Color.Orange, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.WHIP_POST:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y), new Point(pos.X + 16, pos.Y + 16), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 16), new Point(pos.X + 16, pos.Y), Color.Yellow, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.DOOR:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4), Color.Blue, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.BUTTON:
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 4), new Point(pos.X + 12, pos.Y + 4), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 4), new Point(pos.X + 12, pos.Y + 12), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 12, pos.Y + 12), new Point(pos.X + 4, pos.Y + 12), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 4, pos.Y + 12), new Point(pos.X + 4, pos.Y + 4), Color.Green, buffer, bufferWidth, bufferHeight, false);
					break;
				case tile.CollisionTypeEnum.SIGN:
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 4), new Point(pos.X + 16, pos.Y + 4), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 4), new Point(pos.X + 16, pos.Y + 12), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X + 16, pos.Y + 12), new Point(pos.X, pos.Y + 12), Color.Green, buffer, bufferWidth, bufferHeight, false);
					Util.DrawLineBuffer(new Point(pos.X, pos.Y + 12), new Point(pos.X, pos.Y + 4), Color.Green, buffer, bufferWidth, bufferHeight, false);
					break;
			}
		}

        /// <summary>
        /// Draws a line between both endpoints inclusive into a packed buffer of 3 bytes per pixel,
        /// using the integer error-term stepping of Bresenham's algorithm.
        /// </summary>
        public static void DrawLineBuffer(Point p1, Point p2, Color c, byte[] imageBuffer, int bufferWidth, int bufferHeight, bool transparent)
        {
            // x and y are doubles but change only in whole steps of sx and sy, so the exact
            // comparison with p2 below still ends the loop.
            double x = p1.X;
            double y = p1.Y;
            int dx = Math.Abs(p2.X - p1.X);
            int dy = Math.Abs(p2.Y - p1.Y);

            int sx, sy;
            // Step directions. When the coordinates are equal the sign is -1, but the zero delta
            // keeps that axis from ever stepping.
            if (p1.X < p2.X)
                sx = 1;
            else
                sx = -1;
            if (p1.Y < p2.Y)
                sy = 1;
            else
                sy = -1;

            // The error term balances the two axes. Example from (0,0) to (3,1): dx = 3, dy = 1
            // and err starts at 2.
            double err = dx - dy;

            while (true)
            {
                // Points outside the buffer are skipped one at a time, so a line may start, end or
                // pass outside the buffer.
                if (x >= 0 && y >= 0 && y < bufferHeight && x < bufferWidth)
                {
                    // Row y starts at y * width * 3 bytes. For example, in a 256-wide buffer,
                    // (10,2) is at 2 * 768 + 30 = 1566.
                    int pos = (int)(y * 3 * bufferWidth + x * 3);
                    if (transparent)
                    {
                        // Addition binds tighter than >>, so this is the average of the new and
                        // old channel. For example, 200 and 100 give 150.
                        imageBuffer[pos] = (byte)(c.B + imageBuffer[pos] >> 1);
                        imageBuffer[pos + 1] = (byte)(c.G + imageBuffer[pos + 1] >> 1);
                        imageBuffer[pos + 2] = (byte)(c.R + imageBuffer[pos + 2] >> 1);
                    }
                    else
                    {
                        imageBuffer[pos] = c.B;
                        imageBuffer[pos + 1] = c.G;
                        imageBuffer[pos + 2] = c.R;
                    }
                }
                // The test comes after plotting, so the end point itself is drawn. A line from a
                // point to itself plots one pixel and returns.
                if (x == p2.X && y == p2.Y)
                    return;
                // Trace for (0,0) to (3,1): it plots (0,0); e2 4 steps x; it plots (1,0); e2 2
                // steps x and, being below 3, also y; it plots (2,1); e2 6 steps x; it plots (3,1)
                // and returns.
                double e2 = 2 * err;
                if (e2 > -dy)
                {
                    err -= dy;
                    x += sx;
                }

                if (e2 < dx)
                {
                    err += dx;
                    y += sy;
                }
            }

        }

        //should really check potential bounds in a different way, but this works fine because we are always supplying the full image as the image.
        public static void DrawBox(Point p, Point size, Color c, Bitmap image, bool transparent)
        {
            // Fills a size.X by size.Y box, clipped only at the right and bottom edges. p itself
            // must already lie inside the image.
            int lengthX = size.X;
            int lengthY = size.Y;
            // Example: a 100-wide image with p.X 90 and size.X 20 gives lengthX 100 - 90 = 10.
            if (p.X + lengthX >= image.Width)
                lengthX = image.Width - p.X;
            if (p.Y + lengthY >= image.Height)
                lengthY = image.Height - p.Y;
            // One row of pixels at 3 bytes each, rebuilt for every row and written with its own
            // LockBits call.
            byte[] buffer = new byte[lengthX * 3];

            for (int y = 0; y < lengthY; y++)
            {
                for (int x = 0; x < lengthX; x++)
                {
                    // In transparent mode the existing pixel is read with GetPixel and averaged
                    // with c. This happens before the row is locked, because GetPixel cannot run
                    // on a bitmap whose bits are locked.
                    if (transparent)
                    {
                        int xPos = (p.X + x);
                        int yPos = (p.Y + y);
                        Color temp = image.GetPixel(xPos, yPos);
                        buffer[x * 3] = (byte)(c.B + temp.B >> 1);
                        buffer[x * 3 + 1] = (byte)(c.G + temp.G >> 1);
                        buffer[x * 3 + 2] = (byte)(c.R + temp.R >> 1);
                    }
                    else
                    {
                        buffer[x * 3] = c.B;
                        buffer[x * 3 + 1] = c.G;
                        buffer[x * 3 + 2] = c.R;
                    }
                }

                lock (image)
                {
                    // The lock uses the image's own format while the buffer holds 3 bytes per
                    // pixel, so results are correct only for 24-bit images.
                    BitmapData bd = image.LockBits(new Rectangle(p.X, p.Y + y, lengthX, 1),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bd.Scan0, buffer.Length);
                    image.UnlockBits(bd);
                }
            }

        }

        /// <summary>
        /// Buffer version of DrawBox. It writes straight into the packed array without a lock,
        /// since no Bitmap is involved.
        /// </summary>
        public static void DrawBoxBuffer(Point p, Point size, Color c, byte[] imageBuffer, int bufferWidth, int bufferHeight, bool transparent)
        {
            int lengthX = size.X;
            int lengthY = size.Y;
            // Clips at the right and bottom only. A negative p would index before the row or the
            // array, so p must be inside the buffer.
            if (p.X + lengthX >= bufferWidth)
                lengthX = bufferWidth - p.X;
            if (p.Y + lengthY >= bufferHeight)
                lengthY = bufferHeight - p.Y;

            for (int y = 0; y < lengthY; y++)
            {
                for (int x = 0; x < lengthX; x++)
                {
                    int xPos = (p.X + x);
                    int yPos = (p.Y + y);
                    // The same row-major 3-bytes-per-pixel addressing as DrawLineBuffer.
                    int pos = yPos * 3 * bufferWidth + xPos * 3;
                    if (transparent)
                    {
                        // Averages each channel with c as in DrawLineBuffer. The write order of
                        // the channels makes no difference.
                        imageBuffer[pos + 2] = (byte)(c.R + imageBuffer[pos + 2] >> 1);
                        imageBuffer[pos + 1] = (byte)(c.G + imageBuffer[pos + 1] >> 1);
                        imageBuffer[pos] = (byte)(c.B + imageBuffer[pos] >> 1);
                    }
                    else
                    {
                        imageBuffer[pos + 2] = c.R;
                        imageBuffer[pos + 1] = c.G;
                        imageBuffer[pos] = c.B;
                    }

                }
            }

        }

        //this is NOT a good function; There's no cutting out unnecessary drawing when points being drawn outside the range available.
        public static void DrawRectangle(Point p, Point size, Color c, Bitmap image, bool transparent)
        {
            // Outlines a rectangle on a Bitmap. p is first clamped into the image, so an outline
            // starting off-image is moved onto the nearest edge rather than skipped.
            if (p.X < 0) p.X = 0;
            if (p.Y < 0) p.Y = 0;
            if (p.X >= image.Width)
                p.X = image.Width - 1;
            if (p.Y >= image.Height)
                p.Y = image.Height - 1;
            int lengthX = size.X;
            int lengthY = size.Y;
            // After clamping, the lengths are trimmed so the outline ends at the image edge. A p.X
            // clamped to width - 1 leaves lengthX at most 1.
            if (p.X + lengthX >= image.Width)
                lengthX = image.Width - p.X;
            if (p.Y + lengthY >= image.Height)
                lengthY = image.Height - p.Y;
            byte[] buffer = new byte[lengthX * 3];
            // The loop visits only the top row and the bottom row: for lengthY 5, y takes 0 and
            // then 4. With lengthY 1 or less, neither this loop nor the side loop runs, so nothing
            // is drawn.
            for (int y = 0; y < lengthY && lengthY > 1; y += (lengthY - 1))
            {
                for (int x = 0; x < lengthX; x++)
                {
                    if (transparent)
                    {
                        int xPos = (p.X + x);
                        int yPos = (p.Y + y);
                        Color temp = image.GetPixel(xPos, yPos);
                        buffer[x * 3] = (byte)(c.B + temp.B >> 1);
                        buffer[x * 3 + 1] = (byte)(c.G + temp.G >> 1);
                        buffer[x * 3 + 2] = (byte)(c.R + temp.R >> 1);
                    }
                    else
                    {
                        buffer[x * 3] = c.B;
                        buffer[x * 3 + 1] = c.G;
                        buffer[x * 3 + 2] = c.R;
                    }

                }



                lock (image)
                {
                    BitmapData bd = image.LockBits(new Rectangle(p.X, p.Y + y, lengthX, 1),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bd.Scan0, buffer.Length);
                    image.UnlockBits(bd);
                }

            }

            // From here each write covers a single pixel, so the buffer shrinks to 3 bytes.
            buffer = new byte[3];

            // The side columns need both lengths above 1. Each row y gets a pixel at the left edge
            // and one at the right edge, including the top and bottom rows.
            for (int y = 0; y < lengthY && (lengthY > 1 && lengthX > 1); y++)
            {
                {
                    // The left pixel is read before its one-pixel lock, for the same GetPixel
                    // reason as in DrawBox.
                    if (transparent)
                    {
                        int xPos = (p.X);
                        int yPos = (p.Y + y);
                        Color temp = image.GetPixel(xPos, yPos);
                        buffer[0] = (byte)(c.B + temp.B >> 1);
                        buffer[1] = (byte)(c.G + temp.G >> 1);
                        buffer[2] = (byte)(c.R + temp.R >> 1);
                    }
                    else
                    {
                        buffer[0] = c.B;
                        buffer[1] = c.G;
                        buffer[2] = c.R;
                    }

                }



                lock (image)
                {
                    // Each side pixel takes its own LockBits call on a 1x1 rectangle.
                    BitmapData bd = image.LockBits(new Rectangle(p.X, p.Y + y, 1, 1),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bd.Scan0, buffer.Length);
                    image.UnlockBits(bd);
                }

                {
                    // The right edge is at p.X + lengthX - 1. Corners are written by both loops,
                    // so in transparent mode they are blended twice and end up three quarters c
                    // and one quarter of the old pixel.
                    if (transparent)
                    {
                        int xPos = (p.X + lengthX - 1);
                        int yPos = (p.Y + y);
                        Color temp = image.GetPixel(xPos, yPos);
                        buffer[0] = (byte)(c.B + temp.B >> 1);
                        buffer[1] = (byte)(c.G + temp.G >> 1);
                        buffer[2] = (byte)(c.R + temp.R >> 1);
                    }
                    else
                    {
                        buffer[0] = c.B;
                        buffer[1] = c.G;
                        buffer[2] = c.R;
                    }

                }



                lock (image)
                {
                    BitmapData bd = image.LockBits(new Rectangle(p.X + lengthX - 1, p.Y + y, 1, 1),
                        System.Drawing.Imaging.ImageLockMode.WriteOnly, image.PixelFormat);
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, bd.Scan0, buffer.Length);
                    image.UnlockBits(bd);
                }


            }

        }

        /// <summary>
        /// Outline into a packed buffer. Unlike DrawRectangle, a negative p shrinks the rectangle
        /// instead of moving it.
        /// </summary>
        public static void DrawRectangleBuffer(Point p, Point size, Color c, byte[] imageBuffer, int sourceWidth, int sourceHeight, bool transparent)
        {
            // A rectangle entirely left of or above the buffer returns at once. For example, p.X
            // -20 with size.X 20 draws nothing.
            if (p.X <= -size.X || p.Y < -size.Y) return;
            // A partly negative p is cut to the visible part. For example, p.X -5 with size.X 20
            // becomes p.X 0 with size.X 15, which drops the left edge.
            if (p.X < 0) { size.X += p.X; p.X = 0; }
            if (p.Y < 0) { size.Y += p.Y; p.Y = 0; }
            // A start past the right or bottom edge is pulled back to the last column or row, as
            // in DrawRectangle.
            if (p.X >= sourceWidth)
                p.X = sourceWidth - 1;
            if (p.Y >= sourceHeight)
                p.Y = sourceHeight - 1;
            int lengthX = size.X;
            int lengthY = size.Y;
            if (p.X + lengthX >= sourceWidth)
                lengthX = sourceWidth - p.X;
            if (p.Y + lengthY >= sourceHeight)
                lengthY = sourceHeight - p.Y;
            // Top and bottom rows only, stepping y by lengthY - 1. Nothing is drawn when lengthY
            // is 1 or less.
            for (int y = 0; y < lengthY && lengthY > 1; y += (lengthY - 1))
            {
                for (int x = 0; x < lengthX; x++)
                {
                    int xPos = (p.X + x);
                    int yPos = (p.Y + y);
                    int pos = yPos * 3 * sourceWidth + xPos * 3;
                    if (transparent)
                    {
                        imageBuffer[pos] = (byte)(c.B + imageBuffer[pos] >> 1);
                        imageBuffer[pos + 1] = (byte)(c.G + imageBuffer[pos + 1] >> 1);
                        imageBuffer[pos + 2] = (byte)(c.R + imageBuffer[pos + 2] >> 1);
                    }
                    else
                    {
                        imageBuffer[pos] = c.B;
                        imageBuffer[pos + 1] = c.G;
                        imageBuffer[pos + 2] = c.R;
                    }
                }
            }
            // Left and right columns for every row, top and bottom included, so the corners take
            // two writes and, in transparent mode, two blends.
            for (int y = 0; y < lengthY && (lengthY > 1 && lengthX > 1); y++)
            {
                int xPos = (p.X);
                int yPos = (p.Y + y);
                int pos = yPos * 3 * sourceWidth + xPos * 3;
                if (transparent)
                {
                    imageBuffer[pos] = (byte)(c.B + imageBuffer[pos] >> 1);
                    imageBuffer[pos + 1] = (byte)(c.G + imageBuffer[pos + 1] >> 1);
                    imageBuffer[pos + 2] = (byte)(c.R + imageBuffer[pos + 2] >> 1);
                }
                else
                {
                    imageBuffer[pos] = c.B;
                    imageBuffer[pos + 1] = c.G;
                    imageBuffer[pos + 2] = c.R;
                }
                xPos = (p.X + lengthX - 1);
                pos = yPos * 3 * sourceWidth + xPos * 3;
                if (transparent)
                {
                    imageBuffer[pos] = (byte)(c.B + imageBuffer[pos] >> 1);
                    imageBuffer[pos + 1] = (byte)(c.G + imageBuffer[pos + 1] >> 1);
                    imageBuffer[pos + 2] = (byte)(c.R + imageBuffer[pos + 2] >> 1);
                }
                else
                {
                    imageBuffer[pos] = c.B;
                    imageBuffer[pos + 1] = c.G;
                    imageBuffer[pos + 2] = c.R;
                }
            }

        }


        /// <summary>
        /// Shifts an 8-bit value one place within an int and returns the bit pushed out. Example:
        /// 0x81 shifted left becomes 0x02 and returns true; shifted right it becomes 0x40 and also
        /// returns true.
        /// </summary>
        public static bool ByteShift(ref int source, bool left)
        {
            bool cbit = false;
            if (left)
            {
                // The outgoing bit is bit 7 for a left shift, tested before the shift moves it out
                // of range.
                if ((source & 0x80) == 0x80)
                    cbit = true;
                source = source << 1;
                // The mask drops bit 8, so the result stays within 0 to 0xFF.
                source = source & 0xFF;

            }
            else
            {
                // The outgoing bit is bit 0 for a right shift.
                if ((source & 0x01) == 0x01)
                    cbit = true;
                source = source >> 1;
                source = source & 0xFF;
            }
            return cbit;
        }

		/// <summary>
		/// Maps each collision type to help text shown for it. Every value drawn by DrawCollision
		/// has an entry, and so do COLLISION_NONE and the two NEARBY_WARPER values.
		/// </summary>
		public static string getCollisionDescription(tile.CollisionTypeEnum en)
		{
			switch (en)
			{
				case tile.CollisionTypeEnum.COLLISION_FULL:
					return "Objects will fully collide with this tile.  Nothing will be able to move through it.";
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP1:
					return "This tile is part of a multi-level wall structure.  " +
						"This is the first level from open-space area.  From this tile, objects can pass to open space, " +
						"to a second-level [yellow] area, or to other first-level [green] areas.";
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2:
					return "This tile is part of a multi-level wall structure.  " +
						"This is the second level from open-space area.  From this tile, objects can pass to a first-level [green] " +
						"or other second-level [yellow] area.  They cannot pass to open space.";
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_UPPER_LEDGE:
					return "This tile is part of a multi-level wall structure.  " +
						"This is the second level from open-space area.  " +
						"This tile type is used for ledges hanging over open space below.";
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_LEFT_CORNER:
					return "This tile is part of a multi-level wall structure.  " +
						"This is the second level from open-space area.  There is a wall to the lower-left half of the tile.";
				case tile.CollisionTypeEnum.COLLISION_UNDERNEATH_STEP2_LOWER_RIGHT_CORNER:
					return "This tile is part of a multi-level wall structure.  " +
						"This is the second level from open-space area.  There is a wall to the lower-right half of the tile.";
				case tile.CollisionTypeEnum.COLLISION_LOWER_LEFT:
					return "The lower-left half of this tile cannot be passed through.  This tile forms a diagonal corner of an object placed down and left of this tile.";
				case tile.CollisionTypeEnum.COLLISION_LOWER_RIGHT:
					return "The lower-right half of this tile cannot be passed through.  This tile forms a diagonal corner of an object placed down and right of this tile.";
				case tile.CollisionTypeEnum.COLLISION_NONE:
					return "Nothing collides with this tile.  It can be freely passed through.";
				case tile.CollisionTypeEnum.COLLISION_UPPER_LEFT:
					return "The upper-left half of this tile cannot be passed through.  This tile forms a diagonal corner of an object placed up and left of this tile.";
				case tile.CollisionTypeEnum.COLLISION_UPPER_RIGHT:
					return "The upper-right half of this tile cannot be passed through.  This tile forms a diagonal corner of an object placed up and right of this tile.";
				case tile.CollisionTypeEnum.DESTROYABLE_NOT_WALL:
					return "This tile can be slashed away with an edge weapon, and will not collide with objects before being cut down.";
				case tile.CollisionTypeEnum.DESTROYABLE_WALL:
					return "This tile can be slashed away with an edge weapon, and will block objects from passing through it until it is cut.";
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_3LEFT:
					return "This tile can be slashed away with an edge weapon, and will block objects from passing through it until it is cut." +
						" It takes 3 hits to destroy. When damaged, it will change to the next tile in the tileset16.";
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_2LEFT:
					return "This tile can be slashed away with an edge weapon, and will block objects from passing through it until it is cut." +
						" It takes 2 hits to destroy. When damaged, it will change to the next tile in the tileset16.";
				case tile.CollisionTypeEnum.EVENTUALLY_DESTROYABLE_WALL_1LEFT:
					return "This tile can be slashed away with an edge weapon, and will block objects from passing through it until it is cut." +
						" It takes 1 hit to destroy. When damaged, it will change to the next tile in the tileset16.";
				case tile.CollisionTypeEnum.DESTROYABLE_WITH_AXE:
					return "This tile can be destroyed with an axe.  It will block objects from passing through until it is destroyed.";
				case tile.CollisionTypeEnum.DOOR:
					return "This tile indicates that a door/warper is placed at this location.  **Secret of Mana Editor strips the need to ever use this tile type.**";
				case tile.CollisionTypeEnum.BUTTON:
					return "A floor-triggerable button that plays an event.  **Secret of Mana Editor strips the need to ever use this tile type.**";
				case tile.CollisionTypeEnum.SIGN:
					return "A sign that pops up an event/dialogue when you collide with it from the bottom.  **Secret of Mana Editor strips the need to ever use this tile type.**";
				case tile.CollisionTypeEnum.NEARBY_WARPER_1:
					return "Warp to 'Nearby Warper 2' on the same map?  **Secret of Mana Editor strips the need to ever use this tile type.**";
				case tile.CollisionTypeEnum.NEARBY_WARPER_2:
					return "Warp to 'Nearby Warper 1' on the same map?  **Secret of Mana Editor strips the need to ever use this tile type.**";
				case tile.CollisionTypeEnum.FORCE_DOWN_UNRUNNABLE:
					return "This tile will force the player downward.  Attempts to walk or run against the current are futile.";
				case tile.CollisionTypeEnum.FORCE_DOWN_UNWALKABLE:
					return "This tile will force the player downward.  This tile can be run through against the current, but not walked through.";
				case tile.CollisionTypeEnum.FORCE_DOWN_WALKABLE:
					return "This tile will force the player downward.  This tile can be run or walked through against the current.";
				case tile.CollisionTypeEnum.FORCE_LEFT_UNRUNNABLE:
					return "This tile will force the player leftward.  Attempts to walk or run against the current are futile.";
				case tile.CollisionTypeEnum.FORCE_LEFT_UNWALKABLE:
					return "This tile will force the player leftward.  This tile can be run through against the current, but not walked through.";
				case tile.CollisionTypeEnum.FORCE_LEFT_WALKABLE:
					return "This tile will force the player leftward.  This tile can be run or walked through against the current.";
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNRUNNABLE:
					return "This tile will force the player rightward.  Attempts to walk or run against the current are futile.";
				case tile.CollisionTypeEnum.FORCE_RIGHT_UNWALKABLE:
					return "This tile will force the player rightward.  This tile can be run through against the current, but not walked through.";
				case tile.CollisionTypeEnum.FORCE_RIGHT_WALKABLE:
					return "This tile will force the player rightward.  This tile can be run or walked through against the current.";
				case tile.CollisionTypeEnum.FORCE_UP_UNRUNNABLE:
					return "This tile will force the player upward.  Attempts to walk or run against the current are futile.";
				case tile.CollisionTypeEnum.FORCE_UP_UNWALKABLE:
					return "This tile will force the player upward.  This tile can be run through against the current, but not walked through.";
				case tile.CollisionTypeEnum.FORCE_UP_WALKABLE:
					return "This tile will force the player upward.  This tile can be run or walked through against the current.";
				case tile.CollisionTypeEnum.STAIRS_DOWN:
					return "This tile indicates a vertically-placed staircase.  Running is not allowed.";
				case tile.CollisionTypeEnum.STAIRS_LEFT:
					return "This tile indicates stairs leading to the left.  " +
						"A player walking over this tile will be raised or lowered along the staircase as appropriate.  Running is not allowed.";
				case tile.CollisionTypeEnum.STAIRS_RIGHT:
					return "This tile indicates stairs leading to the right.  " +
						"A player walking over this tile will be raised or lowered along the staircase as appropriate.  Running is not allowed.";
				case tile.CollisionTypeEnum.WHIP_POST:
					return "This tile indicates a whippable post.  It should be placed within reach [4 spaces away] of a whip tile." +
						"  These do not work perfectly, and can sometimes stick you inside a wall.  Use sparingly, until this bug can be located and fixed.";
				case tile.CollisionTypeEnum.SPECIAL_EVENT:
					return "Stepping on this tile executes a map's \"Special Event\" if defined. " +
						"This is commonly used 3 spots away from whip post tiles in conjunction with a simple event that summons all three " +
						"characters to the location and allows a whip jump to be performed.";
				case tile.CollisionTypeEnum.EXIT:
					return "Stepping on this tile exits back through the last door taken.  **Secret of Mana Editor strips the need to ever use this tile type.**";
				// Values without an entry get a fixed placeholder string rather than an exception.
				default:
					return "Give me a description";
			}
		}

        //the cbit may not be used in many situations, but it was noted that in some shifting code there are references to what are 
        //possibly carry bits when shifting, but with no minimum sign that there is any carried over bits allowed to the next byte 
        //(which would be the case in a typical shift, due to the change in orientation of the graphics.
        public static bool ByteRotate(ref int source, ref int dest, bool left, bool cbit)
        {
            // Shifts source one place like ByteShift and feeds the incoming cbit into the opposite
            // end of dest. This lets a carry from one byte pass into the next.
            bool cbitout = false;
            // dest changes with source only when both name the same variable: it is then shifted once.
            int destBefore = dest;

            if (left)
            {
                // The returned bit is the one leaving source, tested before the shift. It can be
                // passed as cbit for the next byte.
                if ((source & 0x80) == 0x80)
                    cbitout = true;
                source = source << 1;
                // When source and dest are the same variable, the source shift has already changed
                // dest, so it is not shifted twice. Example: one variable holding 0x81, shifted
                // left with cbit true, becomes 0x03 and returns true.
                if (dest == destBefore) dest = dest << 1;
                // The carried-in bit enters at bit 0 on a left shift. Example with separate
                // variables: source 0x80 and dest 0x01 with cbit true leave source 0x00 and dest
                // 0x03, and return true.
                if (cbit) dest = dest | 0x01;
                // Both values are masked back to 8 bits after the shift and insert, dropping
                // whatever moved into bit 8.
                dest = dest & 0xFF;
                source = source & 0xFF;

            }
            else
            {
                if ((source & 0x01) == 0x01)
                    cbitout = true;
                source = source >> 1;
                if (dest == destBefore) dest = dest >> 1;
                // On a right shift the carried-in bit enters at bit 7 instead.
                if (cbit) dest = dest | 0x80;
                dest = dest & 0xFF;
                source = source & 0xFF;
            }
            return cbitout;
        }

        /// <summary>
        /// The text of an event, as the composite map editor takes an enemy's name: the first
        /// argument of its first command; "" when that is no text.
        /// </summary>
        public static string EventText(List<Ralrator.events.Events> events, int index)
        {
            // index must be a valid position in events. An event with no commands, or whose first
            // command has no arguments, yields "".
            if (events[index].numEvents() == 0 || events[index].getEvent(0).getArgs().Length == 0)
                return "";
            // A first argument that is not a string also yields "", because the as cast gives null
            // and ?? replaces it.
            return events[index].getEvent(0).getArgs()[0] as string ?? "";
        }

        /// <summary>
        /// Fills panel with an editor for each public bool, byte and int field of data: a
        /// check box, or a number box after a label, named as the field; a change sets the field and
        /// calls changed.
        /// </summary>
        public static void ShowFields(Control panel, object data, Action changed)
        {
            // Disposing a control also removes it from its parent's Controls, so this loop empties
            // the panel one control at a time.
            while (panel.Controls.Count > 0)
                panel.Controls[0].Dispose();
            // GetFields with no flags lists the public fields of the runtime type. Fields of types
            // other than bool, byte and int get no editor.
            foreach (FieldInfo f in data.GetType().GetFields())
            {
                if (f.FieldType == typeof(bool))
                {
                    // box and num are declared inside the loop body, so each handler refers to its
                    // own control and its own field.
                    CheckBox box = new CheckBox();
                    box.Name = box.Text = f.Name;
                    box.Width = 200;
                    // The initial value is set before the handler is attached, so filling the
                    // panel does not call changed.
                    box.Checked = (bool)f.GetValue(data);
                    // Each click writes the field at once and then calls changed, so changed runs
                    // once per toggle.
                    box.CheckedChanged += delegate { f.SetValue(data, box.Checked); changed(); };
                    panel.Controls.Add(box);
                }
                else if (f.FieldType == typeof(byte) || f.FieldType == typeof(int))
                {
                    // A fixed 200x26 row holds the label at x 0 and the number box at x 128.
                    Panel row = new Panel();
                    row.Size = new Size(200, 26);
                    Label label = new Label();
                    label.Text = f.Name;
                    label.Location = new Point(0, 4);
                    label.Width = 125;
                    NumericUpDown num = new NumericUpDown();
                    num.Name = f.Name;
                    num.Location = new Point(128, 0);
                    num.Width = 64;
                    // int fields get the range -2048 to 2047, and byte fields get 0 to 255.
                    num.Minimum = f.FieldType == typeof(int) ? -2048 : 0;
                    num.Maximum = f.FieldType == typeof(int) ? 2047 : 255;
                    // Setting Value outside those limits throws, so an int field must already hold
                    // a value within -2048 to 2047 when the panel is built. Like the check box,
                    // the value is set before the handler is attached.
                    num.Value = Convert.ToDecimal(f.GetValue(data));
                    // NumericUpDown holds a decimal, so it is converted back to the field's own
                    // type before SetValue. Within the limits above, the conversion does not
                    // overflow.
                    num.ValueChanged += delegate { f.SetValue(data, Convert.ChangeType(num.Value, f.FieldType)); changed(); };
                    row.Controls.Add(label);
                    row.Controls.Add(num);
                    panel.Controls.Add(row);
                }
            }
        }
    }




}
