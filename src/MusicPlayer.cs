/*
 * Play and Stop pass work to one background thread through a lock. Play copies the current song's
 * channel lists and sample table, or the current effect's single event list, into shared fields.
 * Stop clears them. Both raise a generation counter and pulse the lock. The thread waits until
 * tracks are set, takes them, and steps every voice one tick at a time against a stopwatch until
 * all voices end or the generation changes. It then silences this player's channels and waits
 * again. Mute flags are read on every tick, so SetChannelEnabled takes effect during playback.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Plays the current song (8 voices, FMOD channels 0-7) or sound effect (1 voice, channel 8)
    /// through SNESSample's FSOUND calls on its own thread. A note byte is pitch * 14 + length:
    /// pitches 0-11 sound C to B in the note's octave (the sample's rate is C of octave 4), 12
    /// holds the note on and 13-14 rest; a length is GlobalOffsetsAndStuff.GetEventWidth ticks,
    /// 48 to a beat. D2 sets the volume, EA the sample (a song's through its sample table), F3 the
    /// tempo in beats a minute (120 at first) and FA jumps to an event. Muted voices stay silent.
    /// </summary>
    public class MusicPlayer
    {
        public Thread playthread;

        private MusicEditorControl songSource;
        private Ralrator.music.SoundEffectEditor effectSource;
        private SampleEditorControl samples;
        private int firstChannel;
        private bool[] enabled;

        private object sync = new object();
        /// <summary>
        /// This is the pending request for the play thread: null when there is nothing new to
        /// start, and cleared as soon as the thread takes it.
        /// </summary>
        private List<MusicEvent>[] tracks;
        private byte[] sampleTable;
        /// <summary>
        /// Each Play and Stop raises this, and a playTracks run whose value no longer matches
        /// returns at its next tick.
        /// </summary>
        private int generation;

        private class Voice
        {
            public List<MusicEvent> events;
            /// <summary>
            /// wait counts the ticks left before the voice reads its next event; ticksSinceJump
            /// counts note ticks since the last FA jump.
            /// </summary>
            public int pos, wait, volume = 255, ticksSinceJump;
            public SNESSample sample;
            public bool sounding, ended;
        }

        public MusicPlayer(MusicEditorControl source, SampleEditorControl samples, int channels)
        {
            songSource = source;
            startThread(samples, channels, 0);
        }

        public MusicPlayer(Ralrator.music.SoundEffectEditor source, SampleEditorControl samples, int channels)
        {
            effectSource = source;
            startThread(samples, channels, 8);
        }

        private void startThread(SampleEditorControl samples, int channels, int first)
        {
            this.samples = samples;
            // Every FMOD channel used is firstChannel plus the voice index, so a song starts at
            // channel 0 and an effect at 8.
            firstChannel = first;
            enabled = new bool[channels];
            for (int i = 0; i < channels; i++)
            {
                enabled[i] = true;
            }
            playthread = new Thread(playLoop);
            // A background thread does not keep the process running once the forms have closed.
            playthread.IsBackground = true;
            playthread.Start();
        }

        /// <summary>
        /// Says so in the messages when there is no audio playback.
        /// </summary>
        public static bool Available()
        {
            if (!Form1.FSOUND_AVAILABLE)
            {
                LoggingServer.log("Audio playback is not available.");
            }
            return Form1.FSOUND_AVAILABLE;
        }

        public static void PlayNote(int channel, SNESSample s, int freq, int volume)
        {
            // FSOUND_PlaySound returns the channel the sound went to, and frequency and volume are
            // set on that channel.
            int ch = SNESSample.FSOUND_PlaySound(channel, s.FSOUND_sample);
            SNESSample.FSOUND_SetFrequency(ch, freq);
            SNESSample.FSOUND_SetVolume(ch, volume);
        }

        public static void StopChannel(int channel)
        {
            if (Form1.FSOUND_AVAILABLE)
            {
                SNESSample.FSOUND_StopSound(channel);
            }
        }

        public void SetChannelEnabled(int channel, bool on)
        {
            enabled[channel] = on;
        }

        public void Play()
        {
            if (!Available())
            {
                return;
            }
            List<MusicEvent>[] t = null;
            byte[] table = null;
            if (songSource != null && songSource.getCurrentSong() != null)
            {
                t = songSource.getCurrentSong().channels.ToArray();
                table = songSource.getCurrentSong().sampletable;
            }
            if (effectSource != null && effectSource.getCurrentEffect() != null)
            {
                // An effect is a single voice and leaves table null, so its EA events name sample
                // numbers directly.
                t = new List<MusicEvent>[] { effectSource.getCurrentEffect().events };
            }
            if (t != null)
            {
                lock (sync)
                {
                    tracks = t;
                    sampleTable = table;
                    generation++;
                    Monitor.Pulse(sync);
                }
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                tracks = null;
                generation++;
                Monitor.Pulse(sync);
            }
        }

        private void playLoop()
        {
            while (true)
            {
                List<MusicEvent>[] t;
                byte[] table;
                int gen;
                lock (sync)
                {
                    while (tracks == null)
                    {
                        Monitor.Wait(sync);
                    }
                    t = tracks;
                    table = sampleTable;
                    gen = generation;
                    // Clearing the request means a finished run is not replayed; the thread sleeps
                    // until the next Play.
                    tracks = null;
                }
                try
                {
                    playTracks(t, table, gen);
                }
                catch (Exception e)
                {
                    // Errors other than ThreadAbortException are written to the log.
                    if (!(e is ThreadAbortException))
                    {
                        LoggingServer.log("Playback stopped: " + e.Message);
                    }
                }
                // However the run ended, every channel of this player is silenced before the
                // thread waits again.
                for (int c = 0; c < enabled.Length; c++)
                {
                    StopChannel(firstChannel + c);
                }
            }
        }

        private void playTracks(List<MusicEvent>[] t, byte[] table, int gen)
        {
            // Tracks beyond the player's channel count are ignored.
            Voice[] voices = new Voice[Math.Min(t.Length, enabled.Length)];
            for (int c = 0; c < voices.Length; c++)
            {
                voices[c] = new Voice();
                voices[c].events = t[c];
            }
            // This is seconds per tick: 48 ticks a beat at the starting 120 beats a minute gives
            // 1/96 s, about 10.4 ms.
            double tick = 60.0 / (120 * 48);
            // due is the time of the next tick on the stopwatch, so a wait that runs long does not
            // push later ticks back.
            double due = 0;
            Stopwatch clock = Stopwatch.StartNew();
            while (true)
            {
                bool any = false;
                for (int c = 0; c < voices.Length; c++)
                {
                    Voice v = voices[c];
                    // All events reached while wait is 0 run in the same tick, and only notes set
                    // a wait, so volume, sample, tempo and jump events take no time.
                    while (!v.ended && v.wait == 0)
                    {
                        if (v.pos >= v.events.Count)
                        {
                            v.ended = true;
                            break;
                        }
                        MusicEvent e = v.events[v.pos++];
                        if (e.type <= 0xD1)
                        {
                            // Pitch 0-11 is a note, 12 a hold and 13-14 a rest. For example, type
                            // 0x77 (119) gives pitch 8, G sharp.
                            int pitch = e.type / 14;
                            // Any note or rest cuts the sound already playing; a hold keeps it.
                            if (pitch != 12)
                            {
                                StopChannel(firstChannel + c);
                                v.sounding = false;
                            }
                            if (pitch < 12 && enabled[c] && v.sample != null)
                            {
                                // Without an octave argument the note is in octave 5. The
                                // frequency is the sample rate times 2^((octave*12+pitch-48)/12),
                                // so C in octave 4 plays at the sample rate and A (pitch 9) in
                                // octave 5 at about 3.36 times it.
                                int octave = e.args != null && e.args.Length > 0 ? e.args[0] : 5;
                                PlayNote(firstChannel + c, v.sample, (int)(v.sample.freq * Math.Pow(2, (octave * 12 + pitch - 48) / 12.0)), v.volume);
                                v.sounding = true;
                            }
                            v.wait = GlobalOffsetsAndStuff.GetEventWidth(e.type);
                            v.ticksSinceJump += v.wait;
                        }
                        else if (e.type == 0xD2)
                        {
                            v.volume = e.args[0];
                        }
                        else if (e.type == 0xEA)
                        {
                            // Songs map the argument through their sample table, where an index
                            // past the table's end gives -1; effects use the argument as the
                            // sample number. An unknown number leaves the voice without a sample,
                            // so its notes stay silent.
                            int n = table == null ? e.args[0] : e.args[0] < table.Length ? table[e.args[0]] : -1;
                            v.sample = n >= 0 && n < samples.samples.Count ? samples.samples[n] : null;
                        }
                        else if (e.type == 0xF3)
                        {
                            // Tempo is shared by all voices, and 0 is taken as 1. For example, 150
                            // gives 60/7200 s, about 8.3 ms a tick.
                            tick = 60.0 / (Math.Max(1, (int)e.args[0]) * 48);
                        }
                        else if (e.type == 0xFA)
                        {
                            // a jump that comes round again without a note in between ends the voice
                            v.ended = v.ticksSinceJump == 0;
                            v.ticksSinceJump = 0;
                            // The target is an event index, low byte first.
                            v.pos = e.args[0] | e.args[1] << 8;
                        }
                    }
                    // A voice muted while sounding is cut at this tick.
                    if (v.sounding && !enabled[c])
                    {
                        StopChannel(firstChannel + c);
                        v.sounding = false;
                    }
                    any |= !v.ended;
                }
                due += tick;
                lock (sync)
                {
                    // This runs under the lock so that a Play or Stop can pulse the wait and end
                    // it early. When the loop is behind schedule ms is not positive and there is
                    // no wait.
                    int ms = (int)((due - clock.Elapsed.TotalSeconds) * 1000);
                    if (ms > 0 && gen == generation)
                    {
                        Monitor.Wait(sync, ms);
                    }
                    // When every voice has ended, the run still waits out its last tick before
                    // returning.
                    if (!any || gen != generation)
                    {
                        return;
                    }
                }
                foreach (Voice v in voices)
                {
                    // Ticks are counted down after the wait, and ended voices stay at 0.
                    v.wait = Math.Max(0, v.wait - 1);
                }
            }
        }
    }
}
