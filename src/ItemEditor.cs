using System.Collections;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The view that the armor, weapon and spell editors share: the items in a list at the
    /// left, named from the event text; at the top the number boxes of the selected item's ring
    /// menu icon and icon palette (its tile and palette references), the icon and a link to it in
    /// the menu editor (while the icon is drawn); the item's fields under them. A change marks the
    /// editor modified.
    /// </summary>
    public abstract class ItemEditor : UserControl
    {
        public bool modified;

        private EventEditorControl eventEditor;
        private MenuFontEditor menuFont;
        private string firstNameEventKey;

        private ListBox itemList = new ListBox();
        protected FlowLayoutPanel fieldsPanel = new FlowLayoutPanel();
        private NumericUpDown tileRef = new NumericUpDown();
        private NumericUpDown paletteRef = new NumericUpDown();
        private PictureBox icon = new PictureBox();
        private bool updating;

        /// <summary>
        /// The name of item i is the text of the event that the region setting firstNameEventKey
        /// gives, plus i.
        /// </summary>
        protected ItemEditor(EventEditorControl eventEditor, MenuFontEditor menuFont, string firstNameEventKey)
        {
            this.eventEditor = eventEditor;
            this.menuFont = menuFont;
            this.firstNameEventKey = firstNameEventKey;
            this.Dock = DockStyle.Fill;
            itemList.Dock = DockStyle.Left;
            itemList.Width = 200;
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 40;
            string[] names = { "Icon", "Palette" };
            NumericUpDown[] nums = { tileRef, paletteRef };
            for (int i = 0; i < 2; i++)
            {
                Label label = new Label();
                label.Text = names[i];
                label.Location = new Point(8 + i * 130, 12);
                label.Width = 50;
                nums[i].Location = new Point(60 + i * 130, 8);
                nums[i].Width = 60;
                nums[i].Maximum = 255;
                nums[i].ValueChanged += delegate { RefChanged(); };
                top.Controls.Add(label);
                top.Controls.Add(nums[i]);
            }
            icon.Location = new Point(270, 4);
            icon.Size = new Size(32, 32);
            LinkLabel link = new LinkLabel();
            link.Text = "Show in the menu editor";
            link.Location = new Point(312, 12);
            link.AutoSize = true;
            link.Click += delegate
            {
                if (icon.Image != null)
                    Form1.instance.ShowRingMenuIcon((int)tileRef.Value, (int)paletteRef.Value);
            };
            top.Controls.Add(icon);
            top.Controls.Add(link);
            fieldsPanel.Dock = DockStyle.Fill;
            fieldsPanel.FlowDirection = FlowDirection.TopDown;
            fieldsPanel.AutoScroll = true;
            Controls.Add(fieldsPanel);
            Controls.Add(top);
            Controls.Add(itemList);
            itemList.SelectedIndexChanged += delegate { ShowSelected(); };
        }

        /// <summary>The subclass's lists, which the loaders fill; the references of item i at i.</summary>
        protected abstract IList Items { get; }
        protected abstract IList TileRefs { get; }
        protected abstract IList PaletteRefs { get; }

        /// <summary>Lists the items and selects item n.</summary>
        protected void ShowItem(int n)
        {
            itemList.Items.Clear();
            for (int i = 0; i < Items.Count; i++)
                itemList.Items.Add(i + " " + Util.EventText(eventEditor.getEvents(), RegionSettings.getValue(firstNameEventKey) + i));
            itemList.SelectedIndex = n;
        }

        protected virtual void ShowSelected()
        {
            int n = itemList.SelectedIndex;
            Util.ShowFields(fieldsPanel, Items[n], delegate { modified = true; });
            updating = true;
            tileRef.Value = Convert.ToDecimal(TileRefs[n]);
            paletteRef.Value = Convert.ToDecimal(PaletteRefs[n]);
            updating = false;
            DrawIcon();
        }

        /// <summary>Stores the references in the lists' own element type (byte or int).</summary>
        private void RefChanged()
        {
            if (updating)
                return;
            int n = itemList.SelectedIndex;
            TileRefs[n] = Convert.ChangeType(tileRef.Value, TileRefs[n].GetType());
            PaletteRefs[n] = Convert.ChangeType(paletteRef.Value, PaletteRefs[n].GetType());
            modified = true;
            DrawIcon();
        }

        private void DrawIcon()
        {
            icon.Image = menuFont.DrawIcon((int)tileRef.Value, (int)paletteRef.Value, 2);
        }
    }
}
