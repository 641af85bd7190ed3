namespace Ralrator.Tests
{
    /// <summary>
    /// Sample 0 is two blocks of a wave (the second at half height) looping from the
    /// second, at 32000 Hz; sample 1 is two spikes of 4096 that filter 3 lets die away, without a
    /// loop, at 16000 Hz; the others share a one-block looping square at 8000 Hz.
    /// </summary>
    public static partial class TestRom
    {
        public const int SampleDirectory = 0x168200, SampleData = 0x168600;

        static partial void AddSamples(byte[] rom)
        {
            byte[] wave = { 0x02, 0x46, 0x76, 0x42, 0x0E, 0xCA, 0x9A, 0xCE };
            byte[][] data =
            {
                new byte[] { 0xC0 }, wave, new byte[] { 0xB3 }, wave,
                new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0, 0x11, 0x0D, 0, 0, 0, 0, 0, 0, 0, 0 },
                new byte[] { 0xA3, 0x77, 0x77, 0x77, 0x77, 0x99, 0x99, 0x99, 0x99 },
            };
            int at = SampleData;
            foreach (byte[] d in data)
            {
                d.CopyTo(rom, at);
                at += d.Length;
            }
            for (int i = 0; i < 64; i++)
            {
                int entry = SampleDirectory + i * 12;
                PutUInt16(rom, entry, i == 0 ? SampleData : i == 1 ? SampleData + 18 : SampleData + 36);
                rom[entry + 2] = (byte)(SampleData >> 16);
                PutUInt16(rom, entry + 4, i < 2 ? 18 : 9);
                PutUInt16(rom, entry + 6, i == 0 ? 9 : i == 1 ? 18 : 0);
                PutUInt16(rom, entry + 8, i == 0 ? 0x1000 : i == 1 ? 0x800 : 0x400);
                rom[entry + 10] = (byte)i;
            }
        }
    }
}
