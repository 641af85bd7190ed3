using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shows a help page. Mono has no working HTML view, so the page is shown as plain text:
    /// headings in bold, a blank line between blocks, list items after a dash, other tags dropped.
    /// </summary>
    public class HelpControl : UserControl
    {
        private RichTextBox text;

        public HelpControl()
        {
            text = new RichTextBox();
            text.ReadOnly = true;
            text.BackColor = SystemColors.Window;
            text.Dock = DockStyle.Fill;
            this.Controls.Add(text);
        }

        public void setFile(string name)
        {
            string html = Form1.instance.loadHtmlResource(name);
            text.Clear();
            bool bold = false;
            foreach (Match m in Regex.Matches(html, @"<(/?)(\w+)[^>]*>|[^<]+"))
            {
                string tag = m.Groups[2].Value.ToLower();
                if (tag == "")
                    Append(WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " ")), bold);
                else if (tag == "li" && m.Groups[1].Value == "")
                {
                    NewLines(1);
                    Append("- ", false);
                }
                else if (tag == "br")
                    Append("\n", false);
                else if (tag == "h1" || tag == "h2" || tag == "h3" || tag == "p" || tag == "ul")
                {
                    NewLines(2);
                    bold = tag[0] == 'h' && m.Groups[1].Value == "";
                }
            }
            text.Select(0, 0);
        }

        private void NewLines(int n)
        {
            while (text.TextLength > 0 && !text.Text.EndsWith(new string('\n', n)))
                text.AppendText("\n");
        }

        private void Append(string s, bool bold)
        {
            if (text.TextLength == 0 || text.Text.EndsWith("\n"))
                s = s.TrimStart(' ');
            if (s.Length == 0)
                return;
            int start = text.TextLength;
            text.AppendText(s);
            text.Select(start, s.Length);
            text.SelectionFont = new Font(text.Font, bold ? FontStyle.Bold : FontStyle.Regular);
        }
    }
}
