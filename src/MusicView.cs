namespace Ralrator
{
    /// <summary>
    /// The drawing switches of the music editor's view.
    /// </summary>
    public class MusicView
    {
        public void setEffectsDrawn(bool drawn)
        {
            // TODO [music]
        }

        public void setOctavesDrawn(bool drawn)
        {
            // TODO [music]
        }

        public void setCLinesDrawn(bool drawn)
        {
            // TODO [music]
        }

        public void setNoteLinesDrawn(bool drawn)
        {
            // TODO [music]
        }

    }
}
