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

        public void setEffectLoader(SOMMusicLoader l)
        {
            // TODO [loaders]
        }

        public void setSampleEditor(SampleEditorControl s)
        {
            // TODO [loaders]
        }

        public void LoadEffects(ProjectFile p)
        {
            // TODO [loaders]
        }

    }
}
