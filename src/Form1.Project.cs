/*
 * Routes requests from other editors to the matching editor panel and selects that panel's node in
 * the category tree. It saves, creates and loads projects, and refreshes the interface text for
 * the chosen language by walking the form's fields through reflection. It also exports and imports
 * single editors' data as standalone binary files. Creating a project reads a ROM, checks its
 * length and a four-byte pattern at offset 512, and writes a new project file that holds it.
 * Creating and loading then close the open windows, clear the editor panel and reset the menu
 * before OpenROM runs. The language refresh shares the refreshedComponents set between an entry
 * method, which clears it, and a recursive helper that fills it.
 */
using Ralrator.events;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using Ralrator.som;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Ralrator
{
    public partial class Form1 : MouseWheelFilterForm
    {
        /// <summary>
        /// Asks the map piece editor to display the map, then selects mapPiecesNode. The true
        /// argument to Nodes.Find searches every level of the tree, not only the root nodes. The
        /// selection changes only when exactly one node has that key, so a missing or repeated key
        /// leaves the current selection as it is. The other Show methods below follow the same
        /// pattern with their own editor and node key.
        /// </summary>
        public void ShowBackgroundMap(int mapNum, int tileSet16, int tileSet8, int paletteSet)
        {
            mapPieceEditor.ShowMap(mapNum, false, tileSet16, tileSet8, paletteSet);

            TreeNode[] nodes = categoriesTree.Nodes.Find("mapPiecesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Selects eventsNode, the same node as the two-argument overload further down.
        /// </summary>
        public void ShowEvent(int eventNum)
        {
            eventEditor.ShowEvent(eventNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("eventsNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Delegates to the weapon editor and then selects weaponNode.
        /// </summary>
        public void ShowWeapon(int weaponNum)
        {
            weaponEditor.ShowWeapon(weaponNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("weaponNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Delegates to the door editor and then selects doorsNode.
        /// </summary>
        public void ShowDoor(int doorNum)
        {
            doorEditor.ShowDoor(doorNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("doorsNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Passes a sub-number through to the event editor and otherwise behaves like the
        /// one-argument ShowEvent.
        /// </summary>
        public void ShowEvent(int eventNum, int eventSubNum)
        {
            eventEditor.ShowEvent(eventNum, eventSubNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("eventsNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Delegates to the collision editor and then selects collisionNode.
        /// </summary>
        public void ShowCollision(int colNum)
        {
            this.collisions.ShowCollision(colNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("collisionNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Uses the same 8x8Node as Show8x8Tile, so showing a whole tileset and showing a single
        /// tile land on the same tree entry.
        /// </summary>
        public void ShowTileset8(int tNum, int palSet)
        {
            this.tile8.ShowTileset(tNum, palSet);


            TreeNode[] nodes = categoriesTree.Nodes.Find("8x8Node", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Shares 16x16Node with ShowTile16. The 16x16 viewer also receives an 8x8 tileset number
        /// and a palette set.
        /// </summary>
        public void ShowTileset16(int tNum, int t8Num, int palSet)
        {
            this.tile16.ShowTileset(tNum, t8Num, palSet);


            TreeNode[] nodes = categoriesTree.Nodes.Find("16x16Node", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Forwards the bool fg unchanged to the 16x16 editor's ShowTile.
        /// </summary>
        public void ShowTile16(int tileNum, int t16Num, int t8Num, int palSet, bool fg)
        {
            this.tile16.ShowTile(tileNum, t16Num, t8Num, palSet, fg);


            TreeNode[] nodes = categoriesTree.Nodes.Find("16x16Node", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// This method and the two raw-tile methods after it all select rawTilesNode. They differ
        /// only in which rawtile display call they make and its arguments.
        /// </summary>
        public void ShowRawAnimatedTile(int tileNum, int paletteSet, int palette)
        {
            this.rawtile.ShowRawAnimatedTile(tileNum, paletteSet, palette);


            TreeNode[] nodes = categoriesTree.Nodes.Find("rawTilesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Passes upperHalf through to the raw tile editor. It is the only raw-tile variant with
        /// that extra flag.
        /// </summary>
        public void ShowRaw3BPPTile(int tileNum, int paletteSet, int palette, bool upperHalf)
        {
            this.rawtile.ShowRaw3BPPTile(tileNum, paletteSet, palette, upperHalf);


            TreeNode[] nodes = categoriesTree.Nodes.Find("rawTilesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Same as ShowRaw3BPPTile but without the upperHalf argument.
        /// </summary>
        public void ShowRaw4BPPTile(int tileNum, int paletteSet, int palette)
        {
            this.rawtile.ShowRaw4BPPTile(tileNum, paletteSet, palette);


            TreeNode[] nodes = categoriesTree.Nodes.Find("rawTilesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Passes a tileset number as well as a tile number, two palette numbers, and the same
        /// 8x8Node selection as ShowTileset8.
        /// </summary>
        public void Show8x8Tile(int tilesetNum, int tNum, int palSet, int palNum)
        {
            this.tile8.ShowTile(tilesetNum, tNum, palSet, palNum);


            TreeNode[] nodes = categoriesTree.Nodes.Find("8x8Node", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Delegates to the landable editor and then selects landableNode.
        /// </summary>
        public void ShowLandable(int tileNum)
        {
            landableEditor.ShowTile(tileNum);


            TreeNode[] nodes = categoriesTree.Nodes.Find("landableNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Delegates to the display settings editor and then selects displaySettingsNode.
        /// </summary>
        public void showDisplaySettings(int dispNum)
        {
            this.displaySettingsEditor.showDisplaySettings(dispNum);

            TreeNode[] nodes = categoriesTree.Nodes.Find("displaySettingsNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }
        /// <summary>
        /// Shares tilesetPalettesNode with showTilesetPalette, which additionally picks one palette
        /// within the set.
        /// </summary>
        public void showPaletteSet(int palSet)
        {
            this.tilesetpal.showPaletteSet(palSet);

            TreeNode[] nodes = categoriesTree.Nodes.Find("tilesetPalettesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }

        }
        /// <summary>
        /// Passes a palette number within the set to the tileset palette editor and then selects
        /// tilesetPalettesNode.
        /// </summary>
        public void showTilesetPalette(int palSet, int palNum)
        {
            this.tilesetpal.showTilesetPalette(palSet, palNum);


            TreeNode[] nodes = categoriesTree.Nodes.Find("tilesetPalettesNode", true);
            if (nodes != null && nodes.Length == 1)
            {
                categoriesTree.SelectedNode = nodes[0];
            }
        }

        /// <summary>
        /// Static access goes through the form's static instance field, which must already be set.
        /// The returned array is the editor's own field, so changes to its elements are seen by the
        /// map editor.
        /// </summary>
        public static Map[] getAllMaps()
        {
            return instance.mapEditor.allmaps;
        }

        /// <summary>
        /// Returns the door editor's list object itself, so adding or removing doors through it
        /// changes the editor's list.
        /// </summary>
        public static List<Door> getAllDoors()
        {
            return instance.doorEditor.allDoors;
        }

        /// <summary>
        /// Static like the other getters above and depends on instance being set. It returns
        /// whatever the event editor's getEvents returns.
        /// </summary>
        public static List<Events> getAllEvents()
        {
            return instance.eventEditor.getEvents();
        }

        private void saveFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Delegates to the character stats editor's SaveStats.
        /// </summary>
        private void saveStatsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.charstats.SaveStats();
        }

        /// <summary>
        /// The first argument is 1 for the semitone items and 12 for the octave items. This handler
        /// passes false as the second argument, while toolStripMenuItem18 passes true with the same
        /// amount.
        /// </summary>
        private void allNotesUpOneSemitoneToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            this.musicEditor.AllUpSemitone(1, false);
        }

        private void toolStripMenuItem18_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllUpSemitone(1, true);
        }

        /// <summary>
        /// Like allNotesUpOneOctave below, with the second argument set to true.
        /// </summary>
        private void toolStripMenuItem19_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllUpSemitone(12, true);
        }

        private void allNotesUpOneOctaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllUpSemitone(12, false);
        }

        /// <summary>
        /// Mirror of the upward handlers: the amounts are 1 or 12, and each amount has one false
        /// and one true variant.
        /// </summary>
        private void allNotesDownOneSemitoneToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            this.musicEditor.AllDownSemitone(1, false);

        }

        /// <summary>
        /// Passes 1 and true to AllDownSemitone.
        /// </summary>
        private void toolStripMenuItem20_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllDownSemitone(1, true);
        }

        /// <summary>
        /// Passes 12 and true to AllDownSemitone.
        /// </summary>
        private void toolStripMenuItem21_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllDownSemitone(12, true);
        }

        private void allNotesDownOneOctaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.musicEditor.AllDownSemitone(12, false);
        }

        private void clearEntireChannelToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets other components draw sprites into a raw byte buffer without holding a reference to
        /// the sprite editor. It returns the sprite editor's result unchanged.
        /// </summary>
        public bool drawNpcOrEnemy(DirectionEnum direction, byte[] buffer, int bufferwidth, int bufferheight, int charNum, int xDraw, int yDraw)
        {
            return spriteEditor.drawNpcOrEnemy(direction, buffer, bufferwidth, bufferheight, charNum, xDraw, yDraw);
        }

        /// <summary>
        /// Delegates to the event editor's saveEvents.
        /// </summary>
        private void saveEventsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            eventEditor.saveEvents();
        }

        /// <summary>
        /// Each editor copies its data into currentProject in this fixed order, and only the final
        /// write puts the project on disk. One try block covers every step. An exception from any
        /// editor skips all later steps, including the write. It is only logged, with no status
        /// message shown to the user.
        /// </summary>
        public void SaveProject()
        {
            try
            {
                LoggingServer.logDebug("Saving music (if modified) to project", "general");
                this.musicEditor.SaveMusicToProject(currentProject);

                LoggingServer.logDebug("Saving events (if modified) to project", "general");
                this.eventEditor.SaveEventsToProject(currentProject);

                LoggingServer.logDebug("Saving world map (if modified) to project", "general");
                this.worldMapEditor.SaveWorldMapToProject(currentProject);

                LoggingServer.logDebug("Saving samples (if modified) to project", "general");
                this.sampleEditor.SaveSamplesToProject(currentProject);

                LoggingServer.logDebug("Saving map pieces (if modified) to project", "general");
                this.mapPieceEditor.SaveMapPiecesToProject(currentProject);

                LoggingServer.logDebug("Saving composite maps (if modified) to project", "general");
                this.mapEditor.SaveMapsToProject(currentProject);

                LoggingServer.logDebug("Saving tileset8s (if modified) to project", "general");
                this.tile8.SaveTilesetsToProject(currentProject);

                LoggingServer.logDebug("Saving tileset16s (if modified) to project", "general");
                this.tile16.SaveTilesetsToProject(currentProject);

                LoggingServer.logDebug("Saving menu/font (if modified) to project", "general");
                this.menufont.SaveMenuFontToProject(currentProject);

                LoggingServer.logDebug("Saving BG tiles (if modified) to project", "general");
                this.rawtile.SaveTilesToProject(currentProject);

                LoggingServer.logDebug("Saving tileset palettes (if modified) to project", "general");
                this.tilesetpal.SavePalettesToProject(currentProject);

                LoggingServer.logDebug("Saving doors (if modified) to project", "general");
                this.doorEditor.SaveDoorsToProject(currentProject);

                LoggingServer.logDebug("Saving display settings (if modified) to project", "general");
                this.displaySettingsEditor.SaveSettingsToProject(currentProject);

                LoggingServer.logDebug("Saving misc settings (if modified) to project", "general");
                this.miscSettingsEditor.SaveToProject(currentProject);

                LoggingServer.logDebug("Saving character stats (if modified) to project", "general");
                this.charstats.SaveToProject(currentProject);

                LoggingServer.logDebug("Saving title screen (if modified) to project", "general");
                this.title.SaveToProject(currentProject);

                LoggingServer.logDebug("Saving armor (if modified) to project", "general");
                // Armor and weapons are saved through a new loader object wrapping their editor,
                // created on every save, rather than through a method on the editor itself.
                SomArmorLoader armorLoader = new SomArmorLoader(this.armorEditor);
                armorLoader.SaveArmorToProject(currentProject);

                LoggingServer.logDebug("Saving weapons (if modified) to project", "general");
                SomWeaponLoader weaponLoader = new SomWeaponLoader(this.weaponEditor);
                weaponLoader.SaveToProject(currentProject);

                // This is the only write in this overload, so if it is reached, every editor's
                // changes go to disk in one pass.
                currentProject.write();
            }
            catch (Exception e)
            {
                // Concatenating with an empty string calls the exception's ToString, so the log
                // receives the type, message and stack trace.
                LoggingServer.log("" + e);
            }
        }

        /// <summary>
        /// Unlike the parameterless overload, only the music editor copies its data into the
        /// project before the write. The target is the given filename, and exceptions are not
        /// caught here.
        /// </summary>
        public void SaveProject(String filename)
        {
            this.musicEditor.SaveMusicToProject(currentProject);
            currentProject.write(filename);
        }

        /// <summary>
        /// Delegates to the map piece editor's SaveMaps.
        /// </summary>
        private void saveMapPiecesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mapPieceEditor.SaveMaps();
        }

        /// <summary>
        /// Opens a ROM, checks it, asks where to save a new project, and then replaces the current
        /// project with it. Every failed check returns before the save dialog appears, so rom is
        /// never null when the project is built. Cancelling either dialog returns without changing
        /// currentProject.
        /// </summary>
        private void newProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Pick Rom to import
            OpenFileDialog pickRom = new OpenFileDialog();
            pickRom.Title = TRANSLATION.getMessage("windowTitle.romImport");
            pickRom.Multiselect = false;

            DialogResult res = pickRom.ShowDialog();

            // Remains null until the whole file has been read.
            RomContainedFile rom = null;


            if (res == DialogResult.OK)
            {
                // romname is assigned before any check, so it keeps the picked path even when the
                // ROM is later rejected.
                romname = pickRom.FileName;

                if (File.Exists(romname))
                {
                    FileStream filestream;
                    // Only opening the stream is guarded here. A failure shows a file-access
                    // status message and abandons the whole command.
                    try
                    {
                        filestream = new FileStream(romname, FileMode.Open, FileAccess.Read);
                    }
                    catch (Exception)
                    {
                        StatusMessage(TRANSLATION.getMessage("statusMessage.error.fileAccess", new string[] { romname }));
                        return;
                    }
                    // The length comes from the file system and is cast to int before the size
                    // check below.
                    var info = new FileInfo(romname);
                    int length = (int)info.Length;

                    // Files longer than 4194816 bytes are rejected with the same not-SoM message
                    // used for a failed signature check.
                    if (length <= 4194816)
                    {
                        BinaryReader binReader = new BinaryReader(filestream);
                        // The whole file is read into memory and wrapped under the fixed name
                        // rom.smc, whatever the picked file was called.
                        byte[] buffer = binReader.ReadBytes(length);
                        rom = new RomContainedFile("rom.smc", buffer);

                        // If readRomRegionAndStuff returns false, the stream is closed and the
                        // command ends without a status message from this method.
                        if (!rom.readRomRegionAndStuff())
                        {
                            filestream.Close();
                            return;
                        }
                        //Is it an SoM rom?
                        byte[] jmpBuffer = new byte[4];
                        // The pattern is compared against four bytes read from offset 512 of the
                        // in-memory copy. Seek and Read act on rom, not on filestream, which is
                        // why the stream can be closed right after.
                        byte[] jmpCheck = { 0x4c, 0x80, 0x00, 0x4c };
                        rom.Seek(512);
                        rom.Read(jmpBuffer, 0, 4);
                        filestream.Close();
                        bool isSomRom = true;
                        // The loop checks all four bytes without stopping early. Any single
                        // mismatch clears the flag; for example, a difference only at index 3
                        // still makes isSomRom false.
                        for (int i = 0; i < 4; i++)
                        {
                            if (jmpBuffer[i] != jmpCheck[i])
                            {
                                isSomRom = false;
                            }
                        }
                        if (!isSomRom)
                        {
                            StatusMessage(TRANSLATION.getMessage("statusMessage.error.notSom", new string[] { romname }));
                            return;
                        }
                    }
                    else
                    {
                        filestream.Close();
                        StatusMessage(TRANSLATION.getMessage("statusMessage.error.notSom", new string[] { romname }));
                        return;
                    }
                }
                else
                {
                    //error
                    StatusMessage(TRANSLATION.getMessage("statusMessage.error.fileDoesNotExist", new string[] { romname }));
                    return;
                }


            }
            else
            {
                return;
            }


            //Create project file
            SaveFileDialog createProj = new SaveFileDialog();
            createProj.Title = TRANSLATION.getMessage("windowTitle.projectCreate");
            // The extension pattern is passed as an argument into the translated filter text.
            createProj.Filter = TRANSLATION.getMessage("fileFilter.projectFilename", new string[] { "(*.som)|*.som" });
            DialogResult res2 = createProj.ShowDialog();

            if (res2 == DialogResult.OK)
            {
                try
                {
                    String projectFile = createProj.FileName;
                    // The new project file holds the ROM that was read and is written to disk
                    // before it becomes currentProject. A failure in the constructor, addFile or
                    // write leaves the previous project current.
                    ProjectFile newProject = new ProjectFile(projectFile);
                    newProject.addFile(rom);
                    newProject.write();
                    currentProject = newProject;
                    currentRom = rom;


                    // Clears the tree selection before the panel and windows are torn down.
                    categoriesTree.SelectedNode = null;

                    // The forms are copied into a separate list before any is closed, so the
                    // dictionary is not being enumerated while Close runs. If a close handler
                    // removes its own entry, enumerating the dictionary directly would throw.
                    List<Form> openOtherWindows = new List<Form>();
                    foreach (String name in otherWindows.Keys)
                    {
                        openOtherWindows.Add(otherWindows[name]);
                    }
                    foreach (Form f in openOtherWindows)
                    {
                        f.Close();
                    }

                    // Removes whatever editor controls panel2 was showing.
                    panel2.Controls.Clear();

                    // Resets the menu strip to the File, Help and language items before OpenROM
                    // runs.
                    menuStrip1.Items.Clear();
                    menuStrip1.Items.Add(this.fileToolStripMenuItem);
                    menuStrip1.Items.Add(this.helpToolStripMenuItem);
                    menuStrip1.Items.Add(this.languageMenuItemBase);

                    // Only a true result enables the tree, updates the title and adds the project
                    // to the recent files. On false, the project has already been written and made
                    // current, but the tree's enabled state is left as it was.
                    if (OpenROM() == true)
                    {
                        categoriesTree.Enabled = true;
                        StatusMessage(TRANSLATION.getMessage("statusMessage.romLoaded", new string[] { romname }));
                        refreshWindowTitle();
                        AddRecentFile(currentProject.sourceFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building, writing or opening the project is shown as its
                    // full text in the status bar.
                    StatusMessage(ex.ToString());
                }
            }
        }

        private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SaveProject();
        }

        /// <summary>
        /// Logs the chosen path and hands the work to loadProjectFile.
        /// </summary>
        private void openProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadProj = new OpenFileDialog();
            loadProj.Title = TRANSLATION.getMessage("windowTitle.projectLoad");
            loadProj.Filter = TRANSLATION.getMessage("fileFilter.projectFilename", new string[] { "(*.som)|*.som" });

            DialogResult res = loadProj.ShowDialog();

            if (res == DialogResult.OK)
            {
                String filename = loadProj.FileName;
                LoggingServer.log("Loading project " + filename);
                loadProjectFile(filename);

            }
        }

        /// <summary>
        /// Loads a project from disk and performs the same teardown and OpenROM sequence as project
        /// creation. If load returns false, the method returns before touching currentProject,
        /// currentRom or any window.
        /// </summary>
        private void loadProjectFile(String filename)
        {
            //load project

            try
            {
                LoggingServer.log(TRANSLATION.getMessage("statusMessage.projectLoading", new string[] { filename }));
                ProjectFile projfile = new ProjectFile(filename);
                if (!projfile.load())
                {
                    //failed to get romstream, or it wasn't an SoM rom.
                    return;
                }
                // currentProject and currentRom are set before OpenROM, so they already point at
                // the new project even if OpenROM later returns false.
                currentProject = projfile;
                currentRom = projfile.getRom();
                // Here romname comes from the ROM stored inside the project, not from a file
                // dialog.
                romname = currentRom.filename;

                panel2.Controls.Clear();

                categoriesTree.SelectedNode = null;

                // Same copy-then-close step as in project creation, for the same reason.
                List<Form> openOtherWindows = new List<Form>();
                foreach (String name in otherWindows.Keys)
                {
                    openOtherWindows.Add(otherWindows[name]);
                }
                foreach (Form f in openOtherWindows)
                {
                    f.Close();
                }

                menuStrip1.Items.Clear();
                menuStrip1.Items.Add(this.fileToolStripMenuItem);
                menuStrip1.Items.Add(this.helpToolStripMenuItem);
                menuStrip1.Items.Add(this.languageMenuItemBase);

                // On success this path logs the loaded message instead of showing it through
                // StatusMessage as project creation does.
                if (OpenROM() == true)
                {
                    categoriesTree.Enabled = true;
                    LoggingServer.log(TRANSLATION.getMessage("statusMessage.projectLoaded", new string[] { filename }));
                    refreshWindowTitle();
                    AddRecentFile(currentProject.sourceFileName);
                }
            }
            catch (Exception ex)
            {
                StatusMessage(ex.ToString());
            }
        }


        /// <summary>
        /// Stores the choice under the language key, which refreshLanguageStrings then reads back.
        /// The French and German handlers below work the same way.
        /// </summary>
        private void englishLanguageMenuItem_Click(object sender, EventArgs e)
        {
            CONFIG.setConfigProperty("language", "english");
            refreshLanguageStrings();
        }

        private void frenchLanguageMenuItem_Click(object sender, EventArgs e)
        {
            CONFIG.setConfigProperty("language", "french");
            refreshLanguageStrings();
        }
        private void germanLanguageMenuItem_Click(object sender, EventArgs e)
        {
            CONFIG.setConfigProperty("language", "german");
            refreshLanguageStrings();
        }

        /// <summary>
        /// Uses the translated no-project text in parentheses when currentProject is null;
        /// otherwise it uses the project's source path. Either value fills the main title template.
        /// </summary>
        private void refreshWindowTitle()
        {
            String projFile = "(" + TRANSLATION.getMessage("noProjectLoaded") + ")";
            if (currentProject != null)
            {
                projFile = currentProject.sourceFileName;
            }
            this.Text = TRANSLATION.getMessage("windowTitle.main", new string[] { projFile });
        }

        /// <summary>
        /// The language is read back from the config rather than passed in. setLanguage runs first
        /// so every later lookup in this pass uses the new language. An unrecognised value leaves
        /// the menu icon unchanged but still refreshes the text.
        /// </summary>
        private void refreshLanguageStrings()
        {
            String language = CONFIG.getStringProperty("language");
            TRANSLATION.setLanguage(language);
            switch (language)
            {
                case "english":
                    this.languageMenuItemBase.Image = this.englishLanguageMenuItem.Image;
                    break;
                case "french":
                    this.languageMenuItemBase.Image = this.frenchLanguageMenuItem.Image;
                    break;
                case "german":
                    this.languageMenuItemBase.Image = this.germanLanguageMenuItem.Image;
                    break;

            }
            this.refreshWindowTitle();
            // The set survives between calls. Without clearing it, every control visited in an
            // earlier pass would be skipped and keep its old text.
            this.refreshedComponents.Clear();
            // Starts the walk at the form itself with an empty prefix, so the form's own fields
            // get keys made only of the field name.
            this.refreshLanguageStrings(this, "");
        }

        /// <summary>
        /// Finds the non-public instance fields of c's runtime type and builds translation keys
        /// from the chain of field names. For example, a label field label1 on the form gives
        /// label1.text. A field label2 inside a form field named mapEditor gives
        /// mapEditor.label2.text.
        /// </summary>
        private void refreshLanguageStrings(Object c, String namePrefix)
        {
            if (c == null)
            {
                return;
            }
            // c is added before its fields are scanned, so a reference back to an object already
            // being processed cannot cause endless recursion.
            this.refreshedComponents.Add(c);
            Type ctype = c.GetType();
            FieldInfo[] fields = ctype.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

            // One try block covers the whole loop. The first exception stops the remaining fields
            // of this object and shows a status message. Each nested call has its own try, so a
            // failure inside a child does not stop the parent's loop.
            try
            {
                foreach (FieldInfo f in fields)
                {
                    //Set text
                    if (typeof(ToolStripMenuItem).IsAssignableFrom(f.FieldType)
                        || typeof(Label).IsAssignableFrom(f.FieldType)
                        || typeof(CheckBox).IsAssignableFrom(f.FieldType)
                        || typeof(GroupBox).IsAssignableFrom(f.FieldType)
                        || typeof(RadioButton).IsAssignableFrom(f.FieldType)
                        || typeof(Button).IsAssignableFrom(f.FieldType)
                        )
                    {
                        Object o = f.GetValue(c);
                        if (o != null)
                        {
                            // Text-bearing types are matched first. Because the branches are
                            // else-if, a field matched here is never searched for child controls.
                            TRANSLATION.setComponentText(o, namePrefix + f.Name + ".text");
                        }
                    }
                    else if (typeof(ComboBox).IsAssignableFrom(f.FieldType))
                    {
                        //Special handling for comboboxes
                        ComboBox combo = (ComboBox)f.GetValue(c);
                        // Only DropDownList combo boxes are translated. Each string item is looked
                        // up by index, so item 2 of a field modeCombo uses the key
                        // modeCombo.item2.
                        if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                        {
                            for (int i = 0; i < combo.Items.Count; i++)
                            {
                                Object o = combo.Items[i];
                                if (o is String)
                                {
                                    String setting = TRANSLATION.getMessage(namePrefix + f.Name + ".item" + i);
                                    // The lookup result is compared with this marker before use;
                                    // when it matches, the item keeps its current text.
                                    if (setting != "<<NULL>>")
                                    {
                                        combo.Items[i] = setting;
                                    }
                                }
                            }
                        }
                    }
                    else if (typeof(TabControl).IsAssignableFrom(f.FieldType))
                    {
                        //Special handling for tab pages
                        TabControl tabs = (TabControl)f.GetValue(c);
                        // Tab pages use the same index-based key scheme as combo box items, with
                        // the page index in place of the item index.
                        for (int i = 0; i < tabs.TabPages.Count; i++)
                        {
                            TabPage page = tabs.TabPages[i];
                            String setting = TRANSLATION.getMessage(namePrefix + f.Name + ".item" + i);
                            if (setting != "<<NULL>>")
                            {
                                page.Text = setting;
                            }
                        }
                    }
                    else if (typeof(TreeView).IsAssignableFrom(f.FieldType))
                    {
                        //refresh options lists
                        TreeView tree = (TreeView)f.GetValue(c);
                        TreeNodeCollection tnc = tree.Nodes;
                        for (int i = 0; i < tnc.Count; i++)
                        {
                            TreeNode node = tnc[i];
                            // Here the field name comes before the prefix, unlike the other keys.
                            // For categoriesTree on the form, this gives categoriesTree. as the
                            // prefix, and its mapPiecesNode looks up
                            // categoriesTree.mapPiecesNode.text.
                            this.setNodeText(node, f.Name + "." + namePrefix);
                        }
                    }
                    //Look inside components
                    else if (typeof(Control).IsAssignableFrom(f.FieldType))
                    {
                        // Any other control field is searched recursively with its field name
                        // added to the prefix, unless this pass has already visited it.
                        Object o = f.GetValue(c);
                        Control control = (Control)o;
                        if (!this.refreshedComponents.Contains(control))
                        {
                            refreshLanguageStrings(o, namePrefix + f.Name + ".");
                        }

                    }
                }
            }
            catch (Exception e)
            {
                StatusMessage("" + e);
            }
        }

        /// <summary>
        /// Translates a node and then its children recursively, adding each parent's name to the
        /// prefix. A child node named c under node p therefore uses the key prefix + p.c.text.
        /// </summary>
        private void setNodeText(TreeNode node, String prefix)
        {
            TRANSLATION.setComponentText(node, prefix + node.Name + ".text");
            TreeNodeCollection tnc = node.Nodes;
            for (int i = 0; i < tnc.Count; i++)
            {
                TreeNode newnode = tnc[i];
                this.setNodeText(newnode, prefix + node.Name + ".");
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void importFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Exports the map pieces to an .s_p file. FileMode.Create overwrites an existing file, and
        /// closing the writer also closes the file stream.
        /// </summary>
        private void sOMEditPieceFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Map Piece File (*.s_p)|*.s_p";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.mapPieceEditor.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }

        /// <summary>
        /// Counterpart of the map piece export: it reads an .s_p file into the map piece editor.
        /// Closing the reader also closes the stream.
        /// </summary>
        private void sOMEditPieceFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadDlg = new OpenFileDialog();
            loadDlg.Filter = "Map Piece File (*.s_p)|*.s_p";
            DialogResult res = loadDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = loadDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Open, FileAccess.Read);
                if (fstream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(fstream);
                    this.mapPieceEditor.ReadFromFile(reader);
                    reader.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }

            }
        }

        /// <summary>
        /// Exports events to an .s_e file, in the same way as the map piece export.
        /// </summary>
        private void sOMEditEventFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Event File (*.s_e)|*.s_e";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.eventEditor.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }

        /// <summary>
        /// Reads an .s_e file into the event editor through its ReadFromFile.
        /// </summary>
        private void sOMEditEventFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadDlg = new OpenFileDialog();
            loadDlg.Filter = "Event File (*.s_e)|*.s_e";
            DialogResult res = loadDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = loadDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Open, FileAccess.Read);
                if (fstream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(fstream);
                    this.eventEditor.ReadFromFile(reader);
                    reader.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }

            }
        }

        /// <summary>
        /// Hands TrueType font import entirely to the menu font editor.
        /// </summary>
        private void tTFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.menufont.ImportTTF();
        }

        /// <summary>
        /// Writes the font as .properties, the same extension the font import handler in the other
        /// partial file reads with ReadFromFileNew.
        /// </summary>
        private void sOMEditFontFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Font File (*.properties)|*.properties";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.menufont.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }

        /// <summary>
        /// The .s_f extension goes through ReadFromFileOld, a different reader from the one used
        /// for .properties font files.
        /// </summary>
        private void somToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadDlg = new OpenFileDialog();
            loadDlg.Filter = "Font File (*.s_f)|*.s_f";
            DialogResult res = loadDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = loadDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Open, FileAccess.Read);
                if (fstream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(fstream);
                    this.menufont.ReadFromFileOld(reader);
                    reader.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }

            }
        }

        /// <summary>
        /// Exports the full maps to an .sfm file through the map editor's WriteToFile.
        /// </summary>
        private void sOMEditMapFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Fullmap File (*.sfm)|*.sfm";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.mapEditor.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }

        /// <summary>
        /// Reads an .sfm file into the map editor.
        /// </summary>
        private void sOMEditMapFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadDlg = new OpenFileDialog();
            loadDlg.Filter = "Fullmap File (*.sfm)|*.sfm";
            DialogResult res = loadDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = loadDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Open, FileAccess.Read);
                if (fstream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(fstream);
                    this.mapEditor.ReadFromFile(reader);
                    reader.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }

            }
        }

        /// <summary>
        /// Exports the 8x8 tilesets to an .s_8 file.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Tileset8 File (*.s_8)|*.s_8";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.tile8.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }

        /// <summary>
        /// Reads an .s_8 file into the 8x8 tileset editor.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadDlg = new OpenFileDialog();
            loadDlg.Filter = "Tileset8 File (*.s_8)|*.s_8";
            DialogResult res = loadDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = loadDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Open, FileAccess.Read);
                if (fstream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(fstream);
                    this.tile8.ReadFromFile(reader);
                    reader.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }

            }
        }

        /// <summary>
        /// Exports the 16x16 tilesets to an .s16 file through the same create, write and close
        /// sequence as the other export handlers.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Tileset16 File (*.s16)|*.s16";
            DialogResult res = saveDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                String name = saveDlg.FileName;
                FileStream fstream = new FileStream(name, FileMode.Create);
                if (fstream.CanWrite)
                {
                    BinaryWriter writer = new BinaryWriter(fstream);
                    this.tile16.WriteToFile(writer);
                    writer.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }

            }
        }
    }
}
