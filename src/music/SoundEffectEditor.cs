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
        }

    }
}
