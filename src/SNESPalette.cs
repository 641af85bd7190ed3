/*
 * Converts a 16-colour palette between the SNES 32-byte form, two bytes per colour with the low
 * byte first, and 8-bit RGB held in data. FromRawData and ToRawData do the bit packing, while
 * Serialize and DeSerialize copy only the RGB table as 48 bytes.
 */
namespace Ralrator
{
    public class SNESPalette
    {


        /// <summary>
        /// One row per colour with columns red, green and blue; FromRawData fills them with 5-bit
        /// values times 8, so 0 to 248.
        /// </summary>
        public byte[,] data = new byte[16, 3];
        public bool[] otherBit = new bool[16];

        public void FromRawData(byte[] inData)
        {

            for (int i = 0; i < 16; i++)
            {
                byte c1 = inData[i * 2];
                byte c2 = inData[i * 2 + 1];
                // Word bits 0-4 are red, bits 5-9 green (three from c1 and two from c2), and bits
                // 10-14 blue; e.g. c1=0xFF, c2=0x7F gives r=g=b=31, stored as 248.
                byte r = (byte)((c1 & 31)), g = (byte)((c1 >> 5) | ((c2 & 3) << 3)), b = (byte)((c2 >> 2) & 31);
                data[i,0] = (byte)((r*8));
                data[i,1] = (byte)((g*8));
                data[i,2] = (byte)((b*8));
                // Bit 15 of the word is kept apart from the colour.
                otherBit[i] = (c2 & 128) > 0;
            }
        }

        public byte[] ToRawData()
        {
            byte[] data = new byte[32];

            for (int i = 0; i < 16; i++)
            {
                // Dividing by 8 drops the low three bits, so channel values that aren't multiples
                // of 8 round down; green's low three bits fill the top of byte 0.
                data[i * 2] = (byte)(((this.data[i, 0] / 8) | ((this.data[i, 1] / 8) << 5)));
                // Green's top two bits land in bits 0-1 and blue in bits 2-6.
                data[i * 2 + 1] = (byte)((((this.data[i, 1] / 8) >> 3) | ((this.data[i, 2] / 8) << 2)));
                if (otherBit[i])
                {
                    data[i * 2 + 1] |= 128;
                }
            }
            return data;
                    
        }

        public byte[] Serialize()
        {
            byte[] pal = new byte[48];
            for (int i = 0; i < 16; i++)
            {
                pal[i * 3] = data[i, 0];
                pal[i * 3 + 1] = data[i, 1];
                pal[i * 3 + 2] = data[i, 2];
            }
            return pal;
        }

        /// <summary>
        /// Reads 16 RGB triples as Serialize writes them; otherBit is not part of this form, so
        /// every flag stays false.
        /// </summary>
        public static SNESPalette DeSerialize(byte[] data)
        {
            SNESPalette pal = new SNESPalette();
            for (int i = 0; i < 16; i++)
            {
                pal.data[i, 0] = data[i * 3];
                pal.data[i, 1] = data[i * 3 + 1];
                pal.data[i, 2] = data[i * 3 + 2];
            }
            return pal;
        }
    }
}
