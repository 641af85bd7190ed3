using Ralrator.ProjectFiles;
using System.IO;
using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class MusicEditorControl : UserControl
    {
        public MusicPlayer player;
        public int currentchannel;

        /// <summary>
        /// The 59 songs in index order.
        /// </summary>
        public List<Song> songs = new List<Song>();
        private SOMMusicLoader loader;
        private SampleEditorControl sampleControl;

        public MusicEditorControl(MusicPlayer p)
        {
            this.player = p;
        }

        public void setMusicLoader(SOMMusicLoader l)
        {
            loader = l;
        }

        public void setSampleControl(SampleEditorControl s)
        {
            sampleControl = s;
        }

        public void LoadMusic(ProjectFile p)
        {
            songs.Clear();
            loader.LoadMusic(p);
        }

        public void addSong(Song s)
        {
            songs.Add(s);
        }

        public List<Song> getModifiedSongs()
        {
            return songs.FindAll(s => s.modified);
        }

        public void SaveMusicToProject(ProjectFile p)
        {
            loader.saveMusicToProject(p);
        }

        public void SaveAllMusic(BinaryWriter w)
        {
            loader.SaveAllMusic(w, songs);
        }

        public void SetChannelEnabled(int channel, bool enabled)
        {
            // TODO [music]
        }

        public MusicView getMusicView()
        {
            // TODO [music]
            return null;
        }

        public void DrawMusic()
        {
            // TODO [music]
        }

        public void UpdateSongName()
        {
            // TODO [music]
        }

        public void CopySelection()
        {
            // TODO [music]
        }

        public void pasteAfter()
        {
            // TODO [music]
        }

        public void pasteBefore()
        {
            // TODO [music]
        }

        public void AllUpSemitone(int semitones, bool allChannels)
        {
            // TODO [music]
        }

        public void AllDownSemitone(int semitones, bool allChannels)
        {
            // TODO [music]
        }

        public void WriteToMusicFile(BinaryWriter w)
        {
            // TODO [music]
        }

        public void ReadFromMusicFile(BinaryReader r)
        {
            // TODO [music]
        }

        public void abortUpdater()
        {
            // TODO [music]
        }

        public void abortUpdateThreads()
        {
            // TODO [music]
        }

        public void ReadMIDI(BinaryReader r)
        {
            // TODO [music-import]
        }

        public void ReadMOD(string path)
        {
            // TODO [music-import]
        }

    }
}
