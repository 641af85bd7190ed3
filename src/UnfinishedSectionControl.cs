using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Shown in place of an editor for the tree nodes that have none.
    /// </summary>
    public class UnfinishedSectionControl : UserControl
    {
        public UnfinishedSectionControl()
        {
            Label notice = new Label();
            notice.Text = "This section has no editor yet. Choose another part in the tree.";
            notice.Location = new Point(12, 12);
            notice.AutoSize = true;
            this.Controls.Add(notice);
            this.Dock = DockStyle.Fill;
        }
    }
}
