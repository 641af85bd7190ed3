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

        public MusicEditorControl(MusicPlayer p)
        {
            this.player = p;
        }

        public void setMusicLoader(SOMMusicLoader l)
        {
            // TODO [loaders]
        }

        public void setSampleControl(SampleEditorControl s)
        {
            // TODO [loaders]
        }

        public void LoadMusic(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void addSong(Song s)
        {
            // TODO [loaders]
        }

        public List<Song> getModifiedSongs()
        {
            // TODO [loaders]
            return null;
        }

        public void SaveMusicToProject(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveAllMusic(BinaryWriter w)
        {
            // TODO [loaders]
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
