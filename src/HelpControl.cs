/*
 * Converts an HTML help resource into plain text in a read-only rich text box, with the h1 text
 * moved into a bold label above it. setFile splits the page with one regex into tags and text runs
 * and carries one flag, inHeading, from token to token. NewLines and Append control line breaks
 * and leading spaces so that block breaks don't pile up.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows a help page. Mono has no working HTML view, so the page is shown plainly: its
    /// heading in bold above the text, a blank line between blocks, list items after a dash,
    /// other tags dropped.
    /// </summary>
    public class HelpControl : UserControl
    {
        private Label heading;
        private RichTextBox text;

        public HelpControl()
        {
            text = new RichTextBox();
            text.ReadOnly = true;
            text.BackColor = SystemColors.Window;
            text.Dock = DockStyle.Fill;
            heading = new Label();
            heading.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            heading.Dock = DockStyle.Top;
            heading.Height = 30;
            this.Controls.Add(text);
            this.Controls.Add(heading);
        }

        public void setFile(string name)
        {
            string html = Form1.instance.loadHtmlResource(name);
            text.Clear();
            bool inHeading = false;
            // Each match is either a tag, where group 1 is "/" for a closing tag and group 2 is
            // the name, or a run of text, where group 2 is empty.
            foreach (Match m in Regex.Matches(html, @"<(/?)(\w+)[^>]*>|[^<]+"))
            {
                string tag = m.Groups[2].Value.ToLower();
                // Whitespace is collapsed before decoding, so "a\n  b" becomes "a b" while
                // entities such as &amp; still decode to their characters.
                string s = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                // Each text run inside h1 overwrites the label, so the last run wins.
                if (tag == "" && inHeading)
                    heading.Text = s.Trim();
                else if (tag == "")
                    Append(s);
                else if (tag == "h1")
                    inHeading = m.Groups[1].Value == "";
                else if (tag == "li" && m.Groups[1].Value == "")
                {
                    NewLines(1);
                    Append("- ");
                }
                else if (tag == "br")
                    Append("\n");
                else if (tag == "h2" || tag == "p" || tag == "ul")
                    NewLines(2);
            }
        }

        private void NewLines(int n)
        {
            // Adds newlines until the text ends in n of them. If the text is "abc\n" and n is 2,
            // one newline is added. An empty box gets none, so the page never starts with blank
            // lines.
            while (text.TextLength > 0 && !text.Text.EndsWith(new string('\n', n)))
                text.AppendText("\n");
        }

        private void Append(string s)
        {
            // Drops leading spaces at the start of a line, such as the space that collapsing
            // whitespace leaves after a tag.
            if (text.TextLength == 0 || text.Text.EndsWith("\n"))
                s = s.TrimStart(' ');
            text.AppendText(s);
        }
    }
}
