using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Ralrator.fullmap;
using Ralrator.map;

namespace Ralrator
{
    /// <summary>
    /// The editor's controls: a top strip (map number, the map's header bytes, the tile under the
    /// mouse, the view switches and the event-flag filter), the map picture with its two scroll
    /// bars, and the tree of the map's properties on the right.
    /// </summary>
    public partial class FullMapEditorControl
    {
        private TileManager tileManager;
        private Ralrator.fullmap.DoorEditorControl doorEditor;
        private Ralrator.fullmap.DisplaySettingsEditor dispSettings;
        private bool fixTriggers;

        private int hscroll, vscroll, maxhscroll, maxvscroll;
        private int pictureBox1Width, pictureBox1Height;
        private int mouse_x, mouse_y;
        private int fullMapWidth, fullMapHeight;
        private bool mouseDown, mouseover;
        private Bitmap fullMap;
        private byte[] mapBuffer, writeflags, writeflags1, writeflags2;
        private object pendingRefresh;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private NumericUpDown numericUpDown4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private CheckBox checkBox13;
        private CheckBox checkBox14;
        private Label label9;
        private Label label10;
        private LinkLabel linkLabel1;
        private LinkLabel linkLabel2;
        private ToolTip toolTip1;
        private CustomTreeView customTreeView1;
        private SomEditVScroll somEditVScroll1;
        private SomEditVScroll somEditVScroll2;
        private ComboBox comboBox1;
        private FlowLayoutPanel topPanel;
        private Panel treePanel;

        /// <summary>
        /// Layer 1 back and front, layer 2 back and front, objects, triggers, collisions and piece
        /// borders, in the order of the draw flags.
        /// </summary>
        private CheckBox[] viewChecks = new CheckBox[8];

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new PictureBox();
            this.numericUpDown1 = new NumericUpDown();
            this.numericUpDown2 = new NumericUpDown();
            this.numericUpDown3 = new NumericUpDown();
            this.numericUpDown4 = new NumericUpDown();
            this.checkBox5 = new CheckBox();
            this.checkBox6 = new CheckBox();
            this.checkBox13 = new CheckBox();
            this.checkBox14 = new CheckBox();
            this.label9 = new Label();
            this.label10 = new Label();
            this.linkLabel1 = new LinkLabel();
            this.linkLabel2 = new LinkLabel();
            this.toolTip1 = new ToolTip(this.components);
            this.customTreeView1 = new CustomTreeView();
            this.somEditVScroll1 = new SomEditVScroll();
            this.somEditVScroll2 = new SomEditVScroll();
            this.comboBox1 = new ComboBox();
            this.topPanel = new FlowLayoutPanel();
            this.treePanel = new Panel();

            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.AutoSize = true;

            this.numericUpDown1.Maximum = this.allmaps.Length - 1;
            this.numericUpDown1.Width = 60;
            this.numericUpDown1.ValueChanged += new EventHandler(this.numericUpDown1_ValueChanged);
            this.AddToTop(this.NewLabel("Map"), this.numericUpDown1);

            // UpdateSelectedMap sets these from the map; the tree shows and edits the same values,
            // so they stay out of sight.
            this.numericUpDown2.Maximum = 31;
            this.numericUpDown3.Maximum = 63;

            this.label9.AutoSize = true;
            this.label9.Margin = new Padding(3, 6, 3, 0);
            this.toolTip1.SetToolTip(this.label9, "Header bytes");
            this.label10.AutoSize = true;
            this.label10.Margin = new Padding(3, 6, 3, 0);
            this.linkLabel1.Text = "More info...";
            this.linkLabel2.Text = "More options...";
            this.linkLabel1.AutoSize = this.linkLabel2.AutoSize = true;
            this.linkLabel1.Margin = this.linkLabel2.Margin = new Padding(3, 6, 3, 0);
            this.linkLabel1.LinkClicked += delegate { Form1.instance.ShowFullMapInfo(); };
            this.AddToTop(this.label9, this.label10, this.linkLabel1, this.linkLabel2);
            this.topPanel.SetFlowBreak(this.linkLabel2, true);

            string[] views = { "L1 back", "L1 front", "L2 back", "L2 front", "Objects", "Triggers", "Collisions", "Borders" };
            for (int i = 0; i < views.Length; i++)
            {
                this.viewChecks[i] = new CheckBox();
                this.viewChecks[i].Text = views[i];
                this.viewChecks[i].AutoSize = true;
                this.viewChecks[i].Checked = true;
                this.viewChecks[i].CheckedChanged += new EventHandler(this.viewCheck_CheckedChanged);
                this.AddToTop(this.viewChecks[i]);
            }

            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Width = 60;
            this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
            this.toolTip1.SetToolTip(this.comboBox1, "Event flags used by the pieces and objects");
            this.numericUpDown4.Maximum = 15;
            this.numericUpDown4.Width = 45;
            this.numericUpDown4.Hexadecimal = true;
            this.numericUpDown4.ValueChanged += new EventHandler(this.numericUpDown4_ValueChanged);
            this.checkBox13.Text = "Hide pieces";
            this.checkBox14.Text = "Hide objects";
            this.checkBox13.AutoSize = this.checkBox14.AutoSize = true;
            this.checkBox13.CheckedChanged += new EventHandler(this.viewCheck_CheckedChanged);
            this.checkBox14.CheckedChanged += new EventHandler(this.viewCheck_CheckedChanged);
            this.toolTip1.SetToolTip(this.checkBox13, "Hide the pieces that the flag values leave out");
            this.toolTip1.SetToolTip(this.checkBox14, "Hide the objects that the flag values leave out");
            this.AddToTop(this.NewLabel("Flag"), this.comboBox1, this.NewLabel("="), this.numericUpDown4, this.checkBox13, this.checkBox14);

            this.customTreeView1.Dock = DockStyle.Left;
            this.customTreeView1.Width = 400;
            this.customTreeView1.ItemHeight = 24;
            this.treePanel.Dock = DockStyle.Right;
            this.treePanel.Width = 420;
            this.treePanel.AutoScroll = true;
            this.treePanel.Controls.Add(this.customTreeView1);

            this.somEditVScroll1.Dock = DockStyle.Right;
            this.somEditVScroll1.Width = 16;
            this.somEditVScroll2.Dock = DockStyle.Bottom;
            this.somEditVScroll2.Height = 16;
            this.pictureBox1.Dock = DockStyle.Fill;
            this.pictureBox1.BackColor = Color.Black;

            // Docked from the last added: the strip on top, the tree on the right, then the bars.
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.somEditVScroll1);
            this.Controls.Add(this.somEditVScroll2);
            this.Controls.Add(this.treePanel);
            this.Controls.Add(this.topPanel);
            this.Size = new Size(1000, 600);
        }

        private Label NewLabel(string text)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            l.Margin = new Padding(3, 6, 0, 0);
            return l;
        }

        private void AddToTop(params Control[] controls)
        {
            this.topPanel.Controls.AddRange(controls);
        }

        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            GenerateEntireMap();
            UpdateSelectedMap();
        }

        private void viewCheck_CheckedChanged(object sender, EventArgs e)
        {
            drawBG1 = viewChecks[0].Checked;
            drawFG1 = viewChecks[1].Checked;
            drawBG2 = viewChecks[2].Checked;
            drawFG2 = viewChecks[3].Checked;
            drawObjects = viewChecks[4].Checked;
            drawTriggers = viewChecks[5].Checked;
            drawCollisions = viewChecks[6].Checked;
            drawPieceBorders = viewChecks[7].Checked;
            GenerateEntireMap();
            DrawMap();
        }

        /// <summary>
        /// Shows the value kept for the chosen flag.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            numericUpDown4.Value = flagFilterValues[Convert.ToInt32(flagFilterKeys[comboBox1.SelectedIndex], 16)];
        }

        /// <summary>
        /// Keeps the value of the chosen flag; the hide switches leave out what needs another value.
        /// </summary>
        private void numericUpDown4_ValueChanged(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex < 0)
            {
                return;
            }
            flagFilterValues[Convert.ToInt32(flagFilterKeys[comboBox1.SelectedIndex], 16)] = (int)numericUpDown4.Value;
            if (checkBox13.Checked || checkBox14.Checked)
            {
                GenerateEntireMap();
                DrawMap();
            }
        }

        public void vScrollChanged(SomEditVScroll s, int v)
        {
            vscroll = v;
            DrawMap();
        }

        public void hScrollChanged(SomEditVScroll s, int v)
        {
            hscroll = v;
            DrawMap();
        }

        /// <summary>
        /// Lists the event flags that the pieces and objects of all maps are shown by, each at
        /// value 0, and has the shown map drawn again from the new data.
        /// </summary>
        private void FillMapPieceFilterList()
        {
            flagFilterValues.Clear();
            foreach (Map m in allmaps)
            {
                foreach (ArrayList pieces in new ArrayList[] { m.bgpieces, m.fgpieces })
                {
                    foreach (PiecePlacement p in pieces)
                    {
                        flagFilterValues[p.visibilityFlag] = 0;
                    }
                }
                foreach (ObjectPlacement o in m.objects)
                {
                    flagFilterValues[o.visibilityFlag] = 0;
                }
            }
            flagFilterKeys.Clear();
            List<int> keys = new List<int>(flagFilterValues.Keys);
            keys.Sort();
            foreach (int k in keys)
            {
                flagFilterKeys.Add(k.ToString("X2"));
            }
            comboBox1.Items.Clear();
            comboBox1.Items.AddRange(flagFilterKeys.ToArray());
            fullMap = null;
        }

        private ComboBox getYesNoCombo(bool value)
        {
            ComboBox c = new ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Items.Add("Yes");
            c.Items.Add("No");
            c.SelectedItem = value ? "Yes" : "No";
            c.Width = 60;
            return c;
        }

        private Button getAddButton()
        {
            Button b = new Button();
            b.Text = "Add";
            b.Size = new Size(50, 22);
            b.BackColor = SystemColors.Control;
            return b;
        }

        private Button getDeleteButton()
        {
            Button b = new Button();
            b.Text = "Delete";
            b.Size = new Size(55, 22);
            b.BackColor = SystemColors.Control;
            return b;
        }

        private NumericUpDown getUpDown(int min, int max, int value)
        {
            NumericUpDown n = new NumericUpDown();
            n.Minimum = min;
            n.Maximum = max;
            n.Value = value;
            n.Width = 60;
            return n;
        }

        /// <summary>
        /// A piece number as the piece editor counts it: the placement's number + 2.
        /// </summary>
        private NumericUpDown getMapNumUpDown(int value)
        {
            return getUpDown(3, MapEditorControl.allmaps.Length - 1, value);
        }

        private NumericUpDown getXYUpDown(int value)
        {
            return getUpDown(0, 127, value);
        }

        private NumericUpDown getEventUpDown(int value)
        {
            NumericUpDown n = getUpDown(0, 0x7FF, value);
            n.Hexadecimal = true;
            return n;
        }

        /// <summary>
        /// Export map: the shown map as Map.Serialize writes it.
        /// </summary>
        public void WriteToFile(System.IO.BinaryWriter w)
        {
            w.Write(allmaps[(int)numericUpDown1.Value].Serialize());
        }

        /// <summary>
        /// Import map: replaces the shown map with the file's; the collision layer, which the file
        /// does not hold, stays the shown map's.
        /// </summary>
        public void ReadFromFile(System.IO.BinaryReader r)
        {
            int mapnum = (int)numericUpDown1.Value;
            Map m = Map.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (m == null)
            {
                return;
            }
            m.useLayer2Collision = allmaps[mapnum].useLayer2Collision;
            m.mapNum = mapnum;
            m.modified = true;
            allmaps[mapnum] = m;
            GenerateEntireMap();
            UpdateSelectedMap();
        }

        /// <summary>
        /// The whole shown map as drawn, at full size.
        /// </summary>
        public void WriteToPng(string fileName)
        {
            if (fullMap == null)
            {
                GenerateEntireMap();
            }
            fullMap.Save(fileName, ImageFormat.Png);
        }

        /// <summary>
        /// Called after piece n (the piece editor's number) changed: draws the shown map again if
        /// it places that piece. Other maps are drawn anew when shown.
        /// </summary>
        public void MapPieceChanged(int piece)
        {
            Map m = allmaps[(int)numericUpDown1.Value];
            foreach (ArrayList pieces in new ArrayList[] { m.bgpieces, m.fgpieces })
            {
                foreach (PiecePlacement p in pieces)
                {
                    if (p.piecenum + 2 == piece)
                    {
                        GenerateEntireMap();
                        DrawMap();
                        return;
                    }
                }
            }
        }
    }
}
