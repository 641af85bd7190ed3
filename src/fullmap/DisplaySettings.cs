/*
 * Plain data holder for map display options: layer and sprite toggles, mosaic, transparency and
 * background colour, plus a modified flag and a nine-byte buffer.
 */
namespace Ralrator.fullmap
{
    public class DisplaySettings
    {
        public bool enableLayer1, enableLayer2, enableLayer3, enableLayer4, enableSprites;
        public byte mosaicLevel;
        public bool mosaicLayer1, mosaicLayer2, mosaicLayer3;
        public TransparencySettingsEnum transparencySettings;
        public bool transparentOverSprites;
        public byte transparencyMode;
        public byte backgroundRed, backgroundGreen, backgroundBlue;
        public bool modified = false;
        public byte[] originalData = new byte[9];
    }
}
