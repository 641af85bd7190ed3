/*
 * Lists sound effects with their event counts and shows the selected effect's events as readable
 * lines, with Play and Stop buttons that call the player. setEffectLoader must run before
 * LoadEffects. LoadEffects clears soundEffects, hands the project to the loader, then rebuilds the
 * list from whatever soundEffects holds at that point. player must be set before either button is
 * clicked.
 */
using Ralrator.ProjectFiles;
using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator.music
{
    public class SoundEffectEditor : UserControl
    {
        public List<SoundEffect> soundEffects = new List<SoundEffect>();
        public MusicPlayer player;
        private SOMMusicLoader loader;
        private SampleEditorControl sampleEditor;

        public void setEffectLoader(SOMMusicLoader l)
        {
            loader = l;
        }

        public void setSampleEditor(SampleEditorControl s)
        {
            sampleEditor = s;
        }

        public void LoadEffects(ProjectFile p)
        {
            soundEffects.Clear();
            loader.LoadSoundEffects(p);
            UpdateEffectList();
        }

        // The view: the effects, the selected one's events, Play and Stop.
        private ListBox effectList = new ListBox();
        private ListBox eventList = new ListBox();
        private Button playButton = new Button();
        private Button stopButton = new Button();

        /// <summary>
        /// Indexed by note type / 14: twelve pitches, then Tie and two Rest entries, covering types
        /// 0 through 0xD1 (209 / 14 = 14).
        /// </summary>
        private static readonly string[] pitchNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B", "Tie", "Rest", "Rest" };

        public SoundEffectEditor()
        {
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 32;
            playButton.Text = "Play";
            playButton.Location = new System.Drawing.Point(4, 4);
            stopButton.Text = "Stop";
            stopButton.Location = new System.Drawing.Point(84, 4);
            top.Controls.AddRange(new Control[] { playButton, stopButton });
            effectList.Dock = DockStyle.Left;
            effectList.Width = 160;
            eventList.Dock = DockStyle.Fill;
            this.Controls.Add(eventList);
            this.Controls.Add(top);
            this.Controls.Add(effectList);
            effectList.SelectedIndexChanged += delegate { ShowEvents(); };
            playButton.Click += delegate { player.Play(); };
            stopButton.Click += delegate { player.Stop(); };
        }

        public SoundEffect getCurrentEffect()
        {
            // Returns null when no effect is selected, which ShowEvents turns into an empty event
            // list.
            return effectList.SelectedIndex < 0 ? null : soundEffects[effectList.SelectedIndex];
        }

        public void UpdateEffectList()
        {
            effectList.Items.Clear();
            for (int i = 0; i < soundEffects.Count; i++)
            {
                effectList.Items.Add("Effect " + i + " (" + soundEffects[i].events.Count + " events)");
            }
            // Selecting effect 0 fires SelectedIndexChanged, which fills the event list.
            if (soundEffects.Count > 0)
            {
                effectList.SelectedIndex = 0;
            }
        }

        private void ShowEvents()
        {
            eventList.Items.Clear();
            SoundEffect fx = getCurrentEffect();
            foreach (MusicEvent e in fx == null ? new List<MusicEvent>() : fx.events)
            {
                eventList.Items.Add(Describe(e));
            }
        }

        public static string Describe(MusicEvent e)
        {
            // For note events, type 0x1D (29) gives 29 / 14 = 2, "D". The octave from args[0] is
            // added only for the twelve pitches, not for Tie or Rest, and the length comes from
            // GetEventWidth.
            if (e.type <= 0xD1)
            {
                return pitchNames[e.type / 14] + (e.type / 14 < 12 && e.args != null ? " octave " + e.args[0] : "") + ", " + GlobalOffsetsAndStuff.GetEventWidth(e.type) + " ticks";
            }
            string name = e.type == 0xD2 ? "Volume" : e.type == 0xEA ? "Sample" : e.type == 0xF3 ? "Tempo" : e.type == 0xFA ? "Jump to" : "Command " + e.type.ToString("X2");
            string args = "";
            if (e.type == 0xFA)
            {
                // The jump target is a little-endian 16-bit event number: args 0x10, 0x02 give
                // 0x0210, event 528.
                args = " event " + (e.args[0] | e.args[1] << 8);
            }
            else
            {
                // Other commands list their argument bytes in decimal; null args list none.
                foreach (byte b in e.args ?? new byte[0])
                {
                    args += " " + b;
                }
            }
            return name + args;
        }
    }
}
