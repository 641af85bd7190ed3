/*
 * Stores menu font glyphs as numChars × 8 × 12 bytes indexed by character, x and y. Converts them
 * to and from a byte array that has a leading version byte.
 */
namespace Ralrator.menufont {
    using System.IO;

    public class Somfont {
        public byte[,,] fontdata;

        public Somfont() {
            // The glyph count here comes from region settings, and DeSerialize also uses this
            // constructor, so loaded fonts always get this size.
            fontdata = new byte[RegionSettings.getValue("menuFont.numCharacters"), 8, 12];
        }

        public Somfont(int numChars) {
            fontdata = new byte[numChars, 8, 12];
        }

        public void setData(int c, int x, int y, byte value) {
            fontdata[c, x, y] = value;
        }
        public void setData(byte[,,] data) {
            fontdata = data;
        }

        public byte[,,] getData() {
            return fontdata;
        }
        public byte[] Serialize() {
            // Exactly one version byte plus 96 bytes per glyph; the stream wraps this fixed array
            // and cannot grow.
            byte[] bytes = new byte[fontdata.GetLength(0) * 8 * 12 + 1];
            MemoryStream stream = new MemoryStream(bytes);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)1); //version
            // Bytes are written with y innermost, then x, then character, the same order
            // DeSerialize reads them.
            for(int c = 0;c < fontdata.GetLength(0);c++) {
                for(int x = 0;x < 8;x++) {
                    for(int y = 0;y < 12;y++) {
                        writer.Write(fontdata[c, x, y]);
                    }
                }
            }
            return bytes;
        }
        public static Somfont DeSerialize(byte[] data) {
            Somfont font = new Somfont();
            byte[,,] glyphs = font.getData();
            MemoryStream stream = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(stream);
            byte version = reader.ReadByte();
            if(version == 1) {
                // Reads the smaller of the region glyph count and (data.Length − 1) / 96, e.g. 961
                // bytes gives 10 glyphs; missing glyphs stay zero and a partial trailing glyph is
                // ignored.
                for(int c = 0;c < glyphs.GetLength(0) && c < (data.Length - 1) / (8 * 12);c++) {
                    for(int x = 0;x < 8;x++) {
                        for(int y = 0;y < 12;y++) {
                            glyphs[c, x, y] = reader.ReadByte();
                        }
                    }
                }
                font.setData(glyphs);
                return font;
            } else {
                LoggingServer.log("Bad version in font file: " + version);
                return null;
            }
        }
    }
}
