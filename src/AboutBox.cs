/*
 * Builds the About dialog in code: a bold title, a two-line label ending in Form1.VERSION, and an
 * OK button that closes the form. The border is fixed, there is no minimize or maximize box, and
 * Enter acts as OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Help > About: the program's name and build.
    /// </summary>
    public class AboutBox : Form
    {
        private Label titleLabel;
        private Label buildLabel;
        private Button okButton;

        public AboutBox()
        {
            this.titleLabel = new Label();
            this.buildLabel = new Label();
            this.okButton = new Button();
            // Layout is suspended while each control gets its bounds, then resumed at the end
            // without forcing a layout pass.
            this.SuspendLayout();
            this.titleLabel.Font = new Font(this.Font.FontFamily, 14F, FontStyle.Bold);
            this.titleLabel.Location = new Point(12, 12);
            this.titleLabel.Size = new Size(300, 28);
            this.titleLabel.Text = "Ralrator";
            this.buildLabel.Location = new Point(12, 48);
            this.buildLabel.Size = new Size(300, 40);
            // The newline splits the label into two lines, and its 40-pixel height holds both.
            this.buildLabel.Text = "A ROM editor.\nBuild " + Form1.VERSION;
            this.okButton.Location = new Point(237, 96);
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.AcceptButton = this.okButton;
            this.ClientSize = new Size(324, 131);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.buildLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // CenterParent centers the dialog over its owner when it is shown modally.
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About Ralrator";
            this.ResumeLayout(false);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
