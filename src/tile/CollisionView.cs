/*
 * Lists all 256 collision byte values, each with a small icon drawn once in the constructor. It
 * shows the selected value's enlarged icon, type name, collision table bytes and description. The
 * table bytes come from the TileManager given to setTileManager; until one is set, or for a value
 * past the end of its table, the entry line shows only its label. ShowCollision selects a value
 * from outside, and each selection change or new parent refreshes the fields.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Ralrator.tile
{
    /// <summary>
    /// The collision types: each number a 16x16 tile's collision byte can hold, drawn and
    /// described as the composite map shows it, with its entry in the collision table.
    /// </summary>
    public class CollisionView : UserControl
    {
        private TileManager tileManager;
        private ListBox typeList = new ListBox();
        private PictureBox picture = new PictureBox();
        private Label typeName = new Label();
        private Label tableEntry = new Label();
        private Label description = new Label();
        private Bitmap[] icons = new Bitmap[256];

        public CollisionView()
        {
            this.Dock = DockStyle.Fill;
            // Each value is decoded by SomCollisionType and drawn on a white 17x17 icon, and its
            // list label reads "[x1A] " followed by the type name.
            for (int i = 0; i < 256; i++)
            {
                // 32-bit: Mono's PictureBox shows no 24-bit image.
                icons[i] = new Bitmap(17, 17, PixelFormat.Format32bppArgb);
                Graphics.FromImage(icons[i]).Clear(Color.White);
                Util.DrawCollision(icons[i], new Point(0, 0), new SomCollisionType((byte)i).getTypeEnum());
                typeList.Items.Add("[x" + i.ToString("X2") + "] " + new SomCollisionType((byte)i).getTypeEnum());
            }
            typeList.DrawMode = DrawMode.OwnerDrawFixed;
            typeList.ItemHeight = 20;
            typeList.Dock = DockStyle.Left;
            typeList.Width = 380;
            // Owner drawing puts the icon 2 pixels in from the left and starts the text at 24
            // pixels, inside the 20-pixel rows.
            typeList.DrawItem += delegate(object sender, DrawItemEventArgs e)
            {
                e.DrawBackground();
                e.Graphics.DrawImage(icons[e.Index], e.Bounds.X + 2, e.Bounds.Y + 1);
                e.Graphics.DrawString((string)typeList.Items[e.Index], e.Font, new SolidBrush(e.ForeColor), e.Bounds.X + 24, e.Bounds.Y + 3);
            };
            picture.Location = new Point(8, 8);
            // 68 is four times 17, so each icon pixel shows as a 4x4 block.
            picture.Size = new Size(68, 68);
            picture.SizeMode = PictureBoxSizeMode.StretchImage;
            picture.BorderStyle = BorderStyle.FixedSingle;
            typeName.Location = new Point(90, 8);
            tableEntry.Location = new Point(90, 32);
            typeName.AutoSize = tableEntry.AutoSize = true;
            description.Location = new Point(8, 90);
            description.Size = new Size(400, 120);
            description.BorderStyle = BorderStyle.FixedSingle;
            Panel fields = new Panel();
            fields.Dock = DockStyle.Fill;
            fields.Controls.AddRange(new Control[] { picture, typeName, tableEntry, description });
            this.Controls.Add(fields);
            this.Controls.Add(typeList);
            typeList.SelectedIndexChanged += delegate { ShowFields(); };
            // The collision table may have been loaded since the view was last shown.
            this.ParentChanged += delegate { ShowFields(); };
            // Selecting 0 fires ShowFields, so the fields are filled before any tile manager is
            // set.
            typeList.SelectedIndex = 0;
        }

        public void setTileManager(TileManager t)
        {
            tileManager = t;
        }

        public void ShowCollision(int n)
        {
            // Setting the selection fires ShowFields only when n differs from the current
            // selection.
            typeList.SelectedIndex = n;
        }

        private void ShowFields()
        {
            int n = typeList.SelectedIndex;
            CollisionTypeEnum type = new SomCollisionType((byte)n).getTypeEnum();
            picture.Image = icons[n];
            typeName.Text = "Type [x" + n.ToString("X2") + "]: " + type;
            tableEntry.Text = "Collision table entry: ";
            if (tileManager != null && n < tileManager.collisionTableEntries.Count)
            {
                CollisionTableEntry c = tileManager.collisionTableEntries[n];
                // Shows the four bytes in hex, for example "Collision table entry: 01 00 FF 3C".
                tableEntry.Text += c.b1.ToString("X2") + " " + c.b2.ToString("X2") + " " + c.b3.ToString("X2") + " " + c.b4.ToString("X2");
            }
            description.Text = Util.getCollisionDescription(type);
        }
    }
}
