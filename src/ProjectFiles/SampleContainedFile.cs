using System;

namespace Ralrator.ProjectFiles
{
    public class SampleContainedFile : ContainedFile
    {
        public SampleContainedFile(string name, byte[] data, int sampleNum)
        {
            this.filename = name;
            this.data = data;
            this.id = sampleNum;
        }

        public SNESSample decodeSample()
        {
            // TODO [samples]
            return null;
        }
    }
}
