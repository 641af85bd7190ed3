using System;

namespace Ralrator.ProjectFiles
{
    /// <summary>
    /// The project's copy of the ROM ("rom.smc"), read in place through a position like a
    /// little-endian BinaryReader. Offsets are file offsets, the 512-byte header included.
    /// </summary>
    public class RomContainedFile : ContainedFile
    {
        private int position;

        public RomContainedFile(string name, byte[] data)
        {
            this.filename = name;
            this.data = data;
        }

        /// <summary>
        /// False when RegionSettings has no offsets for the ROM's region and version.
        /// </summary>
        public bool readRomRegionAndStuff()
        {
            return RegionSettings.romLoaded(this);
        }

        public void Seek(int offset)
        {
            position = offset;
        }

        public int readPos()
        {
            return position;
        }

        public byte ReadByte()
        {
            return data[position++];
        }

        public byte[] ReadBytes(int count)
        {
            int n = Math.Max(0, Math.Min(count, data.Length - position));
            byte[] b = new byte[n];
            Array.Copy(data, position, b, 0, n);
            position += n;
            return b;
        }

        public ushort ReadUInt16()
        {
            ushort v = (ushort)(data[position] | (data[position + 1] << 8));
            position += 2;
            return v;
        }

        public short ReadInt16()
        {
            return (short)ReadUInt16();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            byte[] b = ReadBytes(count);
            Array.Copy(b, 0, buffer, offset, b.Length);
            return b.Length;
        }
    }
}
