/*
 * Lets any command be edited as hexadecimal bytes. setData writes the code and the byte-sized
 * arguments into the text box and remembers the event. While the text is unchanged, getEvent
 * returns a copy of that event; otherwise it parses the text and returns null when the text is not
 * hexadecimal bytes. Each text change calls getEvent to show the result's description below the
 * box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// A command as raw hexadecimal bytes. Unchanged bytes keep the given command; other bytes
    /// make the registered type of no arguments they name, or a raw type that writes them as they
    /// are.
    /// </summary>
    public class UnknownEditorControl : UserControl, EditorControlInterface
    {
        private TextBox bytes = new TextBox();
        private Label result = new Label();
        private Event given;
        private string givenText = "";

        public UnknownEditorControl()
        {
            Label label = new Label();
            label.Text = "Bytes (hexadecimal)";
            label.AutoSize = true;
            label.Location = new Point(3, 6);
            bytes.Location = new Point(3, 24);
            bytes.Width = 135;
            bytes.TextChanged += delegate
            {
                Event e = getEvent();
                // A null result means the text failed to parse.
                result.Text = e == null ? "Not hexadecimal bytes" : e.getDescription();
            };
            result.Location = new Point(3, 50);
            result.Size = new Size(135, 100);
            this.Controls.Add(label);
            this.Controls.Add(bytes);
            this.Controls.Add(result);
        }

        public void setData(Event e)
        {
            List<string> hex = new List<string>();
            int[] code = e.getType().getType();
            foreach (int c in code)
            {
                hex.Add(c.ToString("X2"));
            }
            foreach (object arg in e.getArgs())
            {
                if (arg is byte || arg is int)
                {
                    // Adds the low byte of each byte or int argument; arguments of other types add
                    // nothing to the text.
                    hex.Add((Convert.ToInt32(arg) & 0xFF).ToString("X2"));
                }
                // For codes 0x36 and 0x37, an int argument also adds its value shifted right by 8,
                // so 0x1234 gives "34 12".
                if (arg is int && (code[0] == 0x36 || code[0] == 0x37))
                {
                    hex.Add(((int)arg >> 8).ToString("X2"));
                }
            }
            // A first code above 0xFF cannot be written as one byte, so no event is remembered and
            // the box starts empty.
            given = code[0] > 0xFF ? null : e;
            givenText = given == null ? "" : string.Join(" ", hex);
            bytes.Text = givenText;
        }

        public Event getEvent()
        {
            // Returning a copy keeps the arguments that the text cannot show.
            if (given != null && bytes.Text == givenText)
            {
                return given.copy();
            }
            // Bytes may be separated by spaces or commas, so "5B,00 00" gives {0x5B, 0, 0}.
            string[] parts = bytes.Text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] code = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                byte b;
                // Any part that is not one hexadecimal byte, such as "1FF" or "G0", makes the
                // whole result null.
                if (!byte.TryParse(parts[i], NumberStyles.HexNumber, null, out b))
                {
                    return null;
                }
                code[i] = b;
            }
            if (code.Length == 0)
            {
                return null;
            }
            EventType t = EventEditorControl.getEventByType(code);
            // A registered type that takes arguments is not used, because the text here carries
            // only a code with no arguments.
            if (t == null || t.getArgsNum() != 0)
            {
                // The raw type keeps the code as given, takes no arguments, and is described as
                // "UNKNOWN" followed by the bytes, in red.
                t = new EventType(code, 0, "UNKNOWN " + string.Join(" ", Array.ConvertAll(code, delegate(int c) { return c.ToString("X"); })), new EventFontSettings(FontStyle.Regular, Color.Red, false, false));
            }
            return new Event(t, new object[0]);
        }

        /// <summary>
        /// Forgets the remembered event. Clearing the text fires TextChanged, which shows "Not
        /// hexadecimal bytes" for the empty box.
        /// </summary>
        public void reset()
        {
            given = null;
            givenText = "";
            bytes.Text = "";
        }
    }
}
