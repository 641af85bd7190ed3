using System;
using System.Drawing;
using System.Windows.Forms;

using Ralrator.map;

namespace Ralrator
{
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
        private LinkLabel linkLabel2;
        private ToolTip toolTip1;
        private CustomTreeView customTreeView1;
        private SomEditVScroll somEditVScroll1;
        private SomEditVScroll somEditVScroll2;

        private void InitializeComponent()
        {
            // TODO [fullmaps] lay out the controls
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
            this.linkLabel2 = new LinkLabel();
            this.toolTip1 = new ToolTip(this.components);
            this.customTreeView1 = new CustomTreeView();
            this.somEditVScroll1 = new SomEditVScroll();
            this.somEditVScroll2 = new SomEditVScroll();
        }

        public void vScrollChanged(SomEditVScroll s, int v)
        {
            // TODO [fullmaps]
        }

        public void hScrollChanged(SomEditVScroll s, int v)
        {
            // TODO [fullmaps]
        }

        private void FillMapPieceFilterList()
        {
            // TODO [fullmaps]
        }

        private ComboBox getYesNoCombo(bool value)
        {
            // TODO [fullmaps]
            return new ComboBox();
        }

        private Button getAddButton()
        {
            // TODO [fullmaps]
            return new Button();
        }

        private Button getDeleteButton()
        {
            // TODO [fullmaps]
            return new Button();
        }

        private NumericUpDown getMapNumUpDown(int value)
        {
            // TODO [fullmaps]
            return new NumericUpDown();
        }

        private NumericUpDown getXYUpDown(int value)
        {
            // TODO [fullmaps]
            return new NumericUpDown();
        }

        private NumericUpDown getEventUpDown(int value)
        {
            // TODO [fullmaps]
            return new NumericUpDown();
        }

        public void WriteToFile(System.IO.BinaryWriter w)
        {
            // TODO [fullmaps]
        }

        public void ReadFromFile(System.IO.BinaryReader r)
        {
            // TODO [fullmaps]
        }

        public void WriteToPng(string fileName)
        {
            // TODO [fullmaps]
        }

        public void MapPieceChanged(int piece)
        {
            // TODO [fullmaps]
        }
    }
}
