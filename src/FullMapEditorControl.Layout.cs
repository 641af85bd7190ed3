/*
 * Builds the full-map editor's window and answers its controls. The map number, view switches and
 * flag filter lead to GenerateEntireMap, and then to DrawMap or UpdateSelectedMap. The scroll bars
 * only move the offsets and call DrawMap. FillMapPieceFilterList fills flagFilterValues and the
 * hex strings in flagFilterKeys, and the flag combo's index looks up those strings. The other
 * methods make the small editing controls for the property tree, move the shown map to and from a
 * file or a PNG, and redraw when a piece that the shown map places changes.
 */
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

        /// <summary>
        /// Scroll offsets are in map pixels: the draw code starts at column hscroll and row vscroll
        /// of the map.
        /// </summary>
        private int hscroll, vscroll, maxhscroll, maxvscroll;
        /// <summary>
        /// Size of the area the draw code fills; each draw method rounds both down to a multiple of
        /// 4 first.
        /// </summary>
        private int pictureBox1Width, pictureBox1Height;
        private int mouse_x, mouse_y;
        private int fullMapWidth, fullMapHeight;
        private bool mouseDown, mouseover;
        /// <summary>
        /// The whole map picture; it is null when it must be made again, as after
        /// FillMapPieceFilterList, and WriteToPng rebuilds it then.
        /// </summary>
        private Bitmap fullMap;
        private byte[] mapBuffer, writeflags, writeflags1, writeflags2;
        private object pendingRefresh;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private NumericUpDown mapNumberUpDown;
        private NumericUpDown mapTileset16UpDown;
        private NumericUpDown mapTileset8UpDown;
        private NumericUpDown flagValueUpDown;
        private CheckBox layer1ForegroundTilesCheck;
        private CheckBox layer2ForegroundTilesCheck;
        private CheckBox hidePiecesCheck;
        private CheckBox hideObjectsCheck;
        private Label headerLabel;
        private Label positionLabel;
        private LinkLabel moreInfoLink;
        private LinkLabel moreOptionsLink;
        private ToolTip toolTip1;
        private CustomTreeView customTreeView1;
        private SomEditVScroll somEditVScroll1;
        private SomEditVScroll somEditVScroll2;
        private ComboBox flagCombo;
        private FlowLayoutPanel topPanel;
        private Panel treePanel;

        /// <summary>
        /// Layer 1 back and front, layer 2 back and front, objects, triggers, collisions and piece
        /// borders, in the order of the draw flags.
        /// </summary>
        private CheckBox[] viewChecks = new CheckBox[8];

        /// <summary>
        /// Makes every control and adds them to topPanel in flow order: map number, header,
        /// position, the two links, a line break, the eight view switches, then the flag filter.
        /// allmaps must be filled before this runs, since its length sets the highest map number.
        /// The view switches start checked and share one handler with the two hide switches.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new PictureBox();
            this.mapNumberUpDown = new NumericUpDown();
            this.mapTileset16UpDown = new NumericUpDown();
            this.mapTileset8UpDown = new NumericUpDown();
            this.flagValueUpDown = new NumericUpDown();
            this.layer1ForegroundTilesCheck = new CheckBox();
            this.layer2ForegroundTilesCheck = new CheckBox();
            this.hidePiecesCheck = new CheckBox();
            this.hideObjectsCheck = new CheckBox();
            this.headerLabel = new Label();
            this.positionLabel = new Label();
            this.moreInfoLink = new LinkLabel();
            this.moreOptionsLink = new LinkLabel();
            this.toolTip1 = new ToolTip(this.components);
            this.customTreeView1 = new CustomTreeView();
            this.somEditVScroll1 = new SomEditVScroll();
            this.somEditVScroll2 = new SomEditVScroll();
            this.flagCombo = new ComboBox();
            this.topPanel = new FlowLayoutPanel();
            this.treePanel = new Panel();

            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.AutoSize = true;

            this.mapNumberUpDown.Maximum = this.allmaps.Length - 1;
            this.mapNumberUpDown.Width = 60;
            this.mapNumberUpDown.ValueChanged += new EventHandler(this.mapNumberUpDown_ValueChanged);
            this.AddToTop(this.NewLabel("Map"), this.mapNumberUpDown);

            // UpdateSelectedMap sets these from the map; the tree shows and edits the same values,
            // so they stay out of sight.
            this.mapTileset16UpDown.Maximum = 31;
            this.mapTileset8UpDown.Maximum = 63;

            this.headerLabel.AutoSize = true;
            this.headerLabel.Margin = new Padding(3, 6, 3, 0);
            this.toolTip1.SetToolTip(this.headerLabel, "Header bytes");
            this.positionLabel.AutoSize = true;
            this.positionLabel.Margin = new Padding(3, 6, 3, 0);
            this.moreInfoLink.Text = "More info...";
            this.moreOptionsLink.Text = "More options...";
            this.moreInfoLink.AutoSize = this.moreOptionsLink.AutoSize = true;
            this.moreInfoLink.Margin = this.moreOptionsLink.Margin = new Padding(3, 6, 3, 0);
            this.moreInfoLink.LinkClicked += delegate { Form1.instance.ShowFullMapInfo(); };
            this.AddToTop(this.headerLabel, this.positionLabel, this.moreInfoLink, this.moreOptionsLink);
            this.topPanel.SetFlowBreak(this.moreOptionsLink, true);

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

            this.flagCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.flagCombo.Width = 60;
            this.flagCombo.SelectedIndexChanged += new EventHandler(this.flagCombo_SelectedIndexChanged);
            this.toolTip1.SetToolTip(this.flagCombo, "Event flags used by the pieces and objects");
            this.flagValueUpDown.Maximum = 15;
            this.flagValueUpDown.Width = 45;
            this.flagValueUpDown.Hexadecimal = true;
            this.flagValueUpDown.ValueChanged += new EventHandler(this.flagValueUpDown_ValueChanged);
            this.hidePiecesCheck.Text = "Hide pieces";
            this.hideObjectsCheck.Text = "Hide objects";
            this.hidePiecesCheck.AutoSize = this.hideObjectsCheck.AutoSize = true;
            this.hidePiecesCheck.CheckedChanged += new EventHandler(this.viewCheck_CheckedChanged);
            this.hideObjectsCheck.CheckedChanged += new EventHandler(this.viewCheck_CheckedChanged);
            this.toolTip1.SetToolTip(this.hidePiecesCheck, "Hide the pieces that the flag values leave out");
            this.toolTip1.SetToolTip(this.hideObjectsCheck, "Hide the objects that the flag values leave out");
            this.AddToTop(this.NewLabel("Flag"), this.flagCombo, this.NewLabel("="), this.flagValueUpDown, this.hidePiecesCheck, this.hideObjectsCheck);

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

        /// <summary>
        /// topPanel lays its controls out in the order they are added, so the order of these calls
        /// is the order on screen.
        /// </summary>
        private void AddToTop(params Control[] controls)
        {
            this.topPanel.Controls.AddRange(controls);
        }

        /// <summary>
        /// The whole map picture is rebuilt for the new number before UpdateSelectedMap runs for
        /// it.
        /// </summary>
        private void mapNumberUpDown_ValueChanged(object sender, EventArgs e)
        {
            GenerateEntireMap();
            UpdateSelectedMap();
        }

        /// <summary>
        /// Reads all eight switches back into the draw flags by their index in viewChecks, so a
        /// change to that order must change these indexes too. The hide switches come here as well,
        /// and any change rebuilds the whole map before drawing the view.
        /// </summary>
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
        private void flagCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // flagFilterKeys holds hex text such as "0A", so it is parsed in base 16 back to the
            // flag, 10. Setting Value fires flagValueUpDown_ValueChanged only when the value
            // differs, and that handler stores the same value back.
            flagValueUpDown.Value = flagFilterValues[Convert.ToInt32(flagFilterKeys[flagCombo.SelectedIndex], 16)];
        }

        /// <summary>
        /// Keeps the value of the chosen flag; the hide switches leave out what needs another value.
        /// </summary>
        private void flagValueUpDown_ValueChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 until a flag is chosen, as when LoadFullMaps resets the value to
            // 0; the lookup in flagFilterKeys needs a real index.
            if (flagCombo.SelectedIndex < 0)
            {
                return;
            }
            flagFilterValues[Convert.ToInt32(flagFilterKeys[flagCombo.SelectedIndex], 16)] = (int)flagValueUpDown.Value;
            // With both hide switches off the value is only stored; turning a switch on later
            // rebuilds through viewCheck_CheckedChanged.
            if (hidePiecesCheck.Checked || hideObjectsCheck.Checked)
            {
                GenerateEntireMap();
                DrawMap();
            }
        }

        /// <summary>
        /// Scrolling only moves the view, so DrawMap alone runs and the whole map is not rebuilt;
        /// hScrollChanged does the same for the columns.
        /// </summary>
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
            // Clearing first drops flags that are no longer used and puts every value back to 0.
            flagFilterValues.Clear();
            foreach (Map m in allmaps)
            {
                foreach (ArrayList pieces in new ArrayList[] { m.bgpieces, m.fgpieces })
                {
                    foreach (PiecePlacement p in pieces)
                    {
                        // Keyed by flag, so a flag used by many pieces or objects is listed once.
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
            // Sorted as numbers before formatting, so 2, 10 and 16 become "02", "0A" and "10" in
            // that order, and the combo index matches the index in flagFilterKeys.
            keys.Sort();
            foreach (int k in keys)
            {
                flagFilterKeys.Add(k.ToString("X2"));
            }
            flagCombo.Items.Clear();
            flagCombo.Items.AddRange(flagFilterKeys.ToArray());
            // The cached picture was made with the old values, so it is dropped.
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
            // MapEditorControl.allmaps is the list the draw code takes pieces from at placement
            // number + 2, so its last index is the highest allowed.
            return getUpDown(3, MapEditorControl.allmaps.Length - 1, value);
        }

        private NumericUpDown getXYUpDown(int value)
        {
            // Placement x and y count 16-pixel tiles, because the draw code multiplies them by 16.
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
            w.Write(allmaps[(int)mapNumberUpDown.Value].Serialize());
        }

        /// <summary>
        /// Import map: replaces the shown map with the file's; the collision layer, which the file
        /// does not hold, stays the shown map's.
        /// </summary>
        public void ReadFromFile(System.IO.BinaryReader r)
        {
            int mapnum = (int)mapNumberUpDown.Value;
            // Reads up to the stream's length from its current position. If DeSerialize gives
            // null, the shown map stays as it was.
            Map m = Map.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (m == null)
            {
                return;
            }
            m.useLayer2Collision = allmaps[mapnum].useLayer2Collision;
            // The map keeps its slot number, and the modified flag makes SaveMapsToProject write
            // it.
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
            // fullMap can be null, for example after FillMapPieceFilterList, so it is made before
            // saving.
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
            Map m = allmaps[(int)mapNumberUpDown.Value];
            foreach (ArrayList pieces in new ArrayList[] { m.bgpieces, m.fgpieces })
            {
                foreach (PiecePlacement p in pieces)
                {
                    // Stops at the first placement of the piece, since one rebuild covers all of
                    // them; for example, piece 7 matches placements whose piecenum is 5.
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
