using System;

namespace Ralrator.ProjectFiles
{
    public class RomContainedFile : ContainedFile
    {
        public RomContainedFile(string name, byte[] data)
        {
            this.filename = name;
            this.data = data;
        }

        public bool readRomRegionAndStuff()
        {
            // TODO [project]
            return false;
        }

        public void Seek(int offset)
        {
            // TODO [project]
        }

        public byte ReadByte()
        {
            // TODO [project]
            return 0;
        }

        public byte[] ReadBytes(int count)
        {
            // TODO [project]
            return null;
        }

        public ushort ReadUInt16()
        {
            // TODO [project]
            return 0;
        }

        public short ReadInt16()
        {
            // TODO [project]
            return 0;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // TODO [project]
            return 0;
        }

        public int readPos()
        {
            // TODO [project]
            return 0;
        }
    }
}
