/*
 * Declares the main window's state: static members shared by the whole process (a ROM writer, the
 * running window, the open project and ROM file, configuration and translation), and per-window
 * values for header size, password bytes, ROM name, checksum writing and an event setting. Nearly
 * everything else is fields for the menu strip items, the layout panels, tree view and message
 * box, and the editor and player controls hosted in the window. Dispose is the only logic: it
 * releases the components container when one exists and then hands off to the base form's
 * disposal.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using Ralrator.som;

namespace Ralrator {
    public partial class Form1 : MouseWheelFilterForm {
		/*Utilities*/
		public static BinaryWriter RomWrite;
		/// <summary>
		/// Private int that starts at zero; nothing in its type limits its range, so any bounds on
		/// the value have to be enforced wherever it is assigned.
		/// </summary>
		private int headersize = 0;
		/// <summary>
		/// Public and writable, so other classes can change it directly without going through any
		/// method here; it starts false for each new window.
		/// </summary>
		public bool passworded = false;
		/// <summary>
		/// A fresh five-byte array per window; because the field is public and not readonly, a
		/// holder of the reference can change bytes in place or replace the whole array with one of
		/// another length, so readers should not assume exactly five entries.
		/// </summary>
		public byte[] encryptedpassword = new byte[] {0,0,0,0,0};
		/// <summary>
		/// Starts as an empty string rather than null, so string operations on it need no null
		/// check unless something later assigns null.
		/// </summary>
		private string romname = "";
		/// <summary>
		/// Public flag, false by default; like passworded it belongs to one window instance, so its
		/// value does not carry over to a new Form1.
		/// </summary>
		public bool checksumwrite = false;
		/* Variables/utilities */
		public static Form1 instance;
		/// <summary>
		/// Static and explicitly null until assigned, so every reader must treat null as "no
		/// project open"; being static, there is one value for the whole process, not one per
		/// window.
		/// </summary>
		public static ProjectFiles.ProjectFile currentProject = null;
		/// <summary>
		/// Follows the same null-until-assigned rule as currentProject, but the two are separate
		/// fields, so nothing here keeps them in step and code that replaces one must decide
		/// whether the other still matches.
		/// </summary>
		public static ProjectFiles.RomContainedFile currentRom = null;
		/// <summary>
		/// Static with no initializer, so it is null until assigned; code that reads a member of it
		/// before then will throw.
		/// </summary>
		public static RalratorConfig CONFIG;
		/// <summary>
		/// Also static and null until set; despite the uppercase name it is neither readonly nor
		/// const, so it can be replaced at runtime, and later reads see the replacement.
		/// </summary>
		public static Translation TRANSLATION;
		/// <summary>
		/// Private and without an initializer, so it starts false for every new window.
		/// </summary>
		private bool eventFix;

        #region Designer generated members and methods

        /// <summary>
        /// Starts null; Dispose checks for null before using it, so the window disposes without
        /// error even if nothing was ever placed in this container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // disposing is true for an explicit Dispose call and false when run from the
            // finalizer; in the second case managed objects such as this container may already be
            // finalized, so they are touched only in the first.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Runs whether or not the branch above did, so the base form still releases its window
            // handle and disposes its child controls even when components is null.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openROMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveROMToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutSecretOfManaEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openRecentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zzzToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem andDontMakeIPSPatchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem andMakeAnIPSPatchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem musicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem samplesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mapPieceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem worldMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem characterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eventsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToSongFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadFromSongFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem channelsEnabledToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem allToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem soloChannelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem12;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem13;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem14;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem15;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem16;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem17;
        private System.Windows.Forms.ToolStripMenuItem saveToSampleFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditSampleFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wAVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditSampleFileToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem wAVToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem sOMEditMusicFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mIDIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditMusicFormatToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportPieceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditPieceFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bMPToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem importPieceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditPieceFormatToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditMapFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bMPToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem importMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditMapFormatToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportTilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bMPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importTilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bMPToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportWorldMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditWorldMapFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bMPToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem importWorldMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditWorldMapFormatToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exportEventToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditEventFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem textToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importEventToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sOMEditEventFormatToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem octaveIndicatorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cLinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem effectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showSongPlayPositionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem swapChannelsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem calculateAndStoreChecksumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setROMPasswordToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem loopBeginMarkerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loopEndMarkerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem anotherROMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCurrentSampleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAllSamplesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noteLinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem currentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem gUIFlavorToolStripMenuItem;
        /// <summary>
        /// Each GUI flavor is its own field and no collection groups them here, so code that treats
        /// them as a set must name every one.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem plainToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mintToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem strawberryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bananaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem blueberryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem grapeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem limeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteAfterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteBeforeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveSelectionLeftToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveSelectionRightToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAllSongsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSongToolStripMenuItem;
        
        //My vars
        private Ralrator.fullmap.DisplaySettingsEditor displaySettingsEditor;
        /// <summary>
        /// The editor control fields from here on have no initializer, so each stays null until
        /// assigned and must not be used before that.
        /// </summary>
        private Ralrator.fullmap.DoorEditorControl doorEditor;
		private MapEditorControl mapPieceEditor;
        private SampleEditorControl sampleEditor;
		private UnfinishedSectionControl unfinishedSection;
		private MusicEditorControl musicEditor;
        private EventEditorControl eventEditor;
        private CharacterEditor characterEditor;
        private FullMapEditorControl mapEditor;
        private WorldMapEditorControl worldMapEditor;
        private WorldMapTileEditor worldMapTileEditor;
        private WorldMapPaletteEditor worldMapPaletteEditor;

        /// <summary>
        /// Two fields of the same type, so two independent player objects can exist at once, one
        /// under each name.
        /// </summary>
        private MusicPlayer musicPlayer;
        private MusicPlayer soundEffectPlayer;
        private FullMapMoreInfoControl fullinfo;

        private TitleScreenEditor title;

        private TilesetPaletteEditor tilesetpal;
        private Tileset16Editor tile16;
        private Tileset8Editor tile8;
        private Ralrator.tile.RawTileEditor rawtile;
        private HexEditor hex;

        private Patches patches;

        private Ralrator.tile.CollisionView collisions;

        private MenuFontEditor menufont;

        private CharStatEditor charstats;
        private EnemyStatsEditor enemystats;

        private System.Windows.Forms.ToolStripMenuItem languageMenuItemBase;
        private ToolStripMenuItem menuFontToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem saveFontToolStripMenuItem;
        private ToolStripMenuItem saveStatsToolStripMenuItem;

        private ToolStripMenuItem exportStatsToolStripMenuItem;
        private ToolStripMenuItem importStatsToolStripMenuItem;

        private ToolStripMenuItem thisChannelToolStripMenuItem;

        private ToolStripMenuItem allNotesUpOneSemitoneToolStripMenuItem;
        private ToolStripMenuItem allNotesUpOneOctaveToolStripMenuItem;
        private ToolStripMenuItem allNotesDownOneSemitoneToolStripMenuItem;
        private ToolStripMenuItem allNotesDownOneOctaveToolStripMenuItem;
        private ToolStripMenuItem allChannelsToolStripMenuItem;

        private ToolStripMenuItem toolStripMenuItem18;
        private ToolStripMenuItem toolStripMenuItem19;
        private ToolStripMenuItem toolStripMenuItem20;
        private ToolStripMenuItem toolStripMenuItem21;
        
        private ToolStripMenuItem clearAllChannelsToolStripMenuItem;
        private ToolStripMenuItem clearEntireChannelToolStripMenuItem;

        private TileManager tileManager;

        private WorldMapLandableEditor landableEditor;

        private Ralrator.som.SOMCollisionLoader collisionLoader;

        private MiscSettings miscSettingsEditor;
        /// <summary>
        /// Unlike the other editor fields this one is public, so code outside the class can reach
        /// the sprite editor through any reference to the form, including the static instance
        /// field.
        /// </summary>
        public SpriteEditor spriteEditor;

        private Ralrator.music.SoundEffectEditor soundEffectEditor;
        /// <summary>
        /// No access modifier, so these fields default to private, the same as the fields marked
        /// private above.
        /// </summary>
        TableLayoutPanel tableLayoutPanel2;
        TableLayoutPanel tableLayoutPanel1;
        Panel panel2;
        Panel panel3;
        Label categoriesLabel;
        TreeView categoriesTree;
        Panel panel4;
        Label messagesLabel;
        TextBox textBox1;

        /// <summary>
        /// These and the remaining menu item and button fields also lack a modifier and are
        /// therefore private as well.
        /// </summary>
        ToolStripMenuItem saveEventsToolStripMenuItem;
        ToolStripMenuItem saveMapPiecesToolStripMenuItem;
        ToolStripMenuItem newProjectToolStripMenuItem;
        ToolStripMenuItem saveProjectToolStripMenuItem;
        ToolStripMenuItem openProjectToolStripMenuItem;
        ToolStripMenuItem englishLanguageMenuItem;
        ToolStripMenuItem frenchLanguageMenuItem;
        ToolStripMenuItem germanLanguageMenuItem;
        ToolStripMenuItem exportToROMToolStripMenuItem;
        ToolStripMenuItem importFontToolStripMenuItem;
        ToolStripMenuItem sOMEditFontFormatToolStripMenuItem;
        ToolStripMenuItem somToolStripMenuItem;
        ToolStripMenuItem tTFToolStripMenuItem;
        ToolStripMenuItem tileset8ToolStripMenuItem;
        ToolStripMenuItem exportToolStripMenuItem;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem;
        ToolStripMenuItem importToolStripMenuItem1;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem1;
        ToolStripMenuItem tileset16ToolStripMenuItem;
        ToolStripMenuItem exportToolStripMenuItem1;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem2;
        ToolStripMenuItem importToolStripMenuItem2;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem3;
        ToolStripMenuItem tilesToolStripMenuItem;
        ToolStripMenuItem exportToolStripMenuItem2;
        ToolStripMenuItem sOMEditTileFormatToolStripMenuItem;
        ToolStripMenuItem importToolStripMenuItem3;
        ToolStripMenuItem sOMEditTileFormatToolStripMenuItem1;
        ToolStripMenuItem tilesetPalettesToolStripMenuItem;
        ToolStripMenuItem exportToolStripMenuItem3;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem4;
        ToolStripMenuItem importToolStripMenuItem4;
        ToolStripMenuItem sOMEditFormatToolStripMenuItem5;
        Button button1;
        ToolStripMenuItem eToolStripMenuItem;
        Button button2;
        ToolStripMenuItem mODS3MXMToolStripMenuItem;
        ToolStripMenuItem sOMEditPropertiesFileToolStripMenuItem;

        //weapons
        private ArmorEditor armorEditor;
        /// <summary>
        /// Like armorEditor above, these editor fields have no initializer and remain null until
        /// assigned.
        /// </summary>
        private WeaponEditor weaponEditor;
        private SpellEditor spellEditor;

        #endregion
        #endregion
    }
}
