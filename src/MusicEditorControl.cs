/*
 * Edits a list of songs, each with eight channels of music events, in a scrollable piano-roll view
 * with pitch rising upward and time running to the right. The current song and channel, together
 * with a pair of event indices for the selection, decide what mouse drags select and what copy,
 * paste and transpose change. Every edit ends in songChanged, which marks the song modified,
 * refreshes the label and recomputes the scroll area before repainting. Imports from MIDI files
 * and from MOD, S3M or XM modules all reduce their input to lists of start tick, end tick and
 * pitch, which importNotes rewrites into the channels through addEvents.
 */
using Ralrator.ProjectFiles;
using System.IO;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using NAudio.Midi;
using SharpMod.Loaders;

namespace Ralrator
{
    /// <summary>
    /// Event types hold pitch * 14 + length, with pitch 0-11 a note, 12 a tie and 13 a rest, and
    /// the first argument holds the octave; types from 0xD2 up are commands drawn in the effect
    /// strip.
    /// </summary>
    public class MusicEditorControl : UserControl
    {
        /// <summary>
        /// Receives the Play and Stop clicks and the channel mute settings.
        /// </summary>
        public MusicPlayer player;
        /// <summary>
        /// Index 0-7 of the channel that selection, copy, paste and single-channel transpose act
        /// on.
        /// </summary>
        public int currentchannel;

        /// <summary>
        /// The 59 songs in index order.
        /// </summary>
        public List<Song> songs = new List<Song>();
        /// <summary>
        /// Only called through; this control never creates it, so setMusicLoader must run before
        /// LoadMusic, SaveMusicToProject or SaveAllMusic.
        /// </summary>
        private SOMMusicLoader loader;
        /// <summary>
        /// Stored by setSampleControl and not read anywhere in this control.
        /// </summary>
        private SampleEditorControl sampleControl;

        // the view: a song's eight channels as notes over time, pitch upwards (octaves 0-7), and
        // above them, when effects are drawn, a strip per channel with its commands
        private const int TICKS_PER_PIXEL = 2, ROW_HEIGHT = 5, EFFECT_ROW_HEIGHT = 12;
        /// <summary>
        /// Indexed by channel number, so a channel keeps its color whichever channel is current.
        /// </summary>
        private static readonly Color[] channelColors = { Color.Red, Color.Blue, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.DeepPink };
        /// <summary>
        /// Index into songs; the up-down caps it at 58, and getCurrentSong yields null while it is
        /// past the loaded songs.
        /// </summary>
        public int currentsong;
        /// <summary>
        /// A disabled channel is painted grey and is skipped when a click on a note picks the
        /// current channel; the setting is also passed on to the player.
        /// </summary>
        private bool[] channelsEnabled = { true, true, true, true, true, true, true, true };
        // the selected events of the current channel: first index, index after the last
        private int[] selection = new int[2];
        /// <summary>
        /// Tick where the left button went down; dragging selects from here to the pointer.
        /// </summary>
        private int dragFrom;
        /// <summary>
        /// Filled by CopySelection and read by paste; it stays until the next copy, so one copy can
        /// be pasted several times.
        /// </summary>
        private List<MusicEvent> clipboard = new List<MusicEvent>();
        // the bar above the view; the player's buttons may join it
        public FlowLayoutPanel toolPanel = new FlowLayoutPanel();
        /// <summary>
        /// Picks the song index 0-58.
        /// </summary>
        private NumericUpDown songUpDown = new NumericUpDown();
        private ComboBox channelBox = new ComboBox();
        private Label songLabel = new Label();
        /// <summary>
        /// Owns the scroll position and the drawing flags that paintMusic and DrawMusic read.
        /// </summary>
        private MusicView view = new MusicView();
        // Play and Stop, in the tool bar
        private Button playButton = new Button();
        private Button stopButton = new Button();

        /// <summary>
        /// The Play and Stop buttons call the player directly.
        /// </summary>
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
            // The Fill view is added before the Top panel, so the panel takes its strip first and
            // the view fills the rest.
            this.Controls.Add(view);
            this.Controls.Add(toolPanel);
            songUpDown.ValueChanged += delegate
            {
                currentsong = (int)songUpDown.Value;
                // Selection indices belong to the previous song, so they are reset before the
                // redraw.
                selection[0] = selection[1] = 0;
                UpdateSongName();
                DrawMusic();
            };
            channelBox.SelectedIndexChanged += delegate
            {
                // mouseDown sets currentchannel before changing the box, so this test fails there
                // and the selection it just began is kept.
                if (currentchannel != channelBox.SelectedIndex)
                {
                    currentchannel = channelBox.SelectedIndex;
                    selection[0] = selection[1] = 0;
                    view.Invalidate();
                }
            };
            view.Paint += paintMusic;
            // Every visible coordinate depends on the scroll offset, so the whole view is redrawn
            // after scrolling.
            view.Scroll += delegate { view.Invalidate(); };
            view.MouseDown += viewMouseDown;
            view.MouseMove += delegate (object s, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Moving with the left button held extends the selection from the press point
                    // to the pointer, in either direction.
                    select(dragFrom, tickAt(e.X));
                }
            };
        }

        /// <summary>
        /// Height of the effect strips above the roll: 8 * 12 = 96 pixels when effects are shown,
        /// otherwise 0.
        /// </summary>
        private int rollTop()
        {
            return view.effectsDrawn ? 8 * EFFECT_ROW_HEIGHT : 0;
        }

        private List<MusicEvent> currentChannel()
        {
            return getCurrentSong().channels[currentchannel];
        }

        /// <summary>
        /// Clamped to the channel's length so GetRange and indexing stay in range even when the
        /// stored index is past the end.
        /// </summary>
        private int selStart()
        {
            return Math.Min(selection[0], currentChannel().Count);
        }

        private int selEnd()
        {
            return Math.Min(selection[1], currentChannel().Count);
        }

        /// <summary>
        /// AutoScrollPosition.X is zero or negative, so subtracting it adds the scrolled distance;
        /// x = 10 with a scroll of -100 gives (10 + 100) * 2 = 220 ticks.
        /// </summary>
        private int tickAt(int x)
        {
            return (x - view.AutoScrollPosition.X) * TICKS_PER_PIXEL;
        }

        /// <summary>
        /// Absolute semitone, with type / 14 giving the pitch within the octave; type 5 * 14 + 3 =
        /// 73 in octave 4 gives 48 + 5 = 53.
        /// </summary>
        private int pitchOf(MusicEvent e)
        {
            return e.args[0] * 12 + e.type / 14;
        }

        /// <summary>
        /// Shared ending of every edit: marks the song for saving, refreshes the label and resizes
        /// and repaints the view.
        /// </summary>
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
            // from is the first event ending after from, and to is the first event starting after
            // to, so a click at tick t selects the one event covering [xdraw, xdraw + width).
            List<MusicEvent> channel = currentChannel();
            int from = Math.Min(a, b), to = Math.Max(a, b);
            selection[0] = channel.FindIndex(delegate(MusicEvent e) { return e.xdraw + e.width > from; });
            selection[1] = channel.FindIndex(delegate(MusicEvent e) { return e.xdraw > to; });
            // FindIndex returns -1 when nothing matches; Count turns that into an empty selection
            // at the channel's end, where pasteAfter appends.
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
            // y is in content coordinates, so scrolling the view vertically does not shift the
            // pitch rows.
            int tick = tickAt(e.X), y = e.Y - view.AutoScrollPosition.Y;
            // The top roll row is pitch 95; y - rollTop() = 12 gives row 2, which is pitch 93.
            int pitch = 95 - (y - rollTop()) / ROW_HEIGHT;
            // The search begins at the current channel, so where notes of several channels
            // overlap, the current one stays chosen.
            for (int i = 0; i < 8; i++)
            {
                int ch = (currentchannel + i) % 8;
                // In the effect strips, row y / 12 is the channel, and a click there picks that
                // channel even if it is disabled.
                bool onRow = y < rollTop() && y / EFFECT_ROW_HEIGHT == ch;
                // Only notes (type below 168) are hit-tested here, since ties and rests have no
                // row of their own.
                if (onRow || (y >= rollTop() && channelsEnabled[ch] && getCurrentSong().channels[ch].Exists(delegate(MusicEvent ev) { return ev.type < 12 * 14 && pitchOf(ev) == pitch && ev.xdraw <= tick && tick < ev.xdraw + ev.width; })))
                {
                    currentchannel = ch;
                    channelBox.SelectedIndex = ch;
                    break;
                }
            }
            // The selection starts empty or on the clicked event; mouse moves then widen it from
            // dragFrom.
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
            // After this transform, everything is drawn in content coordinates; left and right
            // bound the visible part of that content.
            g.TranslateTransform(view.AutoScrollPosition.X, view.AutoScrollPosition.Y);
            int left = -view.AutoScrollPosition.X, right = left + view.ClientSize.Width, top = rollTop();
            List<MusicEvent> channel = currentChannel();
            // x0 and x1 are ticks: x0 is the start of the first selected event, or the channel's
            // end when the selection lies at the end, and x1 is the end of the last selected
            // event, or x0 when the selection is empty.
            int x0 = selStart() < channel.Count ? channel[selStart()].xdraw : (channel.Count == 0 ? 0 : channel[channel.Count - 1].xdraw + channel[channel.Count - 1].width);
            int x1 = selEnd() > selStart() ? channel[selEnd() - 1].xdraw + channel[selEnd() - 1].width : x0;
            // the selection, under the notes; an empty one is a mark where a paste goes
            g.FillRectangle(Brushes.LightSteelBlue, x0 / TICKS_PER_PIXEL, 0, Math.Max(2, (x1 - x0) / TICKS_PER_PIXEL), top + 96 * ROW_HEIGHT);
            for (int p = 0; p < 96; p++)
            {
                // Bottom edge of pitch p's row, where its line and C label go.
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
            // Channels are drawn from currentchannel + 1 around to currentchannel itself, so the
            // current channel is painted last and lies on top.
            for (int i = 1; i <= 8; i++)
            {
                int ch = (currentchannel + i) % 8;
                Brush brush = new SolidBrush(channelsEnabled[ch] ? channelColors[ch] : Color.LightGray);
                int octave = -1;
                foreach (MusicEvent e in song.channels[ch])
                {
                    int x = e.xdraw / TICKS_PER_PIXEL;
                    // The loop relies on xdraw rising along the channel, so once an event starts
                    // right of the view, the rest of the channel is skipped.
                    if (x > right)
                    {
                        break;
                    }
                    // A command is also drawn when it starts up to 20 pixels left of the view, so
                    // its label stays partly readable as it scrolls out.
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
                    // Half the width minus one pixel leaves a one-pixel gap between consecutive
                    // notes, with never less than one pixel of note.
                    int w = Math.Max(1, e.width / TICKS_PER_PIXEL - 1), y = top + (95 - pitchOf(e)) * ROW_HEIGHT;
                    if (x + w >= left)
                    {
                        g.FillRectangle(brush, x, y, w, ROW_HEIGHT);
                        if (ch == currentchannel)
                        {
                            g.DrawRectangle(Pens.Black, x, y, w, ROW_HEIGHT);
                        }
                        // The octave is written only where it changes from the channel's previous
                        // note.
                        if (view.octavesDrawn && e.args[0] != octave)
                        {
                            g.DrawString("" + e.args[0], Font, brush, x, y - 14);
                        }
                    }
                    // Updated for notes outside the view too, so the first visible note is labeled
                    // only if its octave really changed.
                    octave = e.args[0];
                }
                // A new brush is made for each channel and freed here.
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
            // Emptied before the loader runs, so songs of an earlier project do not remain.
            songs.Clear();
            loader.LoadMusic(p);
        }

        public void addSong(Song s)
        {
            songs.Add(s);
        }

        public List<Song> getModifiedSongs()
        {
            return songs.FindAll(delegate(Song s) { return s.modified; });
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
            // Channel 0-7; the change goes both to the painting and to the player.
            channelsEnabled[channel] = enabled;
            player.SetChannelEnabled(channel, enabled);
            view.Invalidate();
        }

        public MusicView getMusicView()
        {
            return view;
        }

        public Song getCurrentSong()
        {
            // Null while no song exists at currentsong; paintMusic and viewMouseDown check for it
            // before using the song.
            return currentsong < songs.Count ? songs[currentsong] : null;
        }

        public void DrawMusic()
        {
            // Latest end tick over all eight channels, which sets how far the view can scroll.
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
            // 40 spare pixels follow the last event, and the height is the effect strips plus 96
            // rows of 5 pixels.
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
            // The events are taken through copy() here and again when pasted.
            clipboard = currentChannel().GetRange(selStart(), selEnd() - selStart()).ConvertAll(delegate(MusicEvent e) { return e.copy(); });
        }

        public void pasteAfter()
        {
            // Inserts after the selection, or at the end when the selection is past the end.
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
            // Insertion happens before the jump fix-up below, so the fix-up's indices already
            // refer to the new list.
            channel.InsertRange(at, clipboard.ConvertAll(delegate(MusicEvent e) { return e.copy(); }));
            foreach (MusicEvent e in channel)
            {
                // An FA jump's target is a 16-bit event index, low byte first; with at = 10 and
                // three events pasted, a target of 12 becomes 15, while a target of 9 stays the
                // same.
                int target = e.type == 0xFA ? e.args[0] + e.args[1] * 256 : -1;
                if (target >= at)
                {
                    target += clipboard.Count;
                    e.args[0] = (byte)target;
                    e.args[1] = (byte)(target >> 8);
                }
            }
            // Later events move right by the pasted width, so draw positions are rebuilt from tick
            // 0 as running sums of widths.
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
            // With allChannels false, only the current channel's list is searched.
            foreach (List<MusicEvent> channel in allChannels ? getCurrentSong().channels : new List<List<MusicEvent>> { currentChannel() })
            {
                notes.AddRange(channel.FindAll(delegate(MusicEvent e) { return e.type < 12 * 14; }));
            }
            // The check covers every note before any note changes, so a move either happens
            // completely or not at all.
            if (notes.Exists(delegate(MusicEvent e) { return e.args[0] * 12 + e.type / 14 + semitones < 0 || e.args[0] * 12 + e.type / 14 + semitones >= 96; }))
            {
                Form1.instance.StatusMessage("A note would leave octaves 0-7; nothing was moved.");
                return;
            }
            foreach (MusicEvent e in notes)
            {
                int pitch = e.args[0] * 12 + e.type / 14 + semitones;
                // Keeps the length part (type % 14) and changes only the pitch part; type 11 * 14
                // + 4 = 158 in octave 3 moved up 2 gives pitch 49, type 1 * 14 + 4 = 18, octave 4.
                e.type = (byte)(pitch % 12 * 14 + e.type % 14);
                e.args[0] = (byte)(pitch / 12);
            }
            songChanged();
        }

        public void WriteToMusicFile(BinaryWriter w)
        {
            // Only the current song is written.
            w.Write(new SongContainedFile(getCurrentSong()).data);
        }

        /// <summary>
        /// Replaces the current song by a song file's; a file of an unknown version (decodeSong
        /// shows why) leaves the song as it was.
        /// </summary>
        public void ReadFromMusicFile(BinaryReader r)
        {
            // Reads everything left in the stream as one song file.
            Song read = new SongContainedFile("", r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)), currentsong).decodeSong();
            if (read.channels.Count == 8)
            {
                // Takes the slot of the song it replaces; the old selection indices no longer fit,
                // so they are cleared.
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

        /// <summary>
        /// Like abortUpdater, there is nothing here to stop.
        /// </summary>
        public void abortUpdateThreads()
        {
        }

        /// <summary>
        /// Imports a MIDI file: the notes of its first eight tracks or channels that have notes
        /// (by track, then channel) go to channels 0-7 of the current song, a beat to 48 ticks.
        /// </summary>
        public void ReadMIDI(BinaryReader r)
        {
            MidiFile midi;
            try
            {
                // Any exception the NAudio reader throws is reported, and the song stays
                // unchanged.
                midi = new MidiFile(r.BaseStream, false);
            }
            catch (Exception e)
            {
                Form1.instance.StatusMessage("The file is not a MIDI file (" + e.Message + "); the song was not changed.");
                return;
            }
            SortedDictionary<int, List<int[]>> parts = new SortedDictionary<int, List<int[]>>();
            for (int t = 0; t < midi.Tracks; t++)
            {
                foreach (MidiEvent e in midi.Events[t])
                {
                    NoteOnEvent on = e as NoteOnEvent;
                    // Only note-ons that NAudio paired with an ending event are taken, since a
                    // note needs an end tick.
                    if (on != null && on.OffEvent != null)
                    {
                        // track * 16 + channel keeps each MIDI channel of each track apart, and
                        // the sorted keys order the parts by track, then channel.
                        int key = t * 16 + on.Channel;
                        if (!parts.ContainsKey(key))
                        {
                            parts[key] = new List<int[]>();
                        }
                        // Times are scaled to 48 ticks a quarter note; at 480 per quarter, time
                        // 960 becomes 96. The pitch is lowered 12, so MIDI note 60 becomes 48, C
                        // in octave 4.
                        parts[key].Add(new int[] { (int)(on.AbsoluteTime * 48 / midi.DeltaTicksPerQuarterNote), (int)(on.OffEvent.AbsoluteTime * 48 / midi.DeltaTicksPerQuarterNote), on.NoteNumber - 12 });
                    }
                }
            }
            importNotes(new List<List<int[]>>(parts.Values), "MIDI file");
        }

        /// <summary>
        /// Imports the patterns of a MOD, S3M or XM module in its order list: the notes of its
        /// first eight channels, a row to 12 ticks (four rows a beat). A note lasts up to the next
        /// note or note off of its channel.
        /// </summary>
        public void ReadMOD(string path)
        {
            List<int[]> rows;
            try
            {
                // Exceptions from reading or parsing are logged and then handled like a file of an
                // unknown format.
                rows = readModuleRows(File.ReadAllBytes(path));
            }
            catch (Exception e)
            {
                rows = null;
                LoggingServer.logDebug("Module read failed: " + e, "music");
            }
            if (rows == null)
            {
                Form1.instance.StatusMessage(Path.GetFileName(path) + " is not a MOD, S3M or XM module; the song was not changed.");
                return;
            }
            List<List<int[]>> notes = new List<List<int[]>>();
            for (int c = 0; c < 8; c++)
            {
                notes.Add(new List<int[]>());
            }
            // The extra pass after the last row uses a note off (-2) to close every note still
            // open at the song's end.
            for (int i = 0; i <= rows.Count; i++)
            {
                for (int c = 0; c < 8; c++)
                {
                    int n = i < rows.Count ? rows[i][c] : -2;
                    // Any note or note off ends the channel's open note (end -1) at this row; a
                    // note at row 0 and a note off at row 3 give [0, 36, n].
                    if (n != -1 && notes[c].Count > 0 && notes[c][notes[c].Count - 1][1] < 0)
                    {
                        notes[c][notes[c].Count - 1][1] = i * 12;
                    }
                    if (n >= 0)
                    {
                        notes[c].Add(new int[] { i * 12, -1, n });
                    }
                }
            }
            importNotes(notes, "module");
        }

        /// <summary>
        /// The rows of a module in its order list, each the notes of channels 0-7 counted in
        /// semitones from C-0 (-1 none, -2 note off); MOD's period 428 is C-4. Null for a file of
        /// none of the three formats.
        /// </summary>
        private static List<int[]> readModuleRows(byte[] d)
        {
            List<int[]> rows = new List<int[]>();
            // MOD keeps its format tag at offset 1080, just before the pattern data at 1084.
            string tag = d.Length >= 1084 ? Encoding.ASCII.GetString(d, 1080, 4) : "";
            if (d.Length > 0x60 && Encoding.ASCII.GetString(d, 0x2C, 4) == "SCRM")
            {
                int ordNum = BitConverter.ToUInt16(d, 0x20), insNum = BitConverter.ToUInt16(d, 0x22);
                // The order list starts at 0x60; 255 ends it, and 254 entries are passed over.
                for (int o = 0; o < ordNum && d[0x60 + o] != 255; o++)
                {
                    if (d[0x60 + o] == 254)
                    {
                        continue;
                    }
                    // The pattern's pointer follows the order and instrument pointers; times 16 it
                    // is a file offset, and the 2 skips the pattern's packed length.
                    int at = BitConverter.ToUInt16(d, 0x60 + ordNum + insNum * 2 + d[0x60 + o] * 2) * 16 + 2;
                    for (int row = 0; row < 64; row++)
                    {
                        int[] r = emptyRow();
                        // A packed row is a list of entries that ends with a zero byte; each
                        // entry's low five bits name the channel.
                        for (int what; (what = d[at++]) != 0; )
                        {
                            if ((what & 32) != 0 && (what & 31) < 8)
                            {
                                // The note byte holds the octave in its high nibble and the
                                // semitone in its low; 0x45 gives 4 * 12 + 5 = 53, with 255
                                // meaning no note and 254 a note off.
                                r[what & 31] = d[at] == 255 ? -1 : d[at] == 254 ? -2 : (d[at] >> 4) * 12 + (d[at] & 15);
                            }
                            // Bit 32 brings note and instrument (2 bytes), bit 64 the volume (1),
                            // and bit 128 the command and its value (2), all skipped past here.
                            at += ((what & 32) != 0 ? 2 : 0) + ((what & 64) != 0 ? 1 : 0) + ((what & 128) != 0 ? 2 : 0);
                        }
                        rows.Add(r);
                    }
                }
                return rows;
            }
            if (d.Length > 336 && Encoding.ASCII.GetString(d, 0, 17) == "Extended Module: ")
            {
                XMHEADER h = new XMHEADER();
                h.headersize = BitConverter.ToInt32(d, 60);
                h.songlength = BitConverter.ToInt16(d, 64);
                h.numchn = BitConverter.ToInt16(d, 68);
                h.numpat = BitConverter.ToInt16(d, 70);
                List<int> patternAt = new List<int>();
                List<XMPATHEADER> patterns = new List<XMPATHEADER>();
                // Pattern headers follow the main header in sequence; each pattern's data starts
                // after its header and runs for packsize bytes.
                for (int p = 0, at = 60 + h.headersize; p < h.numpat; p++)
                {
                    XMPATHEADER ph = new XMPATHEADER();
                    ph.size = BitConverter.ToInt32(d, at);
                    ph.numrows = BitConverter.ToInt16(d, at + 5);
                    ph.packsize = BitConverter.ToUInt16(d, at + 7);
                    patternAt.Add(at + ph.size);
                    patterns.Add(ph);
                    at += ph.size + ph.packsize;
                }
                for (int o = 0; o < h.songlength; o++)
                {
                    // The order table starts at offset 80.
                    h.orders[o] = d[80 + o];
                    XMPATHEADER ph = patterns[h.orders[o]];
                    int at = patternAt[h.orders[o]];
                    for (int row = 0; row < ph.numrows; row++)
                    {
                        int[] r = emptyRow();
                        // A packsize of 0 is an empty pattern with no bytes, so its rows are added
                        // without reading.
                        for (int c = 0; c < h.numchn && ph.packsize > 0; c++)
                        {
                            // a packed cell says by its bits which of note, instrument, volume,
                            // effect and parameter follow; else the note is its first byte
                            int mask = (d[at] & 0x80) != 0 ? d[at++] : 0x1F, note = (mask & 1) != 0 ? d[at] : 0;
                            for (int k = 0; k < 5; k++)
                            {
                                // Advances past one byte for each of the five low mask bits set; a
                                // mask of 0x83 moves on 2 bytes, past the note and the instrument.
                                at += mask >> k & 1;
                            }
                            if (c < 8 && note > 0)
                            {
                                // XM notes 1-96 become 0-95, and 97 is a note off.
                                r[c] = note == 97 ? -2 : note - 1;
                            }
                        }
                        rows.Add(r);
                    }
                }
                return rows;
            }
            // "M.K.", "M!K!" and "FLT4" mean four channels, "xCHN" takes one digit and "xxCH" two
            // digits; any other tag gives 0, so the file is refused.
            int chn = tag == "M.K." || tag == "M!K!" || tag == "FLT4" ? 4 : tag.EndsWith("CHN") ? tag[0] - '0' : tag.EndsWith("CH") ? int.Parse(tag.Substring(0, 2)) : 0;
            if (chn <= 0)
            {
                return null;
            }
            // Song length is at 950 and the order table at 952; every pattern has 64 rows of chn
            // cells, each 4 bytes long.
            for (int o = 0; o < d[950]; o++)
            {
                for (int row = 0; row < 64; row++)
                {
                    int[] r = emptyRow();
                    for (int c = 0; c < Math.Min(8, chn); c++)
                    {
                        // The period is 12 bits: the low nibble of the cell's first byte above the
                        // whole second byte.
                        int at = 1084 + ((d[952 + o] * 64 + row) * chn + c) * 4, period = (d[at] & 15) << 8 | d[at + 1];
                        if (period > 0)
                        {
                            // Each halving of the period is an octave up: 428 gives 48, and 214
                            // gives 12 + 48 = 60. MOD has no note off, so a note lasts until the
                            // next one.
                            r[c] = (int)Math.Round(12 * Math.Log(428.0 / period, 2)) + 48;
                        }
                    }
                    rows.Add(r);
                }
            }
            return rows;
        }

        /// <summary>
        /// Eight channels, all set to no note (-1).
        /// </summary>
        private static int[] emptyRow()
        {
            return new int[] { -1, -1, -1, -1, -1, -1, -1, -1 };
        }

        /// <summary>
        /// Puts the notes of up to eight parts (start tick, end tick, semitones from C0) into
        /// channels 0-7 of the current song in place of their notes and what follows them; each
        /// channel keeps the commands before its first note. A part plays one note at a time: of
        /// notes that start together the highest, up to the next start. Rests fill the gaps; each
        /// event takes the note length nearest to what is left to its end, and a longer note goes
        /// on in ties. Notes leave octaves 0-7 by whole octaves.
        /// </summary>
        private void importNotes(List<List<int[]>> parts, string what)
        {
            // used counts every part with notes, even those past the eighth, which are not
            // imported.
            int used = parts.FindAll(delegate(List<int[]> p) { return p.Count > 0; }).Count;
            if (used == 0)
            {
                Form1.instance.StatusMessage("The " + what + " holds no notes; the song was not changed.");
                return;
            }
            int count = 0;
            for (int ch = 0; ch < 8; ch++)
            {
                List<MusicEvent> channel = getCurrentSong().channels[ch];
                // The first note, tie, rest (types up to 0xD1) or FA jump marks where the removal
                // starts; commands before it stay.
                int first = channel.FindIndex(delegate(MusicEvent e) { return e.type <= 0xD1 || e.type == 0xFA; });
                if (first >= 0)
                {
                    channel.RemoveRange(first, channel.Count - first);
                }
                // A channel with no part of its own is still emptied after its opening commands.
                List<int[]> notes = ch < parts.Count ? parts[ch] : new List<int[]>();
                // Sorted by start, with the highest pitch first among notes that start together,
                // so the loop below keeps that one and skips the others.
                notes.Sort(delegate(int[] a, int[] b) { return a[0] != b[0] ? a[0] - b[0] : b[2] - a[2]; });
                int pos = 0;
                for (int i = 0; i < notes.Count; i++)
                {
                    if (i > 0 && notes[i][0] == notes[i - 1][0])
                    {
                        continue;
                    }
                    // The note is cut off where the next later note starts; a note from 0 to 96
                    // followed by one at 48 ends at 48.
                    int next = notes.FindIndex(i, delegate(int[] n) { return n[0] > notes[i][0]; }), end = next < 0 ? notes[i][1] : Math.Min(notes[i][1], notes[next][0]);
                    int pitch = notes[i][2];
                    // Pitches are folded into 0-95 by whole octaves; -5 becomes 7 and 100 becomes
                    // 88.
                    while (pitch < 0)
                    {
                        pitch += 12;
                    }
                    while (pitch >= 96)
                    {
                        pitch -= 12;
                    }
                    // The rest fills from where the last note ended up to this note's start, then
                    // the note runs to its end; pos carries over from call to call.
                    addEvents(channel, ref pos, notes[i][0], 13, pitch / 12);
                    addEvents(channel, ref pos, end, pitch % 12, pitch / 12);
                    // Counts each kept note start, even one left with no events.
                    count++;
                }
            }
            selection[0] = selection[1] = 0;
            songChanged();
            Form1.instance.StatusMessage("Imported " + count + " notes on " + Math.Min(8, used) + " channels from the " + what + " into song " + currentsong + ".");
        }

        /// <summary>
        /// Appends events of a pitch (0-11 a note, 13 a rest) from tick 'pos' up to tick 'end':
        /// each the length nearest to what is left, a note's after the first ones ties (12).
        /// </summary>
        private static void addEvents(List<MusicEvent> channel, ref int pos, int end, int pitch, int octave)
        {
            // Stops once at most one tick is left, and also once pos passes end because a chosen
            // length ran over.
            while (end - pos > 1)
            {
                int length = 0;
                // Length 0 is the starting point for the comparison; a strict less-than keeps the
                // shorter length when two are equally near.
                for (int l = 1; l < 14; l++)
                {
                    if (Math.Abs(GlobalOffsetsAndStuff.GetEventWidth((byte)l) - (end - pos)) < Math.Abs(GlobalOffsetsAndStuff.GetEventWidth((byte)length) - (end - pos)))
                    {
                        length = l;
                    }
                }
                MusicEvent e = new MusicEvent();
                e.type = (byte)(pitch * 14 + length);
                e.args = new byte[] { (byte)octave };
                e.xdraw = pos;
                e.width = GlobalOffsetsAndStuff.GetEventWidth(e.type);
                channel.Add(e);
                pos += e.width;
                // After a note's first event, the following ones are ties (12); rests stay rests
                // (13).
                pitch = pitch < 12 ? 12 : pitch;
            }
        }

    }
}
