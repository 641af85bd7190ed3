/*
 * Stores every project resource in one binary file and keeps them in memory as a list of named
 * byte blobs. load reads a header table of names and sizes, then the blobs in the same order. It
 * builds a typed wrapper for each blob, chosen by its name. write produces that same layout from
 * the list. The lookup methods search the list linearly by name, exact runtime type or id. addFile
 * keeps names unique by replacing any entry that has the same name.
 */
namespace Ralrator.ProjectFiles {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using Ralrator;

    public class ProjectFile {
        public string sourceFileName;
        /// <summary>
        /// Order is load order, with added files appended; write stores entries in this order.
        /// </summary>
        private List<ContainedFile> containedFiles = new List<ContainedFile>();
        public ProjectFile(string sourceFileName) {
            this.sourceFileName = sourceFileName;
        }

        /// <summary>
        /// Returns false only when a "rom.smc" entry fails its region check; a missing source file
        /// loads nothing and returns true.
        /// </summary>
        public bool load() {
            bool validRom = true;
            if(File.Exists(sourceFileName)) {
                FileStream fs = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(fs);
                // Layout: Int32 count, then per entry an Int32 name length in characters, the name
                // characters, and an Int32 data length; all data blobs follow after the whole
                // header.
                int num = reader.ReadInt32();
                LoggingServer.logDebug("Num files = " + num, "project");
                // Sizes and names are collected first because the blobs only start after the last
                // header entry.
                List<int> sizes = new List<int>();
                List<string> names = new List<string>();
                for(int i = 0;i < num;i++) {
                    int pathLength = reader.ReadInt32();
                    LoggingServer.logDebug("filename length = " + pathLength, "project");
                    string path = new string(reader.ReadChars(pathLength));
                    LoggingServer.logDebug("filename = " + path, "project");
                    int length = reader.ReadInt32();
                    sizes.Add(length);
                    names.Add(path);
                }

                for(int i = 0;i < num;i++) {
                    int length = sizes[i];
                    string path = names[i];
                    // Blobs are read back to back, so each size in the header must match its blob
                    // exactly, or every later entry shifts.
                    byte[] data = reader.ReadBytes(length);

                    if(path.StartsWith("song_")) {
                        // The number is the second underscore-separated part, e.g. "song_12" gives
                        // 12; a non-numeric part makes int.Parse throw.
                        string[] sp = path.Split('_');
                        int songNum = int.Parse(sp[1]);
                        SongContainedFile file = new SongContainedFile(path, data, songNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("event_")) {
                        string[] sp = path.Split('_');
                        int eventNum = int.Parse(sp[1]);
                        EventContainedFile file = new EventContainedFile(path, data, eventNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("tileset8_")) {
                        string[] sp = path.Split('_');
                        int tilesetNum = int.Parse(sp[1]);
                        Tileset8ContainedFile file = new Tileset8ContainedFile(path, data, tilesetNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("tileset16_")) {
                        string[] sp = path.Split('_');
                        int tilesetNum = int.Parse(sp[1]);
                        Tileset16ContainedFile file = new Tileset16ContainedFile(path, data, tilesetNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("sample_")) {
                        string[] sp = path.Split('_');
                        int sampleNum = int.Parse(sp[1]);
                        SampleContainedFile file = new SampleContainedFile(path, data, sampleNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("mappiece_")) {
                        string[] sp = path.Split('_');
                        int mappieceNum = int.Parse(sp[1]);
                        MapPieceContainedFile file = new MapPieceContainedFile(path, data, mappieceNum);
                        containedFiles.Add(file);
                    } else if(path.StartsWith("fullmap_")) {
                        string[] sp = path.Split('_');
                        int mapNum = int.Parse(sp[1]);
                        FullMapContainedFile file = new FullMapContainedFile(path, data, mapNum);
                        containedFiles.Add(file);
                    } else if(path.Equals("worldmap")) {
                        WorldMapContainedFile file = new WorldMapContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("font")) {
                        FontContainedFile file = new FontContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("tile")) {
                        TileContainedFile file = new TileContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("tilesetpalettes")) {
                        TilesetPalettesContainedFile file = new TilesetPalettesContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("doors")) {
                        DoorContainedFile file = new DoorContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("displaysettings")) {
                        DisplaySettingsContainedFile file = new DisplaySettingsContainedFile(path, data);
                        containedFiles.Add(file);
                    } else if(path.Equals("rom.smc")) {
                        RomContainedFile file = new RomContainedFile("rom.smc", data);
                        validRom = file.readRomRegionAndStuff();
                        containedFiles.Add(file);
                    } else {
                        ProjectSettingsContainedFile file = new ProjectSettingsContainedFile(path, data);
                        containedFiles.Add(file);
                    }
                }
                reader.Close();
                fs.Close();
            }
            return validRom;
        }
        public void write() {
            write(sourceFileName);
        }
        public RomContainedFile getRom() {
            foreach(ContainedFile f in containedFiles) {
                // Matches by extension only and returns the first such entry in list order.
                if(f.filename.EndsWith(".smc")) {
                    return (RomContainedFile)f;
                }
            }
            return null;
        }
        /// <summary>
        /// Compares exact runtime types, so subclasses of t are not included; T must be a type each
        /// match can be cast to.
        /// </summary>
        public List<T> getFilesOfType<T>(Type t) {
            List<T> files = new List<T>();
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(t)) {
                    files.Add((T)(object)f);
                }
            }
            return files;
        }
        /// <summary>
        /// Unlike hasProjectSettings, this creates an empty settings entry when none exists and
        /// adds it to the list, so the next write saves it.
        /// </summary>
        public ProjectSettingsContainedFile getProjectSettings(string settingsName) {
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(typeof(ProjectSettingsContainedFile)) && f.filename == settingsName) {
                    return (ProjectSettingsContainedFile)f;
                }
            }
            //otherwise create
            ProjectSettingsContainedFile ret = new ProjectSettingsContainedFile(settingsName);
            containedFiles.Add(ret);
            return ret;
        }
        public bool hasProjectSettings(string settingsName) {
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(typeof(ProjectSettingsContainedFile)) && f.filename == settingsName) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Needs both the exact type and the id to match; with no match it returns default(T),
        /// which is null for reference types.
        /// </summary>
        public T getFileById<T>(Type t, int id) {
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(t) && f.id == id) {
                    return (T)(object)f;
                }
            }
            return default(T);
        }
        public void write(string outFileName) {
            // FileMode.Create truncates any existing file, so the whole project is rewritten each
            // time.
            FileStream fs = new FileStream(outFileName, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write(containedFiles.Count);
            foreach(ContainedFile f in containedFiles) {
                // The name length is a character count, which is what load passes to ReadChars.
                writer.Write(f.filename.Length);
                writer.Write(f.filename.ToCharArray());
                writer.Write(f.data.Length);
            }

            // Data is written in a second pass so that the layout matches load, with every header
            // entry before any blob.
            foreach(ContainedFile f in containedFiles) {

                writer.Write(f.data);
            }
            writer.Flush();
            writer.Close();
            fs.Close();
        }
        public byte[] getFile(string filename) {
            foreach(ContainedFile cf in containedFiles) {
                if(cf.filename.Equals(filename)) {
                    // Returns the stored array itself rather than a copy.
                    return cf.data;
                }
            }
            return null;
        }

        public void addFile(ContainedFile newFile) {
            // Removing first keeps names unique; the new entry goes to the end of the list.
            removeFile(newFile.filename);
            containedFiles.Add(newFile);
        }

        public void removeFile(string filename) {
            ContainedFile remove = null;
            foreach(ContainedFile cf in containedFiles) {
                if(cf.filename.Equals(filename)) {
                    remove = cf;
                    // Only the first match is removed, which is enough while addFile keeps names
                    // unique.
                    break;
                }
            }
            if(remove != null) {
                containedFiles.Remove(remove);
            }
        }
    }
}
