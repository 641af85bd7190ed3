namespace Ralrator.ProjectFiles {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using Ralrator;

    public class ProjectFile {
        public string sourceFileName;
        private List<ContainedFile> containedFiles = new List<ContainedFile>();
        public ProjectFile(string sourceFileName) {
            this.sourceFileName = sourceFileName;
        }

        public bool load() {
            bool validRom = true;
            if(File.Exists(sourceFileName)) {
                FileStream fs = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read);
                BinaryReader d = new BinaryReader(fs);
                int num = d.ReadInt32();
                LoggingServer.logDebug("Num files = " + num, "project");
                List<int> sizes = new List<int>();
                List<string> names = new List<string>();
                for(int i = 0;i < num;i++) {
                    int pathLength = d.ReadInt32();
                    LoggingServer.logDebug("filename length = " + pathLength, "project");
                    string path = new string(d.ReadChars(pathLength));
                    LoggingServer.logDebug("filename = " + path, "project");
                    int length = d.ReadInt32();
                    sizes.Add(length);
                    names.Add(path);
                }

                for(int i = 0;i < num;i++) {
                    int length = sizes[i];
                    string path = names[i];
                    byte[] data = d.ReadBytes(length);

                    if(path.StartsWith("song_")) {
                        string[] sp = path.Split('_');
                        int songNum = int.Parse(sp[1]);
                        SongContainedFile compressed = new SongContainedFile(path, data, songNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("event_")) {
                        string[] sp = path.Split('_');
                        int eventNum = int.Parse(sp[1]);
                        EventContainedFile compressed = new EventContainedFile(path, data, eventNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("tileset8_")) {
                        string[] sp = path.Split('_');
                        int tilesetNum = int.Parse(sp[1]);
                        Tileset8ContainedFile compressed = new Tileset8ContainedFile(path, data, tilesetNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("tileset16_")) {
                        string[] sp = path.Split('_');
                        int tilesetNum = int.Parse(sp[1]);
                        Tileset16ContainedFile compressed = new Tileset16ContainedFile(path, data, tilesetNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("sample_")) {
                        string[] sp = path.Split('_');
                        int sampleNum = int.Parse(sp[1]);
                        SampleContainedFile compressed = new SampleContainedFile(path, data, sampleNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("mappiece_")) {
                        string[] sp = path.Split('_');
                        int mappieceNum = int.Parse(sp[1]);
                        MapPieceContainedFile compressed = new MapPieceContainedFile(path, data, mappieceNum);
                        containedFiles.Add(compressed);
                    } else if(path.StartsWith("fullmap_")) {
                        string[] sp = path.Split('_');
                        int mapNum = int.Parse(sp[1]);
                        FullMapContainedFile compressed = new FullMapContainedFile(path, data, mapNum);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("worldmap")) {
                        WorldMapContainedFile compressed = new WorldMapContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("font")) {
                        FontContainedFile compressed = new FontContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("tile")) {
                        TileContainedFile compressed = new TileContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("tilesetpalettes")) {
                        TilesetPalettesContainedFile compressed = new TilesetPalettesContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("doors")) {
                        DoorContainedFile compressed = new DoorContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("displaysettings")) {
                        DisplaySettingsContainedFile compressed = new DisplaySettingsContainedFile(path, data);
                        containedFiles.Add(compressed);
                    } else if(path.Equals("rom.smc")) {
                        RomContainedFile compressed = new RomContainedFile("rom.smc", data);
                        validRom = compressed.readRomRegionAndStuff();
                        containedFiles.Add(compressed);
                    } else {
                        ProjectSettingsContainedFile compressed = new ProjectSettingsContainedFile(path, data);
                        containedFiles.Add(compressed);
                    }
                }
                d.Close();
                fs.Close();
            }
            return validRom;
        }
        public void write() {
            write(sourceFileName);
        }
        public RomContainedFile getRom() {
            foreach(ContainedFile f in containedFiles) {
                if(f.filename.EndsWith(".smc")) {
                    return (RomContainedFile)f;
                }
            }
            return null;
        }
        public List<T> getFilesOfType<T>(Type t) {
            List<T> files = new List<T>();
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(t)) {
                    files.Add((T)(object)f);
                }
            }
            return files;
        }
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
        public T getFileById<T>(Type t, int id) {
            foreach(ContainedFile f in containedFiles) {
                if(f.GetType().Equals(t) && f.id == id) {
                    return (T)(object)f;
                }
            }
            return default(T);
        }
        public void write(string outFileName) {
            FileStream fs = new FileStream(outFileName, FileMode.Create);
            BinaryWriter d = new BinaryWriter(fs);
            d.Write(containedFiles.Count);
            foreach(ContainedFile f in containedFiles) {
                d.Write(f.filename.Length);
                d.Write(f.filename.ToCharArray());
                d.Write(f.data.Length);
            }

            foreach(ContainedFile f in containedFiles) {

                d.Write(f.data);
            }
            d.Flush();
            d.Close();
            fs.Close();
        }
        public byte[] getFile(string filename) {
            foreach(ContainedFile cf in containedFiles) {
                if(cf.filename.Equals(filename)) {
                    return cf.data;
                }
            }
            return null;
        }

        public void addFile(ContainedFile newFile) {
            removeFile(newFile.filename);
            containedFiles.Add(newFile);
        }

        public void removeFile(string filename) {
            ContainedFile remove = null;
            foreach(ContainedFile cf in containedFiles) {
                if(cf.filename.Equals(filename)) {
                    remove = cf;
                    break;
                }
            }
            if(remove != null) {
                containedFiles.Remove(remove);
            }
        }
    }
}
