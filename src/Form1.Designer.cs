using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    partial class Form1
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.newProjectToolStripMenuItem = new ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new ToolStripMenuItem();
            this.openRecentToolStripMenuItem = new ToolStripMenuItem();
            this.zzzToolStripMenuItem = new ToolStripMenuItem();
            this.saveProjectToolStripMenuItem = new ToolStripMenuItem();
            this.exportToROMToolStripMenuItem = new ToolStripMenuItem();
            this.openROMToolStripMenuItem = new ToolStripMenuItem();
            this.saveROMToolStripMenuItem = new ToolStripMenuItem();
            this.andDontMakeIPSPatchToolStripMenuItem = new ToolStripMenuItem();
            this.andMakeAnIPSPatchToolStripMenuItem = new ToolStripMenuItem();
            this.anotherROMToolStripMenuItem = new ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new ToolStripMenuItem();
            this.calculateAndStoreChecksumToolStripMenuItem = new ToolStripMenuItem();
            this.setROMPasswordToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem2 = new ToolStripMenuItem();
            this.gUIFlavorToolStripMenuItem = new ToolStripMenuItem();
            this.plainToolStripMenuItem = new ToolStripMenuItem();
            this.mintToolStripMenuItem = new ToolStripMenuItem();
            this.strawberryToolStripMenuItem = new ToolStripMenuItem();
            this.bananaToolStripMenuItem = new ToolStripMenuItem();
            this.blueberryToolStripMenuItem = new ToolStripMenuItem();
            this.grapeToolStripMenuItem = new ToolStripMenuItem();
            this.limeToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutSecretOfManaEditorToolStripMenuItem = new ToolStripMenuItem();
            this.languageMenuItemBase = new ToolStripMenuItem();
            this.englishLanguageMenuItem = new ToolStripMenuItem();
            this.frenchLanguageMenuItem = new ToolStripMenuItem();
            this.germanLanguageMenuItem = new ToolStripMenuItem();
            this.musicToolStripMenuItem = new ToolStripMenuItem();
            this.saveToSongFileToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditMusicFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.loadFromSongFileToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditMusicFormatToolStripMenuItem = new ToolStripMenuItem();
            this.mIDIToolStripMenuItem = new ToolStripMenuItem();
            this.mODS3MXMToolStripMenuItem = new ToolStripMenuItem();
            this.saveSongToolStripMenuItem = new ToolStripMenuItem();
            this.saveAllSongsToolStripMenuItem = new ToolStripMenuItem();
            this.channelsEnabledToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripMenuItem();
            this.toolStripMenuItem6 = new ToolStripMenuItem();
            this.toolStripMenuItem7 = new ToolStripMenuItem();
            this.toolStripMenuItem8 = new ToolStripMenuItem();
            this.toolStripMenuItem9 = new ToolStripMenuItem();
            this.allToolStripMenuItem = new ToolStripMenuItem();
            this.soloChannelToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem10 = new ToolStripMenuItem();
            this.toolStripMenuItem11 = new ToolStripMenuItem();
            this.toolStripMenuItem12 = new ToolStripMenuItem();
            this.toolStripMenuItem13 = new ToolStripMenuItem();
            this.toolStripMenuItem14 = new ToolStripMenuItem();
            this.toolStripMenuItem15 = new ToolStripMenuItem();
            this.toolStripMenuItem16 = new ToolStripMenuItem();
            this.toolStripMenuItem17 = new ToolStripMenuItem();
            this.currentToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.octaveIndicatorsToolStripMenuItem = new ToolStripMenuItem();
            this.cLinesToolStripMenuItem = new ToolStripMenuItem();
            this.effectsToolStripMenuItem = new ToolStripMenuItem();
            this.noteLinesToolStripMenuItem = new ToolStripMenuItem();
            this.showSongPlayPositionToolStripMenuItem = new ToolStripMenuItem();
            this.editToolStripMenuItem = new ToolStripMenuItem();
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.cutToolStripMenuItem = new ToolStripMenuItem();
            this.pasteAfterToolStripMenuItem = new ToolStripMenuItem();
            this.pasteBeforeToolStripMenuItem = new ToolStripMenuItem();
            this.clearSelectionToolStripMenuItem = new ToolStripMenuItem();
            this.moveSelectionLeftToolStripMenuItem = new ToolStripMenuItem();
            this.moveSelectionRightToolStripMenuItem = new ToolStripMenuItem();
            this.swapChannelsToolStripMenuItem = new ToolStripMenuItem();
            this.thisChannelToolStripMenuItem = new ToolStripMenuItem();
            this.allNotesUpOneSemitoneToolStripMenuItem = new ToolStripMenuItem();
            this.allNotesUpOneOctaveToolStripMenuItem = new ToolStripMenuItem();
            this.allNotesDownOneSemitoneToolStripMenuItem = new ToolStripMenuItem();
            this.allNotesDownOneOctaveToolStripMenuItem = new ToolStripMenuItem();
            this.allChannelsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem18 = new ToolStripMenuItem();
            this.toolStripMenuItem19 = new ToolStripMenuItem();
            this.toolStripMenuItem20 = new ToolStripMenuItem();
            this.toolStripMenuItem21 = new ToolStripMenuItem();
            this.clearAllChannelsToolStripMenuItem = new ToolStripMenuItem();
            this.clearEntireChannelToolStripMenuItem = new ToolStripMenuItem();
            this.samplesToolStripMenuItem = new ToolStripMenuItem();
            this.saveToSampleFileToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditSampleFileToolStripMenuItem = new ToolStripMenuItem();
            this.wAVToolStripMenuItem = new ToolStripMenuItem();
            this.importToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditSampleFileToolStripMenuItem1 = new ToolStripMenuItem();
            this.wAVToolStripMenuItem1 = new ToolStripMenuItem();
            this.viewToolStripMenuItem1 = new ToolStripMenuItem();
            this.loopBeginMarkerToolStripMenuItem = new ToolStripMenuItem();
            this.loopEndMarkerToolStripMenuItem = new ToolStripMenuItem();
            this.saveCurrentSampleToolStripMenuItem = new ToolStripMenuItem();
            this.saveAllSamplesToolStripMenuItem = new ToolStripMenuItem();
            this.mapPieceToolStripMenuItem = new ToolStripMenuItem();
            this.exportPieceToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditPieceFormatToolStripMenuItem = new ToolStripMenuItem();
            this.bMPToolStripMenuItem2 = new ToolStripMenuItem();
            this.importPieceToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditPieceFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.saveMapPiecesToolStripMenuItem = new ToolStripMenuItem();
            this.mapToolStripMenuItem = new ToolStripMenuItem();
            this.exportMapToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditMapFormatToolStripMenuItem = new ToolStripMenuItem();
            this.bMPToolStripMenuItem3 = new ToolStripMenuItem();
            this.importMapToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditMapFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.worldMapToolStripMenuItem = new ToolStripMenuItem();
            this.exportWorldMapToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditWorldMapFormatToolStripMenuItem = new ToolStripMenuItem();
            this.bMPToolStripMenuItem4 = new ToolStripMenuItem();
            this.importWorldMapToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditWorldMapFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.eventsToolStripMenuItem = new ToolStripMenuItem();
            this.exportEventToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditEventFormatToolStripMenuItem = new ToolStripMenuItem();
            this.textToolStripMenuItem = new ToolStripMenuItem();
            this.importEventToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditEventFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.saveEventsToolStripMenuItem = new ToolStripMenuItem();
            this.characterToolStripMenuItem = new ToolStripMenuItem();
            this.saveStatsToolStripMenuItem = new ToolStripMenuItem();
            this.exportStatsToolStripMenuItem = new ToolStripMenuItem();
            this.importStatsToolStripMenuItem = new ToolStripMenuItem();
            this.menuFontToolStripMenuItem = new ToolStripMenuItem();
            this.saveFontToolStripMenuItem = new ToolStripMenuItem();
            this.importFontToolStripMenuItem = new ToolStripMenuItem();
            this.somToolStripMenuItem = new ToolStripMenuItem();
            this.tTFToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditPropertiesFileToolStripMenuItem = new ToolStripMenuItem();
            this.eToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditFontFormatToolStripMenuItem = new ToolStripMenuItem();
            this.tileset8ToolStripMenuItem = new ToolStripMenuItem();
            this.exportToolStripMenuItem = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem = new ToolStripMenuItem();
            this.importToolStripMenuItem1 = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.tileset16ToolStripMenuItem = new ToolStripMenuItem();
            this.exportToolStripMenuItem1 = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem2 = new ToolStripMenuItem();
            this.importToolStripMenuItem2 = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem3 = new ToolStripMenuItem();
            this.tilesToolStripMenuItem = new ToolStripMenuItem();
            this.exportToolStripMenuItem2 = new ToolStripMenuItem();
            this.sOMEditTileFormatToolStripMenuItem = new ToolStripMenuItem();
            this.importToolStripMenuItem3 = new ToolStripMenuItem();
            this.sOMEditTileFormatToolStripMenuItem1 = new ToolStripMenuItem();
            this.tilesetPalettesToolStripMenuItem = new ToolStripMenuItem();
            this.exportToolStripMenuItem3 = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem4 = new ToolStripMenuItem();
            this.importToolStripMenuItem4 = new ToolStripMenuItem();
            this.sOMEditFormatToolStripMenuItem5 = new ToolStripMenuItem();
            this.exportTilesToolStripMenuItem = new ToolStripMenuItem();
            this.bMPToolStripMenuItem = new ToolStripMenuItem();
            this.importTilesToolStripMenuItem = new ToolStripMenuItem();
            this.bMPToolStripMenuItem1 = new ToolStripMenuItem();
            this.menuStrip1 = new MenuStrip();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.panel4 = new Panel();
            this.categoriesLabel = new Label();
            this.messagesLabel = new Label();
            this.categoriesTree = new TreeView();
            this.textBox1 = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.menuStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.languageMenuItemBase});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(1024, 24);
            this.menuStrip1.TabIndex = 0;
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.newProjectToolStripMenuItem,
            this.openProjectToolStripMenuItem,
            this.openRecentToolStripMenuItem,
            this.saveProjectToolStripMenuItem,
            this.exportToROMToolStripMenuItem,
            new ToolStripSeparator(),
            this.openROMToolStripMenuItem,
            this.saveROMToolStripMenuItem,
            this.anotherROMToolStripMenuItem,
            this.preferencesToolStripMenuItem,
            this.viewToolStripMenuItem2,
            new ToolStripSeparator(),
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            this.newProjectToolStripMenuItem.Name = "newProjectToolStripMenuItem";
            this.newProjectToolStripMenuItem.Text = "New Project...";
            this.newProjectToolStripMenuItem.Click += new System.EventHandler(this.newProjectToolStripMenuItem_Click);
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Text = "Open Project...";
            this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
            this.openRecentToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.zzzToolStripMenuItem});
            this.openRecentToolStripMenuItem.Name = "openRecentToolStripMenuItem";
            this.openRecentToolStripMenuItem.Text = "Open Recent";
            this.zzzToolStripMenuItem.Name = "zzzToolStripMenuItem";
            this.zzzToolStripMenuItem.Text = "(none)";
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.Text = "Save Project";
            this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            this.exportToROMToolStripMenuItem.Name = "exportToROMToolStripMenuItem";
            this.exportToROMToolStripMenuItem.Text = "Export to ROM...";
            this.exportToROMToolStripMenuItem.Click += new System.EventHandler(this.exportToROMToolStripMenuItem_Click);
            this.openROMToolStripMenuItem.Name = "openROMToolStripMenuItem";
            this.openROMToolStripMenuItem.Text = "Open ROM...";
            this.openROMToolStripMenuItem.Click += new System.EventHandler(this.openROMToolStripMenuItem_Click);
            this.saveROMToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.andDontMakeIPSPatchToolStripMenuItem,
            this.andMakeAnIPSPatchToolStripMenuItem});
            this.saveROMToolStripMenuItem.Name = "saveROMToolStripMenuItem";
            this.saveROMToolStripMenuItem.Text = "Save ROM";
            this.saveROMToolStripMenuItem.Click += new System.EventHandler(this.saveROMToolStripMenuItem_Click);
            this.andDontMakeIPSPatchToolStripMenuItem.Name = "andDontMakeIPSPatchToolStripMenuItem";
            this.andDontMakeIPSPatchToolStripMenuItem.Text = "...and Don't Make an IPS Patch";
            this.andDontMakeIPSPatchToolStripMenuItem.Click += new System.EventHandler(this.andDontMakeIPSPatchToolStripMenuItem_Click);
            this.andMakeAnIPSPatchToolStripMenuItem.Name = "andMakeAnIPSPatchToolStripMenuItem";
            this.andMakeAnIPSPatchToolStripMenuItem.Text = "...and Make an IPS Patch";
            this.anotherROMToolStripMenuItem.Name = "anotherROMToolStripMenuItem";
            this.anotherROMToolStripMenuItem.Text = "Another ROM...";
            this.preferencesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.calculateAndStoreChecksumToolStripMenuItem,
            this.setROMPasswordToolStripMenuItem});
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Text = "Preferences";
            this.calculateAndStoreChecksumToolStripMenuItem.Name = "calculateAndStoreChecksumToolStripMenuItem";
            this.calculateAndStoreChecksumToolStripMenuItem.Text = "Calculate and Store Checksum";
            this.setROMPasswordToolStripMenuItem.Name = "setROMPasswordToolStripMenuItem";
            this.setROMPasswordToolStripMenuItem.Text = "Set ROM Password...";
            this.setROMPasswordToolStripMenuItem.Click += new System.EventHandler(this.setROMPasswordToolStripMenuItem_Click);
            this.viewToolStripMenuItem2.DropDownItems.AddRange(new ToolStripItem[] {
            this.gUIFlavorToolStripMenuItem});
            this.viewToolStripMenuItem2.Name = "viewToolStripMenuItem2";
            this.viewToolStripMenuItem2.Text = "View";
            this.gUIFlavorToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.plainToolStripMenuItem,
            this.mintToolStripMenuItem,
            this.strawberryToolStripMenuItem,
            this.bananaToolStripMenuItem,
            this.blueberryToolStripMenuItem,
            this.grapeToolStripMenuItem,
            this.limeToolStripMenuItem});
            this.gUIFlavorToolStripMenuItem.Name = "gUIFlavorToolStripMenuItem";
            this.gUIFlavorToolStripMenuItem.Text = "GUI Flavor";
            this.plainToolStripMenuItem.Name = "plainToolStripMenuItem";
            this.plainToolStripMenuItem.Text = "Plain";
            this.plainToolStripMenuItem.Checked = true;
            this.plainToolStripMenuItem.Click += new System.EventHandler(this.plainToolStripMenuItem_Click);
            this.mintToolStripMenuItem.Name = "mintToolStripMenuItem";
            this.mintToolStripMenuItem.Text = "Mint";
            this.mintToolStripMenuItem.Click += new System.EventHandler(this.mintToolStripMenuItem_Click);
            this.strawberryToolStripMenuItem.Name = "strawberryToolStripMenuItem";
            this.strawberryToolStripMenuItem.Text = "Strawberry";
            this.strawberryToolStripMenuItem.Click += new System.EventHandler(this.strawberryToolStripMenuItem_Click);
            this.bananaToolStripMenuItem.Name = "bananaToolStripMenuItem";
            this.bananaToolStripMenuItem.Text = "Banana";
            this.bananaToolStripMenuItem.Click += new System.EventHandler(this.bananaToolStripMenuItem_Click);
            this.blueberryToolStripMenuItem.Name = "blueberryToolStripMenuItem";
            this.blueberryToolStripMenuItem.Text = "Blueberry";
            this.blueberryToolStripMenuItem.Click += new System.EventHandler(this.blueberryToolStripMenuItem_Click);
            this.grapeToolStripMenuItem.Name = "grapeToolStripMenuItem";
            this.grapeToolStripMenuItem.Text = "Grape";
            this.grapeToolStripMenuItem.Click += new System.EventHandler(this.grapeToolStripMenuItem_Click);
            this.limeToolStripMenuItem.Name = "limeToolStripMenuItem";
            this.limeToolStripMenuItem.Text = "Lime";
            this.limeToolStripMenuItem.Click += new System.EventHandler(this.limeToolStripMenuItem_Click);
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutSecretOfManaEditorToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "Help";
            this.aboutSecretOfManaEditorToolStripMenuItem.Name = "aboutSecretOfManaEditorToolStripMenuItem";
            this.aboutSecretOfManaEditorToolStripMenuItem.Text = "About...";
            this.aboutSecretOfManaEditorToolStripMenuItem.Click += new System.EventHandler(this.aboutSecretOfManaEditorToolStripMenuItem_Click);
            this.languageMenuItemBase.DropDownItems.AddRange(new ToolStripItem[] {
            this.englishLanguageMenuItem,
            this.frenchLanguageMenuItem,
            this.germanLanguageMenuItem});
            this.languageMenuItemBase.Name = "languageMenuItemBase";
            this.languageMenuItemBase.Text = "Language";
            this.englishLanguageMenuItem.Name = "englishLanguageMenuItem";
            this.englishLanguageMenuItem.Text = "English";
            this.englishLanguageMenuItem.Click += new System.EventHandler(this.englishLanguageMenuItem_Click);
            this.frenchLanguageMenuItem.Name = "frenchLanguageMenuItem";
            this.frenchLanguageMenuItem.Text = "Français";
            this.frenchLanguageMenuItem.Click += new System.EventHandler(this.frenchLanguageMenuItem_Click);
            this.germanLanguageMenuItem.Name = "germanLanguageMenuItem";
            this.germanLanguageMenuItem.Text = "Deutsch";
            this.germanLanguageMenuItem.Click += new System.EventHandler(this.germanLanguageMenuItem_Click);
            this.musicToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.saveToSongFileToolStripMenuItem,
            this.loadFromSongFileToolStripMenuItem,
            this.saveSongToolStripMenuItem,
            this.saveAllSongsToolStripMenuItem,
            this.channelsEnabledToolStripMenuItem,
            this.soloChannelToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.editToolStripMenuItem});
            this.musicToolStripMenuItem.Name = "musicToolStripMenuItem";
            this.musicToolStripMenuItem.Text = "Music";
            this.saveToSongFileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditMusicFormatToolStripMenuItem1});
            this.saveToSongFileToolStripMenuItem.Name = "saveToSongFileToolStripMenuItem";
            this.saveToSongFileToolStripMenuItem.Text = "Save to Song File";
            this.sOMEditMusicFormatToolStripMenuItem1.Name = "sOMEditMusicFormatToolStripMenuItem1";
            this.sOMEditMusicFormatToolStripMenuItem1.Text = "Song File (*.s_m)...";
            this.sOMEditMusicFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditMusicFormatToolStripMenuItem1_Click);
            this.loadFromSongFileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditMusicFormatToolStripMenuItem,
            this.mIDIToolStripMenuItem,
            this.mODS3MXMToolStripMenuItem});
            this.loadFromSongFileToolStripMenuItem.Name = "loadFromSongFileToolStripMenuItem";
            this.loadFromSongFileToolStripMenuItem.Text = "Load from Song File";
            this.sOMEditMusicFormatToolStripMenuItem.Name = "sOMEditMusicFormatToolStripMenuItem";
            this.sOMEditMusicFormatToolStripMenuItem.Text = "Song File (*.s_m)...";
            this.sOMEditMusicFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditMusicFormatToolStripMenuItem_Click);
            this.mIDIToolStripMenuItem.Name = "mIDIToolStripMenuItem";
            this.mIDIToolStripMenuItem.Text = "MIDI (*.mid)...";
            this.mIDIToolStripMenuItem.Click += new System.EventHandler(this.mIDIToolStripMenuItem_Click);
            this.mODS3MXMToolStripMenuItem.Name = "mODS3MXMToolStripMenuItem";
            this.mODS3MXMToolStripMenuItem.Text = "MOD/S3M/XM...";
            this.mODS3MXMToolStripMenuItem.Click += new System.EventHandler(this.mODS3MXMToolStripMenuItem_Click);
            this.saveSongToolStripMenuItem.Name = "saveSongToolStripMenuItem";
            this.saveSongToolStripMenuItem.Text = "Save Song";
            this.saveAllSongsToolStripMenuItem.Name = "saveAllSongsToolStripMenuItem";
            this.saveAllSongsToolStripMenuItem.Text = "Save All Songs";
            this.saveAllSongsToolStripMenuItem.Click += new System.EventHandler(this.saveAllSongsToolStripMenuItem_Click);
            this.channelsEnabledToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripMenuItem9,
            this.allToolStripMenuItem});
            this.channelsEnabledToolStripMenuItem.Name = "channelsEnabledToolStripMenuItem";
            this.channelsEnabledToolStripMenuItem.Text = "Channels Enabled";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Text = "Channel 1";
            this.toolStripMenuItem2.Checked = true;
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Text = "Channel 2";
            this.toolStripMenuItem3.Checked = true;
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Text = "Channel 3";
            this.toolStripMenuItem4.Checked = true;
            this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Text = "Channel 4";
            this.toolStripMenuItem5.Checked = true;
            this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Text = "Channel 5";
            this.toolStripMenuItem6.Checked = true;
            this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Text = "Channel 6";
            this.toolStripMenuItem7.Checked = true;
            this.toolStripMenuItem7.Click += new System.EventHandler(this.toolStripMenuItem7_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Text = "Channel 7";
            this.toolStripMenuItem8.Checked = true;
            this.toolStripMenuItem8.Click += new System.EventHandler(this.toolStripMenuItem8_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Text = "Channel 8";
            this.toolStripMenuItem9.Checked = true;
            this.toolStripMenuItem9.Click += new System.EventHandler(this.toolStripMenuItem9_Click);
            this.allToolStripMenuItem.Name = "allToolStripMenuItem";
            this.allToolStripMenuItem.Text = "All";
            this.allToolStripMenuItem.Click += new System.EventHandler(this.allToolStripMenuItem_Click);
            this.soloChannelToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem10,
            this.toolStripMenuItem11,
            this.toolStripMenuItem12,
            this.toolStripMenuItem13,
            this.toolStripMenuItem14,
            this.toolStripMenuItem15,
            this.toolStripMenuItem16,
            this.toolStripMenuItem17,
            this.currentToolStripMenuItem});
            this.soloChannelToolStripMenuItem.Name = "soloChannelToolStripMenuItem";
            this.soloChannelToolStripMenuItem.Text = "Solo Channel";
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Text = "Channel 1";
            this.toolStripMenuItem10.Click += new System.EventHandler(this.toolStripMenuItem10_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Text = "Channel 2";
            this.toolStripMenuItem11.Click += new System.EventHandler(this.toolStripMenuItem11_Click);
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Text = "Channel 3";
            this.toolStripMenuItem12.Click += new System.EventHandler(this.toolStripMenuItem12_Click);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Text = "Channel 4";
            this.toolStripMenuItem13.Click += new System.EventHandler(this.toolStripMenuItem13_Click);
            // 
            // toolStripMenuItem14
            // 
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            this.toolStripMenuItem14.Text = "Channel 5";
            this.toolStripMenuItem14.Click += new System.EventHandler(this.toolStripMenuItem14_Click);
            // 
            // toolStripMenuItem15
            // 
            this.toolStripMenuItem15.Name = "toolStripMenuItem15";
            this.toolStripMenuItem15.Text = "Channel 6";
            this.toolStripMenuItem15.Click += new System.EventHandler(this.toolStripMenuItem15_Click);
            // 
            // toolStripMenuItem16
            // 
            this.toolStripMenuItem16.Name = "toolStripMenuItem16";
            this.toolStripMenuItem16.Text = "Channel 7";
            this.toolStripMenuItem16.Click += new System.EventHandler(this.toolStripMenuItem16_Click);
            // 
            // toolStripMenuItem17
            // 
            this.toolStripMenuItem17.Name = "toolStripMenuItem17";
            this.toolStripMenuItem17.Text = "Channel 8";
            this.toolStripMenuItem17.Click += new System.EventHandler(this.toolStripMenuItem17_Click);
            this.currentToolStripMenuItem.Name = "currentToolStripMenuItem";
            this.currentToolStripMenuItem.Text = "Current Channel";
            this.currentToolStripMenuItem.Click += new System.EventHandler(this.currentToolStripMenuItem_Click);
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.octaveIndicatorsToolStripMenuItem,
            this.cLinesToolStripMenuItem,
            this.effectsToolStripMenuItem,
            this.noteLinesToolStripMenuItem,
            this.showSongPlayPositionToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "View";
            this.octaveIndicatorsToolStripMenuItem.Name = "octaveIndicatorsToolStripMenuItem";
            this.octaveIndicatorsToolStripMenuItem.Text = "Octave Indicators";
            this.octaveIndicatorsToolStripMenuItem.Click += new System.EventHandler(this.octaveIndicatorsToolStripMenuItem_Click);
            this.cLinesToolStripMenuItem.Name = "cLinesToolStripMenuItem";
            this.cLinesToolStripMenuItem.Text = "C Lines";
            this.cLinesToolStripMenuItem.Click += new System.EventHandler(this.cLinesToolStripMenuItem_Click);
            this.effectsToolStripMenuItem.Name = "effectsToolStripMenuItem";
            this.effectsToolStripMenuItem.Text = "Effects";
            this.effectsToolStripMenuItem.Click += new System.EventHandler(this.effectsToolStripMenuItem_Click);
            this.noteLinesToolStripMenuItem.Name = "noteLinesToolStripMenuItem";
            this.noteLinesToolStripMenuItem.Text = "Note Lines";
            this.noteLinesToolStripMenuItem.Click += new System.EventHandler(this.noteLinesToolStripMenuItem_Click);
            this.showSongPlayPositionToolStripMenuItem.Name = "showSongPlayPositionToolStripMenuItem";
            this.showSongPlayPositionToolStripMenuItem.Text = "Show Song Play Position";
            this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.cutToolStripMenuItem,
            this.pasteAfterToolStripMenuItem,
            this.pasteBeforeToolStripMenuItem,
            this.clearSelectionToolStripMenuItem,
            this.moveSelectionLeftToolStripMenuItem,
            this.moveSelectionRightToolStripMenuItem,
            this.swapChannelsToolStripMenuItem,
            this.thisChannelToolStripMenuItem,
            this.allChannelsToolStripMenuItem,
            this.clearAllChannelsToolStripMenuItem,
            this.clearEntireChannelToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "Edit";
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Text = "Cut";
            this.pasteAfterToolStripMenuItem.Name = "pasteAfterToolStripMenuItem";
            this.pasteAfterToolStripMenuItem.Text = "Paste After";
            this.pasteAfterToolStripMenuItem.Click += new System.EventHandler(this.pasteAfterToolStripMenuItem_Click);
            this.pasteBeforeToolStripMenuItem.Name = "pasteBeforeToolStripMenuItem";
            this.pasteBeforeToolStripMenuItem.Text = "Paste Before";
            this.pasteBeforeToolStripMenuItem.Click += new System.EventHandler(this.pasteBeforeToolStripMenuItem_Click);
            this.clearSelectionToolStripMenuItem.Name = "clearSelectionToolStripMenuItem";
            this.clearSelectionToolStripMenuItem.Text = "Clear Selection";
            this.moveSelectionLeftToolStripMenuItem.Name = "moveSelectionLeftToolStripMenuItem";
            this.moveSelectionLeftToolStripMenuItem.Text = "Move Selection Left";
            this.moveSelectionLeftToolStripMenuItem.Click += new System.EventHandler(this.moveSelectionLeftToolStripMenuItem_Click);
            this.moveSelectionRightToolStripMenuItem.Name = "moveSelectionRightToolStripMenuItem";
            this.moveSelectionRightToolStripMenuItem.Text = "Move Selection Right";
            this.moveSelectionRightToolStripMenuItem.Click += new System.EventHandler(this.moveSelectionRightToolStripMenuItem_Click);
            this.swapChannelsToolStripMenuItem.Name = "swapChannelsToolStripMenuItem";
            this.swapChannelsToolStripMenuItem.Text = "Swap Channels";
            this.thisChannelToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.allNotesUpOneSemitoneToolStripMenuItem,
            this.allNotesUpOneOctaveToolStripMenuItem,
            this.allNotesDownOneSemitoneToolStripMenuItem,
            this.allNotesDownOneOctaveToolStripMenuItem});
            this.thisChannelToolStripMenuItem.Name = "thisChannelToolStripMenuItem";
            this.thisChannelToolStripMenuItem.Text = "This Channel";
            this.allNotesUpOneSemitoneToolStripMenuItem.Name = "allNotesUpOneSemitoneToolStripMenuItem";
            this.allNotesUpOneSemitoneToolStripMenuItem.Text = "All Notes Up One Semitone";
            this.allNotesUpOneSemitoneToolStripMenuItem.Click += new System.EventHandler(this.allNotesUpOneSemitoneToolStripMenuItem_Click_1);
            this.allNotesUpOneOctaveToolStripMenuItem.Name = "allNotesUpOneOctaveToolStripMenuItem";
            this.allNotesUpOneOctaveToolStripMenuItem.Text = "All Notes Up One Octave";
            this.allNotesUpOneOctaveToolStripMenuItem.Click += new System.EventHandler(this.allNotesUpOneOctaveToolStripMenuItem_Click);
            this.allNotesDownOneSemitoneToolStripMenuItem.Name = "allNotesDownOneSemitoneToolStripMenuItem";
            this.allNotesDownOneSemitoneToolStripMenuItem.Text = "All Notes Down One Semitone";
            this.allNotesDownOneSemitoneToolStripMenuItem.Click += new System.EventHandler(this.allNotesDownOneSemitoneToolStripMenuItem_Click_1);
            this.allNotesDownOneOctaveToolStripMenuItem.Name = "allNotesDownOneOctaveToolStripMenuItem";
            this.allNotesDownOneOctaveToolStripMenuItem.Text = "All Notes Down One Octave";
            this.allNotesDownOneOctaveToolStripMenuItem.Click += new System.EventHandler(this.allNotesDownOneOctaveToolStripMenuItem_Click);
            this.allChannelsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem18,
            this.toolStripMenuItem19,
            this.toolStripMenuItem20,
            this.toolStripMenuItem21});
            this.allChannelsToolStripMenuItem.Name = "allChannelsToolStripMenuItem";
            this.allChannelsToolStripMenuItem.Text = "All Channels";
            // 
            // toolStripMenuItem18
            // 
            this.toolStripMenuItem18.Name = "toolStripMenuItem18";
            this.toolStripMenuItem18.Text = "All Notes Up One Semitone";
            this.toolStripMenuItem18.Click += new System.EventHandler(this.toolStripMenuItem18_Click);
            // 
            // toolStripMenuItem19
            // 
            this.toolStripMenuItem19.Name = "toolStripMenuItem19";
            this.toolStripMenuItem19.Text = "All Notes Up One Octave";
            this.toolStripMenuItem19.Click += new System.EventHandler(this.toolStripMenuItem19_Click);
            // 
            // toolStripMenuItem20
            // 
            this.toolStripMenuItem20.Name = "toolStripMenuItem20";
            this.toolStripMenuItem20.Text = "All Notes Down One Semitone";
            this.toolStripMenuItem20.Click += new System.EventHandler(this.toolStripMenuItem20_Click);
            // 
            // toolStripMenuItem21
            // 
            this.toolStripMenuItem21.Name = "toolStripMenuItem21";
            this.toolStripMenuItem21.Text = "All Notes Down One Octave";
            this.toolStripMenuItem21.Click += new System.EventHandler(this.toolStripMenuItem21_Click);
            this.clearAllChannelsToolStripMenuItem.Name = "clearAllChannelsToolStripMenuItem";
            this.clearAllChannelsToolStripMenuItem.Text = "Clear All Channels";
            this.clearEntireChannelToolStripMenuItem.Name = "clearEntireChannelToolStripMenuItem";
            this.clearEntireChannelToolStripMenuItem.Text = "Clear Entire Channel";
            this.clearEntireChannelToolStripMenuItem.Click += new System.EventHandler(this.clearEntireChannelToolStripMenuItem_Click);
            this.samplesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.saveToSampleFileToolStripMenuItem,
            this.importToolStripMenuItem,
            this.viewToolStripMenuItem1,
            this.saveCurrentSampleToolStripMenuItem,
            this.saveAllSamplesToolStripMenuItem});
            this.samplesToolStripMenuItem.Name = "samplesToolStripMenuItem";
            this.samplesToolStripMenuItem.Text = "Samples";
            this.saveToSampleFileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditSampleFileToolStripMenuItem,
            this.wAVToolStripMenuItem});
            this.saveToSampleFileToolStripMenuItem.Name = "saveToSampleFileToolStripMenuItem";
            this.saveToSampleFileToolStripMenuItem.Text = "Save to Sample File";
            this.sOMEditSampleFileToolStripMenuItem.Name = "sOMEditSampleFileToolStripMenuItem";
            this.sOMEditSampleFileToolStripMenuItem.Text = "Sample File (*.s_s)...";
            this.sOMEditSampleFileToolStripMenuItem.Click += new System.EventHandler(this.sOMEditSampleFileToolStripMenuItem_Click);
            this.wAVToolStripMenuItem.Name = "wAVToolStripMenuItem";
            this.wAVToolStripMenuItem.Text = "WAV...";
            this.wAVToolStripMenuItem.Click += new System.EventHandler(this.wAVToolStripMenuItem_Click);
            this.importToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditSampleFileToolStripMenuItem1,
            this.wAVToolStripMenuItem1});
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Text = "Import";
            this.sOMEditSampleFileToolStripMenuItem1.Name = "sOMEditSampleFileToolStripMenuItem1";
            this.sOMEditSampleFileToolStripMenuItem1.Text = "Sample File (*.s_s)...";
            this.sOMEditSampleFileToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditSampleFileToolStripMenuItem1_Click);
            this.wAVToolStripMenuItem1.Name = "wAVToolStripMenuItem1";
            this.wAVToolStripMenuItem1.Text = "WAV...";
            this.wAVToolStripMenuItem1.Click += new System.EventHandler(this.wAVToolStripMenuItem1_Click);
            this.viewToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            this.loopBeginMarkerToolStripMenuItem,
            this.loopEndMarkerToolStripMenuItem});
            this.viewToolStripMenuItem1.Name = "viewToolStripMenuItem1";
            this.viewToolStripMenuItem1.Text = "View";
            this.loopBeginMarkerToolStripMenuItem.Name = "loopBeginMarkerToolStripMenuItem";
            this.loopBeginMarkerToolStripMenuItem.Text = "Loop Begin Marker";
            this.loopEndMarkerToolStripMenuItem.Name = "loopEndMarkerToolStripMenuItem";
            this.loopEndMarkerToolStripMenuItem.Text = "Loop End Marker";
            this.saveCurrentSampleToolStripMenuItem.Name = "saveCurrentSampleToolStripMenuItem";
            this.saveCurrentSampleToolStripMenuItem.Text = "Save Current Sample";
            this.saveCurrentSampleToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentSampleToolStripMenuItem_Click);
            this.saveAllSamplesToolStripMenuItem.Name = "saveAllSamplesToolStripMenuItem";
            this.saveAllSamplesToolStripMenuItem.Text = "Save All Samples";
            this.mapPieceToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportPieceToolStripMenuItem,
            this.importPieceToolStripMenuItem,
            this.saveMapPiecesToolStripMenuItem});
            this.mapPieceToolStripMenuItem.Name = "mapPieceToolStripMenuItem";
            this.mapPieceToolStripMenuItem.Text = "Map Piece";
            this.exportPieceToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditPieceFormatToolStripMenuItem,
            this.bMPToolStripMenuItem2});
            this.exportPieceToolStripMenuItem.Name = "exportPieceToolStripMenuItem";
            this.exportPieceToolStripMenuItem.Text = "Export Piece";
            this.sOMEditPieceFormatToolStripMenuItem.Name = "sOMEditPieceFormatToolStripMenuItem";
            this.sOMEditPieceFormatToolStripMenuItem.Text = "Piece File (*.s_p)...";
            this.sOMEditPieceFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditPieceFormatToolStripMenuItem_Click);
            this.bMPToolStripMenuItem2.Name = "bMPToolStripMenuItem2";
            this.bMPToolStripMenuItem2.Text = "BMP...";
            this.importPieceToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditPieceFormatToolStripMenuItem1});
            this.importPieceToolStripMenuItem.Name = "importPieceToolStripMenuItem";
            this.importPieceToolStripMenuItem.Text = "Import Piece";
            this.sOMEditPieceFormatToolStripMenuItem1.Name = "sOMEditPieceFormatToolStripMenuItem1";
            this.sOMEditPieceFormatToolStripMenuItem1.Text = "Piece File (*.s_p)...";
            this.sOMEditPieceFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditPieceFormatToolStripMenuItem1_Click);
            this.saveMapPiecesToolStripMenuItem.Name = "saveMapPiecesToolStripMenuItem";
            this.saveMapPiecesToolStripMenuItem.Text = "Save Map Pieces";
            this.saveMapPiecesToolStripMenuItem.Click += new System.EventHandler(this.saveMapPiecesToolStripMenuItem_Click);
            this.mapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportMapToolStripMenuItem,
            this.importMapToolStripMenuItem});
            this.mapToolStripMenuItem.Name = "mapToolStripMenuItem";
            this.mapToolStripMenuItem.Text = "Map";
            this.exportMapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditMapFormatToolStripMenuItem,
            this.bMPToolStripMenuItem3});
            this.exportMapToolStripMenuItem.Name = "exportMapToolStripMenuItem";
            this.exportMapToolStripMenuItem.Text = "Export Map";
            this.sOMEditMapFormatToolStripMenuItem.Name = "sOMEditMapFormatToolStripMenuItem";
            this.sOMEditMapFormatToolStripMenuItem.Text = "Map File (*.sfm)...";
            this.sOMEditMapFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditMapFormatToolStripMenuItem_Click);
            this.bMPToolStripMenuItem3.Name = "bMPToolStripMenuItem3";
            this.bMPToolStripMenuItem3.Text = "PNG...";
            this.bMPToolStripMenuItem3.Click += new System.EventHandler(this.bMPToolStripMenuItem3_Click);
            this.importMapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditMapFormatToolStripMenuItem1});
            this.importMapToolStripMenuItem.Name = "importMapToolStripMenuItem";
            this.importMapToolStripMenuItem.Text = "Import Map";
            this.sOMEditMapFormatToolStripMenuItem1.Name = "sOMEditMapFormatToolStripMenuItem1";
            this.sOMEditMapFormatToolStripMenuItem1.Text = "Map File (*.sfm)...";
            this.sOMEditMapFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditMapFormatToolStripMenuItem1_Click);
            this.worldMapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportWorldMapToolStripMenuItem,
            this.importWorldMapToolStripMenuItem});
            this.worldMapToolStripMenuItem.Name = "worldMapToolStripMenuItem";
            this.worldMapToolStripMenuItem.Text = "World Map";
            this.exportWorldMapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditWorldMapFormatToolStripMenuItem,
            this.bMPToolStripMenuItem4});
            this.exportWorldMapToolStripMenuItem.Name = "exportWorldMapToolStripMenuItem";
            this.exportWorldMapToolStripMenuItem.Text = "Export World Map";
            this.sOMEditWorldMapFormatToolStripMenuItem.Name = "sOMEditWorldMapFormatToolStripMenuItem";
            this.sOMEditWorldMapFormatToolStripMenuItem.Text = "World Map File (*.s_w)...";
            this.sOMEditWorldMapFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditWorldMapFormatToolStripMenuItem_Click);
            this.bMPToolStripMenuItem4.Name = "bMPToolStripMenuItem4";
            this.bMPToolStripMenuItem4.Text = "PNG...";
            this.bMPToolStripMenuItem4.Click += new System.EventHandler(this.bMPToolStripMenuItem4_Click);
            this.importWorldMapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditWorldMapFormatToolStripMenuItem1});
            this.importWorldMapToolStripMenuItem.Name = "importWorldMapToolStripMenuItem";
            this.importWorldMapToolStripMenuItem.Text = "Import World Map";
            this.sOMEditWorldMapFormatToolStripMenuItem1.Name = "sOMEditWorldMapFormatToolStripMenuItem1";
            this.sOMEditWorldMapFormatToolStripMenuItem1.Text = "World Map File (*.s_w)...";
            this.sOMEditWorldMapFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditWorldMapFormatToolStripMenuItem1_Click);
            this.eventsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportEventToolStripMenuItem,
            this.importEventToolStripMenuItem,
            this.saveEventsToolStripMenuItem});
            this.eventsToolStripMenuItem.Name = "eventsToolStripMenuItem";
            this.eventsToolStripMenuItem.Text = "Events";
            this.exportEventToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditEventFormatToolStripMenuItem,
            this.textToolStripMenuItem});
            this.exportEventToolStripMenuItem.Name = "exportEventToolStripMenuItem";
            this.exportEventToolStripMenuItem.Text = "Export Event";
            this.sOMEditEventFormatToolStripMenuItem.Name = "sOMEditEventFormatToolStripMenuItem";
            this.sOMEditEventFormatToolStripMenuItem.Text = "Event File (*.s_e)...";
            this.sOMEditEventFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditEventFormatToolStripMenuItem_Click);
            this.textToolStripMenuItem.Name = "textToolStripMenuItem";
            this.textToolStripMenuItem.Text = "Text...";
            this.importEventToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditEventFormatToolStripMenuItem1});
            this.importEventToolStripMenuItem.Name = "importEventToolStripMenuItem";
            this.importEventToolStripMenuItem.Text = "Import Event";
            this.sOMEditEventFormatToolStripMenuItem1.Name = "sOMEditEventFormatToolStripMenuItem1";
            this.sOMEditEventFormatToolStripMenuItem1.Text = "Event File (*.s_e)...";
            this.sOMEditEventFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditEventFormatToolStripMenuItem1_Click);
            this.saveEventsToolStripMenuItem.Name = "saveEventsToolStripMenuItem";
            this.saveEventsToolStripMenuItem.Text = "Save Events";
            this.saveEventsToolStripMenuItem.Click += new System.EventHandler(this.saveEventsToolStripMenuItem_Click);
            this.characterToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.saveStatsToolStripMenuItem,
            this.exportStatsToolStripMenuItem,
            this.importStatsToolStripMenuItem});
            this.characterToolStripMenuItem.Name = "characterToolStripMenuItem";
            this.characterToolStripMenuItem.Text = "Character";
            this.saveStatsToolStripMenuItem.Name = "saveStatsToolStripMenuItem";
            this.saveStatsToolStripMenuItem.Text = "Save Stats";
            this.saveStatsToolStripMenuItem.Click += new System.EventHandler(this.saveStatsToolStripMenuItem_Click);
            this.exportStatsToolStripMenuItem.Name = "exportStatsToolStripMenuItem";
            this.exportStatsToolStripMenuItem.Text = "Export Stats...";
            this.importStatsToolStripMenuItem.Name = "importStatsToolStripMenuItem";
            this.importStatsToolStripMenuItem.Text = "Import Stats...";
            this.menuFontToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.saveFontToolStripMenuItem,
            this.importFontToolStripMenuItem,
            this.eToolStripMenuItem});
            this.menuFontToolStripMenuItem.Name = "menuFontToolStripMenuItem";
            this.menuFontToolStripMenuItem.Text = "Menu/Font";
            this.saveFontToolStripMenuItem.Name = "saveFontToolStripMenuItem";
            this.saveFontToolStripMenuItem.Text = "Save Font";
            this.saveFontToolStripMenuItem.Click += new System.EventHandler(this.saveFontToolStripMenuItem_Click);
            this.importFontToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.somToolStripMenuItem,
            this.tTFToolStripMenuItem,
            this.sOMEditPropertiesFileToolStripMenuItem});
            this.importFontToolStripMenuItem.Name = "importFontToolStripMenuItem";
            this.importFontToolStripMenuItem.Text = "Import Font";
            this.importFontToolStripMenuItem.Click += new System.EventHandler(this.importFontToolStripMenuItem_Click);
            this.somToolStripMenuItem.Name = "somToolStripMenuItem";
            this.somToolStripMenuItem.Text = "Font File (*.s_f)...";
            this.somToolStripMenuItem.Click += new System.EventHandler(this.somToolStripMenuItem_Click);
            this.tTFToolStripMenuItem.Name = "tTFToolStripMenuItem";
            this.tTFToolStripMenuItem.Text = "TTF...";
            this.tTFToolStripMenuItem.Click += new System.EventHandler(this.tTFToolStripMenuItem_Click);
            this.sOMEditPropertiesFileToolStripMenuItem.Name = "sOMEditPropertiesFileToolStripMenuItem";
            this.sOMEditPropertiesFileToolStripMenuItem.Text = "Font File (*.properties)...";
            this.sOMEditPropertiesFileToolStripMenuItem.Click += new System.EventHandler(this.sOMEditPropertiesFileToolStripMenuItem_Click);
            this.eToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFontFormatToolStripMenuItem});
            this.eToolStripMenuItem.Name = "eToolStripMenuItem";
            this.eToolStripMenuItem.Text = "Export Font";
            this.eToolStripMenuItem.Click += new System.EventHandler(this.eToolStripMenuItem_Click);
            this.sOMEditFontFormatToolStripMenuItem.Name = "sOMEditFontFormatToolStripMenuItem";
            this.sOMEditFontFormatToolStripMenuItem.Text = "Font File (*.properties)...";
            this.sOMEditFontFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditFontFormatToolStripMenuItem_Click);
            this.tileset8ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportToolStripMenuItem,
            this.importToolStripMenuItem1});
            this.tileset8ToolStripMenuItem.Name = "tileset8ToolStripMenuItem";
            this.tileset8ToolStripMenuItem.Text = "8x8 Tileset";
            this.exportToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem});
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Text = "Export";
            this.sOMEditFormatToolStripMenuItem.Name = "sOMEditFormatToolStripMenuItem";
            this.sOMEditFormatToolStripMenuItem.Text = "Tileset File (*.s_8)...";
            this.sOMEditFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem_Click);
            this.importToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem1});
            this.importToolStripMenuItem1.Name = "importToolStripMenuItem1";
            this.importToolStripMenuItem1.Text = "Import";
            this.sOMEditFormatToolStripMenuItem1.Name = "sOMEditFormatToolStripMenuItem1";
            this.sOMEditFormatToolStripMenuItem1.Text = "Tileset File (*.s_8)...";
            this.sOMEditFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem1_Click);
            this.tileset16ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportToolStripMenuItem1,
            this.importToolStripMenuItem2});
            this.tileset16ToolStripMenuItem.Name = "tileset16ToolStripMenuItem";
            this.tileset16ToolStripMenuItem.Text = "16x16 Tileset";
            this.exportToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem2});
            this.exportToolStripMenuItem1.Name = "exportToolStripMenuItem1";
            this.exportToolStripMenuItem1.Text = "Export";
            this.sOMEditFormatToolStripMenuItem2.Name = "sOMEditFormatToolStripMenuItem2";
            this.sOMEditFormatToolStripMenuItem2.Text = "Tileset File (*.s16)...";
            this.sOMEditFormatToolStripMenuItem2.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem2_Click);
            this.importToolStripMenuItem2.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem3});
            this.importToolStripMenuItem2.Name = "importToolStripMenuItem2";
            this.importToolStripMenuItem2.Text = "Import";
            this.sOMEditFormatToolStripMenuItem3.Name = "sOMEditFormatToolStripMenuItem3";
            this.sOMEditFormatToolStripMenuItem3.Text = "Tileset File (*.s16)...";
            this.sOMEditFormatToolStripMenuItem3.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem3_Click);
            this.tilesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportToolStripMenuItem2,
            this.importToolStripMenuItem3});
            this.tilesToolStripMenuItem.Name = "tilesToolStripMenuItem";
            this.tilesToolStripMenuItem.Text = "Tiles";
            this.exportToolStripMenuItem2.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditTileFormatToolStripMenuItem});
            this.exportToolStripMenuItem2.Name = "exportToolStripMenuItem2";
            this.exportToolStripMenuItem2.Text = "Export";
            this.sOMEditTileFormatToolStripMenuItem.Name = "sOMEditTileFormatToolStripMenuItem";
            this.sOMEditTileFormatToolStripMenuItem.Text = "Tiles File (*.s_t)...";
            this.sOMEditTileFormatToolStripMenuItem.Click += new System.EventHandler(this.sOMEditTileFormatToolStripMenuItem_Click);
            this.importToolStripMenuItem3.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditTileFormatToolStripMenuItem1});
            this.importToolStripMenuItem3.Name = "importToolStripMenuItem3";
            this.importToolStripMenuItem3.Text = "Import";
            this.sOMEditTileFormatToolStripMenuItem1.Name = "sOMEditTileFormatToolStripMenuItem1";
            this.sOMEditTileFormatToolStripMenuItem1.Text = "Tiles File (*.s_t)...";
            this.sOMEditTileFormatToolStripMenuItem1.Click += new System.EventHandler(this.sOMEditTileFormatToolStripMenuItem1_Click);
            this.tilesetPalettesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportToolStripMenuItem3,
            this.importToolStripMenuItem4});
            this.tilesetPalettesToolStripMenuItem.Name = "tilesetPalettesToolStripMenuItem";
            this.tilesetPalettesToolStripMenuItem.Text = "Tileset Palettes";
            this.exportToolStripMenuItem3.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem4});
            this.exportToolStripMenuItem3.Name = "exportToolStripMenuItem3";
            this.exportToolStripMenuItem3.Text = "Export";
            this.sOMEditFormatToolStripMenuItem4.Name = "sOMEditFormatToolStripMenuItem4";
            this.sOMEditFormatToolStripMenuItem4.Text = "Palettes File (*.stp)...";
            this.sOMEditFormatToolStripMenuItem4.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem4_Click);
            this.importToolStripMenuItem4.DropDownItems.AddRange(new ToolStripItem[] {
            this.sOMEditFormatToolStripMenuItem5});
            this.importToolStripMenuItem4.Name = "importToolStripMenuItem4";
            this.importToolStripMenuItem4.Text = "Import";
            this.sOMEditFormatToolStripMenuItem5.Name = "sOMEditFormatToolStripMenuItem5";
            this.sOMEditFormatToolStripMenuItem5.Text = "Palettes File (*.stp)...";
            this.sOMEditFormatToolStripMenuItem5.Click += new System.EventHandler(this.sOMEditFormatToolStripMenuItem5_Click);
            this.exportTilesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.bMPToolStripMenuItem});
            this.exportTilesToolStripMenuItem.Name = "exportTilesToolStripMenuItem";
            this.exportTilesToolStripMenuItem.Text = "Export Tiles";
            this.bMPToolStripMenuItem.Name = "bMPToolStripMenuItem";
            this.bMPToolStripMenuItem.Text = "BMP...";
            this.importTilesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.bMPToolStripMenuItem1});
            this.importTilesToolStripMenuItem.Name = "importTilesToolStripMenuItem";
            this.importTilesToolStripMenuItem.Text = "Import Tiles";
            this.bMPToolStripMenuItem1.Name = "bMPToolStripMenuItem1";
            this.bMPToolStripMenuItem1.Text = "BMP...";
            this.englishLanguageMenuItem.Image = new Bitmap(16, 12);
            this.frenchLanguageMenuItem.Image = new Bitmap(16, 12);
            this.germanLanguageMenuItem.Image = new Bitmap(16, 12);
            // 
            // categoriesTree
            // 
            TreeNode treeNode1 = new TreeNode("Samples");
            treeNode1.Name = "sampleNode";
            TreeNode treeNode2 = new TreeNode("Music");
            treeNode2.Name = "musicNode";
            TreeNode treeNode3 = new TreeNode("Sound Effects");
            treeNode3.Name = "soundEffectsNode";
            TreeNode treeNode4 = new TreeNode("Audio", new TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
            treeNode4.Name = "audioNode";
            TreeNode treeNode5 = new TreeNode("Composite Maps");
            treeNode5.Name = "fullMapsNode";
            TreeNode treeNode6 = new TreeNode("Map Pieces");
            treeNode6.Name = "mapPiecesNode";
            TreeNode treeNode7 = new TreeNode("Doors");
            treeNode7.Name = "doorsNode";
            TreeNode treeNode8 = new TreeNode("Display Settings");
            treeNode8.Name = "displaySettingsNode";
            TreeNode treeNode9 = new TreeNode("Collision Types");
            treeNode9.Name = "collisionNode";
            TreeNode treeNode10 = new TreeNode("Tileset Palettes");
            treeNode10.Name = "tilesetPalettesNode";
            TreeNode treeNode11 = new TreeNode("16x16 Tilesets");
            treeNode11.Name = "16x16Node";
            TreeNode treeNode12 = new TreeNode("8x8 Tilesets");
            treeNode12.Name = "8x8Node";
            TreeNode treeNode13 = new TreeNode("Raw Tiles");
            treeNode13.Name = "rawTilesNode";
            TreeNode treeNode14 = new TreeNode("World Map");
            treeNode14.Name = "worldMapMapNode";
            TreeNode treeNode15 = new TreeNode("World Map Tiles");
            treeNode15.Name = "worldMapTilesNode";
            TreeNode treeNode16 = new TreeNode("World Map Palettes");
            treeNode16.Name = "worldMapPalettesNode";
            TreeNode treeNode17 = new TreeNode("Landable Tiles");
            treeNode17.Name = "landableNode";
            TreeNode treeNode18 = new TreeNode("Map Data", new TreeNode[] {
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16,
            treeNode17});
            treeNode18.Name = "Map Data";
            TreeNode treeNode19 = new TreeNode("Events");
            treeNode19.Name = "eventsNode";
            TreeNode treeNode20 = new TreeNode("Title Screen");
            treeNode20.Name = "titleNode";
            TreeNode treeNode21 = new TreeNode("Menu/Font");
            treeNode21.Name = "menuNode";
            TreeNode treeNode22 = new TreeNode("Armor");
            treeNode22.Name = "armorNode";
            TreeNode treeNode23 = new TreeNode("Weapons");
            treeNode23.Name = "weaponNode";
            TreeNode treeNode24 = new TreeNode("Spells");
            treeNode24.Name = "spellsNode";
            TreeNode treeNode25 = new TreeNode("Other Options");
            treeNode25.Name = "otherOptionsNode";
            TreeNode treeNode26 = new TreeNode("Data", new TreeNode[] {
            treeNode19,
            treeNode20,
            treeNode21,
            treeNode22,
            treeNode23,
            treeNode24,
            treeNode25});
            treeNode26.Name = "Data";
            TreeNode treeNode27 = new TreeNode("Sprites");
            treeNode27.Name = "spritesNode";
            TreeNode treeNode28 = new TreeNode("Character Stats");
            treeNode28.Name = "characterStatsNode";
            TreeNode treeNode29 = new TreeNode("Enemy Stats");
            treeNode29.Name = "enemyStatsNode";
            TreeNode treeNode30 = new TreeNode("Characters", new TreeNode[] {
            treeNode27,
            treeNode28,
            treeNode29});
            treeNode30.Name = "Characters";
            TreeNode treeNode31 = new TreeNode("Hex Editor");
            treeNode31.Name = "Hex Editor";
            TreeNode treeNode32 = new TreeNode("Pre-defined Changes");
            treeNode32.Name = "Pre-defined changes";
            TreeNode treeNode33 = new TreeNode("Assembly", new TreeNode[] {
            treeNode31,
            treeNode32});
            treeNode33.Name = "Assembly";
            TreeNode treeNode34 = new TreeNode("8x8 Tiles");
            treeNode34.Name = "8x8TileHelpNode";
            TreeNode treeNode35 = new TreeNode("16x16 Tiles");
            treeNode35.Name = "16x16TileHelpNode";
            TreeNode treeNode36 = new TreeNode("Doors");
            treeNode36.Name = "doorsHelpNode";
            TreeNode treeNode37 = new TreeNode("Display Settings");
            treeNode37.Name = "displaySettingsHelpNode";
            TreeNode treeNode38 = new TreeNode("Events");
            treeNode38.Name = "eventsHelpNode";
            TreeNode treeNode39 = new TreeNode("Maps");
            treeNode39.Name = "mapsHelpNode";
            TreeNode treeNode40 = new TreeNode("Palette Sets");
            treeNode40.Name = "paletteSetHelpNode";
            TreeNode treeNode41 = new TreeNode("Help", new TreeNode[] {
            treeNode34,
            treeNode35,
            treeNode36,
            treeNode37,
            treeNode38,
            treeNode39,
            treeNode40});
            treeNode41.Name = "helpRootNode";
            this.categoriesTree.Nodes.AddRange(new TreeNode[] {
            treeNode4,
            treeNode18,
            treeNode26,
            treeNode30,
            treeNode33,
            treeNode41});
            this.categoriesTree.Dock = DockStyle.Fill;
            this.categoriesTree.Enabled = false;
            this.categoriesTree.HideSelection = false;
            this.categoriesTree.Name = "categoriesTree";
            this.categoriesTree.TabIndex = 1;
            this.categoriesTree.AfterSelect += new TreeViewEventHandler(this.categoriesTree_AfterSelect);
            // 
            // button2
            // 
            this.button2.Location = new Point(3, 3);
            this.button2.Name = "button2";
            this.button2.Size = new Size(25, 23);
            this.button2.TabIndex = 0;
            this.button2.Text = "<";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // categoriesLabel
            // 
            this.categoriesLabel.AutoSize = true;
            this.categoriesLabel.Location = new Point(32, 8);
            this.categoriesLabel.Name = "categoriesLabel";
            this.categoriesLabel.Text = "Categories";
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button1.Location = new Point(122, 3);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Pop Out";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.button2);
            this.panel3.Controls.Add(this.categoriesLabel);
            this.panel3.Controls.Add(this.button1);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Margin = new Padding(0);
            this.panel3.Name = "panel3";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.panel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.categoriesTree, 0, 1);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel2
            // 
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Name = "panel2";
            this.panel2.TabIndex = 2;
            this.panel2.Paint += new PaintEventHandler(this.panel2_Paint);
            // 
            // messagesLabel
            // 
            this.messagesLabel.Dock = DockStyle.Top;
            this.messagesLabel.Name = "messagesLabel";
            this.messagesLabel.Size = new Size(100, 16);
            this.messagesLabel.Text = "Messages";
            // 
            // textBox1
            // 
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.TabIndex = 3;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.textBox1);
            this.panel4.Controls.Add(this.messagesLabel);
            this.panel4.Dock = DockStyle.Fill;
            this.panel4.Name = "panel4";
            // 
            // panel1
            // 
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel4, 0, 1);
            this.tableLayoutPanel1.SetColumnSpan(this.panel4, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 24);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1024, 720);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.menuStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Ralrator";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseWheel += new MouseEventHandler(this.Form1_MouseWheel);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
