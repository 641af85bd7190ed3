/*
 * LoadSamples builds the sample list from the ROM's sample directory, taking the project's copy of
 * a sample where there is one, and fills the list box. SaveSamplesToProject stores modified
 * samples in the project, and SaveSamples writes them into the exported ROM. Importing a .s_s or
 * WAVE file replaces the selected sample in place through Replaced, which marks it modified and
 * redraws it. Selecting a sample or resizing the view redraws its waveform, and Play previews it
 * on FMOD channel 16.
 */
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The SPC samples: read from the ROM's sample directory (samples.directoryStart, 12 bytes a
    /// sample: the BRR data's file offset (4), its length (2), the loop start as an offset into it
    /// (2; the length when it does not loop), the pitch (2; 0x1000 plays at 32000 Hz), sustain and
    /// one unknown byte), or from the project where it holds one. The view lists them and draws
    /// the selected one's waveform with its loop point; .s_s and .wav files export and import the
    /// selected sample.
    /// </summary>
    public class SampleEditorControl : UserControl
    {
        public const int ENTRY_SIZE = 12;
        /// <summary>
        /// The preview plays on this one channel, and the Stop button cuts only this channel.
        /// </summary>
        public const int PREVIEW_CHANNEL = 16;

        /// <summary>
        /// A sample's list index is its sample number and also its row in the list box.
        /// </summary>
        public List<SNESSample> samples = new List<SNESSample>();

        private ListBox sampleList = new ListBox();
        private PictureBox waveView = new PictureBox();
        private Label infoLabel = new Label();
        private Button playButton = new Button();
        private Button stopButton = new Button();

        public SampleEditorControl()
        {
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 32;
            playButton.Text = "Play";
            playButton.Location = new Point(4, 4);
            stopButton.Text = "Stop";
            stopButton.Location = new Point(84, 4);
            infoLabel.AutoSize = true;
            infoLabel.Location = new Point(170, 9);
            top.Controls.AddRange(new Control[] { playButton, stopButton, infoLabel });
            sampleList.Dock = DockStyle.Left;
            sampleList.Width = 140;
            waveView.Dock = DockStyle.Fill;
            waveView.BackColor = Color.Black;
            this.Controls.Add(waveView);
            this.Controls.Add(top);
            this.Controls.Add(sampleList);
            sampleList.SelectedIndexChanged += delegate { updateSampleSelection(); };
            // Resizing redraws so that the waveform bitmap matches the view.
            waveView.SizeChanged += delegate { updateSampleSelection(); };
            playButton.Click += delegate { PlaySelected(); };
            stopButton.Click += delegate { MusicPlayer.StopChannel(PREVIEW_CHANNEL); };
        }

        public SNESSample getSelectedSample()
        {
            return sampleList.SelectedIndex < 0 ? null : samples[sampleList.SelectedIndex];
        }

        public void LoadSamples(ProjectFile p)
        {
            // the last project's samples give their FMOD samples back
            foreach (SNESSample old in samples)
            {
                if (old.FSOUND_sample != 0)
                    SNESSample.FSOUND_Sample_Free(old.FSOUND_sample);
            }
            samples.Clear();
            RomContainedFile rom = p.getRom();
            int directory = RegionSettings.getValue("samples.directoryStart");
            int count = RegionSettings.getValue("samples.count");
            for (int i = 0; i < count; i++)
            {
                // Entry i starts at directory + 12*i; for example, sample 3 starts at directory +
                // 36.
                rom.Seek(directory + i * ENTRY_SIZE);
                // The 4-byte offset is read as two 16-bit halves, low half first.
                int offset = rom.ReadUInt16() | rom.ReadUInt16() << 16;
                int size = rom.ReadUInt16();
                int loop = rom.ReadUInt16();
                short pitch = rom.ReadInt16();
                byte sustain = rom.ReadByte();
                byte unknown = rom.ReadByte();
                SampleContainedFile file = p.getFileById<SampleContainedFile>(typeof(SampleContainedFile), i);
                SNESSample s = file == null ? null : file.decodeSample();
                // A sample from the project keeps its own data but takes its offset and unknown
                // byte from the ROM's entry. It is marked modified so that export writes it again.
                if (s != null)
                {
                    s.modified = true;
                    s.offset = offset;
                    s.unknown = unknown;
                    s.init(i, false);
                }
                else
                {
                    s = new SNESSample();
                    s.offset = offset;
                    s.sizeinrom = size;
                    s.looppointinrom = loop;
                    // BRR packs 16 samples into each 9-byte block, so a loop at byte 45 (block 5)
                    // is sample 80.
                    s.looppoint = loop / 9 * 16;
                    s.freqinrom = pitch;
                    // This uses integer arithmetic: 0x1000 gives 32000 Hz and 0x0800 gives 16000
                    // Hz.
                    s.freq = pitch * 32000 / 4096;
                    s.sustain = sustain;
                    s.unknown = unknown;
                    s.init(i, true);
                }
                samples.Add(s);
            }
            sampleList.Items.Clear();
            for (int i = 0; i < samples.Count; i++)
            {
                sampleList.Items.Add("Sample " + i);
            }
            if (samples.Count > 0)
            {
                // Selecting row 0 raises SelectedIndexChanged, which draws that sample.
                sampleList.SelectedIndex = 0;
            }
        }

        public void SaveSamplesToProject(ProjectFile p)
        {
            foreach (SNESSample s in samples)
            {
                // Unchanged samples are left in the ROM and are not stored in the project.
                if (s.modified)
                {
                    p.addFile(new SampleContainedFile(s));
                }
            }
        }

        /// <summary>
        /// Encodes each modified sample to BRR and writes it where it was when it fits, else in
        /// expansion space, and its directory entry.
        /// </summary>
        public void SaveSamples(BinaryWriter w)
        {
            int directory = RegionSettings.getValue("samples.directoryStart");
            foreach (SNESSample s in samples)
            {
                if (!s.modified)
                {
                    continue;
                }
                byte[] brr = s.RawToSNES();
                // This reads the length the ROM's directory entry gives now, skipping its 4-byte
                // offset field.
                Form1.currentRom.Seek(directory + s.sampleNum * ENTRY_SIZE + 4);
                // The new BRR goes at the old offset when it is no longer than the old length,
                // otherwise at the next expansion offset. For example, with an old length of 1080,
                // 900 bytes stay in place and 1200 bytes move.
                int at = brr.Length <= Form1.currentRom.ReadUInt16() ? s.offset : RomExpansionController.getInstance().requestSpace(brr.Length);
                w.Seek(at, SeekOrigin.Begin);
                w.Write(brr);
                // The entry is rewritten in the order LoadSamples reads it: offset (4 bytes),
                // length, loop, pitch, sustain and the unknown byte, 12 bytes in all.
                w.Seek(directory + s.sampleNum * ENTRY_SIZE, SeekOrigin.Begin);
                w.Write(at);
                w.Write((ushort)s.sizeinrom);
                w.Write((ushort)s.looppointinrom);
                w.Write(s.freqinrom);
                w.Write(s.sustain);
                w.Write(s.unknown);
            }
        }

        public void WriteToSampleFile(BinaryWriter w)
        {
            // A .s_s file is the sample's own serialized form.
            w.Write(getSelectedSample().Serialize());
        }

        public void ReadFromSampleFile(BinaryReader r)
        {
            SNESSample s = SNESSample.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (s != null)
            {
                SNESSample old = getSelectedSample();
                // The imported sample takes over the replaced one's ROM offset, unknown byte and
                // FMOD sample. A file of unknown version changes nothing.
                s.offset = old.offset;
                s.unknown = old.unknown;
                s.FSOUND_sample = old.FSOUND_sample;
                samples[sampleList.SelectedIndex] = s;
                Replaced(s);
            }
        }

        /// <summary>
        /// The selected sample as a 16-bit mono RIFF WAVE file at its rate.
        /// </summary>
        public void WriteWave(BinaryWriter w)
        {
            SNESSample s = getSelectedSample();
            w.Write("RIFF".ToCharArray());
            // The RIFF size counts the 36 header bytes after it plus the data. For example, 1000
            // samples give 2000 data bytes and a size of 2036.
            w.Write(36 + s.rawdata.Length * 2);
            w.Write("WAVEfmt ".ToCharArray());
            w.Write(16);
            // The format chunk holds PCM, mono, the sample rate, a byte rate of two bytes a
            // sample, 2-byte frames and 16 bits.
            w.Write((short)1);
            w.Write((short)1);
            w.Write(s.freq);
            w.Write(s.freq * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data".ToCharArray());
            w.Write(s.rawdata.Length * 2);
            foreach (short v in s.rawdata)
            {
                w.Write(v);
            }
        }

        /// <summary>
        /// Reads an 8- or 16-bit PCM WAVE file (the left channel of a stereo one) into the
        /// selected sample at the file's rate, without a loop.
        /// </summary>
        public void ReadWave(BinaryReader r)
        {
            // The file must start with RIFF, a nonzero size and WAVE.
            if (Chunk(r) != "RIFF" || r.ReadInt32() == 0 || Chunk(r) != "WAVE")
            {
                LoggingServer.log("Not a WAVE file.");
                return;
            }
            // These defaults apply when no fmt chunk comes before the data chunk, and in that case
            // rate stays 0.
            int channels = 1, rate = 0, bits = 16;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = Chunk(r);
                int size = r.ReadInt32();
                // RIFF chunks are padded to an even length, so an odd size skips one more byte.
                long next = r.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    // This skips the format tag; the byte rate and block align are skipped the
                    // same way below.
                    r.ReadInt16();
                    channels = r.ReadInt16();
                    rate = r.ReadInt32();
                    r.ReadInt32();
                    r.ReadInt16();
                    bits = r.ReadInt16();
                }
                else if (id == "data")
                {
                    // For example, stereo 16-bit data gives 4-byte frames and size/4 samples.
                    int frame = channels * bits / 8;
                    short[] raw = new short[size / frame];
                    for (int i = 0; i < raw.Length; i++)
                    {
                        // 8-bit data is unsigned around 128, so 200 becomes 72 << 8 = 18432. The
                        // rest of each frame, the other channels, is skipped.
                        raw[i] = bits == 8 ? (short)((r.ReadByte() - 128) << 8) : r.ReadInt16();
                        r.ReadBytes(frame - bits / 8);
                    }
                    SNESSample s = getSelectedSample();
                    s.rawdata = raw;
                    s.freq = rate;
                    // For example, 22050 Hz gives 2822 (0x0B06).
                    s.freqinrom = (short)(rate * 4096 / 32000);
                    // A loop point at the end of the data means no loop.
                    s.looppoint = raw.Length;
                    Replaced(s);
                    return;
                }
                r.BaseStream.Seek(next, SeekOrigin.Begin);
            }
            LoggingServer.log("The WAVE file holds no sound data.");
        }

        private static string Chunk(BinaryReader r)
        {
            return System.Text.Encoding.ASCII.GetString(r.ReadBytes(4));
        }

        private void Replaced(SNESSample s)
        {
            s.modified = true;
            s.init(sampleList.SelectedIndex, false);
            updateSampleSelection();
        }

        private void PlaySelected()
        {
            SNESSample s = getSelectedSample();
            if (MusicPlayer.Available() && s != null)
            {
                // Any running preview is stopped before the new one starts.
                MusicPlayer.StopChannel(PREVIEW_CHANNEL);
                MusicPlayer.PlayNote(PREVIEW_CHANNEL, s, s.freq, 255);
            }
        }

        public void updateSampleSelection()
        {
            SNESSample s = getSelectedSample();
            // Nothing is drawn without a selection or while the view has no area, since a Bitmap
            // needs a positive size.
            if (s == null || waveView.Width < 1 || waveView.Height < 1)
            {
                return;
            }
            infoLabel.Text = s.freq + " Hz, " + s.rawdata.Length + " samples, " + s.sizeinrom + " bytes in ROM, "
                + (s.looppoint < s.rawdata.Length ? "loop at " + s.looppoint : "no loop") + ", sustain " + s.sustain;
            Bitmap b = new Bitmap(waveView.Width, waveView.Height);
            int mid = b.Height / 2;
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Black);
                g.DrawLine(Pens.DimGray, 0, mid, b.Width, mid);
                for (int x = 0; x < b.Width && s.rawdata.Length > 0; x++)
                {
                    // Column x shows the minimum and maximum over its share of the samples,
                    // starting one sample early so neighbouring columns join. For example, 1000
                    // samples in 250 pixels put samples 39-43 in column 10.
                    int from = (int)((long)x * s.rawdata.Length / b.Width);
                    int to = Math.Max(from + 1, (int)((long)(x + 1) * s.rawdata.Length / b.Width));
                    int min = short.MaxValue, max = short.MinValue;
                    for (int i = Math.Max(0, from - 1); i < to; i++)
                    {
                        min = Math.Min(min, s.rawdata[i]);
                        max = Math.Max(max, s.rawdata[i]);
                    }
                    // Values map to y around the middle line; for example, height 200 (mid 100)
                    // puts 16384 at y 50.
                    int top = mid - max * mid / 32768;
                    g.FillRectangle(Brushes.Lime, x, top, 1, mid - min * mid / 32768 - top + 1);
                }
                if (s.looppoint < s.rawdata.Length)
                {
                    int lx = (int)((long)s.looppoint * b.Width / s.rawdata.Length);
                    g.DrawLine(Pens.Red, lx, 0, lx, b.Height);
                }
            }
            // The old bitmap is disposed only after the new one is shown.
            Image old = waveView.Image;
            waveView.Image = b;
            if (old != null)
            {
                old.Dispose();
            }
        }
    }
}
