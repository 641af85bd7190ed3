/*
 * Builds small MIDI and tracker module files, feeds them to the music editor's ReadMIDI and
 * ReadMOD, and checks the events that land in song 1 of a fresh project built from the test ROM.
 * Open must run first in each test, because it creates the project and selects song 1, which the
 * import writes into and the helpers read. Each test also feeds a file of the wrong kind and
 * checks that a message is logged and channel 2 is unchanged. Dispose resets the shared test
 * application after every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// Load from song file > MIDI and > MOD/S3M/XM into song 1 of the test ROM,
    /// on files built here; a file of another kind leaves the song as it was.
    /// </summary>
    public class MusicImportTests : IDisposable
    {
        /// <summary>
        /// Looked up by name on each access, so it always refers to the editor of the form TestApp
        /// currently holds.
        /// </summary>
        private static MusicEditorControl Editor
        {
            get { return TestApp.Get<MusicEditorControl>(TestApp.Form, "musicEditor"); }
        }

        public void Dispose()
        {
            // xUnit creates and disposes a new instance for each test, so every test starts from a
            // reset app with no project.
            TestApp.Reset();
        }

        private static string Open(string name)
        {
            string path = TestApp.NewProject(TestRom.Build(), name);
            // Imports write into the selected song, so song 1 must be chosen before ReadMIDI or
            // ReadMOD is called.
            TestApp.UI(() => TestApp.Get<NumericUpDown>(Editor, "songUpDown").Value = 1);
            return path;
        }

        /// <summary>A channel's events of song 1: type, octave (0 for a command), tick.</summary>
        private static int[] Events(int channel)
        {
            // Each event becomes three numbers, so n events give 3n values; events with a type
            // above 0xD1 put 0 in the middle slot instead of their first argument.
            return Editor.songs[1].channels[channel].SelectMany(e => new[] { e.type, e.type <= 0xD1 ? e.args[0] : 0, e.xdraw }).ToArray();
        }

        private static void Midi(byte[] file)
        {
            // The bytes are wrapped in a stream so ReadMIDI runs on the UI thread without a file
            // on disk.
            TestApp.UI(() => Editor.ReadMIDI(new BinaryReader(new MemoryStream(file))));
        }

        [Fact]
        public void TwoMidiTracksArriveOnTwoChannelsAndAreKeptBySaveAndReopen()
        {
            string path = Open("midi-import");
            // Channel 2 is captured before the bad file so the comparison proves a refused import
            // leaves the song alone.
            int[] before = Events(2);
            Midi(Encoding.ASCII.GetBytes("not a midi file"));
            Assert.Contains("is not a MIDI file", TestApp.Messages());
            Assert.Equal(before, Events(2));

            // 96 ticks a beat; track 1: C4 a beat, then E4 for 500 ticks; track 2: a beat's rest,
            // then G3 and B3 together for a beat
            byte[] head = { 77, 84, 104, 100, 0, 0, 0, 6, 0, 1, 0, 2, 0, 96 };
            // The bytes 0x83 0x74 form a two-byte variable-length delta: (3 << 7) + 0x74 = 384 +
            // 116 = 500 ticks.
            byte[] t1 = { 0, 0x90, 60, 64, 96, 0x80, 60, 0, 0, 0x90, 64, 64, 0x83, 0x74, 0x80, 64, 0, 0, 0xFF, 0x2F, 0 };
            byte[] t2 = { 96, 0x90, 55, 64, 0, 0x90, 59, 64, 96, 0x80, 55, 0, 0, 0x80, 59, 0, 0, 0xFF, 0x2F, 0 };
            // Each track gets an MTrk chunk whose four-byte length only sets its low byte, which
            // holds because both tracks are shorter than 256 bytes.
            Midi(head.Concat(new[] { t1, t2 }.SelectMany(t => Encoding.ASCII.GetBytes("MTrk").Concat(new byte[] { 0, 0, 0, (byte)t.Length }).Concat(t))).ToArray());
            // channel 0 keeps its sample command; 250 ticks: a whole note and a tie of 64
            int[] one = { 0xEA, 0, 0, 0x05, 4, 0, 0x38, 4, 48, 0xAC, 4, 240 };
            int[] two = { 0xBB, 3, 0, 0x9F, 3, 48 };
            Assert.Equal(one, Events(0));
            // Only the last two events of channel 1 are compared; any earlier events there are
            // outside the check.
            Assert.Equal(two, Events(1).Skip(Events(1).Length - 6));
            // No event of type 0xD1 or below reaches channel 2, since the file has only two
            // tracks.
            Assert.DoesNotContain(Editor.songs[1].channels[2], e => e.type <= 0xD1);
            Assert.Contains("(modified)", TestApp.Get<Label>(Editor, "songLabel").Text);

            TestApp.SaveProject();
            // Reopening the saved project must give the same events, showing the import is stored
            // with the project.
            TestApp.OpenProject(path);
            Assert.Equal(one, Events(0));
            Assert.Equal(two, Events(1).Skip(Events(1).Length - 6));
        }

        [Theory]
        [InlineData("mod")]
        [InlineData("s3m")]
        [InlineData("xm")]
        public void ModuleNotesArriveOnTheirChannels(string format)
        {
            Open("module-import");
            // channel 0: C-4 at row 0, D-4 at row 4; channel 1 empty; channel 2: G-3 at row 2 (off at row 8)
            byte[] d;
            if (format == "mod")
            {
                // A header of 1084 bytes, then one pattern of 64 rows × 4 channels × 4 bytes =
                // 1024 bytes.
                d = new byte[1084 + 1024];
                Encoding.ASCII.GetBytes("M.K.").CopyTo(d, 1080);
                d[950] = 1;
                // Each triple is row, channel and a 12-bit value stored big-endian in the first
                // two bytes of its cell; row 4, channel 0 lands at 1084 + (4 * 4 + 0) * 4 = 1148.
                foreach (int[] c in new[] { new[] { 0, 0, 428 }, new[] { 4, 0, 381 }, new[] { 2, 2, 570 } })
                {
                    d[1084 + (c[0] * 4 + c[1]) * 4] = (byte)(c[2] >> 8);
                    d[1085 + (c[0] * 4 + c[1]) * 4] = (byte)c[2];
                }
            }
            else if (format == "s3m")
            {
                // orders 0, end; pattern 0 at paragraph 7
                d = new byte[0x70].Concat(new byte[] { 0, 0, 0x20, 0x40, 1, 0, 0, 0x22, 0x37, 1, 0, 0, 0x20, 0x42, 1, 0, 0, 0, 0, 0x22, 254, 0 }).Concat(new byte[56]).ToArray();
                Encoding.ASCII.GetBytes("SCRM").CopyTo(d, 0x2C);
                d[0x20] = 2;
                d[0x24] = 1;
                // Byte 0x60 stays 0 for order 0, and 255 follows it as the end of the order list.
                d[0x61] = 255;
                d[0x62] = 7;
            }
            else
            {
                d = new byte[345];
                Encoding.ASCII.GetBytes("Extended Module: ").CopyTo(d, 0);
                // The header size is little-endian: 20 + 1 × 256 = 276.
                d[60] = 20;
                d[61] = 1;   // header of 276 bytes
                d[64] = d[70] = 1;
                d[68] = 3;
                d[336] = 9;
                d[341] = 64;
                // 192 cells are 64 rows × 3 channels; index 0 is row 0 channel 0, 12 is row 4
                // channel 0, 8 is row 2 channel 2 and 26 is row 8 channel 2.
                for (int i = 0, k; i < 192; i++)   // cells: row * 3 + channel
                {
                    k = Array.IndexOf(new[] { 0, 8, 12, 26 }, i);
                    // An empty cell is the single byte 0x80; a filled one is 0x81 followed by one
                    // note byte.
                    d = d.Concat(k < 0 ? new byte[] { 0x80 } : new byte[] { 0x81, new byte[] { 49, 44, 51, 97 }[k] }).ToArray();
                }
                // The packed size here is 188 one-byte cells plus 4 two-byte cells = 196, which
                // fits in the low byte.
                d[343] = (byte)(d.Length - 345);
            }
            string file = Path.Combine(TestApp.Dir, "import." + format);
            File.WriteAllBytes(file, d);
            TestApp.UI(() => Editor.ReadMOD(file));
            // Triples of type / 14, octave and tick over events of type below 168; the expected
            // values put row 2 at tick 24 and row 4 at tick 48, 12 ticks a row.
            Func<int, int[]> notes = ch => Editor.songs[1].channels[ch].Where(e => e.type < 168).SelectMany(e => new[] { e.type / 14, e.args[0], e.xdraw }).ToArray();
            Assert.Equal(new[] { 0, 4, 0, 2, 4, 48 }, notes(0));
            Assert.Empty(notes(1));
            Assert.Equal(new[] { 7, 3, 24 }, notes(2));

            int[] before = Events(2);
            // The same file name is reused with text content, so the refusal comes from the
            // content and not the extension.
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("not a module"));
            TestApp.UI(() => Editor.ReadMOD(file));
            Assert.Contains("is not a MOD, S3M or XM module", TestApp.Messages());
            Assert.Equal(before, Events(2));
        }
    }
}
