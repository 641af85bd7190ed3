using System.Threading;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class MusicPlayer
    {
        public Thread playthread;

        public MusicPlayer(MusicEditorControl source, SampleEditorControl samples, int channels)
        {
            startThread();
        }

        public MusicPlayer(Ralrator.music.SoundEffectEditor source, SampleEditorControl samples, int channels)
        {
            startThread();
        }

        private void startThread()
        {
            playthread = new Thread(playLoop);
            playthread.IsBackground = true;
            playthread.Start();
        }

        private void playLoop()
        {
            // TODO [samples]
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
