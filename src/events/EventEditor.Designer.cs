namespace Ralrator.events
{
    partial class EventEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Dialogue");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Shift Text");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Open Dialogue Box");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Close Dialogue Box");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Clear Dialogue Box");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Wait for Button Press");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Text", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6});
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Palette Flash A");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Palette Flash B");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Palette Flash Restore");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Character Movement");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Character Animation");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Character Anim Wait");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Invisibility Toggle");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Center Camera on Character");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Earthquake");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Graphical", new System.Windows.Forms.TreeNode[] {
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16});
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("Play Song");
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Play Sound");
            System.Windows.Forms.TreeNode treeNode20 = new System.Windows.Forms.TreeNode("Audio", new System.Windows.Forms.TreeNode[] {
            treeNode18,
            treeNode19});
            System.Windows.Forms.TreeNode treeNode21 = new System.Windows.Forms.TreeNode("Sleep");
            System.Windows.Forms.TreeNode treeNode22 = new System.Windows.Forms.TreeNode("End of Event");
            System.Windows.Forms.TreeNode treeNode23 = new System.Windows.Forms.TreeNode("Jump to Event");
            System.Windows.Forms.TreeNode treeNode24 = new System.Windows.Forms.TreeNode("Jump to Subroutine Event");
            System.Windows.Forms.TreeNode treeNode25 = new System.Windows.Forms.TreeNode("Return from Subroutine");
            System.Windows.Forms.TreeNode treeNode26 = new System.Windows.Forms.TreeNode("Conditional Execute");
            System.Windows.Forms.TreeNode treeNode27 = new System.Windows.Forms.TreeNode("Increment Event Flag");
            System.Windows.Forms.TreeNode treeNode28 = new System.Windows.Forms.TreeNode("Decrement Event Flag");
            System.Windows.Forms.TreeNode treeNode29 = new System.Windows.Forms.TreeNode("Set Event Flag");
            System.Windows.Forms.TreeNode treeNode30 = new System.Windows.Forms.TreeNode("Begin Option Selection");
            System.Windows.Forms.TreeNode treeNode31 = new System.Windows.Forms.TreeNode("Define Option");
            System.Windows.Forms.TreeNode treeNode32 = new System.Windows.Forms.TreeNode("End Option Selection");
            System.Windows.Forms.TreeNode treeNode33 = new System.Windows.Forms.TreeNode("Event Flow", new System.Windows.Forms.TreeNode[] {
            treeNode21,
            treeNode22,
            treeNode23,
            treeNode24,
            treeNode25,
            treeNode26,
            treeNode27,
            treeNode28,
            treeNode29,
            treeNode30,
            treeNode31,
            treeNode32});
            System.Windows.Forms.TreeNode treeNode34 = new System.Windows.Forms.TreeNode("Unknown / Raw");
            this.button1 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.shiftTextControl1 = new ShiftTextControl();
            this.sleepControl1 = new SleepControl();
            this.incrementDecrementEventFlagControl1 = new IncrementDecrementEventFlagControl();
            this.unknownEditorControl1 = new UnknownEditorControl();
            this.dialogueEditorControl2 = new DialogueEditorControl();
            this.colorEditorControl1 = new ColorEditorControl();
            this.jumpEditorControl1 = new JumpEditorControl();
            this.conditionalJumpControl1 = new ConditionalJumpControl();
            this.moveCharacterControl1 = new MoveCharacterControl();
            this.endOptionSelectionControl1 = new EndOptionSelectionControl();
            this.setEventFlagControl1 = new SetEventFlagControl();
            this.defineOptionControl1 = new DefineOptionControl();
            this.characterAnimationControl1 = new CharacterAnimationControl();
            this.playAudioEventControl1 = new PlayAudioEventControl();
            this.emptyEditorControl1 = new EmptyEditorControl();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(15, 278);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(657, 243);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(74, 30);
            this.listBox1.TabIndex = 3;
            this.listBox1.Visible = false;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(106, 278);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.panel1.Location = new System.Drawing.Point(224, 247);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(64, 65);
            this.panel1.TabIndex = 6;
            // 
            // treeView1
            // 
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(14, 9);
            this.treeView1.Name = "treeView1";
            treeNode1.Name = "TypeSelectionDialogue";
            treeNode1.Text = "Dialogue";
            treeNode2.Name = "TypeSelectionShiftText";
            treeNode2.Text = "Shift Text";
            treeNode3.Name = "TypeSelectionOpenDialogueBox";
            treeNode3.Text = "Open Dialogue Box";
            treeNode4.Name = "TypeSelectionCloseDialogueBox";
            treeNode4.Text = "Close Dialogue Box";
            treeNode5.Name = "TypeSelectionClearDialogueBox";
            treeNode5.Text = "Clear Dialogue Box";
            treeNode6.Name = "TypeSelectionWaitForButtonPress";
            treeNode6.Text = "Wait for Button Press";
            treeNode7.Name = "Node0";
            treeNode7.Text = "Text";
            treeNode8.Name = "TypeSelectionPaletteFlashA";
            treeNode8.Text = "Palette Flash A";
            treeNode9.Name = "TypeSelectionPaletteFlashB";
            treeNode9.Text = "Palette Flash B";
            treeNode10.Name = "TypeSelectionPaletteFlashRestore";
            treeNode10.Text = "Palette Flash Restore";
            treeNode11.Name = "TypeSelectionCharacterMove";
            treeNode11.Text = "Character Movement";
            treeNode12.Name = "TypeSelectionCharacterAnimation";
            treeNode12.Text = "Character Animation";
            treeNode13.Name = "TypeSelectionCharacterAnimWait";
            treeNode13.Text = "Character Anim Wait";
            treeNode14.Name = "TypeSelectionInvisibilityToggle";
            treeNode14.Text = "Invisibility Toggle";
            treeNode15.Name = "TypeSelectionCenterCameraOnCharacter";
            treeNode15.Text = "Center Camera on Character";
            treeNode16.Name = "TypeSelectionEarthquake";
            treeNode16.Text = "Earthquake";
            treeNode17.Name = "Node6";
            treeNode17.Text = "Graphical";
            treeNode18.Name = "TypeSelectionPlaySong";
            treeNode18.Text = "Play Song";
            treeNode19.Name = "TypeSelectionPlaySound";
            treeNode19.Text = "Play Sound";
            treeNode20.Name = "Node13";
            treeNode20.Text = "Audio";
            treeNode21.Name = "TypeSelectionSleep";
            treeNode21.Text = "Sleep";
            treeNode22.Name = "TypeSelectionEndOfEvent";
            treeNode22.Text = "End of Event";
            treeNode23.Name = "TypeSelectionJumpToEvent";
            treeNode23.Text = "Jump to Event";
            treeNode24.Name = "TypeSelectionJumpToSubroutineEvent";
            treeNode24.Text = "Jump to Subroutine Event";
            treeNode25.Name = "TypeSelectionReturnFromSubroutine";
            treeNode25.Text = "Return from Subroutine";
            treeNode26.Name = "TypeSelectionConditionalJump";
            treeNode26.Text = "Conditional Execute";
            treeNode27.Name = "TypeSelectionIncrementEventFlag";
            treeNode27.Text = "Increment Event Flag";
            treeNode28.Name = "TypeSelectionDecrementEventFlag";
            treeNode28.Text = "Decrement Event Flag";
            treeNode29.Name = "TypeSelectionSetEventFlag";
            treeNode29.Text = "Set Event Flag";
            treeNode30.Name = "TypeSelectionBeginOptionSelection";
            treeNode30.Text = "Begin Option Selection";
            treeNode31.Name = "TypeSelectionDefineOption";
            treeNode31.Text = "Define Option";
            treeNode32.Name = "TypeSelectionEndOptionSelection";
            treeNode32.Text = "End Option Selection";
            treeNode33.Name = "Node1";
            treeNode33.Text = "Event Flow";
            treeNode34.Name = "TypeSelectionUnknownRaw";
            treeNode34.Text = "Unknown / Raw";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode7,
            treeNode17,
            treeNode20,
            treeNode33,
            treeNode34});
            this.treeView1.Size = new System.Drawing.Size(330, 148);
            this.treeView1.TabIndex = 8;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 168);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "label1";
            this.label1.Visible = false;
            // 
            // shiftTextControl1
            // 
            this.shiftTextControl1.Location = new System.Drawing.Point(348, 2);
            this.shiftTextControl1.Name = "shiftTextControl1";
            this.shiftTextControl1.Size = new System.Drawing.Size(178, 64);
            this.shiftTextControl1.TabIndex = 21;
            this.shiftTextControl1.Visible = false;
            // 
            // sleepControl1
            // 
            this.sleepControl1.Location = new System.Drawing.Point(351, -1);
            this.sleepControl1.Name = "sleepControl1";
            this.sleepControl1.Size = new System.Drawing.Size(285, 156);
            this.sleepControl1.TabIndex = 10;
            this.sleepControl1.Visible = false;
            // 
            // incrementDecrementEventFlagControl1
            // 
            this.incrementDecrementEventFlagControl1.Location = new System.Drawing.Point(353, 2);
            this.incrementDecrementEventFlagControl1.Name = "incrementDecrementEventFlagControl1";
            this.incrementDecrementEventFlagControl1.Size = new System.Drawing.Size(196, 68);
            this.incrementDecrementEventFlagControl1.TabIndex = 13;
            this.incrementDecrementEventFlagControl1.Visible = false;
            // 
            // unknownEditorControl1
            // 
            this.unknownEditorControl1.Location = new System.Drawing.Point(351, 2);
            this.unknownEditorControl1.Name = "unknownEditorControl1";
            this.unknownEditorControl1.Size = new System.Drawing.Size(184, 156);
            this.unknownEditorControl1.TabIndex = 11;
            this.unknownEditorControl1.Visible = false;
            // 
            // dialogueEditorControl2
            // 
            this.dialogueEditorControl2.Location = new System.Drawing.Point(354, 8);
            this.dialogueEditorControl2.Name = "dialogueEditorControl2";
            this.dialogueEditorControl2.Size = new System.Drawing.Size(533, 293);
            this.dialogueEditorControl2.TabIndex = 10;
            this.dialogueEditorControl2.Visible = false;
            // 
            // colorEditorControl1
            // 
            this.colorEditorControl1.Location = new System.Drawing.Point(351, 2);
            this.colorEditorControl1.Name = "colorEditorControl1";
            this.colorEditorControl1.Size = new System.Drawing.Size(362, 225);
            this.colorEditorControl1.TabIndex = 7;
            this.colorEditorControl1.Visible = false;
            // 
            // jumpEditorControl1
            // 
            this.jumpEditorControl1.Location = new System.Drawing.Point(354, 2);
            this.jumpEditorControl1.Name = "jumpEditorControl1";
            this.jumpEditorControl1.Size = new System.Drawing.Size(324, 212);
            this.jumpEditorControl1.TabIndex = 12;
            this.jumpEditorControl1.Visible = false;
            // 
            // conditionalJumpControl1
            // 
            this.conditionalJumpControl1.Location = new System.Drawing.Point(354, 0);
            this.conditionalJumpControl1.Name = "conditionalJumpControl1";
            this.conditionalJumpControl1.Size = new System.Drawing.Size(181, 132);
            this.conditionalJumpControl1.TabIndex = 16;
            this.conditionalJumpControl1.Visible = false;
            // 
            // moveCharacterControl1
            // 
            this.moveCharacterControl1.Location = new System.Drawing.Point(350, -1);
            this.moveCharacterControl1.Name = "moveCharacterControl1";
            this.moveCharacterControl1.Size = new System.Drawing.Size(263, 145);
            this.moveCharacterControl1.TabIndex = 14;
            this.moveCharacterControl1.Visible = false;
            // 
            // endOptionSelectionControl1
            // 
            this.endOptionSelectionControl1.Location = new System.Drawing.Point(349, 2);
            this.endOptionSelectionControl1.Name = "endOptionSelectionControl1";
            this.endOptionSelectionControl1.Size = new System.Drawing.Size(257, 68);
            this.endOptionSelectionControl1.TabIndex = 18;
            this.endOptionSelectionControl1.Visible = false;
            // 
            // setEventFlagControl1
            // 
            this.setEventFlagControl1.Location = new System.Drawing.Point(349, 0);
            this.setEventFlagControl1.Name = "setEventFlagControl1";
            this.setEventFlagControl1.Size = new System.Drawing.Size(184, 103);
            this.setEventFlagControl1.TabIndex = 15;
            this.setEventFlagControl1.Visible = false;
            // 
            // defineOptionControl1
            // 
            this.defineOptionControl1.Location = new System.Drawing.Point(350, -1);
            this.defineOptionControl1.Name = "defineOptionControl1";
            this.defineOptionControl1.Size = new System.Drawing.Size(199, 128);
            this.defineOptionControl1.TabIndex = 17;
            this.defineOptionControl1.Visible = false;
            // 
            // characterAnimationControl1
            // 
            this.characterAnimationControl1.Location = new System.Drawing.Point(354, 8);
            this.characterAnimationControl1.Name = "characterAnimationControl1";
            this.characterAnimationControl1.Size = new System.Drawing.Size(195, 119);
            this.characterAnimationControl1.TabIndex = 19;
            this.characterAnimationControl1.Visible = false;
            // 
            // playAudioEventControl1
            // 
            this.playAudioEventControl1.Location = new System.Drawing.Point(351, 10);
            this.playAudioEventControl1.Name = "playAudioEventControl1";
            this.playAudioEventControl1.Size = new System.Drawing.Size(255, 173);
            this.playAudioEventControl1.TabIndex = 20;
            // 
            // emptyEditorControl1
            // 
            this.emptyEditorControl1.Location = new System.Drawing.Point(349, 123);
            this.emptyEditorControl1.Name = "emptyEditorControl1";
            this.emptyEditorControl1.Size = new System.Drawing.Size(338, 150);
            this.emptyEditorControl1.TabIndex = 7;
            this.emptyEditorControl1.Visible = false;
            // 
            // EventEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(890, 315);
            this.Controls.Add(this.shiftTextControl1);
            this.Controls.Add(this.sleepControl1);
            this.Controls.Add(this.incrementDecrementEventFlagControl1);
            this.Controls.Add(this.unknownEditorControl1);
            this.Controls.Add(this.dialogueEditorControl2);
            this.Controls.Add(this.colorEditorControl1);
            this.Controls.Add(this.jumpEditorControl1);
            this.Controls.Add(this.conditionalJumpControl1);
            this.Controls.Add(this.moveCharacterControl1);
            this.Controls.Add(this.endOptionSelectionControl1);
            this.Controls.Add(this.setEventFlagControl1);
            this.Controls.Add(this.defineOptionControl1);
            this.Controls.Add(this.characterAnimationControl1);
            this.Controls.Add(this.playAudioEventControl1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.emptyEditorControl1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "EventEditor";
            this.Text = "New/Edit Event";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button2;
        private DialogueEditorControl dialogueEditorControl1;
        private System.Windows.Forms.Panel panel1;
        private EmptyEditorControl emptyEditorControl1;
        private ColorEditorControl colorEditorControl1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;
        private SleepControl sleepControl1;
        private DialogueEditorControl dialogueEditorControl2;
        private UnknownEditorControl unknownEditorControl1;
        private JumpEditorControl jumpEditorControl1;
        private IncrementDecrementEventFlagControl incrementDecrementEventFlagControl1;
        private MoveCharacterControl moveCharacterControl1;
        private SetEventFlagControl setEventFlagControl1;
        private ConditionalJumpControl conditionalJumpControl1;
        private DefineOptionControl defineOptionControl1;
        private EndOptionSelectionControl endOptionSelectionControl1;
        private CharacterAnimationControl characterAnimationControl1;
        private PlayAudioEventControl playAudioEventControl1;
        private ShiftTextControl shiftTextControl1;
    }
}
