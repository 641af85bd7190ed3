using Ralrator.ProjectFiles;
using System.IO;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Drawing;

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

        // the view: a song's eight channels as notes over time, pitch upwards (octaves 0-7), and
        // above them, when effects are drawn, a strip per channel with its commands
        private const int TICKS_PER_PIXEL = 2, ROW_HEIGHT = 5, EFFECT_ROW_HEIGHT = 12;
        private static readonly Color[] channelColors = { Color.Red, Color.Blue, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.DeepPink };
        public int currentsong;
        private bool[] channelsEnabled = { true, true, true, true, true, true, true, true };
        // the selected events of the current channel: first index, index after the last
        private int[] selection = new int[2];
        private int dragFrom;
        private List<MusicEvent> clipboard = new List<MusicEvent>();
        // the bar above the view; the player's buttons may join it
        public FlowLayoutPanel toolPanel = new FlowLayoutPanel();
        private NumericUpDown songUpDown = new NumericUpDown();
        private ComboBox channelBox = new ComboBox();
        private Label songLabel = new Label();
        private MusicView view = new MusicView();
        // [samples] Play and Stop, in the tool bar
        private Button playButton = new Button();
        private Button stopButton = new Button();

        public MusicEditorControl(MusicPlayer p)
        {
            this.player = p;
            view.Dock = DockStyle.Fill;
            toolPanel.Dock = DockStyle.Top;
            toolPanel.Height = 30;
            songUpDown.Maximum = 58;
            songUpDown.Width = 50;
            channelBox.DropDownStyle = ComboBoxStyle.DropDownList;
            for (int i = 1; i <= 8; i++)
            {
                channelBox.Items.Add("Channel " + i);
            }
            channelBox.SelectedIndex = 0;
            songLabel.AutoSize = true;
            songLabel.Margin = new Padding(10, 6, 10, 0);
            Label label = new Label();
            label.Text = "Song";
            label.AutoSize = true;
            label.Margin = new Padding(3, 6, 0, 0);
            playButton.Text = "Play";
            stopButton.Text = "Stop";
            playButton.Click += delegate { player.Play(); };
            stopButton.Click += delegate { player.Stop(); };
            toolPanel.Controls.AddRange(new Control[] { label, songUpDown, channelBox, songLabel, playButton, stopButton });
            this.Controls.Add(view);
            this.Controls.Add(toolPanel);
            songUpDown.ValueChanged += delegate
            {
                currentsong = (int)songUpDown.Value;
                selection[0] = selection[1] = 0;
                UpdateSongName();
                DrawMusic();
            };
            channelBox.SelectedIndexChanged += delegate
            {
                if (currentchannel != channelBox.SelectedIndex)
                {
                    currentchannel = channelBox.SelectedIndex;
                    selection[0] = selection[1] = 0;
                    view.Invalidate();
                }
            };
            view.Paint += paintMusic;
            view.Scroll += delegate { view.Invalidate(); };
            view.MouseDown += viewMouseDown;
            view.MouseMove += delegate (object s, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    select(dragFrom, tickAt(e.X));
                }
            };
        }

        private int rollTop()
        {
            return view.effectsDrawn ? 8 * EFFECT_ROW_HEIGHT : 0;
        }

        private List<MusicEvent> currentChannel()
        {
            return getCurrentSong().channels[currentchannel];
        }

        private int selStart()
        {
            return Math.Min(selection[0], currentChannel().Count);
        }

        private int selEnd()
        {
            return Math.Min(selection[1], currentChannel().Count);
        }

        private int tickAt(int x)
        {
            return (x - view.AutoScrollPosition.X) * TICKS_PER_PIXEL;
        }

        private int pitchOf(MusicEvent e)
        {
            return e.args[0] * 12 + e.type / 14;
        }

        private void songChanged()
        {
            getCurrentSong().modified = true;
            UpdateSongName();
            DrawMusic();
        }

        /// <summary>
        /// Selects the events of the current channel that the ticks from a to b touch: a click
        /// on a note selects it, and a click past the channel's end selects nothing there.
        /// </summary>
        private void select(int a, int b)
        {
            List<MusicEvent> channel = currentChannel();
            int from = Math.Min(a, b), to = Math.Max(a, b);
            selection[0] = channel.FindIndex(e => e.xdraw + e.width > from);
            selection[1] = channel.FindIndex(e => e.xdraw > to);
            selection[0] = selection[0] < 0 ? channel.Count : selection[0];
            selection[1] = selection[1] < 0 ? channel.Count : selection[1];
            view.Invalidate();
        }

        /// <summary>
        /// A click on a channel's effect row or on one of its notes makes it the current channel,
        /// then starts a selection there.
        /// </summary>
        private void viewMouseDown(object sender, MouseEventArgs e)
        {
            if (getCurrentSong() == null || e.Button != MouseButtons.Left)
            {
                return;
            }
            int tick = tickAt(e.X), y = e.Y - view.AutoScrollPosition.Y;
            int pitch = 95 - (y - rollTop()) / ROW_HEIGHT;
            for (int i = 0; i < 8; i++)
            {
                int ch = (currentchannel + i) % 8;
                bool onRow = y < rollTop() && y / EFFECT_ROW_HEIGHT == ch;
                if (onRow || (y >= rollTop() && channelsEnabled[ch] && getCurrentSong().channels[ch].Exists(ev => ev.type < 12 * 14 && pitchOf(ev) == pitch && ev.xdraw <= tick && tick < ev.xdraw + ev.width)))
                {
                    currentchannel = ch;
                    channelBox.SelectedIndex = ch;
                    break;
                }
            }
            dragFrom = tick;
            select(tick, tick);
        }

        private void paintMusic(object sender, PaintEventArgs pe)
        {
            Song song = getCurrentSong();
            if (song == null)
            {
                return;
            }
            Graphics g = pe.Graphics;
            g.TranslateTransform(view.AutoScrollPosition.X, view.AutoScrollPosition.Y);
            int left = -view.AutoScrollPosition.X, right = left + view.ClientSize.Width, top = rollTop();
            List<MusicEvent> channel = currentChannel();
            int x0 = selStart() < channel.Count ? channel[selStart()].xdraw : (channel.Count == 0 ? 0 : channel[channel.Count - 1].xdraw + channel[channel.Count - 1].width);
            int x1 = selEnd() > selStart() ? channel[selEnd() - 1].xdraw + channel[selEnd() - 1].width : x0;
            // the selection, under the notes; an empty one is a mark where a paste goes
            g.FillRectangle(Brushes.LightSteelBlue, x0 / TICKS_PER_PIXEL, 0, Math.Max(2, (x1 - x0) / TICKS_PER_PIXEL), top + 96 * ROW_HEIGHT);
            for (int p = 0; p < 96; p++)
            {
                int y = top + (95 - p) * ROW_HEIGHT + ROW_HEIGHT;
                if (view.noteLinesDrawn)
                {
                    g.DrawLine(Pens.Gainsboro, left, y, right, y);
                }
                if (view.cLinesDrawn && p % 12 == 0)
                {
                    g.DrawLine(Pens.DimGray, left, y, right, y);
                    g.DrawString("C" + p / 12, Font, Brushes.DimGray, left + 2, y - 14);
                }
            }
            for (int i = 1; i <= 8; i++)
            {
                int ch = (currentchannel + i) % 8;
                Brush brush = new SolidBrush(channelsEnabled[ch] ? channelColors[ch] : Color.LightGray);
                int octave = -1;
                foreach (MusicEvent e in song.channels[ch])
                {
                    int x = e.xdraw / TICKS_PER_PIXEL;
                    if (x > right)
                    {
                        break;
                    }
                    if (e.type >= 0xD2 && view.effectsDrawn && x >= left - 20)
                    {
                        g.FillRectangle(brush, x, ch * EFFECT_ROW_HEIGHT + 2, 2, EFFECT_ROW_HEIGHT - 3);
                        g.DrawString(e.type.ToString("X2"), Font, brush, x + 2, ch * EFFECT_ROW_HEIGHT - 1);
                    }
                    // pitches 12-14 are no notes (ties and rests)
                    if (e.type >= 12 * 14)
                    {
                        continue;
                    }
                    int w = Math.Max(1, e.width / TICKS_PER_PIXEL - 1), y = top + (95 - pitchOf(e)) * ROW_HEIGHT;
                    if (x + w >= left)
                    {
                        g.FillRectangle(brush, x, y, w, ROW_HEIGHT);
                        if (ch == currentchannel)
                        {
                            g.DrawRectangle(Pens.Black, x, y, w, ROW_HEIGHT);
                        }
                        if (view.octavesDrawn && e.args[0] != octave)
                        {
                            g.DrawString("" + e.args[0], Font, brush, x, y - 14);
                        }
                    }
                    octave = e.args[0];
                }
                brush.Dispose();
            }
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
            channelsEnabled[channel] = enabled;
            player.SetChannelEnabled(channel, enabled);
            view.Invalidate();
        }

        /// <summary>
        /// False for a channel muted or greyed through the Channels Enabled and Solo Channel menus.
        /// </summary>
        public bool isChannelEnabled(int channel)
        {
            return channelsEnabled[channel];
        }

        public MusicView getMusicView()
        {
            return view;
        }

        public Song getCurrentSong()
        {
            return currentsong < songs.Count ? songs[currentsong] : null;
        }

        public void DrawMusic()
        {
            int end = 0;
            if (getCurrentSong() != null)
            {
                foreach (List<MusicEvent> channel in getCurrentSong().channels)
                {
                    if (channel.Count > 0)
                    {
                        end = Math.Max(end, channel[channel.Count - 1].xdraw + channel[channel.Count - 1].width);
                    }
                }
            }
            view.AutoScrollMinSize = new Size(end / TICKS_PER_PIXEL + 40, rollTop() + 96 * ROW_HEIGHT);
            view.Invalidate();
        }

        public void UpdateSongName()
        {
            songLabel.Text = getCurrentSong() == null ? "No song" : "Song " + currentsong + " of " + songs.Count + (getCurrentSong().modified ? " (modified)" : "");
        }

        public void CopySelection()
        {
            if (selEnd() == selStart())
            {
                Form1.instance.StatusMessage("Select notes to copy first.");
                return;
            }
            clipboard = currentChannel().GetRange(selStart(), selEnd() - selStart()).ConvertAll(e => e.copy());
        }

        public void pasteAfter()
        {
            paste(selEnd());
        }

        public void pasteBefore()
        {
            paste(selStart());
        }

        /// <summary>
        /// Inserts copies of the copied events at index 'at' of the current channel and selects
        /// them. Jumps (FA) to an event at or after 'at' follow that event.
        /// </summary>
        private void paste(int at)
        {
            if (clipboard.Count == 0)
            {
                Form1.instance.StatusMessage("Nothing copied.");
                return;
            }
            List<MusicEvent> channel = currentChannel();
            channel.InsertRange(at, clipboard.ConvertAll(e => e.copy()));
            foreach (MusicEvent e in channel)
            {
                int target = e.type == 0xFA ? e.args[0] + e.args[1] * 256 : -1;
                if (target >= at)
                {
                    target += clipboard.Count;
                    e.args[0] = (byte)target;
                    e.args[1] = (byte)(target >> 8);
                }
            }
            int x = 0;
            foreach (MusicEvent e in channel)
            {
                e.xdraw = x;
                x += e.width;
            }
            selection[0] = at;
            selection[1] = at + clipboard.Count;
            songChanged();
        }

        public void AllUpSemitone(int semitones, bool allChannels)
        {
            transpose(semitones, allChannels);
        }

        public void AllDownSemitone(int semitones, bool allChannels)
        {
            transpose(-semitones, allChannels);
        }

        /// <summary>
        /// Moves the notes (pitches 0-11 of a note type, pitch * 14 + length) of the current
        /// channel, or of every channel, by 'semitones'; the octave argument follows. Nothing moves
        /// if a note would leave octaves 0-7.
        /// </summary>
        private void transpose(int semitones, bool allChannels)
        {
            List<MusicEvent> notes = new List<MusicEvent>();
            foreach (List<MusicEvent> channel in allChannels ? getCurrentSong().channels : new List<List<MusicEvent>> { currentChannel() })
            {
                notes.AddRange(channel.FindAll(e => e.type < 12 * 14));
            }
            if (notes.Exists(e => e.args[0] * 12 + e.type / 14 + semitones < 0 || e.args[0] * 12 + e.type / 14 + semitones >= 96))
            {
                Form1.instance.StatusMessage("A note would leave octaves 0-7; nothing was moved.");
                return;
            }
            foreach (MusicEvent e in notes)
            {
                int pitch = e.args[0] * 12 + e.type / 14 + semitones;
                e.type = (byte)(pitch % 12 * 14 + e.type % 14);
                e.args[0] = (byte)(pitch / 12);
            }
            songChanged();
        }

        public void WriteToMusicFile(BinaryWriter w)
        {
            w.Write(new SongContainedFile(getCurrentSong()).data);
        }

        /// <summary>
        /// Replaces the current song by a song file's; a file of an unknown version (decodeSong
        /// shows why) leaves the song as it was.
        /// </summary>
        public void ReadFromMusicFile(BinaryReader r)
        {
            Song read = new SongContainedFile("", r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)), currentsong).decodeSong();
            if (read.channels.Count == 8)
            {
                read.songIndex = currentsong;
                songs[currentsong] = read;
                selection[0] = selection[1] = 0;
                songChanged();
            }
        }

        /// <summary>
        /// The control starts no thread of its own: it draws on the window's thread.
        /// </summary>
        public void abortUpdater()
        {
        }

        public void abortUpdateThreads()
        {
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
