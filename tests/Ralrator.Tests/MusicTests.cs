/*
 * Drives the music editor through the main form: a new project on the test ROM, the Music tree
 * node and a chosen song, then the view painted into a bitmap and clicked at pixels to pick
 * events. Menu items copy, paste, transpose and toggle channels, and results are checked on the
 * editor's song data and on pixel colours. Edits are followed through Save project, reopening, a
 * song file written and read back, and Export, whose ROM is loaded into a separate editor with a
 * SOMMusicLoader. Dispose unchecks any view option left on before resetting the app, so the
 * options do not carry into the next test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Music node's view of the test ROM's songs, channels enabled and solo, copy and
    /// paste, transposition, song files, and edits through Save project, reopening and Export.
    /// Song 1, channel 0: EA, notes 0x10 (octave 5), 0x3A, 0x62 (octave 4), at ticks 0, 96, 192.
    /// </summary>
    public class MusicTests : IDisposable
    {
        private static MusicEditorControl Editor
        {
            get { return TestApp.Get<MusicEditorControl>(TestApp.Form, "musicEditor"); }
        }

        /// <summary>
        /// Fetched anew on each access, so Shot and Mouse act on whatever view the editor holds at
        /// the time.
        /// </summary>
        private static MusicView View
        {
            get { return Editor.getMusicView(); }
        }

        /// <summary>
        /// The four view options that change what paintMusic draws; a test that turns them on
        /// relies on Dispose to turn them off again.
        /// </summary>
        private static readonly string[] options = { "effectsToolStripMenuItem", "cLinesToolStripMenuItem", "noteLinesToolStripMenuItem", "octaveIndicatorsToolStripMenuItem" };

        public void Dispose()
        {
            TestApp.UI(() =>
            {
                // PerformClick toggles, so only checked items are clicked; clicking an unchecked
                // one would turn it on.
                foreach (string o in options.Where(o => TestApp.Get<ToolStripMenuItem>(TestApp.Form, o).Checked))
                    TestApp.Get<ToolStripMenuItem>(TestApp.Form, o).PerformClick();
            });
            TestApp.Reset();
        }

        private static string Open(string name, int song)
        {
            string path = TestApp.NewProject(TestRom.Build(), name);
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
                // The Music node is found anywhere in the tree and selected before the song number
                // is set.
                tree.SelectedNode = tree.Nodes.Find("musicNode", true)[0];
                TestApp.Get<NumericUpDown>(Editor, "songUpDown").Value = song;
            });
            return path;
        }

        /// <summary>The view as it paints now.</summary>
        private static Bitmap Shot()
        {
            return TestApp.UI(() =>
            {
                // A fixed 600 × 600 canvas; every pixel the tests read lies inside it.
                Bitmap b = new Bitmap(600, 600);
                using (Graphics g = Graphics.FromImage(b))
                {
                    // Cleared to white so pixels paintMusic leaves untouched read as White in the
                    // assertions.
                    g.Clear(Color.White);
                    TestApp.Call(Editor, "paintMusic", View, new PaintEventArgs(g, new Rectangle(0, 0, 600, 600)));
                }
                return b;
            });
        }

        /// <summary>A click (or a drag from x0) at pixel x, y of the view.</summary>
        private static void Mouse(int x, int y, int x0 = -1)
        {
            TestApp.UI(() =>
            {
                // With x0 given, the press is at x0 and the move at x, which makes a drag; without
                // it both are at x, which makes a click.
                TestApp.Call(View, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x0 < 0 ? x : x0, y, 0));
                TestApp.Call(View, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
            });
        }

        private static byte[] Types(int song, int channel)
        {
            return Editor.songs[song].channels[channel].Select(e => e.type).ToArray();
        }

        private static byte[] Octaves(int song, int channel)
        {
            // Types below 168 are the note events, and their first argument is the octave.
            return Editor.songs[song].channels[channel].Where(e => e.type < 168).Select(e => e.args[0]).ToArray();
        }

        [Fact]
        public void MusicNodeShowsTheSongsNotesAndTheViewOptions()
        {
            Open("music-view", 1);
            Assert.Equal("Song 1 of 59", TestApp.Get<Label>(Editor, "songLabel").Text);
            Bitmap b = Shot();
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(10, 172).ToArgb());     // 0x10: pitch 1, octave 5
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(60, 217).ToArgb());     // 0x3A: pitch 4, octave 4
            Assert.Equal(Color.Green.ToArgb(), b.GetPixel(10, 317).ToArgb());   // channel 2: 0x74, octave 2
            Assert.Equal(Color.White.ToArgb(), b.GetPixel(5, 240).ToArgb());
            TestApp.UI(() => TestApp.Get<NumericUpDown>(Editor, "songUpDown").Value = 0);
            // Song 0 is shown once the selector is set to 0, so the same Shot helper reads its
            // notes.
            Assert.Equal(Color.Red.ToArgb(), Shot().GetPixel(110, 237).ToArgb());   // song 0: 0x02, octave 4, twice looped

            foreach (string o in options)
                TestApp.Click(o);
            b = Shot();
            // With all options on, the note rows sit 96 pixels lower than before, below the effect
            // rows.
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(10, 237 + 96).ToArgb());   // below the effect rows
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(1, 6).ToArgb());           // EA on channel 1's row
            Assert.Equal(Color.DimGray.ToArgb(), b.GetPixel(480, 240 + 96).ToArgb()); // the line under C4
            Assert.Equal(Color.Gainsboro.ToArgb(), b.GetPixel(480, 230 + 96).ToArgb());
            // Scans an 8 × 10 block, columns i % 8 and rows i / 8 of 80 pixels, for any red pixel
            // of the octave digit.
            Assert.Contains(Color.Red.ToArgb(), Enumerable.Range(0, 80).Select(i => b.GetPixel(i % 8, 221 + 96 + i / 8).ToArgb()));   // "4"
            foreach (string o in options)
                TestApp.Click(o);
            // Toggling every option again restores white where the line under C4 was drawn.
            Assert.Equal(Color.White.ToArgb(), Shot().GetPixel(480, 240).ToArgb());
        }

        [Fact]
        public void ChannelsAreDisabledSoloedAndEnabledFromTheMenu()
        {
            Open("music-channels", 1);
            // The array is read once and observed afterwards; the assertions below show the menu
            // changes it in place.
            bool[] enabled = TestApp.Get<bool[]>(Editor, "channelsEnabled");
            TestApp.Click("toolStripMenuItem2");
            Assert.False(enabled[0]);
            Assert.Equal(Color.LightGray.ToArgb(), Shot().GetPixel(10, 172).ToArgb());
            // After this click only channel 2 is enabled, as the next assertion checks.
            TestApp.Click("toolStripMenuItem12");
            Assert.Equal(new[] { 2 }, Enumerable.Range(0, 8).Where(c => enabled[c]));
            Mouse(10, 172);   // a note of a channel that is off is not picked
            Assert.Equal(0, Editor.currentchannel);
            // Channel 2 is enabled, so its note at this pixel is picked and becomes the current
            // channel.
            Mouse(10, 317);
            Assert.Equal(2, Editor.currentchannel);
            TestApp.UI(() => TestApp.Get<ComboBox>(Editor, "channelBox").SelectedIndex = 5);
            // Acts on the channel chosen in channelBox, here 5, leaving it the only enabled
            // channel.
            TestApp.Click("currentToolStripMenuItem");
            Assert.Equal(new[] { 5 }, Enumerable.Range(0, 8).Where(c => enabled[c]));
            TestApp.Click("allToolStripMenuItem");
            Assert.DoesNotContain(false, enabled);
            // channelBox is set back to channel 0 so the editor does not stay on channel 5.
            TestApp.UI(() => TestApp.Get<ComboBox>(Editor, "channelBox").SelectedIndex = 0);
        }

        [Fact]
        public void EditsPasteTransposeAndLoadASongFileThroughSaveReopenAndExport()
        {
            string path = Open("music-edits", 1);
            Mouse(60, 217);   // 0x3A
            TestApp.Click("copyToolStripMenuItem");
            // Pasting after the picked 0x3A inserts a copy right behind it.
            TestApp.Click("pasteAfterToolStripMenuItem");
            Assert.Equal(new byte[] { 0xEA, 0x10, 0x3A, 0x3A, 0x62 }, Types(1, 0));
            // The drag runs from x 60 back to x 10, selecting both events between.
            Mouse(10, 172, 60);   // drag over 0x10 and the first 0x3A
            TestApp.Click("copyToolStripMenuItem");
            TestApp.Click("pasteBeforeToolStripMenuItem");
            Assert.Equal(new byte[] { 0xEA, 0x10, 0x3A, 0x10, 0x3A, 0x3A, 0x62 }, Types(1, 0));
            // Each note sits 96 ticks after the one before, so the sixth note falls at 5 × 96 =
            // 480, while EA, a command, shares tick 0 with the first note.
            Assert.Equal(new[] { 0, 0, 96, 192, 288, 384, 480 }, Editor.songs[1].channels[0].Select(e => e.xdraw));

            TestApp.Click("allNotesDownOneSemitoneToolStripMenuItem");   // 0x10: C#5 to C5, 0x3A: E4 to D#4
            TestApp.Click("toolStripMenuItem19");                        // all channels up an octave
            // A semitone down subtracts 14 from the type, 0x10 (16) to 0x02 (2) and 0x3A (58) to
            // 0x2C (44), while the octave step changes only args[0].
            Assert.Equal(new byte[] { 0xEA, 0x02, 0x2C, 0x02, 0x2C, 0x2C, 0x54 }, Types(1, 0));
            Assert.Equal(new byte[] { 6, 5, 6, 5, 5, 5 }, Octaves(1, 0));
            // Channel 2's notes rise from octave 2 to 3, showing the octave step covers every
            // channel.
            Assert.Equal(new byte[] { 3, 3 }, Octaves(1, 2));
            Assert.True(Editor.songs[1].modified);

            MemoryStream file = new MemoryStream();
            TestApp.UI(() => Editor.WriteToMusicFile(new BinaryWriter(file)));
            TestApp.UI(() => TestApp.Get<NumericUpDown>(Editor, "songUpDown").Value = 2);
            // Song 2 is selected first, so the song written from song 1 is read into song 2.
            TestApp.UI(() => Editor.ReadFromMusicFile(new BinaryReader(new MemoryStream(file.ToArray()))));
            Assert.Equal(Types(1, 0), Types(2, 0));
            Assert.Equal(Editor.songs[1].sampletable, Editor.songs[2].sampletable);
            TestApp.UI(() => Editor.ReadFromMusicFile(new BinaryReader(new MemoryStream(new byte[] { 9 }))));   // an unknown version
            // A stream of one unknown version byte is not read, and song 2 keeps the song loaded
            // before.
            Assert.Equal(Types(1, 0), Types(2, 0));

            TestApp.SaveProject();
            TestApp.OpenProject(path);
            Assert.Equal(new byte[] { 6, 5, 6, 5, 5, 5 }, Octaves(1, 0));
            byte[] exported = TestApp.ExportRom();
            // A separate editor with no form loads the exported ROM directly, so the check does
            // not depend on the form's state.
            MusicEditorControl back = TestApp.UI(() => new MusicEditorControl(null));
            back.setMusicLoader(new SOMMusicLoader(back, null));
            ProjectFile rom = TestApp.Rom(exported);
            back.LoadMusic(rom);
            // Song 2 is checked as well, since it took song 1's events from the song file.
            foreach (int s in new[] { 1, 2 })
            {
                Assert.Equal(Types(1, 0), back.songs[s].channels[0].Select(e => e.type));
                Assert.Equal(new byte[] { 6, 5, 6, 5, 5, 5 }, back.songs[s].channels[0].Where(e => e.type < 168).Select(e => e.args[0]));
                Assert.Equal(new byte[] { 3, 3 }, back.songs[s].channels[2].Where(e => e.type < 168).Select(e => e.args[0]));
            }
        }

        [Fact]
        public void JumpsKeepTheirTargetsThroughExportAndLoad()
        {
            Open("music-jumps", 1);
            // Notes carry their width from GetEventWidth; a jump's first argument is the index of
            // the event it goes to.
            Func<byte, byte, MusicEvent> note = (t, octave) => new MusicEvent { type = t, args = new[] { octave }, width = GlobalOffsetsAndStuff.GetEventWidth(t) };
            Func<byte, MusicEvent> jump = n => new MusicEvent { type = 0xFA, args = new byte[] { n, 0 } };
            // the first jump goes past the second; two jumps go to event 3, after an octave change
            TestApp.UI(() =>
            {
                // Indices: 0 the original first event, 1 to 3 notes, 4 jump to 3, 5 note, 6 jump
                // to 1, 7 note, 8 jump to 3.
                Editor.songs[1].channels[0] = new List<MusicEvent> { Editor.songs[1].channels[0][0], note(0x10, 5), note(0x3A, 4), note(0x62, 4),
                    jump(3), note(0x1E, 5), jump(1), note(0x2C, 5), jump(3) };
                // The song is marked modified so that Export writes the replaced channel.
                Editor.songs[1].modified = true;
            });
            MusicEditorControl back = TestApp.UI(() => new MusicEditorControl(null));
            back.setMusicLoader(new SOMMusicLoader(back, null));
            back.LoadMusic(TestApp.Rom(TestApp.ExportRom()));
            Assert.Equal(Types(1, 0), back.songs[1].channels[0].Select(e => e.type));
            // The targets read back as the same event indices, so export and load translate them
            // both ways.
            Assert.Equal(new[] { 3, 1, 3 }, back.songs[1].channels[0].Where(e => e.type == 0xFA).Select(e => (int)e.args[0]));
        }

        [Fact]
        public void PasteAndTranspositionEdges()
        {
            Open("music-edges", 0);
            // song 0, channel 0: EA, then 0x02 (C4), 0x1E four times, 0x2C, 0x05 (octave 5), then a jump to event 1
            Mouse(10, 237);
            TestApp.Click("copyToolStripMenuItem");
            TestApp.Click("pasteBeforeToolStripMenuItem");
            // Inserting one event before event 1 moves it to index 2, and the jump's first
            // argument follows it to 2.
            Assert.Equal(new byte[] { 2, 0 }, Editor.songs[0].channels[0].Last().args);   // the jump follows event 1
            Mouse(590, 237);   // past the end: nothing selected, nothing copied, paste appends
            TestApp.Click("copyToolStripMenuItem");
            TestApp.Click("pasteAfterToolStripMenuItem");
            // Only the tail from index 12 is compared.
            Assert.Equal(new byte[] { 0xFA, 0x02 }, Types(0, 0).Skip(12));

            TestApp.Click("allNotesDownOneSemitoneToolStripMenuItem");   // C4 to B3
            // Below C the type wraps by 168: 2 − 14 + 168 = 156 = 0x9C, and the octave drops from
            // 4 to 3.
            Assert.Equal(new byte[] { 0x9C, 3 }, new[] { Editor.songs[0].channels[0][1].type, Octaves(0, 0)[0] });
            TestApp.Click("allNotesUpOneSemitoneToolStripMenuItem");
            Assert.Equal(new byte[] { 0x02, 4 }, new[] { Editor.songs[0].channels[0][1].type, Octaves(0, 0)[0] });
            // Three steps take channel 0 from 4 to 1 and channel 1 from 3 to 0; the fourth would
            // go below 0 on channel 1, so no channel moves at all.
            for (int i = 0; i < 4; i++)   // channel 1 is at octave 3; the fourth octave down is refused
                TestApp.Click("toolStripMenuItem21");
            Assert.Equal(new byte[] { 0, 0, 0 }, Octaves(0, 1).Take(3));
            Assert.Equal(new byte[] { 1, 1 }, Octaves(0, 0).Take(2));
            Assert.Contains("nothing was moved", TestApp.Messages());
        }
    }
}
