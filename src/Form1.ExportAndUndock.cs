/*
 * Connects the main window's menu items and buttons to file import and export. Each editor's own
 * binary format is loaded or saved through a file dialog, and the whole project is built into a
 * SNES ROM image. ROM export runs in two stages: saveStuffToRom writes the base ROM plus each
 * editor's data into a MemoryStream, then postProcessOutputRom patches the finished byte array,
 * and the chosen file is created only after both succeed. The rest moves editor controls out of
 * the main window into separate windows, kept in otherWindows by lowercase tree-node name, and
 * releases them when those windows close. button1_Click and newForm_FormClosed share that
 * dictionary, the message filters and the menu items, so each undock relies on the close handler's
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Ralrator
{
    public partial class Form1 : MouseWheelFilterForm
    {

        /// <summary>
        /// Loads the 16x16 tileset editor's data from a chosen .s16 file; cancelling the dialog
        /// does nothing. Closing the BinaryReader also closes the FileStream under it, so the read
        /// path needs no separate close of fileReader.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Tileset16 File (*.s16)|*.s16";
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToOpen = ofd.FileName;
                FileStream fileReader = new FileStream(fileToOpen, FileMode.Open, FileAccess.Read);
                if (fileReader.CanRead)
                {
                    BinaryReader readStream = new BinaryReader(fileReader);
                    // The reader is handed over at the start of the file; tile16 decides how much
                    // of it to consume.
                    tile16.ReadFromFile(readStream);
                    readStream.Close();
                } else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Saves the world map editor's data to an .s_w file. FileMode.Create truncates an existing
        /// file, so its old contents are replaced, not merged.
        /// </summary>
        private void sOMEditWorldMapFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "World Map File (*.s_w)|*.s_w";
            DialogResult result = sfd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToSave = sfd.FileName;
                FileStream fileWriter = new FileStream(fileToSave, FileMode.Create);
                if (fileWriter.CanWrite)
                {
                    BinaryWriter writeStream = new BinaryWriter(fileWriter);
                    worldMapEditor.WriteToFile(writeStream);
                    writeStream.Close();
                } else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Loads an .s_w file back into the world map editor. It is the counterpart of the save
        /// handler above, so worldMapEditor's ReadFromFile and WriteToFile must keep agreeing on
        /// one layout for saved files to load.
        /// </summary>
        private void sOMEditWorldMapFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "World Map File (*.s_w)|*.s_w";
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToOpen = ofd.FileName;
                FileStream fileReader = new FileStream(fileToOpen, FileMode.Open, FileAccess.Read);
                if (fileReader.CanRead)
                {
                    BinaryReader readStream = new BinaryReader(fileReader);
                    worldMapEditor.ReadFromFile(readStream);
                    readStream.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Saves the raw tile editor's data to an .s_t file, with the same dialog,
        /// truncate-and-write and close steps as the world map save.
        /// </summary>
        private void sOMEditTileFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Tiles File (*.s_t)|*.s_t";
            DialogResult result = sfd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToSave = sfd.FileName;
                FileStream fileWriter = new FileStream(fileToSave, FileMode.Create);
                if (fileWriter.CanWrite)
                {
                    BinaryWriter writeStream = new BinaryWriter(fileWriter);
                    rawtile.WriteToFile(writeStream);
                    writeStream.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Loads an .s_t file into the raw tile editor, the counterpart of the save handler above.
        /// </summary>
        private void sOMEditTileFormatToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Tiles File (*.s_t)|*.s_t";
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToOpen = ofd.FileName;
                FileStream fileReader = new FileStream(fileToOpen, FileMode.Open, FileAccess.Read);
                if (fileReader.CanRead)
                {
                    BinaryReader readStream = new BinaryReader(fileReader);
                    rawtile.ReadFromFile(readStream);
                    readStream.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Writes the complete ROM image to writer in a fixed order: an optional 512-byte header,
        /// the loaded ROM's bytes, one patched byte, each editor's data, then zero padding up to
        /// the next supported size. The writer needs a seekable stream that can grow, such as the
        /// MemoryStream from exportToROMToolStripMenuItem_Click, since the code seeks both
        /// backwards and past the end. Any exception is logged and rethrown, so the caller never
        /// writes a file from a half-built image.
        /// </summary>
        private void saveStuffToRom(BinaryWriter writer)
        {
			if (writer.BaseStream.CanWrite)
			{
			try
			{
				//Check file size to see if a ROM header needs to be added.
				if (currentRom.data.Length % 1024 == 512)
				{
                    //ROM is fine. 512 bytes of headers exist.
                }
                else
                {
                    //ROM needs to be padded with some garbage.
                    LoggingServer.logDebug("Inserting ROM Header", "general");
                    // A dump whose length leaves 512 over a multiple of 1024 already carries a
                    // header; any other length gets one here. Example: a 0x200000-byte ROM gives
                    // 0x200000 % 1024 = 0, so six fixed bytes plus 0x1FA (506) zeros are written
                    // first, 512 bytes in all, and the ROM data starts at offset 0x200.
                    writer.Write((byte)0);
					writer.Write((byte)1);
					writer.Write((byte)0);
					writer.Write((byte)0x80);
					writer.Write((byte)0xCC);
					writer.Write((byte)0x80);
					for (int i = 0; i < 0x1FA; i++)
						writer.Write((byte)0);
				}
				LoggingServer.logDebug("Writing base ROM", "general");
                // Every fixed offset below counts from the start of the stream, so it includes the
                // 512 header bytes, whether they came from the dump or from the branch above.
                writer.Write(currentRom.data);
                // Seeking back works because the base ROM was just written past this point. The
                // single byte at 66011 replaces the byte the base data put there, so it must come
                // after the bulk write, or that write would overwrite it.
                writer.BaseStream.Seek(66011, SeekOrigin.Begin);
                writer.Write((byte)0xF);
                LoggingServer.logDebug("Initializing ROM expansion controller", "general");
                // Reset once per export, before any editor writes, so each export begins from the
                // controller's reset state.
                RomExpansionController.getInstance().reset();
                // Leaves the position at 0x200100 for the editors that follow. On a MemoryStream
                // shorter than that, the first write here extends it and fills the gap with zeros.
                writer.BaseStream.Seek(0x200100, SeekOrigin.Begin);
				//editors
				LoggingServer.logDebug("Writing BG Tiles (if modified) to ROM", "general");
				// The save calls below share this one writer and run in this order. Each may move
				// its position, so reordering them can change which data lands where.
				this.tileManager.SaveTiles(writer);
				LoggingServer.logDebug("Writing Tilesets (if modified) to ROM", "general");
				this.tileManager.SaveTilesets(writer);
				LoggingServer.logDebug("Writing Map Pieces (if modified) to ROM", "general");
				mapPieceEditor.SaveMapPieces(writer);
				LoggingServer.logDebug("Writing Menu/Font (if modified) to ROM", "general");
				this.menufont.SaveFont(writer, currentRom);
				LoggingServer.logDebug("Writing Music (if modified) to ROM", "general");
				musicEditor.SaveAllMusic(writer);
				LoggingServer.logDebug("Writing SPC Samples (if modified) to ROM", "general");
				sampleEditor.SaveSamples(writer);
				LoggingServer.logDebug("Writing World Map (if modified) to ROM", "general");
				worldMapEditor.SaveWorldMap(writer);
				LoggingServer.logDebug("Writing Events (if modified) to ROM", "general");
				eventEditor.SaveEvents(writer);
				LoggingServer.logDebug("Writing Display Settings (if modified) to ROM", "general");
				displaySettingsEditor.SaveDisplaySettings(writer);
				LoggingServer.logDebug("Writing Doors (if modified) to ROM", "general");
				doorEditor.SaveDoors(writer);
				LoggingServer.logDebug("Writing Composite Maps (if modified) to ROM", "general");
				mapEditor.SaveAllMaps(writer);
				
				LoggingServer.logDebug("Writing Misc Settings (if modified) to ROM", "general");
				miscSettingsEditor.SaveToRom(writer);
				LoggingServer.logDebug("Writing Character Stats (if modified) to ROM", "general");
				charstats.SaveToRom(writer);
				LoggingServer.logDebug("Writing Title Screen (if modified) to ROM", "general");
				title.SaveToRom(writer);
				LoggingServer.logDebug("Writing Sprites (if modified) to ROM", "general");
				this.spriteEditor.SaveCharactersToRom(writer);
				LoggingServer.logDebug("Writing Armor (if modified) to ROM", "general");
                // Armor and weapons are saved through loader objects built around their editors
                // rather than by the editors themselves; a new loader is made for each export.
                som.SomArmorLoader armorWriter = new som.SomArmorLoader(this.armorEditor);
                armorWriter.SaveArmorToRom(writer);
				LoggingServer.logDebug("Writing Weapons (if modified) to ROM", "general");
                som.SomWeaponLoader weaponWriter = new som.SomWeaponLoader(this.weaponEditor);
                weaponWriter.SaveToRom(writer);
                // Length is read once, after every editor has written, and is not refreshed
                // between the three checks below. Since their ranges do not overlap, at most one
                // of them pads the image.
                long fileSize = writer.BaseStream.Length;
                //automatically handle file-size expansions.
                if (fileSize > 0x200100 && fileSize < 0x300100)
                {
                    // Example: a 0x250000-byte image lies between 0x200100 and 0x300100, so
                    // 0x300100 - 0x250000 = 0xB0100 zero bytes are appended. A length exactly
                    // equal to a bound, such as 0x300100, matches none of the ranges and is left
                    // as it is.
                    LoggingServer.logDebug("Scaling ROM up to 24 Megabits", "general");
                    // Padding must go at the end of the stream, not wherever the last editor left
                    // the position, or it would overwrite editor data.
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                    for(long i=fileSize; i<0x300100;i++)
                    {
                        writer.Write((byte)0);
                    }
                }
                if(fileSize > 0x300100 && fileSize < 0x400100)
                {
                    // Same step for images between 0x300100 and 0x400100, which are padded to
                    // 0x400100.
                    LoggingServer.logDebug("Scaling ROM up to 32 Megabits", "general");
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                    for (long i=fileSize;i < 0x400100; i++)
                    {
                        writer.Write((byte)0);
                    }
                }
                if(fileSize> 0x400100 && fileSize < 0x601000)
                {
                    // Images over 0x400100 and under 0x601000 are padded to 0x601000. Together
                    // with the unpadded larger case, any image over 0x400100 ends at least
                    // 0x601000 long, which keeps postProcessOutputRom's copy into the upper region
                    // inside the array.
                    LoggingServer.logDebug("Scaling ROM up to 48 Megabits", "general");
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                    for(long i=fileSize; i< 0x601000; i++)
                    {
                        writer.Write((byte)0);
                    }
                }
                if(fileSize > 0x601000)
                {
                    // An oversized image is only logged; nothing is thrown, so the export
                    // continues and the file is still written.
                    LoggingServer.log("Error: Result file size was greater than 48 megabit! Remove some shit.");
                }
            } catch (Exception e)
            {
                //Displaying the error in the log, and passing it on so that no partial ROM is written.
                LoggingServer.log("" + e);
                // A bare throw rethrows the same exception with its original stack trace, and the
                // export handler then catches and logs it.
                throw;
            }
			}
			else
			{
				// On a non-writable stream nothing is written and no exception is raised, so the
				// caller sees a normal return.
				LoggingServer.log("Could not write to selected file.");
			}
        }

        /// <summary>
        /// Builds the ROM entirely in memory, patches it, and only then creates the output file. A
        /// failure in saveStuffToRom or postProcessOutputRom therefore leaves any existing file at
        /// that path untouched. Every exception, including the one saveStuffToRom rethrows, ends in
        /// the catch below as a log entry.
        /// </summary>
        private void exportToROMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "SNES ROM (*.smc)|*.smc";
            DialogResult result = sfd.ShowDialog();
            try
            {
                if (result == DialogResult.OK)
                {
                    string fileToSave = sfd.FileName;
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter tempWriter = new BinaryWriter(ms);
                    saveStuffToRom(tempWriter);
                    // ToArray copies the stream's whole contents regardless of its current
                    // position. This matters because the last seek or editor write may have left
                    // the writer in the middle of the stream.
                    byte[] outFileData = ms.ToArray();
                    tempWriter.Close();
                    // Modifies outFileData in place; the patched array is what gets written.
                    postProcessOutputRom(outFileData);
                    // FileMode.Create replaces an existing file with the same name.
                    FileStream fileWriter = new FileStream(fileToSave, FileMode.Create);
                    fileWriter.Write(outFileData, 0, outFileData.Length);
                    fileWriter.Close();
                    LoggingServer.log("Exported to " + fileToSave + " successfully.");
                }
               
            } catch (Exception ex)
            {
                LoggingServer.log("Could not write to file: " + ex);
            }
        }

        /// <summary>
        /// Changes only images longer than 0x400200 bytes, header included. Smaller images are
        /// returned untouched, including one padded to exactly 0x400100.
        /// </summary>
        private void postProcessOutputRom(byte[] romData)
        {
            if (romData.Length > 0x400200)
            {
               //Ok, header shifts must be performed to make sure this game doesn't crash.
                foreach(int offset in GlobalOffsetsAndStuff.exHiRomConversionOffsets)
                {
                    // Byte addition wraps at 256 without an error, and the check below catches the
                    // wrap. Example: 0x05 becomes 0xC5 and passes, while 0x45 becomes 0x105, is
                    // stored as 0x05 and is logged. Only starting values 0x00 to 0x3F convert
                    // cleanly, and the loop carries on after a logged wrap. An offset listed twice
                    // would be shifted twice.
                    romData[offset] += 0xC0;
                    if (romData[offset] < 0xC0)
                    {
                        LoggingServer.log("Error in ExHiRom conversion at header offset " + offset.ToString("X"));
                    }
                }
                romData[0x0101D5] = 0x25;//ExHiROM
                romData[0x0101D7] = 0x0D; //ROM size
                // Copies the 0x8000 bytes at 0x8200 through 0x101FF to 0x408200 through 0x4101FF,
                // so that block exists in both places. Each bound is 0x200 past a multiple of
                // 0x8000, the same 512-byte shift the header introduces. The copy runs after the
                // two header bytes above are set, so it carries their new values at 0x0101D5 and
                // 0x0101D7 as well.
                for(int i = 0x8200; i<0x10200; i++)
                {
                    romData[0x400000 + i] = romData[i];
                }
            }
        }

        /// <summary>
        /// Saves the tileset palette editor's data to an .stp file, following the same pattern as
        /// the other format saves.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Tileset Palettes File (*.stp)|*.stp";
            DialogResult result = sfd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToSave = sfd.FileName;
                FileStream fileWriter = new FileStream(fileToSave, FileMode.Create);
                if (fileWriter.CanWrite)
                {
                    BinaryWriter writeStream = new BinaryWriter(fileWriter);
                    tilesetpal.WriteToFile(writeStream);
                    writeStream.Close();
                }
                else
                {
                    StatusMessage("Could not write to file.");
                }
            }
        }

        /// <summary>
        /// Loads an .stp file into the tileset palette editor, the counterpart of the save handler
        /// above.
        /// </summary>
        private void sOMEditFormatToolStripMenuItem5_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Tileset Palettes File (*.stp)|*.stp";
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileToOpen = ofd.FileName;
                FileStream fileReader = new FileStream(fileToOpen, FileMode.Open, FileAccess.Read);
                if (fileReader.CanRead)
                {
                    BinaryReader readStream = new BinaryReader(fileReader);
                    tilesetpal.ReadFromFile(readStream);
                    readStream.Close();
                }
                else
                {
                    StatusMessage("Could not read from file.");
                }
            }
        }

        /// <summary>
        /// Undocks the editor or help page chosen in categoriesTree into its own window, or brings
        /// that window forward if one is already open for the node. The node name, trimmed and
        /// lowercased, is both the switch key and the otherWindows key. A node named menuNode
        /// therefore matches case menunode and can have only one window at a time.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (this.categoriesTree.SelectedNode == null)
                return;
            string nodeName = this.categoriesTree.SelectedNode.Name.Trim().ToLower();
            // Empties the main panel and resets the main menu to its three base items before the
            // switch. This happens even when the node matches no case and no window opens.
            this.panel2.Controls.Clear();
            // The editor leaves the main window, and so does its menu: it must be in no other
            // strip before it moves to the new window's (Mono keeps it in both otherwise).
            this.menuStrip1.Items.Clear();
            this.menuStrip1.Items.Add(this.fileToolStripMenuItem);
            this.menuStrip1.Items.Add(this.helpToolStripMenuItem);
            this.menuStrip1.Items.Add(this.languageMenuItemBase);
            this.categoriesTree.SelectedNode = null;
            if(otherWindows.ContainsKey(nodeName))
            {
                // Focusing the open window avoids a second window and a duplicate key in
                // otherWindows, which Dictionary.Add would reject with an exception.
                otherWindows[nodeName].Focus();
            } else
            {
                MouseWheelFilterForm newForm = null;
                MenuStrip menuToAdd = null;
                // Each editor case sets Dock to Fill and adds the shared editor control to a fresh
                // form. Adding a control to a container's Controls takes it out of its previous
                // parent, which is how the editor leaves the main window. Cases with an editor
                // menu wrap that editor's existing menu item in a new MenuStrip.
                switch (nodeName)
                {
                    case "displaysettingsnode":
                        this.displaySettingsEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Display Settings Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.displaySettingsEditor);
                        break;
                    case "doorsnode":
                        this.doorEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Doors Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.doorEditor);
                        break;
                    case "fullmapsnode":
                        this.mapEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Composite Map Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.mapEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.mapToolStripMenuItem);
                        break;
                    case "mappiecesnode":
                        this.mapPieceEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Map Pieces Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.mapPieceEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.mapPieceToolStripMenuItem);
                        break;
                    case "samplenode":
                        this.sampleEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Sample Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.sampleEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.samplesToolStripMenuItem);
                        break;
                    case "musicnode":
                        this.musicEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Music Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.musicEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.musicToolStripMenuItem);
                        break;
                    case "soundeffectsnode":
                        this.soundEffectEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Sound Effects Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.soundEffectEditor);
                        break;
                    case "eventsnode":
                        this.eventEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Events Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.eventEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.eventsToolStripMenuItem);
                        break;
                    case "spritesnode":
                        this.spriteEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Sprite Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.spriteEditor);
                        menuToAdd = new MenuStrip();
                        // spritesnode, characterstatsnode and enemystatsnode all hand out the same
                        // characterToolStripMenuItem, so windows for those nodes draw on one
                        // shared item rather than copies.
                        menuToAdd.Items.Add(this.characterToolStripMenuItem);
                        break;
                    case "worldmapmapnode":
                        this.worldMapEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "World Map Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.worldMapEditor);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.worldMapToolStripMenuItem);
                        break;
                    case "worldmaptilesnode":
                        this.worldMapTileEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "World Map Tiles Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.worldMapTileEditor);
                        break;
                    case "worldmappalettesnode":
                        this.worldMapPaletteEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "World Map Palettes Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.worldMapPaletteEditor);
                        break;
                    case "landablenode":
                        this.landableEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "World Map Landables Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.landableEditor);
                        break;
                    case "titlenode":
                        this.title.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Title Screen Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.title);
                        break;
                    case "armornode":
                        this.armorEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Armor Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.armorEditor);
                        break;
                    case "spellsnode":
                        this.spellEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Spell Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.spellEditor);
                        break;
                    case "weaponnode":
                        this.weaponEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Weapon Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.weaponEditor);
                        break;
                    case "tilesetpalettesnode":
                        this.tilesetpal.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Tileset Palettes Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.tilesetpal);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.tilesetPalettesToolStripMenuItem);
                        break;
                    case "16x16node":
                        this.tile16.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "16x16 Tilesets Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.tile16);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.tileset16ToolStripMenuItem);
                        break;
                    case "8x8node":
                        this.tile8.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "8x8 Tilesets Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.tile8);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.tileset8ToolStripMenuItem);
                        break;
                    case "rawtilesnode":
                        this.rawtile.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Raw Tiles Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.rawtile);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.tilesToolStripMenuItem);
                        break;
                    case "characterstatsnode":
                        this.charstats.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Character Stats Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.charstats);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.characterToolStripMenuItem);
                        break;
                    case "menunode":
                        this.menufont.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Menu / Font Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.menufont);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.menuFontToolStripMenuItem);
                        break;
                    case "enemystatsnode":
                        this.enemystats.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Enemy Stats Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.enemystats);
                        menuToAdd = new MenuStrip();
                        menuToAdd.Items.Add(this.characterToolStripMenuItem);
                        break;
                    case "collisionnode":
                        this.collisions.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Collision Types Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.collisions);
                        break;
                    case "otheroptionsnode":
                        this.miscSettingsEditor.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Misc Settings Editor";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(this.miscSettingsEditor);
                        break;
                    case "8x8tilehelpnode":
                        // Help cases build a new HelpControl for each window instead of moving a
                        // shared editor; setFile is given the name of the page to show.
                        HelpControl tile8Help = new HelpControl();
                        tile8Help.setFile("help_8x8tile");
                        tile8Help.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - 8x8 Tiles";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(tile8Help);
                        break;
                    case "16x16tilehelpnode":
                        HelpControl tile16Help = new HelpControl();
                        tile16Help.setFile("help_16x16tile");
                        tile16Help.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - 16x16 Tiles";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(tile16Help);
                        break;
                    case "doorshelpnode":
                        HelpControl doorsHelp = new HelpControl();
                        doorsHelp.setFile("help_doors");
                        doorsHelp.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - Doors";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(doorsHelp);
                        break;
                    case "displaysettingshelpnode":
                        HelpControl displaySettingsHelp = new HelpControl();
                        displaySettingsHelp.setFile("help_displaysettings");
                        displaySettingsHelp.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - Display Settings";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(displaySettingsHelp);
                        break;
                    case "eventshelpnode":
                        HelpControl eventsHelp = new HelpControl();
                        eventsHelp.setFile("help_events");
                        eventsHelp.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - Events";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(eventsHelp);
                        break;
                    case "mapshelpnode":
                        HelpControl mapsHelp = new HelpControl();
                        mapsHelp.setFile("help_maps");
                        mapsHelp.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - Maps";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(mapsHelp);
                        break;
                    case "palettesethelpnode":
                        HelpControl paletteSetHelp = new HelpControl();
                        paletteSetHelp.setFile("help_paletteset");
                        paletteSetHelp.Dock = DockStyle.Fill;
                        newForm = new MouseWheelFilterForm();
                        newForm.Text = "Help - Palette Set";
                        newForm.Controls.Clear();
                        newForm.Controls.Add(paletteSetHelp);
                       break;
                }
                // newForm stays null for a node name that no case lists, and then nothing more
                // happens.
                if (newForm != null)
                {
                    newForm.Icon = this.Icon;
                    // Registered under nodeName before it is shown, so the already-open check
                    // above finds it at once and newForm_FormClosed can find its key on close.
                    otherWindows.Add(nodeName, newForm);
                    newForm.Size = new System.Drawing.Size(640, 480);
                    // newForm is itself the filter object passed here. It stays registered with
                    // the application until newForm_FormClosed removes it.
                    Application.AddMessageFilter(newForm);
                    try
                    {
                        // The menu is added after the editor. A failure while adding it is logged,
                        // and the window still opens without the menu.
                        if (menuToAdd != null)
                            newForm.Controls.Add(menuToAdd);
                    } catch (Exception ex)
                    {
                        LoggingServer.log(ex.ToString());
                    }
                    newForm.FormClosed += newForm_FormClosed;
                    // Show opens the window without blocking, so the main window stays usable
                    // alongside it.
                    newForm.Show();
                    newForm.Focus();
                }
            }
        }

        /// <summary>
        /// Reverses button1_Click for the closed window. It looks up the window's key by reference,
        /// empties its menu strips, detaches its controls, removes its message filter and drops it
        /// from otherWindows, so the node can be undocked again.
        /// </summary>
        private void newForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            string toDelete = null;
            // The key is found first and removed after the loop, because removing from a
            // Dictionary while enumerating it throws.
            foreach(var pairwise in otherWindows)
            {
                if(pairwise.Value == sender)
                {
                    toDelete = pairwise.Key;
                }
            }
            // A sender not found in otherWindows is ignored.
            if (toDelete != null)
            {
                var removeThis = otherWindows[toDelete];
                // Gives the editor's menu back too, so that the main menu can take it again.
                foreach (Control c in removeThis.Controls)
                    if (c is MenuStrip)
                        ((MenuStrip)c).Items.Clear();
                // Detaching the controls takes the editor out of the closed form, so it is not
                // disposed along with that form and can be placed in a window or the main panel
                // again.
                removeThis.Controls.Clear();
                Application.RemoveMessageFilter(removeThis);
                otherWindows.Remove(toDelete);
            }
        }

        /// <summary>
        /// Forwards a changed map piece number to the composite map editor, whichever window it is
        /// docked in at the time.
        /// </summary>
        public void MapPieceChanged(int pieceNum)
        {
            this.mapEditor.MapPieceChanged(pieceNum);
        }

        private void eToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Collapses or expands the category sidebar. The tree, its label and the undock button
        /// flip visibility together, then the layout follows the tree's new state. Collapsed, the
        /// first column shrinks to 35 and row 1 of tableLayoutPanel2 to 0, with the button showing
        /// &gt;. Expanded, they return to 200 and 100, with &lt;.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            this.categoriesTree.Visible = !this.categoriesTree.Visible; //Swap these two guys around to keep UI consistent.
            this.categoriesLabel.Visible = !this.categoriesLabel.Visible;
            this.button1.Visible = !this.button1.Visible;
            if (!this.categoriesTree.Visible)
            {
                this.tableLayoutPanel1.ColumnStyles[0].Width = 35;
                this.button2.Text = ">";
                this.tableLayoutPanel2.RowStyles[1].Height = 0;
            }
            else
            {
                this.tableLayoutPanel1.ColumnStyles[0].Width = 200;
                this.button2.Text = "<";
                this.tableLayoutPanel2.RowStyles[1].Height = 100;
            }
        }

        /// <summary>
        /// Shows the given ring menu icon in the menu/font editor, then selects the tree node named
        /// menuNode, searching every level of the tree.
        /// </summary>
        public void ShowRingMenuIcon(int iconNum, int palNum)
        {
            this.menufont.ShowRingMenuIcon(iconNum, palNum);
            //Swap to ring menu.
            TreeNode[] tn = categoriesTree.Nodes.Find("menuNode", true);
            // Selection changes only when exactly one node has that name; no match or several
            // matches leave the tree as it is.
            if(tn!= null && tn.Length == 1)
            {
                categoriesTree.SelectedNode = tn[0];
            }
        }

        /// <summary>
        /// Exports the composite map editor's current image to a PNG path chosen by the user;
        /// mapEditor.WriteToPng writes the file.
        /// </summary>
        private void bMPToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlog = new SaveFileDialog();
            dlog.Filter = "PNG Image (*.png)|*.png";
            DialogResult result = dlog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string outPng = dlog.FileName;
                this.mapEditor.WriteToPng(outPng);
            }
        }

        /// <summary>
        /// Passes a chosen .mod, .s3m or .xm path to the music editor, which opens and reads the
        /// file itself.
        /// </summary>
        private void mODS3MXMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Module File (*.mod, *.s3m, *.xm)|*.mod;*.s3m;*.xm";
            DialogResult result = ofd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string inPath = ofd.FileName;
                this.musicEditor.ReadMOD(inPath);
            }
        }

        /// <summary>
        /// Same PNG export as the composite map handler above, but for the world map editor.
        /// </summary>
        private void bMPToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlog = new SaveFileDialog();
            dlog.Filter = "PNG Image (*.png)|*.png";
            DialogResult result = dlog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string outPng = dlog.FileName;
                this.worldMapEditor.WriteToPng(outPng);
            }
        }
    }
}
