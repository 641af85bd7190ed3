/*
 * Drives the main window's Samples, Sound effects and playback views through TestApp on the
 * window's UI thread and checks what they show, import, keep and export. Each test opens a fresh
 * project over TestRom.Build(), and Dispose resets the window and the static FSOUND_AVAILABLE flag
 * so the next test starts alike. The sample list's selection decides which sample the file jobs
 * and playback act on, so Select always comes before them. Playback is measured by the growth of
 * fmod-output.wav between a button click and a fixed wait.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Samples node's view, .wav and .s_s export and import, samples kept through
    /// the project and the exported ROM, BRR encoding, and playback through the FMOD stand-in.
    /// </summary>
    public class SampleTests : IDisposable
    {
        private static Form1 Form
        {
            get { return TestApp.Form; }
        }

        private static SampleEditorControl Editor
        {
            get { return TestApp.Get<SampleEditorControl>(Form, "sampleEditor"); }
        }

        private static void Select(int n)
        {
            // Setting SelectedIndex on the UI thread raises the list's selection handling, which
            // updates infoLabel and waveView before the asserts read them.
            TestApp.UI(() => TestApp.Get<ListBox>(Editor, "sampleList").SelectedIndex = n);
        }

        /// <summary>Runs a file job of the Samples menu on a file, as Form1's handlers do.</summary>
        private static void File(string path, bool write, Action<SampleEditorControl, object> job)
        {
            // The job runs inside UI so the editor is touched only on its own thread, and the
            // using block closes the stream before the next step reads or rewrites the same path.
            TestApp.UI(() =>
            {
                using (FileStream fs = new FileStream(path, write ? FileMode.Create : FileMode.Open))
                    job(Editor, write ? (object)new BinaryWriter(fs) : new BinaryReader(fs));
            });
        }

        /// <summary>The stand-in's WAV output: its sound bytes from 'from' on.</summary>
        private static byte[] Heard(long from)
        {
            // FileShare.ReadWrite is needed because playback may still hold the file open for
            // writing while it is read here.
            using (FileStream fs = new FileStream("fmod-output.wav", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(from, SeekOrigin.Begin);
                // Reads everything past 'from' up to the current length; the cast to int limits
                // one read to under 2 GB.
                return new BinaryReader(fs).ReadBytes((int)(fs.Length - from));
            }
        }

        private static void Said(string text)
        {
            // Polls up to 50 times with a 50 ms sleep, plus the 100 ms sleep inside each Messages
            // call, so a message shown late still passes before the final assert.
            for (int i = 0; i < 50 && !TestApp.Messages().Contains(text); i++)
                Thread.Sleep(50);
            Assert.Contains(text, TestApp.Messages());
        }

        public void Dispose()
        {
            // The flag is static and outlives this instance, so it is set back to true even when
            // the last test set it false.
            Form1.FSOUND_AVAILABLE = true;
            TestApp.Reset();
        }

        [Fact]
        public void SamplesShowTheirWaveformsAndImportedOnesAreKeptByTheProjectAndTheExportedRom()
        {
            // The returned .som path is kept so the project can be reopened after saving.
            string som = TestApp.NewProject(TestRom.Build(), "samples");
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("sampleNode", true)[0];
                Assert.Contains(Editor, TestApp.Get<Panel>(Form, "panel2").Controls.Cast<Control>());
            });
            PictureBox view = TestApp.Get<PictureBox>(Editor, "waveView");
            Label info = TestApp.Get<Label>(Editor, "infoLabel");
            Select(0);
            // 32 samples take 18 bytes in ROM because they form two 16-sample blocks of 9 bytes
            // each.
            Assert.Equal("32000 Hz, 32 samples, 18 bytes in ROM, loop at 16, sustain 0", info.Text);
            // The middle column matches sample 16 of 32, sample 0's loop point, and is expected
            // red there; sample 1 has no loop and is black in that column.
            Assert.Equal(Color.FromArgb(255, 0, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(view.Width / 2, 1)));
            Select(1);
            Assert.Equal("16000 Hz, 32 samples, 18 bytes in ROM, no loop, sustain 1", info.Text);
            Assert.Equal(Color.FromArgb(0, 0, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(view.Width / 2, 1)));
            // the first 16 samples are silent: a flat line on the middle
            Assert.Equal(Color.FromArgb(0, 255, 0), TestApp.UI(() => ((Bitmap)view.Image).GetPixel(view.Width / 4, view.Height / 2)));
            // filter 3 after two spikes of 4096: 4096 * 115/64 - 4096 * 13/16, then on
            Assert.Equal(new short[] { 4096, 4096, 4032, 3917 }, Editor.samples[1].rawdata.Skip(14).Take(4));

            // One .wav and one .s_s file are written from two samples and read back into two
            // others, so each import can be compared with its source sample.
            string wav = Path.Combine(TestApp.Dir, "s1.wav"), sfile = Path.Combine(TestApp.Dir, "s0.s_s");
            File(wav, true, (e, w) => e.WriteWave((BinaryWriter)w));
            Select(0);
            File(sfile, true, (e, w) => e.WriteToSampleFile((BinaryWriter)w));
            Select(2);
            File(wav, false, (e, r) => e.ReadWave((BinaryReader)r));
            // Importing the .wav written from sample 1 into sample 2 gives the same frequency and
            // sample count.
            Assert.Equal("16000 Hz, 32 samples, 9 bytes in ROM, no loop, sustain 2", info.Text);
            Assert.Equal(Editor.samples[1].rawdata, Editor.samples[2].rawdata);
            Select(3);
            File(sfile, false, (e, r) => e.ReadFromSampleFile((BinaryReader)r));
            // An import from a .s_s file must mark the sample modified, or saving the project
            // would leave it out.
            Assert.True(Editor.samples[3].modified);

            TestApp.SaveProject();
            TestApp.OpenProject(som);
            // Save and reopen must keep both imported samples, including sample 3's loop point of
            // 16 from sample 0.
            Assert.Equal(Editor.samples[1].rawdata, Editor.samples[2].rawdata);
            Assert.Equal(Editor.samples[0].rawdata, Editor.samples[3].rawdata);
            Assert.Equal(16, Editor.samples[3].looppoint);

            byte[] exported = TestApp.ExportRom();
            SampleEditorControl loader = new SampleEditorControl();
            ProjectFile p = new ProjectFile("exported.som");
            RomContainedFile original = Form1.currentRom;
            // LoadSamples is given a project holding the exported bytes, and currentRom is pointed
            // at them for the load and put back afterwards so the open project keeps its own ROM.
            Form1.currentRom = new RomContainedFile("rom.smc", exported);
            p.addFile(Form1.currentRom);
            loader.LoadSamples(p);
            Form1.currentRom = original;
            Assert.Equal(Editor.samples[1].rawdata, loader.samples[2].rawdata);
            Assert.Equal(Editor.samples[0].rawdata, loader.samples[3].rawdata);
            // Sample 2 keeps 16000 Hz from sample 1's .wav and sample 3 keeps 32000 Hz from sample
            // 0's .s_s, so the exported ROM carries rates as well as data.
            Assert.Equal(new[] { 16000, 32000 }, new[] { loader.samples[2].freq, loader.samples[3].freq });
            Assert.Equal(16, loader.samples[3].looppoint);
        }

        [Fact]
        public void AWaveImportTakesTheLeftChannelOf8BitStereoAndAnotherFileChangesNothing()
        {
            TestApp.NewProject(TestRom.Build(), "samples-wave");
            // A minimal WAVE file built in place; the expected result is two samples, 0x1000 and
            // -0x1000, at 11025 Hz.
            byte[] wav = { 0x52, 0x49, 0x46, 0x46, 44, 0, 0, 0, 0x57, 0x41, 0x56, 0x45, 0x66, 0x6D, 0x74, 0x20, 16, 0, 0, 0,
                1, 0, 2, 0, 0x11, 0x2B, 0, 0, 0x22, 0x56, 0, 0, 2, 0, 8, 0, 0x64, 0x61, 0x74, 0x61, 4, 0, 0, 0, 0x90, 0, 0x70, 0xFF };
            string path = Path.Combine(TestApp.Dir, "stereo.wav");
            System.IO.File.WriteAllBytes(path, wav);
            Select(4);
            File(path, false, (e, r) => e.ReadWave((BinaryReader)r));
            Assert.Equal(new short[] { 0x1000, -0x1000 }, Editor.samples[4].rawdata);
            Assert.Equal(11025, Editor.samples[4].freq);
            // Sixteen zero bytes fail the WAVE check, and the sample must keep its two values from
            // the first import.
            System.IO.File.WriteAllBytes(path, new byte[16]);
            File(path, false, (e, r) => e.ReadWave((BinaryReader)r));
            Assert.Equal(2, Editor.samples[4].rawdata.Length);
            Said("Not a WAVE file.");
        }

        [Fact]
        public void BrrEncodingDecodesBackCloseToTheSoundWithItsLoopAndEndFlags()
        {
            SNESSample s = new SNESSample();
            // 100 samples of a sine with a small saw added, so the sound is neither flat nor a run
            // of one block repeated.
            s.rawdata = Enumerable.Range(0, 100).Select(i => (short)(Math.Sin(i / 5.0) * 20000 + (i % 7) * 300)).ToArray();
            s.looppoint = 40;
            byte[] brr = s.RawToSNES();
            // 100 samples pad to 7 blocks of 16 (112), and 7 blocks of 9 bytes give 63.
            Assert.Equal(63, s.sizeinrom);
            // Loop point 40 falls in block 40 / 16 = 2, which starts at 2 * 9 = 18 bytes.
            Assert.Equal(18, s.looppointinrom);
            // Byte 54 is the header of the last block (6 * 9); its two low bits, the BRR end and
            // loop flags, are both set, while block 5's header at 45 has neither.
            Assert.Equal(3, brr[54] & 3);
            Assert.Equal(0, brr[45] & 3);
            short[] sound = s.rawdata;
            s.SNESToRaw();
            // Decoding yields the padded 112 samples, not the original 100.
            Assert.Equal(112, s.rawdata.Length);
            Assert.All(Enumerable.Range(0, 100), i => Assert.InRange(s.rawdata[i] - sound[i], -2048, 2048));
            // The 12 padding samples past the sound decode close to silence.
            Assert.All(s.rawdata.Skip(100), v => Assert.InRange((int)v, -2048, 2048));
        }

        /// <summary>Clicks a button of a view, waits and returns what the stand-in wrote meanwhile.</summary>
        private static byte[] Click(Control view, string button, int wait = 300)
        {
            // The file's length before the click marks where this click's output begins.
            long start = new FileInfo("fmod-output.wav").Length;
            TestApp.UI(() => TestApp.Get<Button>(view, button).PerformClick());
            Thread.Sleep(wait);
            return Heard(start);
        }

        [Fact]
        public void SoundEffectsNodeListsTheEffectsAndTheSelectedOnesEvents()
        {
            TestApp.NewProject(TestRom.Build(), "samples-effects");
            music.SoundEffectEditor fx = TestApp.Get<music.SoundEffectEditor>(Form, "soundEffectEditor");
            ListBox effects = TestApp.Get<ListBox>(fx, "effectList"), events = TestApp.Get<ListBox>(fx, "eventList");
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("soundEffectsNode", true)[0];
                Assert.Contains(fx, TestApp.Get<Panel>(Form, "panel2").Controls.Cast<Control>());
            });
            Assert.Equal(511, effects.Items.Count);
            Assert.Equal(new[] { "Sample 5", "D# octave 4, 36 ticks", "E octave 4, 24 ticks", "E octave 5, 36 ticks" }, events.Items.Cast<string>());
            TestApp.UI(() => effects.SelectedIndex = 1);
            Assert.Equal(new[] { "Volume 96", "Sample 6", "F octave 5, 12 ticks", "F octave 5, 6 ticks" }, events.Items.Cast<string>());
        }

        [Fact]
        public void ASampleASongAndAnEffectAreHeardInTheStandInsWavUntilStopAndMutedChannelsAreNot()
        {
            TestApp.NewProject(TestRom.Build(), "samples-play");
            MusicEditorControl songs = TestApp.Get<MusicEditorControl>(Form, "musicEditor");
            music.SoundEffectEditor fx = TestApp.Get<music.SoundEffectEditor>(Form, "soundEffectEditor");
            Select(2);
            songs.currentsong = 1;
            foreach (Control view in new Control[] { Editor, songs, fx })
            {
                byte[] heard = Click(view, "playButton");
                // 4 * 44100 bytes is one second at 4 bytes per 44100 Hz frame, so a 300 ms wait is
                // expected to add between 0.2 s and 1 s of output.
                Assert.InRange(heard.Length, 4 * 44100 / 5, 4 * 44100);
                Assert.Contains(heard, b => b != 0);
                // The first stop may still let some output through; the second one, with nothing
                // playing, must add no bytes.
                Click(view, "stopButton", 100);
                Assert.Empty(Click(view, "stopButton", 100));
            }
            // While this menu item is toggled on, playing the song adds nothing; it is clicked
            // again to undo that before the stop.
            TestApp.Click("toolStripMenuItem2");
            Assert.Empty(Click(songs, "playButton"));
            TestApp.Click("toolStripMenuItem2");
            Click(songs, "stopButton", 0);

            // The flag is set on the UI thread so the click below sees it; Dispose sets it back.
            TestApp.UI(() => Form1.FSOUND_AVAILABLE = false);
            TestApp.UI(() => TestApp.Get<Button>(fx, "playButton").PerformClick());
            Said("Audio playback is not available.");
        }
    }
}
