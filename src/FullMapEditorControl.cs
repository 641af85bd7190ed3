/*
 * Shows one full map (chosen by the value of mapNumberUpDown) in pictureBox1 and turns mouse input
 * on it into scrolling, hit-testing and editor navigation. Mouse positions plus the scroll offsets
 * hscroll and vscroll are divided by 16 to get a tile cell. MapMouseClick then checks the cell
 * against the map's triggers, objects, layer pieces and collision tiles, and builds a context
 * menu. Each menu item's Name holds a space-separated command, which menuItem_Click parses and
 * routes either to Form1.instance or to a node of customTreeView1. The two scroll controls, one
 * vertical and one switched to horizontal, are fed the picture box size and are stepped by wheel
 * and drag input. Redraws go through DrawMap.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Ralrator.fullmap;
using Ralrator.map;
using Ralrator.tile;

namespace Ralrator
{
    public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl
    {
        #region fields

        /// <summary>
        /// Stores the manager that MapMouseClick uses to fetch tilesets, tiles and palettes. It
        /// must be set before any click lands on a piece.
        /// </summary>
        public void setTileManager(TileManager mgr)
        {
            tileManager = mgr;
        }

        public bool refresh = true;
        
        /// <summary>
        /// Maps tree node text to a panel shown for that node. Hashtable.Add throws on a duplicate
        /// key, so each key is registered exactly once, in the constructor.
        /// </summary>
        private Hashtable treeNodePanelMap = new Hashtable();

        private int selectedDoorIndex = -1;

        private int fg_piece_highlight = -1;
        private int bg_piece_highlight = -1;

        /// <summary>
        /// These layer flags also decide what a click can hit: MapMouseClick only tests a layer,
        /// trigger or object set when its flag is on, so hidden items cannot be selected.
        /// </summary>
        private bool drawBG1 = true;
        private bool drawFG1 = true;
        private bool drawBG2 = true;
        private bool drawFG2 = true;
        private bool drawObjects = true;
        private bool drawTriggers = true;
        private bool drawCollisions = true;
        private bool drawPieceBorders = true;

        /// <summary>
        /// Drag anchor in picture box pixels, -1 while no button is down. MapMouseMove moves it to
        /// the cursor on every move, so each move scrolls only by the newest delta.
        /// </summary>
        int mouseDownX = -1;
        int mouseDownY = -1;

        public int fullmapnumber = 128;
        /// <summary>
        /// Indexed by the value of mapNumberUpDown in every handler, so that value must stay within
        /// 0 to 510 and its entry must be filled before the handlers run.
        /// </summary>
        public Ralrator.fullmap.Map[] allmaps = new Ralrator.fullmap.Map[511];

        /// <summary>
        /// These two controls live inside the panels registered in treeNodePanelMap, and their
        /// handlers write straight into the current map.
        /// </summary>
        ListBox transparentLayerList = new ListBox();
        CheckBox additiveCheck = new CheckBox();

        private byte[,] collisionSearchBuffer = new byte[128,128];
        #endregion

        #region initializers

        /// <summary>
        /// Three bytes per pixel for a 256 by 256 image: 3 * 256 * 256 = 196,608 bytes, matching
        /// buf_totalwidth and buf_totalheight.
        /// </summary>
        private byte[] buffer = new byte[3 * 256 * 256];
        int buf_totalwidth = 256;
        int buf_totalheight = 256;

        // the event flag filter: the value chosen for each flag
        Dictionary<int, int> flagFilterValues = new Dictionary<int, int>();

        // the filter's flags as hex text, in the order of its combo box
        private List<string> flagFilterKeys = new List<string>();

        private bool treeVisible = true;
        #endregion

        #region constructors
        /// <summary>
        /// Wires the picture box and the two context panels, then ties both scroll controls to this
        /// control and to the picture box size.
        /// </summary>
        public FullMapEditorControl(Ralrator.fullmap.DisplaySettingsEditor dispSettings, Ralrator.fullmap.DoorEditorControl doorEditor)
        {
            // Must run first, because every later line uses controls created by the designer code,
            // such as pictureBox1, toolTip1 and the scroll controls.
            InitializeComponent();

            this.doorEditor = doorEditor;

            toolTip1.SetToolTip(moreOptionsLink, "Not implemented yet!");

            // Click drives hit-testing and the menu, Down, Move and Up drive drag scrolling, and
            // SizeChanged resizes the scroll ranges.
            this.pictureBox1.MouseEnter += new System.EventHandler(this.MapMouseEnter);
            this.pictureBox1.MouseLeave += new System.EventHandler(this.MapMouseLeave);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapMouseMove);
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MapMouseClick);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            this.pictureBox1.SizeChanged += new System.EventHandler(this.pictureBox1_SizeChanged);

            this.dispSettings = dispSettings;
            // The list's position becomes the map's fgTransparent value: 0 for None, 1 for FG1, 2
            // for FG2.
            Panel transparentLayerPanel = new Panel();
            transparentLayerList.Items.Add("None");
            transparentLayerList.Items.Add("FG1");
            transparentLayerList.Items.Add("FG2");
            transparentLayerPanel.Controls.Add(transparentLayerList);
            transparentLayerList.SelectedIndexChanged += new EventHandler(transparentLayerList_SelectedIndexChanged);
            // The key is the text of the tree node that should show this panel.
            treeNodePanelMap.Add("FG transparent", transparentLayerPanel);

            Panel additivePanel = new Panel();
            additiveCheck.Text = "Additive?";
            additiveCheck.CheckedChanged += new EventHandler(additiveCheck_CheckedChanged);
            additivePanel.Controls.Add(additiveCheck);
            treeNodePanelMap.Add("Additive transparency", additivePanel);
            
            // Both scroll controls report their positions back to this control through the
            // SomeditVScrollable interface.
            somEditVScroll1.setScrollable(this);
            somEditVScroll2.setScrollable(this);

            // From here on somEditVScroll1 is the vertical bar and somEditVScroll2 the horizontal
            // one, which is why the horizontal bar is given the width below.
            somEditVScroll2.setHorizontal(true);
            
            // 16 * 2 = 32 pixels, that is two 16-pixel tile cells per step.
            somEditVScroll1.setGranularity(16*2);
            somEditVScroll2.setGranularity(16*2);

            pictureBox1Width = pictureBox1.Width;
            pictureBox1Height = pictureBox1.Height;

            somEditVScroll1.setViewableHeight(pictureBox1Height);
            somEditVScroll2.setViewableHeight(pictureBox1Width);
        }
        #endregion

        /// <summary>
        /// Resetting the anchor to -1 and clearing mouseDown ends the drag, so later moves only
        /// update the position label.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDownX = -1;
            mouseDownY = -1;
            this.mouseDown = false;
        }

        /// <summary>
        /// Records the press point for any button; MapMouseMove scrolls relative to it while
        /// mouseDown is set.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDownX = e.X;
            mouseDownY = e.Y;
            this.mouseDown = true;
        }

        #region event-handlers
        /// <summary>
        /// Returns true when the wheel event was over the picture box and was used, and false so
        /// the caller can pass it elsewhere. The scroll bar chosen depends on which side of the
        /// line x = y the pointer is on, measured from the box's top-left corner.
        /// </summary>
        public bool MouseWheel(MouseWheelDir dir, Point location)
        {
            if (Util.MouseWheelOverControl(location, pictureBox1))
            {
                // The wheel location comes in screen coordinates; subtracting the box's screen
                // origin makes it relative to the picture box.
                Point screenOrigin = Util.pointOnScreen(this.pictureBox1);

                Point relativeCoordinate = new Point(
                    location.X - screenOrigin.X, location.Y - screenOrigin.Y);

                // Example: in a 400 by 300 box, pointer (350, 50) has X > Y and steps the vertical
                // bar, while (50, 250) steps the horizontal bar. A point exactly on x = y also
                // goes to the horizontal bar.
                if (relativeCoordinate.X > relativeCoordinate.Y)
                {
                    if (dir == MouseWheelDir.DOWN)
                    {
                        somEditVScroll1.StepDown();
                    }
                    else
                    {
                        somEditVScroll1.StepUp();
                    }
                }
                else
                {
                    if (dir == MouseWheelDir.DOWN)
                    {
                        somEditVScroll2.StepDown();
                    }
                    else
                    {
                        somEditVScroll2.StepUp();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the cached size and both scroll ranges in step with the box, then redraws at the
        /// new size.
        /// </summary>
        private void pictureBox1_SizeChanged(object sender, EventArgs e)
        {
            pictureBox1Width = pictureBox1.Width;
            pictureBox1Height = pictureBox1.Height;

            somEditVScroll1.setViewableHeight(pictureBox1Height);
            somEditVScroll2.setViewableHeight(pictureBox1Width);

            // Drops the bitmap drawn for the old size before the redraw.
            pictureBox1.Image = null;
            scheduleRefresh();
        }

        /// <summary>
        /// Despite its name this draws right away, on the calling thread.
        /// </summary>
        private void scheduleRefresh()
        {
            DrawMap();
        }

        /// <summary>
        /// Blocks the calling thread for 100 ms, then reapplies the cached viewable sizes, clears
        /// pendingRefresh and draws.
        /// </summary>
        private void refreshLater()
        {
            Thread.Sleep(100);
            
            somEditVScroll1.setViewableHeight(pictureBox1Height);
            somEditVScroll2.setViewableHeight(pictureBox1Width);
            
            // pendingRefresh is cleared before drawing, so a new refresh can be queued while
            // DrawMap runs.
            pendingRefresh = null;

            DrawMap();
        }
        #endregion

        /// <summary>
        /// Stores the checkbox state on the map currently selected in mapNumberUpDown and redraws
        /// it.
        /// </summary>
        private void additiveCheck_CheckedChanged(object sender, EventArgs e)
        {
            bool add = additiveCheck.Checked;
            int mapnum = (int)mapNumberUpDown.Value;

            allmaps[mapnum].additiveTransparency = add;

            this.DrawMap();
        }

        /// <summary>
        /// Handles a selection in the custom listbox control shown in the tree of properties
        /// as a 'context' (ie hidden, on-demand) properties panel.
        /// </summary>
        public void transparentLayerList_SelectedIndexChanged(object o, EventArgs e)
        {
            // SelectedIndex is -1 when the list has no selection, and that value is stored as
            // well.
            int mapnum = (int)mapNumberUpDown.Value;

            allmaps[mapnum].fgTransparent = transparentLayerList.SelectedIndex;

            this.DrawMap();
        }
#region map event-handlers

        /// <summary>
        /// Converts the click to a tile cell and collects every hit on the visible layers into
        /// separate lists. A right click turns those lists into a context menu; a left click only
        /// redraws when a trigger or a piece was hit.
        /// </summary>
        public void MapMouseClick(object sender, MouseEventArgs e)
        {
            // -1 means no trigger. Only the first matching trigger is kept, whereas every matching
            // object is collected.
            int selectedTrigger = -1;
            List<int> movingObjects = new List<int>();
            List<int> fgSelectedPieces = new List<int>();
            List<int> selectedSourceTile16_fg = new List<int>();
            List<int> selectedSourcePiece_fg = new List<int>();

            List<int> selectedPiece = new List<int>();

            List<int> selectedSourceTile16_bg = new List<int>();
            List<int> selectedSourcePiece_bg = new List<int>();

            List<int> collisionTypes = new List<int>();
            List<int> collisionLayers = new List<int>();

            // --- check if one of the triggers' boundaries were clicked
            int mx = (this.hscroll + e.X) / 16;
            // Cell = (scroll offset + pixel) / 16 with integer division. Example: hscroll 320 and
            // e.X 37 give 357 / 16 = 22.
            int my = (this.vscroll + e.Y) / 16;

            int mapnum = (int)mapNumberUpDown.Value;
            Ralrator.fullmap.Map m = this.allmaps[mapnum];

            if (this.drawTriggers == true)
            {
                int triggerIndex = 0;
                // A trigger is hit only on its exact source cell; the trigger's index in
                // m.triggers is what gets stored.
                foreach (Trigger t in m.triggers)
                {
                    if (t.sourcex == mx && t.sourcey == my && t.visible)
                    {
                        selectedTrigger = triggerIndex;
                        break;
                    }
                    triggerIndex += 1;
                }
            }
            // --- end trigger

            // --- check if this click belongs to a moving 'object', eg an enemy
            
            if (this.drawObjects == true)
            {
                int objectIndex = 0;
                // An object is hit only on its exact cell. Several visible objects on one cell
                // each get their own menu entry.
                foreach (ObjectPlacement p in m.objects)
                {
                    if (p.x == mx && p.y == my && p.visible)
                    {
                        movingObjects.Add(objectIndex);
                    }
                    objectIndex += 1;
                }
            }
            // --- end moving 'object' enemies

            // --- check if this click belongs to a foreground 16x16 tile
            if (this.drawBG2 == true)
            {
                // Layer-2 pieces (fgpieces) are tested only when drawBG2 is on. A placement's
                // piece number p maps to MapEditorControl.allmaps[p + 2].
                int pieceIndex = 0;
                foreach (PiecePlacement p in m.fgpieces)
                {
                    int pieceNum = p.piecenum;
                    MapPiece piece = MapEditorControl.allmaps[pieceNum + 2];

                    // Bounds are half-open. Example: a piece placed at (10, 4), 3 wide and 2 high,
                    // covers x 10 to 12 and y 4 to 5. A click at (12, 5) gives fx 2, fy 1 and data
                    // index 1 * 3 + 2 = 5.
                    if (mx >= p.x && my >= p.y && mx < p.x + piece.width && my < p.y + piece.height && p.visible)
                    {
                        fgSelectedPieces.Add(pieceIndex);

                        int fx = mx - p.x;
                        int fy = my - p.y;
                        byte fgTileIndex = piece.data[fy * piece.width + fx];

                        int tileset16num_fg = this.allmaps[mapnum].tileset16;
                        Tileset16 tileset16_fg = this.tileManager.getTileset16(tileset16num_fg);

                        tileset16_fg.getTile(fgTileIndex); // the 16x16 tile

                        // The tile index and piece number are added together, so index s in both
                        // lists refers to the same hit.
                        selectedSourceTile16_fg.Add(fgTileIndex);
                        selectedSourcePiece_fg.Add(p.piecenum);

                    }

                    pieceIndex += 1;
                }
            }
            // ----

            // check if this click belongs to a 'piece' of the current map (the current, inner map's pieces vs the outside round gameplay pieces
            {
                // Only one layer is searched for collision: layer 1 pieces when useLayer2Collision
                // is false and BG1 or FG1 is drawn, layer 2 pieces when it is true and BG2 or FG2
                // is drawn.
                ArrayList collisionPieces = new ArrayList();

                if ((this.drawBG1 || this.drawFG1) == true)
                {
                    if (m.useLayer2Collision == false)
                    {
                        foreach (PiecePlacement p in m.bgpieces)
                        {
                            collisionPieces.Add(p);
                        }
                    }
                }

                if ((this.drawBG2 || this.drawFG2) == true)
                {
                    if (m.useLayer2Collision == true)
                    {
                        foreach (PiecePlacement p in m.fgpieces)
                        {
                            collisionPieces.Add(p);
                        }
                    }
                }

                foreach (PiecePlacement p in collisionPieces)
                {
                    int pieceNum = p.piecenum;
                    MapPiece piece = MapEditorControl.allmaps[pieceNum + 2];

                    if (mx >= p.x && my >= p.y && mx < p.x + piece.width && my < p.y + piece.height && p.visible)
                    {                        
                        int fx = mx - p.x;
                        int fy = my - p.y;
                        
                        int bgTileIndex = piece.data[fy * piece.width + fx];

                        if (m.useLayer2Collision == true)
                        {
                            // With layer-2 collision the tile index is shifted by 192 before the
                            // lookup. Example: a piece data value of 5 reads tile 197.
                            bgTileIndex += 192;
                        }

                        int tileset16num_bg = this.allmaps[mapnum].tileset16;
                        Tileset16 tileset16_bg = this.tileManager.getTileset16(tileset16num_bg);

                        Tile16 bgTile = tileset16_bg.getTile(bgTileIndex); // the 16x16 tile

                        selectedSourceTile16_bg.Add(bgTileIndex);
                        selectedSourcePiece_bg.Add(p.piecenum);

                        // collisionTypes and collisionLayers grow together, so the menu loop can
                        // pair them by position; the layer is 1 or 2 depending on
                        // useLayer2Collision.
                        collisionTypes.Add(bgTile.getCollisionType().getSomType());
                        
                        if (m.useLayer2Collision == false)
                        {
                            collisionLayers.Add(1);
                        }
                        else
                        {
                            collisionLayers.Add(2);
                        }
                    }
                }
            }

            // check for clickety-clicked stuff from L1
            {
                // Layer-1 placements hit here feed only the left-click branch; they add no menu
                // entries.
                if (this.drawBG1 == true)
                {
                    int pieceIndex = 0;
                    foreach (PiecePlacement p in m.bgpieces)
                    {
                        int pieceNum = p.piecenum;
                        MapPiece piece = MapEditorControl.allmaps[pieceNum + 2];

                        if (mx >= p.x && my >= p.y && mx < p.x + piece.width && my < p.y + piece.height && p.visible)
                        {
                            selectedPiece.Add(pieceIndex);
                        }
                        pieceIndex += 1;
                    }
                }
            }

            // All menu building runs inside try, so an exception while fetching tiles or palettes
            // is logged and no menu appears.
            if (e.Button == MouseButtons.Right)
            {
                try
                {
                    ContextMenuStrip menuStrip1 = new ContextMenuStrip();


                    // The two tileset entries are added on every right click, whatever was hit.
                    ToolStripMenuItem tileset8Item = new ToolStripMenuItem("Tileset8 " + m.tileset8 + ": edit");
                    // Name holds the command for menuItem_Click; Text is only the visible label.
                    tileset8Item.Name = "tileset8 " + m.tileset8;
                    tileset8Item.Click += new EventHandler(this.menuItem_Click);

                    menuStrip1.Items.Add(tileset8Item);

                    ToolStripMenuItem tileset16Item = new ToolStripMenuItem("Tileset16 " + m.tileset16 + ": edit");
                    tileset16Item.Name = "tileset16 " + m.tileset16 + " " + m.tileset8;
                    tileset16Item.Click += new EventHandler(this.menuItem_Click);

                    menuStrip1.Items.Add(tileset16Item);

                    if (selectedTrigger != -1)
                    {
                        // The label counts from 1 while the Name keeps the 0-based trigger index.
                        ToolStripMenuItem triggerItem = new ToolStripMenuItem("Trigger " + (selectedTrigger + 1) + ": edit");
                        triggerItem.Name = "trigger " + selectedTrigger;
                        triggerItem.Click += new EventHandler(this.menuItem_Click);

                        menuStrip1.Items.Add(triggerItem);
                    } // if //

                    foreach (int movingObject in movingObjects)
                    {
                        ToolStripMenuItem objectItem = new ToolStripMenuItem("Object " + (movingObject + 1) + ": edit");
                        objectItem.Name = "object " + movingObject;
                        objectItem.Click += new EventHandler(this.menuItem_Click);

                        menuStrip1.Items.Add(objectItem);
                    }

                    // Each collision-candidate hit adds a tile entry with a thumbnail and a piece
                    // entry that shares the same image, paired through index s.
                    for (int s = 0; s < selectedSourceTile16_bg.Count; s++)
                    {
                        int tile16num = selectedSourceTile16_bg[s];

                        ToolStripMenuItem tileItem = new ToolStripMenuItem("16x16 Layer1 Tile [x" + tile16num.ToString("X") + "] from Tileset16 [" + this.allmaps[mapnum].tileset16 + "]: edit...");
                        // Name format is "tile16 <tile> <tileset16> <tileset8> <flag>", where the
                        // flag is 1 when layer1offset equals 192 and 0 otherwise.
                        tileItem.Name = "tile16 " + tile16num + " " + this.allmaps[mapnum].tileset16 + " " + this.allmaps[mapnum].tileset8 + ((this.allmaps[mapnum].layer1offset == 192) ? " 1" : " 0");
                        // A 16 by 16, 24-bit thumbnail filled pixel by pixel with SetPixel.
                        tileItem.Image = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb); // render a thumbnail

                        Tileset16 tileset = this.tileManager.getTileset16(this.allmaps[mapnum].tileset16);
                        // The tile is fetched with the map's layer1offset added to the stored
                        // index.
                        Tile16 curTile = tileset.getTile(tile16num + this.allmaps[mapnum].layer1offset);

                        for (int i = 0; i < 16; i++)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                int xx = j;
                                int yy = i;
                                // Picks the 8x8 quadrant: 0 top-left, 1 top-right, 2 bottom-left,
                                // 3 bottom-right. Example: j 11, i 3 gives 1 + 0 = 1.
                                int tileix = (xx >> 3) + ((yy >> 3) * 2);

                                Tile8WithinTile16 t8 = curTile.getTile(tileix);

                                Tileset8 tileset8 = this.tileManager.getTileset8(this.allmaps[mapnum].tileset8);
                                Tile8 tile8 = tileset8.getTile(t8.getTileIndex());

                                // These stay 0, so the pixel is painted black when the 8x8 tile
                                // cannot be resolved.
                                byte r = 0, g = 0, b = 0;

                                SNESTile snesTile = t8.getTile(this.tileManager, tileset8);

                                if (snesTile != null)
                                {
                                    // Reduces the position to 0 to 7 inside the 8x8 tile before
                                    // flipping. Example: xx 11 becomes 3, and with a horizontal
                                    // flip 7 - 3 = 4.
                                    if (xx >= 8)
                                    {
                                        xx -= 8;
                                    }
                                    if (yy >= 8)
                                    {
                                        yy -= 8;
                                    }
                                    if (t8.isHFlipped() == true)
                                    {
                                        xx = 7 - xx;
                                    }
                                    if (t8.isVFlipped() == true)
                                    {
                                        yy = 7 - yy;
                                    }

                                    // Colour comes from the 8x8 tile's palette within the map's
                                    // palette set, except that pixel index 0 reads palette 7 of
                                    // that set instead.
                                    SNESPalette palette = this.tileManager.getPalette(this.allmaps[mapnum].paletteSet, t8.getPalette());
                                    int pindex = snesTile.data[yy * 8 + xx];
                                    int pchange = 0;

                                    if (pindex == 0)
                                    {
                                        palette = this.tileManager.getPalette(this.allmaps[mapnum].paletteSet, 7);
                                    }

                                    // For a 3-bpp tile with b1 set the colour row moves by 8.
                                    // Example: pixel index 5 reads row 13.
                                    if (tile8.b1 == true)
                                    {
                                        if (tile8.getBpp() == 3)
                                        {
                                            pchange = 8;
                                        }
                                    }

                                    // get the color byte components from the current palette
                                    r = palette.data[pindex + pchange, 0];
                                    g = palette.data[pindex + pchange, 1];
                                    b = palette.data[pindex + pchange, 2];
                                }


                                ((Bitmap)tileItem.Image).SetPixel(j, i, Color.FromArgb(r, g, b));
                            }
                        }

                        // The piece number shown and encoded is piecenum + 2, the
                        // MapEditorControl.allmaps index. The "foreground" or "background" prefix
                        // follows layer1offset and decides which editor menuItem_Click opens.
                        ToolStripMenuItem pieceItem = new ToolStripMenuItem("Piece " + (selectedSourcePiece_bg[s] + 2).ToString() + ": Edit");
                        pieceItem.Name = ((this.allmaps[mapnum].layer1offset == 192) ? "foreground " : "background ") + (selectedSourcePiece_bg[s] + 2).ToString();
                        tileItem.Click += new EventHandler(this.menuItem_Click);
                        pieceItem.Click += new EventHandler(this.menuItem_Click);
                        // Both entries hold the same Bitmap object.
                        pieceItem.Image = tileItem.Image;

                        menuStrip1.Items.Add(tileItem);
                        menuStrip1.Items.Add(pieceItem);
                    }

                    // Same construction for layer-2 hits, using layer2offset for both the tile
                    // lookup and the flag.
                    for (int s = 0; s < selectedSourceTile16_fg.Count; s++)
                    {
                        int tile16num = selectedSourceTile16_fg[s];

                        ToolStripMenuItem tileItem = new ToolStripMenuItem("16x16 Layer2 Tile [x" + tile16num.ToString("X") + "] from Tileset16 [" + this.allmaps[mapnum].tileset16 + "]: edit");
                        tileItem.Name = "tile16 " + tile16num + " " + this.allmaps[mapnum].tileset16 + " " + this.allmaps[mapnum].tileset8 + ((this.allmaps[mapnum].layer2offset == 192) ? " 1" : " 0");
                        tileItem.Image = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        Tileset16 tileset = this.tileManager.getTileset16(this.allmaps[mapnum].tileset16);
                        Tile16 curTile = tileset.getTile(tile16num + this.allmaps[mapnum].layer2offset);

                        for (int i = 0; i < 16; i++)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                int xx = j;
                                int yy = i;
                                int tileix = (xx >> 3) + ((yy >> 3) * 2);

                                Tile8WithinTile16 t8 = curTile.getTile(tileix);

                                Tileset8 tileset8 = this.tileManager.getTileset8(this.allmaps[mapnum].tileset8);
                                Tile8 tile8 = tileset8.getTile(t8.getTileIndex());

                                byte r = 0, g = 0, b = 0;

                                SNESTile snesTile = t8.getTile(this.tileManager, tileset8);

                                if (snesTile != null)
                                {
                                    if (xx >= 8)
                                    {
                                        xx -= 8;
                                    }
                                    if (yy >= 8)
                                    {
                                        yy -= 8;
                                    }
                                    if (t8.isHFlipped() == true)
                                    {
                                        xx = 7 - xx;
                                    }
                                    if (t8.isVFlipped() == true)
                                    {
                                        yy = 7 - yy;
                                    }

                                    SNESPalette palette = this.tileManager.getPalette(this.allmaps[mapnum].paletteSet, t8.getPalette());
                                    int pindex = snesTile.data[yy * 8 + xx];
                                    int pchange = 0;

                                    if (pindex == 0)
                                    {
                                        palette = this.tileManager.getPalette(this.allmaps[mapnum].paletteSet, 7);
                                    }

                                    if (tile8.b1 == true)
                                    {
                                        if (tile8.getBpp() == 3)
                                        {
                                            pchange = 8;
                                        }
                                    }

                                    // get the color byte components from the current palette
                                    r = palette.data[pindex + pchange, 0];
                                    g = palette.data[pindex + pchange, 1];
                                    b = palette.data[pindex + pchange, 2];
                                }

                                ((Bitmap)tileItem.Image).SetPixel(j, i, Color.FromArgb(r, g, b));
                            }
                        }

                        ToolStripMenuItem pieceItem = new ToolStripMenuItem("Piece " + (selectedSourcePiece_fg[s] + 2).ToString() + ": Edit");
                        pieceItem.Name = ((this.allmaps[mapnum].layer2offset == 192) ? "foreground " : "background ") + (selectedSourcePiece_fg[s] + 2).ToString();
                        pieceItem.Image = tileItem.Image;

                        tileItem.Click += new EventHandler(this.menuItem_Click);
                        pieceItem.Click += new EventHandler(this.menuItem_Click);

                        menuStrip1.Items.Add(tileItem);
                        menuStrip1.Items.Add(pieceItem);
                    }

                    // ix walks collisionLayers in step with collisionTypes. The Name carries only
                    // the collision type, not the layer.
                    int ix = 0;
                    foreach (int collType in collisionTypes)
                    {
                        int collLayer = collisionLayers[ix];

                        ToolStripMenuItem collisionItem = new ToolStripMenuItem("Layer " + collLayer + " Collision Type [x" + collType.ToString("X") + "]: info");
                        collisionItem.Name = "collision " + collType;
                        collisionItem.Click += new EventHandler(this.menuItem_Click);

                        menuStrip1.Items.Add(collisionItem);
                        ix += 1;
                    }

                    // Shown at the click point, relative to the picture box.
                    if (menuStrip1.Items.Count != 0)
                        menuStrip1.Show(this.pictureBox1, new System.Drawing.Point(e.X, e.Y));
                }
                catch (Exception ex)
                {
                    LoggingServer.log("" + ex);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                // A trigger hit, a layer-2 piece hit or a layer-1 piece hit each just redraws. A
                // click that hits only objects, or nothing, does nothing.
                if (selectedTrigger != -1)
                {
                    DrawMap();
                    return;
                }

                if (fgSelectedPieces.Count > 0)
                {
                    DrawMap();
                    return;
                }

                if (selectedPiece.Count > 0)
                {
                    DrawMap();
                    return;
                }
            }
        } // func

        /// <summary>
        /// Routes a context-menu choice by splitting its Name on spaces. cmd[0] selects the action
        /// and the following words are parsed with int.Parse. The palette set is always read from
        /// the map selected at click time, not from the Name.
        /// </summary>
        void menuItem_Click(object sender, EventArgs e)
        {
            string name = ((ToolStripMenuItem)sender).Name;
            
            // options:
            // foreground, int is pieces[int]
            // background, int is pieces[int]
            // collision, int is colltype
            // tileset8, int is tileset8
            // tileset16, int is tileset16 ,int is tileset8
            // tile16, int is tile16, int is tileset16, int is tileset8, 1/0 flag
            // object, int is object[int],
            // trigger, int is trigger[int]

            string[] cmd = name.Split(' ');
            
            int mapnum = (int)mapNumberUpDown.Value;
            // Any unrecognised first word falls to default and does nothing.
            switch (cmd[0])
            {
                case "foreground":
                    Form1.instance.ShowForegroundMap(
                        int.Parse(cmd[1]),
                        this.allmaps[mapnum].tileset16, this.allmaps[mapnum].tileset8,
                        this.allmaps[mapnum].paletteSet);

                    break;

                case "background":

                    Form1.instance.ShowBackgroundMap
                        (int.Parse(cmd[1]),
                        this.allmaps[mapnum].tileset16, this.allmaps[mapnum].tileset8,
                        this.allmaps[mapnum].paletteSet);

                    break;

                case "collision":

                    Form1.instance.ShowCollision
                        (int.Parse(cmd[1]));

                    break;

                case "tileset16":

                    Form1.instance.ShowTileset16(
                        int.Parse(cmd[1]),
                        int.Parse(cmd[2]), 
                        this.allmaps[mapnum].paletteSet);

                    break;

                case "tile16":

                    Form1.instance.ShowTile16(
                        int.Parse(cmd[1]),
                        int.Parse(cmd[2]), 
                        int.Parse(cmd[3]),
                        this.allmaps[mapnum].paletteSet, cmd[4] == "1");

                    break;

                case "tileset8":

                    Form1.instance.ShowTileset8(
                        int.Parse(cmd[1]), 
                        this.allmaps[mapnum].paletteSet);

                    break;

                case "object":

                    // Walks three tree levels ("Map ", then "Map objects", then "Object ") and
                    // counts Object nodes in tree order across all of them. It selects the first
                    // child of the node whose 0-based position equals the index, so that node
                    // needs at least one child.
                    int counter = 0;
                    
                    foreach (TreeNode n1 in this.customTreeView1.Nodes)
                    {
                        if (n1.Text.StartsWith("Map "))
                        {
                            foreach (TreeNode n2 in n1.Nodes)
                            {
                                if (n2.Text.StartsWith("Map objects"))
                                {
                                    foreach(TreeNode n3 in n2.Nodes)
                                    {
                                        if (n3.Text.StartsWith("Object "))
                                        {
                                            if (counter == int.Parse(cmd[1]))
                                            {
                                                this.customTreeView1.SelectedNode = n3.Nodes[0];
                                            }
                                            ++counter;
                                        }
                                    }

                                }
                            }
                        }
                    }
                    break;

                case "trigger":

                    // Reuses the counter declared in the object case, which shares the switch's
                    // scope; it counts Trigger nodes the same way.
                    counter = 0;
                    foreach (TreeNode n1 in this.customTreeView1.Nodes)
                    {
                        if (n1.Text.StartsWith("Map "))
                        {
                            foreach (TreeNode n2 in n1.Nodes)
                            {
                                if (n2.Text.StartsWith("Map triggers"))
                                {
                                    foreach (TreeNode n3 in n2.Nodes)
                                    {
                                        if (n3.Text.StartsWith("Trigger "))
                                        {
                                            if (counter == int.Parse(cmd[1]))
                                            {
                                                this.customTreeView1.SelectedNode = n3.Nodes[0];
                                            }

                                            ++counter;
                                        }
                                    }

                                }
                            }
                        }
                    }

                    break;

                default: break;
            }
        }

        /// <summary>
        /// Tracks whether the pointer is over the picture box.
        /// </summary>
        public void MapMouseEnter(object sender, EventArgs e)
        {
            mouseover = true;
        }

        public void MapMouseLeave(object sender, EventArgs e)
        {
            mouseover = false;
        }

        /// <summary>
        /// While a button is held, scrolls by the pixel movement since the last event, then updates
        /// the position label with the tile cell under the pointer.
        /// </summary>
        public void MapMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                int dx = e.X - mouseDownX;
                int dy = e.Y - mouseDownY;

                // Dragging right steps the horizontal bar up and dragging down steps the vertical
                // bar up. Example: press at x 100, move to 130, giving StepUp(30) and a new anchor
                // of 130.
                if (dx > 0)
                {
                    somEditVScroll2.StepUp(dx);
                }else if (dx < 0)
                {
                    somEditVScroll2.StepDown(-dx);
                }

                if (dy > 0)
                {
                    somEditVScroll1.StepUp(dy);
                }
                else if(dy < 0)
                {
                    somEditVScroll1.StepDown(-dy);
                }

                // Moving the anchor to the current point makes the next move scroll only by its
                // own delta.
                mouseDownX = e.X;
                mouseDownY = e.Y;
            }

            this.mouse_x = e.X;
            this.mouse_y = e.Y;

            // Uses the same pixel-to-cell conversion as MapMouseClick, so the label shows the cell
            // a click there would hit.
            int mx = (this.hscroll + e.X) / 16;
            int my = (this.vscroll + e.Y) / 16;

            positionLabel.Text = "X = " + (mx) + " Y = " + (my);
        }
        #endregion

        /// <summary>
        /// Programmatically changes / ensures that the current map being viewed by the map editor
        /// is the map by number <code>mapNum</code>.
        /// </summary>
        public void ShowMap(int mapNum)
        {
            // mapNum here is the number of the full map to view
            mapNumberUpDown.Value = mapNum;
        }

        /// <summary>
        /// Changes to the map number <code>mapnum</code> and selects tree view node
        /// for the object number <code>objNum</code>.
        /// </summary>
        public void ShowMapObject(int mapnum, int objNum)
        {
            // mapNum here is the number of the full map to view
            mapNumberUpDown.Value = mapnum;

            // Counts Object nodes in tree order across every "Map " node, so objNum is the same
            // 0-based index that object menu Names carry.
            int counter = 0;
            foreach (TreeNode n1 in this.customTreeView1.Nodes)
            {
                if (n1.Text.StartsWith("Map "))
                {
                    foreach (TreeNode n2 in n1.Nodes)
                    {
                        if (n2.Text.StartsWith("Map objects"))
                        {
                            foreach (TreeNode n3 in n2.Nodes)
                            {
                                if (n3.Text.StartsWith("Object "))
                                {
                                    if (counter == objNum)
                                    {
                                        this.customTreeView1.SelectedNode = n3.Nodes[0];
                                    }
                                    ++counter;
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes to the map number <code>mapnum</code> and selects tree view node
        /// for the map piece number <code>pieceNum</code> with <code>fg</code>
        /// indicating if the piece is foreground or not.
        /// </summary>
        public void ShowMapPiece(int mapnum, int pieceNum, bool fg)
        {
            // mapNum here is the number of the full map to view
            mapNumberUpDown.Value = mapnum;

            // fg picks "Layer 2 map pieces" and "Foreground piece" nodes, otherwise "Layer 1 map
            // pieces" and "Background piece". pieceNum is the 0-based position among those nodes.
            int counter = 0;
            foreach (TreeNode n1 in this.customTreeView1.Nodes)
            {
                if (n1.Text.StartsWith("Map "))
                {
                    foreach (TreeNode n2 in n1.Nodes)
                    {
                        // Both prefixes are chosen from fg, so one call never mixes foreground and
                        // background counts.
                        if (n2.Text.StartsWith(fg ? "Layer 2 map pieces" : "Layer 1 map pieces"))
                        {
                            foreach (TreeNode n3 in n2.Nodes)
                            {
                                if (n3.Text.StartsWith(fg ? "Foreground piece" : "Background piece"))
                                {
                                    if (counter == pieceNum)
                                    {
                                        this.customTreeView1.SelectedNode = n3.Nodes[0];
                                    }

                                    ++counter;
                                }
                            }

                        }
                    }
                }
            }
        }
    } // class
} // namespace
