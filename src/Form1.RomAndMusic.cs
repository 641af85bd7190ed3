/*
 * Loads a ROM image picked by the user, checks it, and fills every editor of the form from it; the
 * same partial class also holds the menu handlers for music, sample and wave files, channel
 * muting, music-view overlays, colour themes and map navigation. The open handler checks the file
 * size to set headersize, compares four signature bytes right after any header, and can pad a
 * small image out to full size. It then builds currentRom and currentProject and calls OpenROM.
 * OpenROM needs both and runs the loaders in a fixed sequence. The shared state across these
 * methods is romname, headersize, currentRom, currentProject and RomWrite, and saving songs later
 * writes through RomWrite into the in-memory ROM bytes.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace Ralrator
{
    public partial class Form1 : MouseWheelFilterForm
    {
        /// <summary>
        /// Fills the editors from currentRom and currentProject, so the open handler must set both
        /// before calling. It returns false only on the unknown-region path and true once every
        /// loader below has run. RomWrite wraps currentRom.data in a MemoryStream built over that
        /// existing array. Writes through it change the array in place and cannot grow it past the
        /// ROM's length.
        /// </summary>
        public bool OpenROM()
        {
            RomWrite = new BinaryWriter(new MemoryStream(currentRom.data));
            // If the audio library fails to start, loading does not stop: any exception just
            // clears FSOUND_AVAILABLE, logs a note, and the load goes on.
            try
            {
                LoggingServer.logDebug("Initializing FMOD", "general");
                SNESSample.FSOUND_Init(44100, 64, 2);
            }
            catch (Exception)
            {
                FSOUND_AVAILABLE = false;
                LoggingServer.log("Note: FMOD.DLL not found or invalid.  Audio playback will not be available.");
            }
            // The output mode is only chosen after a successful init, because calling into the
            // library after a failed init would throw again.
            if (FSOUND_AVAILABLE)
            {
                SNESSample.FSOUND_SetOutput((int)SNESSample.FSOUND_OUTPUT.DSOUND);
            }
            else
            {
                // When audio is unavailable, an UNKNOWN region ends the load here with false,
                // before any editor has been touched.
                if (RegionSettings.LOADED_REGION == RegionSettings.RegionEnum.UNKNOWN)
                {
                    LoggingServer.log("Unknown region detected.  Bad ROM?");
                    return false;
                }
            }

            LoggingServer.logDebug("Loading stuff", "general");
            // The two built-in patch files are read before the offsets and any editor data.
            LoadMopsPatches();

            LoggingServer.logDebug("Loading names of things", "general");
            // Offsets are loaded before the sample, music and other editors, which follow in the
            // order written.
            GlobalOffsetsAndStuff.LoadOffsets();

            LoggingServer.logDebug("Loading SPC Samples", "general");
            sampleEditor.LoadSamples(currentProject);

            LoggingServer.logDebug("Loading Music", "general");
            musicEditor.LoadMusic(currentProject);

            LoggingServer.logDebug("Loading Sound Effects", "general");
            soundEffectEditor.LoadEffects(currentProject);

            LoggingServer.logDebug("Loading Events", "general");
            eventEditor.LoadEvents(currentProject);

            LoggingServer.logDebug("Loading Tilesets", "general");
            tileManager.LoadTilesets(currentProject);
            
            LoggingServer.logDebug("Loading Sprites", "general");
            spriteEditor.LoadCharacters(currentProject);

            LoggingServer.logDebug("Loading Collisions", "general");
            // Collision data and the tree graphic are read from currentRom directly, while the
            // other loaders take the project.
            collisionLoader.LoadCollision(currentRom);

            LoggingServer.logDebug("Loading Display Settings", "general");
            displaySettingsEditor.loadDisplaySettings(currentProject);

            LoggingServer.logDebug("Loading Doors", "general");
            doorEditor.LoadDoors(currentProject);

            LoggingServer.logDebug("Loading Map Pieces", "general");
            mapPieceEditor.LoadMaps(currentProject);

            LoggingServer.logDebug("Loading Composite Maps", "general");
            mapEditor.LoadFullMaps(currentProject);

            LoggingServer.logDebug("Loading World Map", "general");
            worldMapEditor.LoadWorldMap(currentProject);

            LoggingServer.logDebug("Loading Title Screen", "general");
            title.LoadTitleScreen(currentProject);

            LoggingServer.logDebug("Loading Tree Graphic", "general");
            title.LoadTreeGraphic(currentRom);

            LoggingServer.logDebug("Initializing tileset stuff", "general");
            // These four tile views are set up only after the tileset, sprite and map loaders
            // above have run.
            tilesetpal.init();
            tile16.init();
            tile8.init();
            rawtile.init();

            LoggingServer.logDebug("Initializing world map tiles", "general");
            worldMapTileEditor.DrawTiles();

            LoggingServer.logDebug("Initializing more stuff", "general");
            // The hex view reads from the ROM once all the structured editors are loaded.
            hex.LoadFromRom();

            LoggingServer.logDebug("Loading misc settings", "general");
            miscSettingsEditor.loadMiscSettings(currentProject);

            LoggingServer.logDebug("Loading Font", "general");
            menufont.LoadFont(currentProject);

            LoggingServer.logDebug("Loading Menus", "general");
            menufont.LoadMenus(currentProject);

            LoggingServer.logDebug("Loading Character Stats", "general");
            charstats.loadStats(currentProject);

            LoggingServer.logDebug("Loading Enemy Stats", "general");
            // Enemy stats are loaded with no project argument, unlike the loaders around it.
            enemystats.LoadEnemies();

            LoggingServer.logDebug("Loading Armor", "general");
            // Each loader object is built around its editor and used once. Right after loading,
            // ShowArmor(0) displays the first entry, and spells and weapons below follow the same
            // pattern.
            som.SomArmorLoader armorLoader = new som.SomArmorLoader(armorEditor);
            armorLoader.LoadArmor(currentProject);
            armorEditor.ShowArmor(0);

            LoggingServer.logDebug("Loading Spells", "general");
            som.SomSpellLoader spellLoader = new som.SomSpellLoader(spellEditor);
            spellLoader.LoadSpells(currentProject);
            spellEditor.ShowSpell(0);

            LoggingServer.logDebug("Loading Weapons", "general");
            som.SomWeaponLoader weaponLoader = new som.SomWeaponLoader(weaponEditor);
            weaponLoader.LoadWeapons(currentProject);
            weaponEditor.ShowWeapon(0);

            LoggingServer.logDebug("Initializing Menu/Font Editor", "general");
            // The ring menu tile and palette are drawn last, after the font and menus loaded
            // above.
            menufont.DrawRingMenuTile();
            menufont.SetPalette();

            return true;
        }

        /// <summary>
        /// Turns an offset counted from the start of ROM data into a file offset by adding the
        /// copier header length. For example, raw 0x100 with a 512-byte header gives 0x300; with no
        /// header it stays 0x100.
        /// </summary>
        private int OffsetConvert(int rawoffset)
        {
            return rawoffset + headersize;
        }


        /// <summary>
        /// Validates the chosen file in four steps: it must exist, open for reading, have one of
        /// three sizes, and begin with the expected four bytes. Only then does it expand, load and
        /// call OpenROM. Each failure shows a status message and returns before currentRom or
        /// currentProject is replaced.
        /// </summary>
        private void openROMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Multiselect = false;
            DialogResult opendialogresult = opendialog.ShowDialog();
            // Set only for the 16-megabit headered size when the user agrees; the expansion itself
            // waits until the signature has passed.
            bool shouldExpand = false;
            if (opendialogresult == DialogResult.OK)
            {
                romname = opendialog.FileName;
                // A missing file skips straight to the "does not exist" message in the else
                // branch.
                if (File.Exists(romname))
                {
                    FileStream fsb;
                    // If the file cannot be opened for reading, nothing else happens.
                    try
                    {
                        fsb = new FileStream(romname, FileMode.Open, FileAccess.Read);
                    }
                    catch (Exception)
                    {
                        StatusMessage("Error: Could not obtain access to the chosen file.");
                        return;
                    }
                    FileInfo fi = new FileInfo(romname);
                    // The size is cast to int, which holds all three accepted sizes.
                    int size = (int)fi.Length;
                    // 2097152 bytes is 16 megabits with no copier header, so ROM data starts at
                    // offset 0.
                    if (size == 2097152)
                    {
                        headersize = 0;
                    }
                    else if (size == 2097664)
                    {
                        // 2097664 is 2097152 plus a 512-byte header. Answering No closes the
                        // stream and rejects the file, so this size can only be loaded once it has
                        // been expanded.
                        headersize = 512;
                        //check if this is a smc image of a 16megabit bin.
                        DialogResult re = MessageBox.Show("You have selected a 16 Megabit SOM ROM.  " +
                            "For optimal modifiability of this file, it must be expanded to 32 Megabit.  " +
                            "Expand now?", "ROM Expansion",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        // A Yes only marks the file for expansion; the stream stays open for the
                        // signature check below.
                        if (re == DialogResult.Yes)
                        {
                            shouldExpand = true;
                        }
                        else
                        {
                            fsb.Close();
                            StatusMessage("Error: SOMEdit is only capable of editing 32 Megabit SOM ROM files.");
                            return;
                        }
                    }
                    else if (size == 4194816)
                    {
                        // 4194816 is 4194304 (32 megabits) plus a 512-byte header, and is accepted
                        // as is.
                        headersize = 512;
                    }
                    else
                    {
                        // Any other size is rejected, including a 32-megabit image with no header
                        // (4194304 bytes).
                        fsb.Close();
                        StatusMessage("Error: File size of rom did not match a known size.");
                        return;
                    }
                    //checking the first 4 bytes of the rom. size varies so i hafta do it this way.
                    byte[] testbytes = new byte[4];
                    // The four expected bytes at the start of ROM data are compared as a fixed
                    // table.
                    byte[] correctbytes = { 0x4C, 0x80, 0x00, 0x4C };
                    // Seeking past headersize makes the check read the first ROM bytes whether or
                    // not a header is present.
                    fsb.Seek(headersize, SeekOrigin.Begin);
                    fsb.Read(testbytes, 0, 4);
                    // The read stream is closed here so that expandRom can reopen the same file
                    // for appending.
                    fsb.Close();
                    bool good = true;
                    // Every byte is compared with no early exit; any single mismatch clears good.
                    for (int i = 0; i < 4; i++)
                    {
                        if (testbytes[i] != correctbytes[i])
                        {
                            good = false;
                        }
                    }
                    if (!good)
                    {
                        StatusMessage("Error: The chosen rom was not Secret of Mana or Seiken Densetsu 2.");
                        return;
                    }
                }
                else
                {
                    StatusMessage("Error: File does not exist.");
                    return;
                }
                // Expansion runs only after the signature has passed, so a wrong file is never
                // padded.
                if (shouldExpand)
                {
                    expandRom();
                }
                // The file is read after any expansion, so currentRom.data holds the full padded
                // image, including its header.
                currentRom = new ProjectFiles.RomContainedFile("rom.smc", File.ReadAllBytes(romname));
                // On a false result the handler returns without a message and without creating a
                // project.
                if (!currentRom.readRomRegionAndStuff())
                {
                    return;
                }
                // The project path is the ROM path with its extension swapped; for example,
                // game.smc becomes game.som beside it.
                currentProject = new ProjectFiles.ProjectFile(Path.ChangeExtension(romname, ".som"));
                currentProject.addFile(currentRom);
                // The category tree is enabled only when OpenROM reports success.
                bool success = OpenROM();
                if (success)
                {
                    categoriesTree.Enabled = true;
                    StatusMessage("Secret of Mana ROM successfully loaded.");
                }
            }
        }

        /// <summary>
        /// FileMode.Append opens the file at its end, so the zero bytes are added after the
        /// existing data. For a 2097664-byte file, 4194816 − 2097664 = 2097152 zero bytes are
        /// written, which brings it to the 32-megabit headered size that the open handler accepts.
        /// </summary>
        private void expandRom()
        {
            FileStream file = new FileStream(romname, FileMode.Append);
            file.Write(new byte[4194816 - file.Length], 0, (int)(4194816 - file.Length));
            file.Close();
        }

        /// <summary>
        /// Stops the music updater and update threads, the playback thread, the tile8 thread and
        /// the event editor in turn, then kills the current process. Nothing after Kill runs,
        /// including the base class closing logic.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            musicEditor.abortUpdater();
            musicEditor.abortUpdateThreads();
            musicPlayer.playthread.Abort();
            tile8.abortThread();
            eventEditor.abort();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Left empty, because the process has already been killed during closing.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e) { }

        private void saveROMToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void andDontMakeIPSPatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void Form1_Load(object sender, EventArgs e) { }

        private void aboutSecretOfManaEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox ab = new AboutBox();
            ab.Show();
        }

        /// <summary>
        /// Exports music to a .s_m file. FileMode.Create truncates any existing file, and closing
        /// the BinaryWriter also closes the FileStream under it.
        /// </summary>
        private void sOMEditMusicFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SaveFileDialog savedialog = new SaveFileDialog();
            savedialog.Filter = "Music File (*.s_m)|*.s_m";
            DialogResult saveresult = savedialog.ShowDialog();
            if (saveresult == DialogResult.OK)
            {
                string savepath = savedialog.FileName;
                FileStream fs = new FileStream(savepath, FileMode.Create);
                if (fs.CanWrite)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    musicEditor.WriteToMusicFile(bw);
                    bw.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Imports a .s_m file into the music editor. The stream is opened read-only, and closing
        /// the BinaryReader also closes the stream.
        /// </summary>
        private void sOMEditMusicFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Filter = "Music File (*.s_m)|*.s_m";
            DialogResult openresult = opendialog.ShowDialog();
            if (openresult == DialogResult.OK)
            {
                string openpath = opendialog.FileName;
                FileStream fs = new FileStream(openpath, FileMode.Open, FileAccess.Read);
                if (fs.CanRead)
                {
                    BinaryReader br = new BinaryReader(fs);
                    musicEditor.ReadFromMusicFile(br);
                    br.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }


        public byte[] encryptpassword(string pass)
        {
            char[] chars = pass.ToCharArray();
            byte[] encrypted = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                byte left2 = (byte)chars[i];
                left2 += 128;
                int rotated = left2;
                
                int shift = i % 4;
                rotated <<= shift;
                int pull = rotated;
                for (int j = 0; j < shift; j++)
                {
                    bool withCarry = Util.ByteShift(ref pull, true);
                    Util.ByteRotate(ref rotated, ref rotated, true, withCarry);
                }

            }
            return encrypted;
        }
        /// <summary>
        /// Compares two byte arrays: a length mismatch returns false first, then the first
        /// differing byte returns false. For example, {1,2} against {1,3} fails at index 1. Two
        /// empty arrays match, and a null argument throws on the Length access.
        /// </summary>
        public bool passmatches(byte[] p1, byte[] p2)
        {
            if (p1.Length != p2.Length)
            {
                return false;
            }
            for (int i = 0; i < p1.Length; i++)
            {
                if (p1[i] != p2[i])
                {
                    return false;
                }
            }
            return true;
        }


        private void setROMPasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Exports the sample editor's data as a .s_s file; it follows the same write pattern as
        /// the music export.
        /// </summary>
        private void sOMEditSampleFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog savedialog = new SaveFileDialog();
            savedialog.Filter = "Sample File (*.s_s)|*.s_s";
            DialogResult saveresult = savedialog.ShowDialog();
            if (saveresult == DialogResult.OK)
            {
                string savepath = savedialog.FileName;
                FileStream fs = new FileStream(savepath, FileMode.Create);
                if (fs.CanWrite)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    sampleEditor.WriteToSampleFile(bw);
                    bw.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Reads a .s_s file into the sample editor; it follows the same read pattern as the music
        /// import.
        /// </summary>
        private void sOMEditSampleFileToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Filter = "Sample File (*.s_s)|*.s_s";
            DialogResult openresult = opendialog.ShowDialog();
            if (openresult == DialogResult.OK)
            {
                string openpath = opendialog.FileName;
                FileStream fs = new FileStream(openpath, FileMode.Open, FileAccess.Read);
                if (fs.CanRead)
                {
                    BinaryReader br = new BinaryReader(fs);
                    sampleEditor.ReadFromSampleFile(br);
                    br.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Writes the sample editor's current data as a .wav through WriteWave.
        /// </summary>
        private void wAVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog savedialog = new SaveFileDialog();
            savedialog.Filter = "Wave File (*.wav)|*.wav";
            DialogResult saveresult = savedialog.ShowDialog();
            if (saveresult == DialogResult.OK)
            {
                string savepath = savedialog.FileName;
                FileStream fs = new FileStream(savepath, FileMode.Create);
                if (fs.CanWrite)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    sampleEditor.WriteWave(bw);
                    bw.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Reads a .wav through the sample editor's ReadWave.
        /// </summary>
        private void wAVToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Filter = "Wave File (*.wav)|*.wav";
            DialogResult openresult = opendialog.ShowDialog();
            if (openresult == DialogResult.OK)
            {
                string openpath = opendialog.FileName;
                FileStream fs = new FileStream(openpath, FileMode.Open, FileAccess.Read);
                if (fs.CanRead)
                {
                    BinaryReader br = new BinaryReader(fs);
                    sampleEditor.ReadWave(br);
                    br.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        private void saveCurrentSampleToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// toolStripMenuItem2 through toolStripMenuItem9 stand for music channels 0 through 7. Each
        /// click flips the check mark and passes the new state to the editor, so the menu and the
        /// channel stay in step.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            toolStripMenuItem2.Checked = !toolStripMenuItem2.Checked;
            musicEditor.SetChannelEnabled(0, toolStripMenuItem2.Checked);
        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            toolStripMenuItem3.Checked = !toolStripMenuItem3.Checked;
            musicEditor.SetChannelEnabled(1, toolStripMenuItem3.Checked);
        }

        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            toolStripMenuItem4.Checked = !toolStripMenuItem4.Checked;
            musicEditor.SetChannelEnabled(2, toolStripMenuItem4.Checked);
        }

        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            toolStripMenuItem5.Checked = !toolStripMenuItem5.Checked;
            musicEditor.SetChannelEnabled(3, toolStripMenuItem5.Checked);
        }

        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            toolStripMenuItem6.Checked = !toolStripMenuItem6.Checked;
            musicEditor.SetChannelEnabled(4, toolStripMenuItem6.Checked);
        }

        private void toolStripMenuItem7_Click(object sender, EventArgs e)
        {
            toolStripMenuItem7.Checked = !toolStripMenuItem7.Checked;
            musicEditor.SetChannelEnabled(5, toolStripMenuItem7.Checked);
        }

        private void toolStripMenuItem8_Click(object sender, EventArgs e)
        {
            toolStripMenuItem8.Checked = !toolStripMenuItem8.Checked;
            musicEditor.SetChannelEnabled(6, toolStripMenuItem8.Checked);
        }

        private void toolStripMenuItem9_Click(object sender, EventArgs e)
        {
            toolStripMenuItem9.Checked = !toolStripMenuItem9.Checked;
            musicEditor.SetChannelEnabled(7, toolStripMenuItem9.Checked);
        }

        /// <summary>
        /// Turns on all eight channels and then checks all eight menu items to match.
        /// </summary>
        private void allToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                musicEditor.SetChannelEnabled(i, true);
            }
            toolStripMenuItem2.Checked = true;
            toolStripMenuItem3.Checked = true;
            toolStripMenuItem4.Checked = true;
            toolStripMenuItem5.Checked = true;
            toolStripMenuItem6.Checked = true;
            toolStripMenuItem7.Checked = true;
            toolStripMenuItem8.Checked = true;
            toolStripMenuItem9.Checked = true;
        }

        /// <summary>
        /// Solos channel 0: it is enabled and the other seven are disabled. The check marks are
        /// then set so that only toolStripMenuItem2 is checked.
        /// </summary>
        private void toolStripMenuItem10_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 0)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = true;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        /// <summary>
        /// Solos channel 1. toolStripMenuItem10 to toolStripMenuItem17 each solo channels 0 to 7 in
        /// this same way.
        /// </summary>
        private void toolStripMenuItem11_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 1)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = true;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        private void toolStripMenuItem12_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 2)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = true;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        private void toolStripMenuItem13_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 3)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = true;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        private void toolStripMenuItem14_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 4)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = true;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        private void toolStripMenuItem15_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 5)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = true;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = false;
        }

        private void toolStripMenuItem16_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 6)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = true;
            toolStripMenuItem9.Checked = false;
        }

        /// <summary>
        /// Solos channel 7, the last one, leaving only toolStripMenuItem9 checked.
        /// </summary>
        private void toolStripMenuItem17_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == 7)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            toolStripMenuItem2.Checked = false;
            toolStripMenuItem3.Checked = false;
            toolStripMenuItem4.Checked = false;
            toolStripMenuItem5.Checked = false;
            toolStripMenuItem6.Checked = false;
            toolStripMenuItem7.Checked = false;
            toolStripMenuItem8.Checked = false;
            toolStripMenuItem9.Checked = true;
        }

        /// <summary>
        /// Each overlay toggle flips its check mark, passes the state to the music view, and
        /// redraws so the change shows at once.
        /// </summary>
        private void effectsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            effectsToolStripMenuItem.Checked = !effectsToolStripMenuItem.Checked;
            musicEditor.getMusicView().setEffectsDrawn(effectsToolStripMenuItem.Checked);
            musicEditor.DrawMusic();
        }

        private void octaveIndicatorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            octaveIndicatorsToolStripMenuItem.Checked = !octaveIndicatorsToolStripMenuItem.Checked;
            musicEditor.getMusicView().setOctavesDrawn(octaveIndicatorsToolStripMenuItem.Checked);
            musicEditor.DrawMusic();
        }

        private void cLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cLinesToolStripMenuItem.Checked = !cLinesToolStripMenuItem.Checked;
            musicEditor.getMusicView().setCLinesDrawn(cLinesToolStripMenuItem.Checked);
            musicEditor.DrawMusic();
        }

        private void noteLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            noteLinesToolStripMenuItem.Checked = !noteLinesToolStripMenuItem.Checked;
            musicEditor.getMusicView().setNoteLinesDrawn(noteLinesToolStripMenuItem.Checked);
            musicEditor.DrawMusic();
        }

        /// <summary>
        /// Solos whatever channel the music editor has selected. If currentchannel were outside
        /// 0–7, the loop would disable all eight channels and every check below would be cleared.
        /// </summary>
        private void currentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == musicEditor.currentchannel)
                {
                    musicEditor.SetChannelEnabled(i, true);
                }
                else
                {
                    musicEditor.SetChannelEnabled(i, false);
                }
            }
            // Each channel's menu item is checked only if its index equals currentchannel, so at
            // most one of the eight ends up checked.
            if (musicEditor.currentchannel == 0)
            {
                toolStripMenuItem2.Checked = true;
            }
            else
            {
                toolStripMenuItem2.Checked = false;
            }
            if (musicEditor.currentchannel == 1)
            {
                toolStripMenuItem3.Checked = true;
            }
            else
            {
                toolStripMenuItem3.Checked = false;
            }
            if (musicEditor.currentchannel == 2)
            {
                toolStripMenuItem4.Checked = true;
            }
            else
            {
                toolStripMenuItem4.Checked = false;
            }
            if (musicEditor.currentchannel == 3)
            {
                toolStripMenuItem5.Checked = true;
            }
            else
            {
                toolStripMenuItem5.Checked = false;
            }
            if (musicEditor.currentchannel == 4)
            {
                toolStripMenuItem6.Checked = true;
            }
            else
            {
                toolStripMenuItem6.Checked = false;
            }
            if (musicEditor.currentchannel == 5)
            {
                toolStripMenuItem7.Checked = true;
            }
            else
            {
                toolStripMenuItem7.Checked = false;
            }
            if (musicEditor.currentchannel == 6)
            {
                toolStripMenuItem8.Checked = true;
            }
            else
            {
                toolStripMenuItem8.Checked = false;
            }
            if (musicEditor.currentchannel == 7)
            {
                toolStripMenuItem9.Checked = true;
            }
            else
            {
                toolStripMenuItem9.Checked = false;
            }
        }

        /// <summary>
        /// Clears all seven theme items so that each theme handler can then check just its own
        /// item.
        /// </summary>
        public void unCheckAllFlavors()
        {
            plainToolStripMenuItem.Checked = false;
            mintToolStripMenuItem.Checked = false;
            strawberryToolStripMenuItem.Checked = false;
            bananaToolStripMenuItem.Checked = false;
            blueberryToolStripMenuItem.Checked = false;
            grapeToolStripMenuItem.Checked = false;
            limeToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// The plain theme uses the system control and window colours instead of fixed values. Like
        /// every theme, it colours instance, the menu strip and textBox1 with the form colour and
        /// the category tree with the second colour.
        /// </summary>
        private void plainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            plainToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = SystemColors.Control;
            treeColor = SystemColors.Window;
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        /// <summary>
        /// Each tinted theme gives the tree a lighter shade than the form. For mint, the form is
        /// (225,245,245) and the tree is (240,245,245).
        /// </summary>
        private void mintToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            mintToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(225, 245, 245);
            treeColor = Color.FromArgb(240, 245, 245);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        private void strawberryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            strawberryToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(245, 225, 225);
            treeColor = Color.FromArgb(245, 240, 240);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        private void bananaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            bananaToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(245, 245, 225);
            treeColor = Color.FromArgb(245, 245, 240);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        private void blueberryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            blueberryToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(215, 215, 245);
            treeColor = Color.FromArgb(230, 230, 245);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        private void grapeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            grapeToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(225, 215, 245);
            treeColor = Color.FromArgb(235, 230, 245);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        private void limeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            unCheckAllFlavors();
            limeToolStripMenuItem.Checked = true;
            Color formColor, treeColor;
            formColor = Color.FromArgb(215, 245, 215);
            treeColor = Color.FromArgb(225, 245, 225);
            instance.BackColor = formColor;
            this.categoriesTree.BackColor = treeColor;
            this.menuStrip1.BackColor = formColor;
            textBox1.BackColor = formColor;
        }

        /// <summary>
        /// The paste and copy items pass straight through to the music editor's own selection
        /// methods.
        /// </summary>
        private void pasteAfterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            musicEditor.pasteAfter();
        }

        private void pasteBeforeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            musicEditor.pasteBefore();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            musicEditor.CopySelection();
        }

        /// <summary>
        /// Saves every song through RomWrite, which OpenROM set up over currentRom.data, so the
        /// song data goes into the in-memory ROM bytes.
        /// </summary>
        private void saveAllSongsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            musicEditor.SaveAllMusic(RomWrite);
        }

        private void allNotesUpOneSemitoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void allNotesDownOneSemitoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void moveSelectionLeftToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void moveSelectionRightToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Imports a .mid file into the music editor; it follows the same read pattern as the other
        /// imports.
        /// </summary>
        private void mIDIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Filter = "MIDI File (*.mid)|*.mid";
            DialogResult openresult = opendialog.ShowDialog();
            if (openresult == DialogResult.OK)
            {
                string openpath = opendialog.FileName;
                FileStream fs = new FileStream(openpath, FileMode.Open, FileAccess.Read);
                if (fs.CanRead)
                {
                    BinaryReader br = new BinaryReader(fs);
                    musicEditor.ReadMIDI(br);
                    br.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Reads two embedded patch files into patches, in a fixed order. If a resource name does
        /// not match, GetManifestResourceStream returns null, and the BinaryReader constructor then
        /// throws.
        /// </summary>
        public void LoadMopsPatches()
        {
            Assembly thisExe;

            thisExe = System.Reflection.Assembly.GetExecutingAssembly();

            // The resource names must match the embedded names exactly, including the namespace
            // prefix.
            Stream file = thisExe.GetManifestResourceStream("Ralrator.Resources.test.s_p");
            BinaryReader br = new BinaryReader(file);
            patches.LoadPatchFile(br);

            file = thisExe.GetManifestResourceStream("Ralrator.Resources.mode7.s_p");
            br = new BinaryReader(file);
            patches.LoadPatchFile(br);
        }

        /// <summary>
        /// Shows the map in the map editor, then selects the tree node named fullMapsNode so that
        /// panel comes into view.
        /// </summary>
        public void ShowFullMap(int mapNum)
        {
            mapEditor.ShowMap(mapNum);
            TreeNode[] t;
            t = categoriesTree.Nodes.Find("fullMapsNode", true);
            // Find searches all child levels. The node is selected only when exactly one match
            // comes back; with zero or several matches, the current selection stays as it was.
            if(t!=null && t.Length == 1) {
                categoriesTree.SelectedNode = t[0];
            }
            
        }

        /// <summary>
        /// Shows one object of a full map, then selects fullMapsNode under the same one-match rule.
        /// </summary>
        public void ShowFullMapObject(int mapNum, int objNum)
        {
            mapEditor.ShowMapObject(mapNum, objNum);
            TreeNode[] t;
            t = categoriesTree.Nodes.Find("fullMapsNode", true);
            if(t!=null && t.Length == 1) {
                categoriesTree.SelectedNode = t[0];
            }
        }

        /// <summary>
        /// Shows one piece of a full map, with fg passed through to the editor, then selects
        /// fullMapsNode under the same one-match rule.
        /// </summary>
        public void ShowFullMapPiece(int mapNum, int pieceNum, bool fg)
        {
            mapEditor.ShowMapPiece(mapNum, pieceNum, fg);
            TreeNode[] t;
            t = categoriesTree.Nodes.Find("fullMapsNode", true);
            if(t!=null && t.Length == 1) {
                categoriesTree.SelectedNode = t[0];
            }
        }

        /// <summary>
        /// Shows a map piece with true passed as the editor's second argument, together with the
        /// given tile and palette set numbers. It then selects mapPiecesNode, using the same
        /// one-match rule as the full-map methods.
        /// </summary>
        public void ShowForegroundMap(int mapNum, int tileSet16, int tileSet8, int paletteSet)
        {
            mapPieceEditor.ShowMap(mapNum, true, tileSet16, tileSet8, paletteSet);
            TreeNode[] t;
            t = categoriesTree.Nodes.Find("mapPiecesNode", true);
            if(t!=null && t.Length == 1) {
                categoriesTree.SelectedNode = t[0];
            }
        }
    }
}
