using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The scrolling surface the music editor draws a song on, and the drawing switches of its
    /// View menu; the editor paints it (MusicEditorControl.DrawMusic).
    /// </summary>
    public class MusicView : Panel
    {
        public bool effectsDrawn, octavesDrawn, cLinesDrawn, noteLinesDrawn;

        public MusicView()
        {
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.BackColor = System.Drawing.Color.White;
        }

        public void setEffectsDrawn(bool drawn)
        {
            effectsDrawn = drawn;
        }

        public void setOctavesDrawn(bool drawn)
        {
            octavesDrawn = drawn;
        }

        public void setCLinesDrawn(bool drawn)
        {
            cLinesDrawn = drawn;
        }

        public void setNoteLinesDrawn(bool drawn)
        {
            noteLinesDrawn = drawn;
        }

    }
}
