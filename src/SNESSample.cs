/*
 * Holds one SNES sound sample in two forms, the ROM's 9-byte BRR blocks in data and 16-bit PCM in
 * rawdata, and converts between them: SNESToRaw decodes blocks and RawToSNES encodes them with the
 * same predictor arithmetic. init reads the blocks at offset from Form1.currentRom, or reuses
 * rawdata, turns the samples into little-endian bytes and, when FMOD is available, loads them as
 * an FSOUND sample with loop points. Serialize and DeSerialize keep the PCM plus loop and pitch
 * settings in a small versioned binary format. looppoint and loopendpoint count samples, while
 * looppointinrom and sizeinrom count bytes of BRR data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using FMOD;

namespace Ralrator
{
    public class SNESSample
    {
        /// <summary>
        /// Output back-ends as the integer codes that FSOUND_SetOutput takes.
        /// </summary>
        public enum FSOUND_OUTPUT { NOSOUND = 0, WINMM = 1, DSOUND = 2, A3D = 3, OSS = 4, ESD = 5, ALSA = 6, ASIO = 7 }

        /// <summary>
        /// Reverb settings passed by reference to FSOUND_Reverb_SetProperties, which receives the
        /// fields in their declared order.
        /// </summary>
        public struct ReverbStruct
        {
            public uint Environment;
            public float EnvSize;
            public float EnvDiffusion;
            public int Room;
            public int RoomHF;
            public int RoomLF;
            public float DecayTime;
            public float DecayHFRatio;
            public float DecayLFRatio;
            public int Reflections;
            public float ReflectionsDelay;
            public float[] ReflectionsPan;
            public int  Reverb;
            public float ReverbDelay;
            public float[] ReverbPan;
            public float EchoTime;
            public float EchoDepth;
            public float ModulationTime;
            public float ModulationDepth;
            public float AirAbsorptionHF;
            public float HFReference;
            public float LFReference;
            public float RoomRolloffFactor;
            public float Diffusion;
            public float Density;
            public uint Flags;
        }

        static SNESSample()
        {
        }


        /// <summary>
        /// Native entry points of fmod.dll. In this file only init calls any of them, and only when
        /// Form1.FSOUND_AVAILABLE is set.
        /// </summary>
        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_Init(int mixrate, int maxsoftwarechannels, uint flags);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_SetOutput(int outputtype);

        [DllImport("fmod.dll")]
        public static extern uint FSOUND_Sample_Load(int index,
            byte[] name_or_data, uint mode, int offset, int length);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_Sample_SetLoopPoints(uint sptr,
            int loopstart, int loopend);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_Sample_SetMode(uint sptr, uint mode);

        [DllImport("fmod.dll")]
        public static extern int FSOUND_PlaySound(int channel, uint sptr);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_SetFrequency(int channel, int freq);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_StopSound(int channel);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_SetVolume(int channel, int vol);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_SetPan(int channel, int pan);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_FX_SetWavesReverb (int fxid, float InGain, float ReverbMix, float ReverbTime, float HighFreqRTRatio);

        [DllImport("fmod.dll")]
        public static extern int FSOUND_FX_Enable(int channel, uint fxtype);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_SetPaused(int channel, sbyte paused);

        [DllImport("fmod.dll")]
        public static extern int FSOUND_Sample_Free(uint sptr);

        [DllImport("fmod.dll")]
        public static extern sbyte FSOUND_Reverb_SetProperties(ref ReverbStruct props);

        /// <summary>
        /// Handle of the FSOUND sample that init loaded. Zero means none, and init frees a nonzero
        /// handle before loading a replacement.
        /// </summary>
        public uint FSOUND_sample;
        public byte sustain;
        public byte unknown;
        /// <summary>
        /// Position in the ROM that init seeks to before reading sizeinrom bytes of BRR data.
        /// </summary>
        public int offset;
        public int sizeinrom;

        /// <summary>
        /// Sample index where looping starts. RawToSNES divides it by 16 to find the loop block.
        /// </summary>
        public int looppoint;
        /// <summary>
        /// Index of the last PCM sample, recomputed by init from the decoded byte count.
        /// </summary>
        public int loopendpoint;
        public int looppointinrom; // They're not the same value here, because this is an offset, whereas what we display is a position.
        public int freq; // base freq
        public short freqinrom; // base freq, as read from the ROM

        public byte[] data; // raw SNES data.
        public short[] rawdata; //raw usable PCM data
        public FMOD.Sound sample;
        public static int loopoffset;
        public int sampleNum;

        public bool modified;

        public byte[] Serialize()
        {
            // The 0x18-byte header is 1+1+4+4+4+2+4+4 bytes, followed by two bytes per sample. The
            // stream writes into this fixed array, which is the array returned.
            byte[] bytes = new byte[0x18 + rawdata.Length * 2];
            MemoryStream ms = new MemoryStream(bytes);
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write((byte)0x01);
            // Sample format
            // 0x00: Version
            writer.Write(sustain);
            // 0x01: Sustain
            writer.Write(looppoint);
            // 0x02: Loop Point
            writer.Write(looppointinrom);
            // 0x06: Loop Point in ROM
            writer.Write(freq);
            // 0x0A: Base Pitch
            writer.Write(freqinrom);
            // 0x0E: Base Pitch in ROM
            writer.Write(sizeinrom);
            // 0x10: Size in ROM
            writer.Write(rawdata.Length);
            // 0x14: Length
            // 0x18: Data
            for (int i = 0; i < rawdata.Length; i++)
            {
                // BinaryWriter writes each short little-endian, the same order init uses when it
                // builds pcmdata.
                writer.Write(rawdata[i]);
            }
            return bytes;
        }

        // Deserializes a sample file into a SNESSample
        public static SNESSample DeSerialize(byte[] data)
        {
            SNESSample newSample = new SNESSample();
            MemoryStream ms = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(ms);
            // Only version 0x01 is understood. Any other version is logged and gives null, so
            // callers must handle a null result.
            byte version = reader.ReadByte();
            if (version == 0x01)
            {
                newSample.sustain = reader.ReadByte();
                newSample.looppoint = reader.ReadInt32();
                newSample.looppointinrom = reader.ReadInt32();
                newSample.freq = reader.ReadInt32();
                newSample.freqinrom = reader.ReadInt16();
                newSample.sizeinrom = reader.ReadInt32();
                int length = reader.ReadInt32();
                newSample.rawdata = new short[length];
                for (int i = 0; i < length; i++)
                {
                    newSample.rawdata[i] = reader.ReadInt16();
                }
                // Only write the loop end point, since isn't saved elsewhere
                newSample.loopendpoint = length / 2 - 1;
                return newSample;
            }
            else
            {
                LoggingServer.log("Sample file bad version: " + version);
                return null;
            }
        }

        public void init(int snum, bool loadFromRom) 
        {
            sampleNum = snum;
            // The seek happens even when loadFromRom is false, so offset has to be a valid ROM
            // position in both cases.
            Form1.currentRom.Seek(offset);
            if (loadFromRom)
            {
                data = Form1.currentRom.ReadBytes(sizeinrom);
            }

            byte[] pcmdata;
            if (loadFromRom)
            {
                // SNESToRaw also replaces rawdata with the decoded samples.
                pcmdata = SNESToRaw();
            }
            else
            {
                pcmdata = new byte[rawdata.Length * 2];
                for (int i = 0; i < rawdata.Length; i++)
                {
                    // Low byte first, then the high byte, so that -2 (0xFFFE) becomes FE FF.
                    pcmdata[i * 2] = (byte)(rawdata[i] & 0xFF);
                    pcmdata[i * 2 + 1] = (byte)((rawdata[i] >> 8) & 0xFF);
                }
            }
            // The byte count halved gives the sample count. For example, 64 samples give 128 bytes
            // and loopendpoint 63.
            loopendpoint = pcmdata.Length / 2 - 1;
            // The casts to uint turn a negative looppoint into a huge value, which fails the lpe >
            // lp test and yields a non-looping sample.
            uint lp = (uint)looppoint;
            uint lpe = (uint)loopendpoint;
            if(Form1.FSOUND_AVAILABLE) {
                if (FSOUND_sample != 0)
                {
                    FSOUND_Sample_Free(FSOUND_sample);
                }
                // The previous handle was freed just above, so calling init again replaces the
                // sample instead of keeping two.
                FSOUND_sample = FSOUND_Sample_Load(-2, pcmdata, 0x18030u, 0, pcmdata.Length);
                
                // Enable looping mode.
                if (lpe > lp)
                {
                    FSOUND_Sample_SetLoopPoints(FSOUND_sample, (int)lp, (int)lpe);
                    FSOUND_Sample_SetMode(FSOUND_sample, 0x100002u);
                }
                else
                {
                    // A loop start at or after the last sample, e.g. 63 with loopendpoint 63,
                    // loads the sample without looping.
                    FSOUND_Sample_SetMode(FSOUND_sample, 0x100001u);
                }
            }
        }

        public byte[] SNESToRaw()
        {
            // Each 9-byte block yields 16 samples, or 32 bytes. A sizeinrom of 36 gives 4 blocks,
            // 64 samples and 128 bytes, and any bytes past the last whole block are left zero.
            byte[] ret = new byte[sizeinrom * 32 / 9]; // we can still use the byte array as our format for holding the data.  
            short[] samples = new short[sizeinrom * 16 / 9];
            int j = 0;
            // The bound sizeinrom - 8 makes sure all 9 bytes of a block lie inside data before it
            // is read.
            for (int i = 0; i < sizeinrom - 8; i+=9)
            {
                // The header holds the shift in bits 4-7 and the filter in bits 2-3. Bits 0-1
                // aren't read here. For example, 0xB4 gives shift 11 and filter 1.
                byte header = data[i];
                int shiftnumber = (header >> 4) & 0x0F;
                int filter = (header >> 2) & 0x03;


                for (int k = 0; k < 8; k++)
                {
                    // Two nybbles per byte. 8 bytes.  Break them up and store them in samples. Each byte multiplied by 2 is one 16-bit sample.
                    byte currbyte = data[i + k + 1];
                    // The high nybble is the first of the two samples in each byte.
                    ushort tempsample = (ushort)((currbyte >> 4) & 0x0F);
                    if (tempsample > 7)
                    {
                        // Sign-extends the 4-bit value: nybble 0xA becomes 0xFFFA, which is -6,
                        // and shift 4 then makes 0xFFA0, which is -96.
                        tempsample |= 0xFFF0;
                    }
                    // With a shift above 12 only the sign survives, giving 0xF000 (-4096) for a
                    // negative nybble and 0 for a positive one.
                    tempsample = (ushort)(shiftnumber > 12 ? tempsample & 0xF000 : tempsample << shiftnumber);
                    int tempshort = (short)tempsample;

                    switch(filter)
                    {
                        case 0:
                            //no filtering.
                            break;
                        case 1:
                            // The guard keeps the very first sample of the data from indexing
                            // samples[-1]. At j == 0, k == 1 the two-back index is 0, which is
                            // still valid.
                            if (j > 0 || k > 0)
                                tempshort += samples[j + k * 2 - 1] * 15 / 16;
                            break;
                        case 2:
                            if (j > 0 || k > 0)
                                tempshort += samples[j + k * 2 - 1] * 61 / 32 - samples[j + k * 2 - 2] * 15 / 16;
                            break;
                        case 3:
                            if (j > 0 || k > 0)
                                tempshort += samples[j + k * 2 - 1] * 115 / 64 - samples[j + k * 2 - 2] * 13 / 16;
                            break;
                        default:
                            break;
                    }

                    // Clamp saturates the filtered value to 16 bits before it becomes the history
                    // for the next sample.
                    samples[j + k * 2] = Clamp(tempshort);
                    tempsample = (ushort)(currbyte & 0x0F);
                    
                    if (tempsample > 7)
                    {
                        tempsample |= 0xFFF0;
                    }
                    tempsample = (ushort)(shiftnumber > 12 ? tempsample & 0xF000 : tempsample << shiftnumber);
                    int tempshort2 = (short) tempsample;

                    switch (filter)
                    {
                        case 0:
                            //no filtering.
                            break;
                        case 1:
                            // No guard is needed here, since the previous sample sits at index j +
                            // k * 2 and that is never negative.
                            tempshort2 += samples[j + k * 2] * 15 / 16;
                            break;
                        case 2:
                            if (j > 0 || k > 0)
                                tempshort2 += samples[j + k * 2] * 61 / 32 - samples[j + k * 2 - 1] * 15 / 16;
                            break;
                        case 3:
                            if (j > 0 || k > 0)
                                tempshort2 += samples[j + k * 2] * 115 / 64 - samples[j + k * 2 - 1] * 13 / 16;
                            break;
                        default:
                            break;
                    }

                    samples[j + k * 2 + 1] = Clamp(tempshort2);
                }
                j += 16;
            }

            // rawdata now refers to this array, so later edits to rawdata and this decode share
            // it.
            rawdata = samples;

            for (int i = 0; i < samples.Length; i++)
            {
                uint tempsample = (uint)samples[i];
                // Splits each sample into two little-endian bytes: -2, reinterpreted as the uint
                // 0xFFFFFFFE, gives FE then FF.
                ret[i * 2] = (byte)(tempsample % 0x100);
                ret[i * 2 + 1] = (byte)((tempsample / 0x100) % 0x100);
            }
            return ret;
        }

        private static short Clamp(int v)
        {
            // Saturates instead of wrapping, so 40000 becomes 32767 rather than a negative value.
            return (short)Math.Max(-32768, Math.Min(32767, v));
        }

        // The value SNESToRaw predicts from the two samples before.
        private static int Predict(int filter, int p1, int p2)
        {
            switch (filter)
            {
                case 1: return p1 * 15 / 16;
                case 2: return p1 * 61 / 32 - p2 * 15 / 16;
                case 3: return p1 * 115 / 64 - p2 * 13 / 16;
                default: return 0;
            }
        }

        /// <summary>
        /// Encodes rawdata to BRR blocks of 16 samples (the last one padded with silence) into
        /// data and sizeinrom, as SNESToRaw decodes them: for each block the filter (0 for the
        /// first block and the loop block) and shift that give the least error. The last block
        /// carries the end flag, and the loop flag when looppoint lies inside the sample;
        /// looppointinrom is the loop block's offset, or sizeinrom without a loop.
        /// </summary>
        public byte[] RawToSNES()
        {
            // Rounds up to whole blocks: 40 samples make 3 blocks and 27 bytes, and the last 8
            // targets are zero.
            int blocks = (rawdata.Length + 15) / 16;
            // A looppoint of 20 falls in block 1. A looppoint past the end means there is no loop.
            int loopblock = looppoint < rawdata.Length ? looppoint / 16 : -1;
            data = new byte[blocks * 9];
            int p1 = 0, p2 = 0;
            for (int b = 0; b < blocks; b++)
            {
                long best = long.MaxValue;
                byte[] bestblock = null;
                int b1 = 0, b2 = 0;
                // The first and loop blocks only try filter 0, so decoding them never depends on
                // the samples before them, which differ when playback jumps back to the loop.
                for (int filter = 0; filter < (b == 0 || b == loopblock ? 1 : 4); filter++)
                {
                    for (int shift = 0; shift <= 12; shift++)
                    {
                        byte[] block = new byte[9];
                        block[0] = (byte)(shift << 4 | filter << 2);
                        int q1 = p1, q2 = p2;
                        long error = 0;
                        for (int i = 0; i < 16; i++)
                        {
                            int target = b * 16 + i < rawdata.Length ? rawdata[b * 16 + i] : 0;
                            int predicted = Predict(filter, q1, q2);
                            // Rounds the residual to the nearest step of 2^shift. For a target of
                            // 100 with prediction 0, shift 4 gives 6.25, then 6, decoded 96, error
                            // 16; shift 3 gives 12.5, clamped to 7, so only 56.
                            int nibble = (int)Math.Round((target - predicted) / (double)(1 << shift));
                            nibble = Math.Max(-8, Math.Min(7, nibble));
                            // Rebuilds the value just as SNESToRaw does, including the 16-bit wrap
                            // of nibble << shift, so the error and history match what playback
                            // produces.
                            short decoded = Clamp((short)(ushort)(nibble << shift) + predicted);
                            error += (long)(target - decoded) * (target - decoded);
                            // Even-indexed samples go in the high nybble, matching the decoder.
                            // The mask keeps only the low 4 bits of a negative nibble, e.g. -3
                            // becomes 0xD.
                            block[1 + i / 2] |= (byte)((nibble & 0x0F) << (i % 2 == 0 ? 4 : 0));
                            q2 = q1;
                            q1 = decoded;
                        }
                        // Strict less-than keeps the earliest filter and shift on ties, e.g. shift
                        // 4 over shift 5 in the example above.
                        if (error < best)
                        {
                            best = error;
                            bestblock = block;
                            // The next block predicts from these decoded samples, not from the
                            // source samples, so rounding error doesn't build up.
                            b1 = q1;
                            b2 = q2;
                        }
                    }
                }
                if (b == blocks - 1)
                {
                    // The low header bits carry the end flag (1), plus the loop flag when looping
                    // (3). SNESToRaw reads only bits 2-7, so these flags don't change the decoded
                    // audio.
                    bestblock[0] |= (byte)(loopblock >= 0 ? 3 : 1);
                }
                bestblock.CopyTo(data, b * 9);
                p1 = b1;
                p2 = b2;
            }
            sizeinrom = data.Length;
            // The loop block's byte offset: block 1 gives 9. Without a loop the offset is the data
            // length.
            looppointinrom = loopblock >= 0 ? loopblock * 9 : sizeinrom;
            return data;
        }
    }
}
