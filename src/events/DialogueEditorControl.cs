/*
 * Edits dialogue text in a monospaced multiline box. setData turns the event's '\r' breaks into
 * the box's newlines, and getEvent turns them back and counts the lines. Three buttons type [BOY],
 * [GIRL] or [SPRITE] at the caret. After each key, click or token, the label below shows the
 * caret's line and column, with each token counted at its width in the game.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Dialogue {0x100}: the text, with its line breaks ('\r' in the event) and the name tokens
    /// [BOY], [GIRL] and [SPRITE], and its number of lines.
    /// </summary>
    public class DialogueEditorControl : UserControl, EditorControlInterface
    {
        private TextBox text = new TextBox();
        private Label position = new Label();
        private EventType type;

        public DialogueEditorControl()
        {
            text.Multiline = true;
            text.AcceptsReturn = true;
            text.WordWrap = false;
            text.ScrollBars = ScrollBars.Both;
            text.Font = new Font(FontFamily.GenericMonospace, 10);
            text.Location = new Point(3, 3);
            text.Size = new Size(400, 250);
            text.KeyUp += delegate { showPosition(); };
            text.MouseUp += delegate { showPosition(); };
            this.Controls.Add(text);
            string[] names = { "[BOY]", "[GIRL]", "[SPRITE]" };
            for (int i = 0; i < names.Length; i++)
            {
                Button b = new Button();
                b.Text = names[i];
                b.Location = new Point(412, 3 + i * 28);
                b.Click += delegate(object s, EventArgs e)
                {
                    text.SelectedText = ((Button)s).Text;
                    text.Focus();
                    showPosition();
                };
                this.Controls.Add(b);
            }
            position.AutoSize = true;
            position.Location = new Point(3, 260);
            this.Controls.Add(position);
        }

        public void setData(Event e)
        {
            type = e.getType();
            // A null text shows as an empty box.
            text.Text = ((string)e.getArgs()[0] ?? "").Replace("\r", Environment.NewLine);
            showPosition();
        }

        public Event getEvent()
        {
            // "\r\n" is replaced first so each pair becomes a single '\r'; replacing '\n' first
            // would turn every pair into "\r\r".
            string s = text.Text.Replace("\r\n", "\r").Replace('\n', '\r');
            // The second argument is the line count, the number of '\r' plus one, so empty text
            // still counts as 1 line.
            return new Event(type, new object[] { s, s.Split('\r').Length });
        }

        /// <summary>
        /// The caret's line and column; the game wraps a line at 28 columns, and a name takes 6.
        /// </summary>
        private void showPosition()
        {
            // Takes only the text before the caret and drops '\r', so the lines split on '\n'
            // alone.
            string before = text.Text.Substring(0, text.SelectionStart).Replace("\r", "");
            string[] lines = before.Split('\n');
            // Each name token counts as 6 columns: "Hi [BOY]" becomes "Hi NNNNNN", 9 long, and
            // shows as column 10.
            int column = Regex.Replace(lines[lines.Length - 1], @"\[(BOY|GIRL|SPRITE)\]", "NNNNNN").Length;
            position.Text = "Line " + lines.Length + ", column " + (column + 1) + " (the game wraps at 28)";
        }
    }
}
