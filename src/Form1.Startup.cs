/*
 * Builds the editor's main window. The constructor reads command-line switches, creates every
 * editor control through constructStuff and gives them one shared tile manager. It then restores
 * the recent-file menu and config defaults and opens any .som project named on the command line.
 * Selecting a node in categoriesTree swaps the matching editor into panel2 and rebuilds the menu
 * strip around it. Log text reaches the bottom text box through pendingLogMessages, which the
 * constructor hands to a Logger and a background thread drains in batches into
 * StatusMessageMultiple. Help pages come from embedded HTML whose %%name%% markers become inline
 * base64 images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using som=Ralrator.som;
using Ralrator.tile;

namespace Ralrator
{
	public partial class Form1 : MouseWheelFilterForm
	{
		/// <summary>
		/// Hands back panel2's child collection instead of the form's own, since panel2 is the area
		/// where categoriesTree_AfterSelect places each editor.
		/// </summary>
		public override Control.ControlCollection getControls()
		{
			return this.panel2.Controls;
		}

		/// <summary>
		/// Paths in most-recent-first order, mirrored into the config keys recent.num and
		/// recent.fileN by AddRecentFile.
		/// </summary>
		private List<String> recentFiles = new List<string>();

		/// <summary>
		/// Drains every pending message in one go, unlike logProcessThread, which takes at most ten
		/// per pass.
		/// </summary>
		private void flushLog()
		{
			List<String> msgs = new List<String>();
			// The lock is held only while moving messages into a local list, so the form call
			// below runs without blocking anything that appends to pendingLogMessages.
			lock (pendingLogMessages)
			{
				msgs.Clear();
				while (pendingLogMessages.Count > 0)
				{
					String msg = pendingLogMessages[0];
					pendingLogMessages.RemoveAt(0);

					msgs.Add(msg);
				}
			}

			if (msgs.Count > 0)
				Util.CallFormMethod(instance, "StatusMessageMultiple", new object[] { msgs });
		}
		private void logProcessThread()
		{
			// Messages wait in the list until the window's thread owns it, so that the text box is
			// only updated on the UI thread.
			while (!InvokeRequired)
				System.Threading.Thread.Sleep(10);
			// Batch cap per pass: with 25 messages waiting, three passes send 10, 10 and 5, each
			// pass followed by a 10 ms sleep.
			int loopSize = 10;
			// Runs for the life of the process; the constructor marks the thread as background so
			// it does not keep the application alive at exit.
			while (true)
			{
				List<String> msgs = new List<String>();
				lock (pendingLogMessages)
				{
					int i = 0;
					msgs.Clear();
					for (; (pendingLogMessages.Count > 0) && (i < loopSize); i++)
					{
						String msg = pendingLogMessages[0];
						pendingLogMessages.RemoveAt(0);

						msgs.Add(msg);
					}
				}

				if (msgs.Count > 0)
					Util.CallFormMethod(instance, "StatusMessageMultiple", new object[] { msgs });

				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Shared between the Logger built in the constructor, logProcessThread and flushLog; the
		/// two drain methods lock on this list object itself.
		/// </summary>
		private List<String> pendingLogMessages = new List<String>();
		/// <summary>
		/// Keyed by the trimmed, lower-cased tree node name; a node found here focuses its separate
		/// window instead of filling panel2.
		/// </summary>
		private Dictionary<String, MouseWheelFilterForm> otherWindows = new Dictionary<string, MouseWheelFilterForm>();
		private List<String> commandLineArgs = new List<string>();

		public Form1(String[] commandLineArgs)
		{
			// Keeps a private copy of the arguments in the field, which shares its name with the
			// parameter, hence the explicit this.
			foreach(String commandLineArg in commandLineArgs)
				this.commandLineArgs.Add(commandLineArg);

			if (commandLineArgs != null)
			{
				for (int i = 0; i < commandLineArgs.Length; i++)
				{
					// The switch is matched case-insensitively, and once it is found, debug output
					// also goes to a log file.
					if(commandLineArgs[i].ToLower().Equals("debuglogging"))
					{
						FileLogger fl = new FileLogger("somedit.log");
						LoggingServer.AddDebugLogger(fl);
						LoggingServer.debugEnabled = true;
					}
				}
			}
			LoggingServer.logDebug("Setting up UI components", "general");
			InitializeComponent();

			LoggingServer.logDebug("Setting up menu strip", "general");
			// The designer may add more items, so the strip is reduced to File, Help and Language;
			// categoriesTree_AfterSelect later inserts editor-specific menus between File and
			// Help.
			menuStrip1.Items.Clear();
			menuStrip1.Items.Add(fileToolStripMenuItem);
			menuStrip1.Items.Add(helpToolStripMenuItem);
			menuStrip1.Items.Add(this.languageMenuItemBase);

			// Set before the Logger and log thread are created, because the log thread passes
			// instance to Util.CallFormMethod.
			instance = this;

			LoggingServer.logDebug("Creating new configuration if non-existent", "general");
			// CONFIG and TRANSLATION are only created when still null, so existing objects are
			// reused; CONFIG must exist before loadRecentList and setUpDefaultProperties below.
			if (CONFIG == null)
				CONFIG = new RalratorConfig();

			LoggingServer.logDebug("Creating new translation settings if non-existent", "general");
			if (TRANSLATION == null)
				TRANSLATION = new Translation();
			
			LoggingServer.logDebug("Installing bottom of screen logger", "general");
			Logger logger = new Logger(this, pendingLogMessages);
			LoggingServer.AddLogger(logger);

			this.KeyDown += new KeyEventHandler(Form1_KeyDown);

			LoggingServer.logDebug("Creating screen logging thread", "general");
			System.Threading.Thread logProcess = new System.Threading.Thread(logProcessThread);
			logProcess.IsBackground = true;
			logProcess.Start();

			LoggingServer.logDebug("Installing unhandled exception handler", "general");
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

			System.Threading.Thread.CurrentThread.Name = "UMOK";

			LoggingServer.logDebug("Constructing stuff", "general");
			// Must run before the tile manager handoff below, since it creates tileManager and
			// every control that receives it.
			constructStuff();

			LoggingServer.logDebug("Handing out the tile manager", "general");
			this.tilesetpal.setTileManager(this.tileManager);
			this.mapPieceEditor.setTileManager(this.tileManager);
			this.spriteEditor.setTileManager(this.tileManager);
			this.mapEditor.setTileManager(this.tileManager);
			this.tile16.setTileManager(this.tileManager);
			this.tile8.setTileManager(this.tileManager);
			this.rawtile.setTileManager(this.tileManager);
			this.collisionLoader.setTileManager(this.tileManager);
			this.collisions.setTileManager(this.tileManager);

			fullinfo.mapcontrol = mapEditor;

			// constructStuff creates the music editor before the music and sound-effect players,
			// so the players are attached here once all of them exist.
			musicEditor.player = musicPlayer;
			soundEffectEditor.player = soundEffectPlayer;
						
			unfinishedSection = new UnfinishedSectionControl();

			LoggingServer.logDebug("Loading recent files list", "general");
			loadRecentList();
			LoggingServer.logDebug("Creating default properties", "general");
			setUpDefaultProperties();

			refreshLanguageStrings();

			LoggingServer.log("SECRET OF MANA EDITOR build " + VERSION + ".");
			LoggingServer.log("This is a PRELIMINARY RELEASE of the Secret of Mana Editor.  Many things WILL NOT WORK or will crash it!!");

			LoggingServer.logDebug("Processing command-line arguments for input file", "general");
			// Every argument ending in ".som" (case-sensitive) is loaded in order, so with several
			// such files the last one loaded is the one left open.
			if (commandLineArgs != null)
			{
				for (int i = 0; i < commandLineArgs.Length; i++)
				{
					if(commandLineArgs[i].EndsWith(".som"))
					{
						LoggingServer.logDebug("Loading command-line file", "general");
						loadProjectFile(commandLineArgs[i]);
					}
				}
			}

			LoggingServer.logDebug("Adding windows message filter", "general");
			// Added last, after every editor exists, so filtered window messages can only reach a
			// fully built form.
			Application.AddMessageFilter(this);
		}

		private List<Object> refreshedComponents = new List<Object>();

		private void Form1_MouseWheel(object sender, MouseEventArgs e)
		{
			
		}

		/// <summary>
		/// Creation order carries dependencies. The sample editor comes before the music and
		/// sound-effect editors that receive it, and one SOMMusicLoader serves both. The event
		/// editor and menu/font editor come before the armor, weapon, spell and enemy-stat editors
		/// built on them, and the display-settings and door editors come before the composite map
		/// editor.
		/// </summary>
		private void constructStuff()
		{
			LoggingServer.logDebug("Creating Display Settings Editor", "general");
			displaySettingsEditor = new fullmap.DisplaySettingsEditor();
			LoggingServer.logDebug("Creating Door Editor", "general");
			doorEditor = new fullmap.DoorEditorControl();
			LoggingServer.logDebug("Creating Map Piece Editor", "general");
			mapPieceEditor = new MapEditorControl();
			LoggingServer.logDebug("Creating Sample Editor", "general");
			sampleEditor = new SampleEditorControl();
			LoggingServer.logDebug("Creating Music Editor", "general");
			musicEditor = new MusicEditorControl(musicPlayer);
			LoggingServer.logDebug("Creating Sound Effects Editor", "general");
			soundEffectEditor = new music.SoundEffectEditor();
			LoggingServer.logDebug("Creating Music Loader", "general");
			SOMMusicLoader loader = new SOMMusicLoader(musicEditor, soundEffectEditor);
			musicEditor.setMusicLoader(loader);
			musicEditor.setSampleControl(sampleEditor);
			soundEffectEditor.setEffectLoader(loader);
			soundEffectEditor.setSampleEditor(sampleEditor);
			LoggingServer.logDebug("Creating Event Editor", "general");
			eventEditor = new EventEditorControl();
			eventEditor.setMusicEditor(musicEditor);
			LoggingServer.logDebug("Creating Menu/Font Editor", "general");
			menufont = new MenuFontEditor();
			LoggingServer.logDebug("Creating Armor Editor", "general");
			armorEditor = new ArmorEditor(eventEditor, menufont);
			LoggingServer.logDebug("Creating Weapon Editor", "general");
			weaponEditor = new WeaponEditor(eventEditor, menufont);
			LoggingServer.logDebug("Creating Spell Editor", "general");
			spellEditor = new SpellEditor(eventEditor, menufont);
			LoggingServer.logDebug("Creating Character Editor", "general");
			characterEditor = new CharacterEditor();
			LoggingServer.logDebug("Creating Composite Map Editor", "general");
			mapEditor = new FullMapEditorControl(displaySettingsEditor, doorEditor);
			LoggingServer.logDebug("Creating World Map Editor", "general");
			worldMapEditor = new WorldMapEditorControl();
			LoggingServer.logDebug("Creating Music Player", "general");
			musicPlayer = new MusicPlayer(musicEditor, sampleEditor, 8);
			LoggingServer.logDebug("Creating Sound Effects Player", "general");
			soundEffectPlayer = new MusicPlayer(soundEffectEditor, sampleEditor, 1);
			LoggingServer.logDebug("Creating Title Screen Editor", "general");
			title = new TitleScreenEditor();
			
			fullinfo = new FullMapMoreInfoControl();
			LoggingServer.logDebug("Creating Tileset Palette Editor", "general");
			tilesetpal = new TilesetPaletteEditor();
			LoggingServer.logDebug("Creating Tileset16 Editor", "general");
			tile16 = new Tileset16Editor();
			LoggingServer.logDebug("Creating Tileset8 Editor", "general");
			tile8 = new Tileset8Editor();
			LoggingServer.logDebug("Creating Raw Tile Editor", "general");
			rawtile = new RawTileEditor();
			LoggingServer.logDebug("Creating World Map Tile Editor", "general");
			worldMapTileEditor = new WorldMapTileEditor();

			LoggingServer.logDebug("Creating Other Stuff", "general");
			hex = new HexEditor();
			patches = new Patches();
			collisions = new CollisionView();
			charstats = new CharStatEditor();
			LoggingServer.logDebug("Creating Enemy Stats Editor", "general");
			enemystats = new EnemyStatsEditor(eventEditor);
			LoggingServer.logDebug("Creating Tile Manager", "general");
			tileManager = new TileManager();
			LoggingServer.logDebug("Creating Collision Loader", "general");
			collisionLoader = new som.SOMCollisionLoader();
			LoggingServer.logDebug("Creating World Map Landable Editor", "general");
			landableEditor = new WorldMapLandableEditor();
			LoggingServer.logDebug("Creating World Map Palette Editor", "general");
			worldMapPaletteEditor = new WorldMapPaletteEditor();
			LoggingServer.logDebug("Creating Misc Settings Editor", "general");
			miscSettingsEditor = new MiscSettings();
			LoggingServer.logDebug("Creating Sprite Editor", "general");
			spriteEditor = new SpriteEditor();


		}

		/// <summary>
		/// Ctrl+Z undoes only in the map piece and world map editors; with any other node selected,
		/// or none, the key is ignored here.
		/// </summary>
		private void Form1_KeyDown(object sender, KeyEventArgs e)
		{
			if((e.KeyCode == Keys.Z)&&(e.Control)&&(categoriesTree.SelectedNode != null))
			{
				String strippedName = categoriesTree.SelectedNode.Name.Trim().ToLower();

				switch(strippedName)
				{
					case "mappiecesnode":
						mapPieceEditor.undo();
						break;
					case "worldmapmapnode":
						worldMapEditor.undo();
						break;
				}
			}
		}
		/// <summary>
		/// Called once from the constructor; it appends to recentFiles without clearing it first,
		/// and builds one menu item per stored path, each opening that path through
		/// OpenRecentCallback.
		/// </summary>
		private void loadRecentList()
		{
			int count = CONFIG.getIntProperty("recent.num");

			openRecentToolStripMenuItem.DropDownItems.Clear();

			for (int i = 0; i < count; i++)
			{				
				String filename = CONFIG.getStringProperty("recent.file" + i);
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Click += new System.EventHandler(this.OpenRecentCallback);
				item.Text = filename;
				this.recentFiles.Add(filename);
				openRecentToolStripMenuItem.DropDownItems.Add(item);
			}
		}

		/// <summary>
		/// Moves filename to the front, removing any earlier copy so each path appears once.
		/// Example: with recent.max 10 and ten entries, a new path makes eleven and the entry at
		/// index 10, the oldest, is dropped. Re-adding a listed path keeps the count unchanged. A
		/// recent.max of 0 falls back to 10.
		/// </summary>
		public void AddRecentFile(String filename)
		{
			if (this.recentFiles.Contains(filename))
				this.recentFiles.Remove(filename);
			this.recentFiles.Insert(0, filename);

			int maxSize = CONFIG.getIntProperty("recent.max");
			if (maxSize == 0)
				maxSize = 10;

			// Removing a single entry is enough because each call grows the list by at most one.
			if (this.recentFiles.Count > maxSize)
				this.recentFiles.RemoveAt(maxSize);

			int i = 0;
			// Rewrites every recent.fileN key from 0 upward; keys past the new count may remain in
			// the config but are ignored because recent.num limits reading.
			CONFIG.setConfigProperty("recent.num", "" + this.recentFiles.Count);
			foreach (String fname in this.recentFiles)
			{
				CONFIG.setConfigProperty("recent.file" + i, fname);
				i++;
			}

			// The menu is rebuilt from the config values just written, so menu order matches
			// recentFiles.
			openRecentToolStripMenuItem.DropDownItems.Clear();
			for (int j = 0; j < this.recentFiles.Count; j++)
			{
				String recentName = CONFIG.getStringProperty("recent.file" + j);
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Click += new System.EventHandler(this.OpenRecentCallback);
				item.Text = recentName;
				openRecentToolStripMenuItem.DropDownItems.Add(item);
			}
		}
		

		/// <summary>
		/// Registers fallback values for the language and general debug-logging settings.
		/// </summary>
		private void setUpDefaultProperties()
		{
			CONFIG.addDefaultProperty("language", "english");
			CONFIG.addDefaultProperty("debugLogging.general", "on");
		}

		/// <summary>
		/// Both handlers only write the exception text to the log, which then shows up in the
		/// status box through the logging thread.
		/// </summary>
		private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			LoggingServer.log(e.Exception.ToString());
		}
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			LoggingServer.log(e.ExceptionObject.ToString());
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			
		}

		public void ShowFullMapInfo()
		{
			// Clears panel2 first so only one editor is hosted at a time, then refreshes the info
			// view after it is placed.
			this.panel2.Controls.Clear();
			panel2.Controls.Add(fullinfo);
			this.fullinfo.UpdateInfo();
		}
		
		public void ShowFullMap()
		{
			this.panel2.Controls.Clear();
			panel2.Controls.Add(mapEditor);

		}

		public void HideAllMenus()
		{
		}

		/// <summary>
		/// Every selection clears panel2 and resets the menu strip to File, then adds the selected
		/// editor's menu, then Help and Language, so the strip is always File, an optional editor
		/// menu, Help, Language.
		/// </summary>
		private void categoriesTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			String strippedName = categoriesTree.SelectedNode.Name.Trim().ToLower();

			this.panel2.Controls.Clear();

			this.menuStrip1.Items.Clear();
			this.menuStrip1.Items.Add(this.fileToolStripMenuItem);

			if (otherWindows.ContainsKey(strippedName))
			{
				// The panel stays cleared in this branch; the content lives in the separate
				// window.
				otherWindows[strippedName].Focus();
			}
			else
			{
				switch (strippedName)
				{
					// Category header nodes leave panel2 empty.
					case "audionode":
						break;
					case "map data":
						break;
					case "data":
						break;
					case "characters":
						break;
					case "assembly":
						break;
					case "displaysettingsnode":
						// Some editors are docked to fill the panel while others keep their
						// designer size; the refresh calls after Add redraw each editor with
						// current data.
						displaySettingsEditor.Dock = DockStyle.Fill;
						panel2.Controls.Add(displaySettingsEditor);
						break;
					case "doorsnode":
						doorEditor.Dock = DockStyle.Fill;
						panel2.Controls.Add(doorEditor);
						break;
					case "fullmapsnode":
						this.mapEditor.Dock = DockStyle.Fill;
						panel2.Controls.Add(mapEditor);
						this.mapEditor.UpdateSelectedMap();
						menuStrip1.Items.Add(this.mapToolStripMenuItem);
						break;
					case "mappiecesnode":
						mapPieceEditor.Dock = DockStyle.Fill;
						panel2.Controls.Add(mapPieceEditor); 
						this.menuStrip1.Items.Add(this.mapPieceToolStripMenuItem);
						break;
					case "samplenode":
						panel2.Controls.Add(sampleEditor);
						sampleEditor.Dock = DockStyle.Fill;
						sampleEditor.updateSampleSelection();
						this.menuStrip1.Items.Add(this.samplesToolStripMenuItem);
						break;
					case "musicnode":
						panel2.Controls.Add(musicEditor);
						musicEditor.Dock = DockStyle.Fill;
						musicEditor.DrawMusic();
						musicEditor.UpdateSongName();
						this.menuStrip1.Items.Add(this.musicToolStripMenuItem);
						break;
					case "soundeffectsnode":
						panel2.Controls.Add(soundEffectEditor);
						soundEffectEditor.Dock = DockStyle.Fill;
						break;
					case "eventsnode":
						panel2.Controls.Add(eventEditor);
						eventEditor.Dock = DockStyle.Fill;
						eventEditor.UpdateEventDisplay();
						this.menuStrip1.Items.Add(this.eventsToolStripMenuItem);
						break;
					case "spritesnode":
						panel2.Controls.Add(spriteEditor);
						this.menuStrip1.Items.Add(this.characterToolStripMenuItem);
						break;
					case "worldmapmapnode":
						panel2.Controls.Add(worldMapEditor);

						worldMapEditor.DrawMap(true, true);
						worldMapEditor.RefreshTileView();

						this.menuStrip1.Items.Add(this.worldMapToolStripMenuItem);
						break;
					case "worldmaptilesnode":
						panel2.Controls.Add(worldMapTileEditor);

						worldMapTileEditor.DrawTiles();
						worldMapTileEditor.updateSelection();
						break;
					case "worldmappalettesnode":
						panel2.Controls.Add(worldMapPaletteEditor);
						worldMapPaletteEditor.UpdatePaletteView();
						break;
					case "landablenode":
						panel2.Controls.Add(landableEditor);
						landableEditor.DrawTiles();
						landableEditor.DrawLandables();
						break;
					case "titlenode":
						title.Dock = DockStyle.Fill;
						panel2.Controls.Add(title);
						title.Draw();
						break;
					case "armornode":
						panel2.Controls.Add(armorEditor);
						break;
					case "spellsnode":
						spellEditor.Dock = DockStyle.Fill;
						panel2.Controls.Add(spellEditor);
						break;
					case "weaponnode":
						panel2.Controls.Add(weaponEditor);
						break;
					case "tilesetpalettesnode":
						panel2.Controls.Add(tilesetpal);
						this.menuStrip1.Items.Add(this.tilesetPalettesToolStripMenuItem);
						tilesetpal.DrawPalette();
						tilesetpal.GetColor();
						break;
					case "16x16node":
						panel2.Controls.Add(tile16);
						this.menuStrip1.Items.Add(this.tileset16ToolStripMenuItem);
						break;
					case "8x8node":
						panel2.Controls.Add(tile8);
						this.menuStrip1.Items.Add(this.tileset8ToolStripMenuItem);
						break;
					case "rawtilesnode":
						panel2.Controls.Add(rawtile);
						this.menuStrip1.Items.Add(this.tilesToolStripMenuItem);
						break;
					case "hex editor":
						panel2.Controls.Add(hex);
						break;
					case "pre-defined changes":
						panel2.Controls.Add(patches);
						break;
					case "characterstatsnode":
						charstats.Dock = DockStyle.Fill;
						panel2.Controls.Add(charstats);
						charstats.UpdateStatsView();
						this.menuStrip1.Items.Add(this.characterToolStripMenuItem);
						break;
					case "menunode":
						this.menufont.Dock = DockStyle.Fill;
						panel2.Controls.Add(this.menufont);
						this.menufont.RenderFont();
						this.menuStrip1.Items.Add(this.menuFontToolStripMenuItem);
						break;
					case "enemystatsnode":
						panel2.Controls.Add(enemystats);
						this.menuStrip1.Items.Add(this.characterToolStripMenuItem);
						break;
					case "collisionnode":
						panel2.Controls.Add(collisions);
						break;
					case "otheroptionsnode":
						panel2.Controls.Add(miscSettingsEditor);
						break;
					case "8x8tilehelpnode":
						// Help nodes build a new HelpControl on every selection rather than
						// reusing one.
						HelpControl tile8Help = new HelpControl();
						tile8Help.setFile("help_8x8tile");
						tile8Help.Dock = DockStyle.Fill;
						panel2.Controls.Add(tile8Help);
						break;
					case "16x16tilehelpnode":
						HelpControl tile16Help = new HelpControl();
						tile16Help.setFile("help_16x16tile");
						tile16Help.Dock = DockStyle.Fill;
						panel2.Controls.Add(tile16Help);
						break;
					case "doorshelpnode":
						HelpControl doorsHelp = new HelpControl();
						doorsHelp.setFile("help_doors");
						doorsHelp.Dock = DockStyle.Fill;
						panel2.Controls.Add(doorsHelp);
						break;
					case "displaysettingshelpnode":
						HelpControl displaySettingsHelp = new HelpControl();
						displaySettingsHelp.setFile("help_displaysettings");
						displaySettingsHelp.Dock = DockStyle.Fill;
						panel2.Controls.Add(displaySettingsHelp);
						break;
					case "eventshelpnode":
						HelpControl eventsHelp = new HelpControl();
						eventsHelp.setFile("help_events");
						eventsHelp.Dock = DockStyle.Fill;
						panel2.Controls.Add(eventsHelp);
						break;
					case "mapshelpnode":
						HelpControl mapsHelp = new HelpControl();
						mapsHelp.setFile("help_maps");
						mapsHelp.Dock = DockStyle.Fill;
						panel2.Controls.Add(mapsHelp);
						break;
					case "palettesethelpnode":
						HelpControl paletteSetHelp = new HelpControl();
						paletteSetHelp.setFile("help_paletteset");
						paletteSetHelp.Dock = DockStyle.Fill;
						panel2.Controls.Add(paletteSetHelp);
						break;
					// Any node name not listed here shows the shared placeholder control.
					default:
						panel2.Controls.Add(this.unfinishedSection);
						break;
				}
			}
			this.menuStrip1.Items.Add(this.helpToolStripMenuItem);
			this.menuStrip1.Items.Add(this.languageMenuItemBase);
                
		}
		/// <summary>
		/// Depth-first, pre-order search comparing the displayed Text, not the Name, so the first
		/// matching node in tree order wins; returns null when no descendant of root matches.
		/// </summary>
		public TreeNode findNodeByDisplayName(TreeNode root, String text)
		{
			foreach (TreeNode node in root.Nodes)
			{
				if (node.Text == text)
				{
					return node;
				}
				else if (node.Nodes != null)
				{
					TreeNode foundNode = findNodeByDisplayName(node, text);
					if (foundNode != null)
						return foundNode;
				}
			}
			return null;
		}
		/// <summary>
		/// Acts only when exactly one node is named helpRootNode; setting SelectedNode raises
		/// AfterSelect, which then shows that help page in panel2.
		/// </summary>
		public void SelectHelpNode(String NodeName)
		{
			TreeNode[] matches = categoriesTree.Nodes.Find("helpRootNode", true);
			if (matches != null)
			{
				if (matches.Length == 1)
				{
					TreeNode root = matches[0];
					TreeNode selected = findNodeByDisplayName(root, NodeName);
					if (selected != null)
					{
						categoriesTree.SelectedNode = selected;
					}
				}
			}
		}

		/// <summary>
		/// Returns "" when no resource named Ralrator.Resources.Help.name.html exists. Example: in
		/// "x%%pic.png%%y", i is 1 and j is 10, so fullStr is "%%pic.png%%" and target is
		/// "pic.png", which is then read from Ralrator.Resources.Help.pic.png.
		/// </summary>
		public string loadHtmlResource(string name)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			Stream strm = asm.GetManifestResourceStream("Ralrator.Resources.Help." + name + ".html");

			if (strm != null)
			{
				BinaryReader br = new BinaryReader(strm);
				// BinaryReader decodes UTF-8 by default, which never yields more characters than
				// bytes, so an array sized to the byte length holds the whole text.
				char[] data = new char[br.BaseStream.Length];
				br.Read(data, 0, (int)br.BaseStream.Length);
				br.Close();
				String s = new String(data);

				int i = s.IndexOf("%%");
				while (i >= 0)
				{
					int j = s.IndexOf("%%", i + 1);
					if (j < 0)
						break;

					String fullStr = s.Substring(i, j - i + 2);
					String target = s.Substring(i + 2, j - i - 2);

					Stream img;
					try
					{
						img = asm.GetManifestResourceStream("Ralrator.Resources.Help." + target);
						if (img == null)
						{
							s = s.Replace(fullStr, "CANNOT FIND IMAGE: " + target);
						}
						else
						{
							String base64 = ImageToBase64(img);
							img.Close();
							// Replace swaps every occurrence of the same marker at once, and the
							// image is always labelled PNG in the data URI.
							s = s.Replace(fullStr, "<img src=\"data:image/png;base64," + base64 + "\">");
						}
					}
					catch (Exception)
					{
						s = s.Replace(fullStr, "exception: CANNOT FIND IMAGE: " + target);
					}

					int oldi = i;
					// The search restarts from the start of the rewritten text; if the first "%%"
					// is still at the same spot, the loop stops instead of spinning on it, and an
					// unmatched "%%" ends the loop at the j check.
					i = s.IndexOf("%%");
					if (oldi == i)
						break;
				}
				return s;
			}
			return "";
		}
		/// <summary>
		/// Reads the stream's full Length in one Read call and base64-encodes the bytes; the stream
		/// must report a Length.
		/// </summary>
		public static String ImageToBase64(Stream image)
		{
			using (MemoryStream ms = new MemoryStream())
			{

				byte[] imageBytes = new byte[image.Length];
				image.Read(imageBytes, 0, (int)image.Length);

				return Convert.ToBase64String(imageBytes);
			}
		}

		private void panel2_Paint(object sender, PaintEventArgs e)
		{

		}

		private void OpenRecentCallback(object sender, EventArgs e)
		{
			// Each recent-file menu item's text is the stored path itself, so it is used both as
			// romname and as the file to load.
			romname = ((ToolStripMenuItem)sender).Text;
			loadProjectFile(romname);
		}
		/// <summary>
		/// Builds a zero-padded 24-hour stamp, so 9:05:07 becomes "09:05:07", then appends the line
		/// and scrolls the box to its end.
		/// </summary>
		public void StatusMessage(String msg)
		{
			DateTime dt = DateTime.Now;
			String t_hour = "" + dt.Hour;
			String t_minute = "" + dt.Minute;
			String t_second = "" + dt.Second;

			if (t_hour.Length == 1) t_hour = "0" + t_hour;
			if (t_minute.Length == 1) t_minute = "0" + t_minute;
			if (t_second.Length == 1) t_second = "0" + t_second;

			String timestamp = t_hour + ":" + t_minute + ":" + t_second;

			textBox1.Text = textBox1.Text + timestamp + " - " + msg + "\r\n";
			textBox1.SelectionStart = textBox1.Text.Length - 1;
			textBox1.ScrollToCaret();
		}
		/// <summary>
		/// One timestamp covers the whole batch, and the text box is assigned once per batch rather
		/// than once per line.
		/// </summary>
		public void StatusMessageMultiple(List<String> msgs)
		{
			DateTime dt = DateTime.Now;
			String t_hour = "" + dt.Hour;
			String t_minute = "" + dt.Minute;
			String t_second = "" + dt.Second;

			if (t_hour.Length == 1) t_hour = "0" + t_hour;
			if (t_minute.Length == 1) t_minute = "0" + t_minute;
			if (t_second.Length == 1) t_second = "0" + t_second;

			String timestamp = t_hour + ":" + t_minute + ":" + t_second;

			String msg = textBox1.Text;

			foreach (String line in msgs)
			{
				msg = msg + timestamp + " - " + line + "\r\n";
			}

			textBox1.Text = msg;
			// Moving the caret to the last character before ScrollToCaret keeps the newest line in
			// view.
			textBox1.SelectionStart = textBox1.Text.Length - 1;
			textBox1.ScrollToCaret();
		}
	}
}
