/*
 * Wraps a sample as a project entry named "sample_" plus its sample number, with id set to that
 * number. It is built either from loaded bytes or from SNESSample.Serialize, and decodeSample
 * turns the bytes back into a sample numbered from id.
 */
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

        public SampleContainedFile(SNESSample s)
        {
            this.filename = "sample_" + s.sampleNum;
            this.data = s.Serialize();
            this.id = s.sampleNum;
        }

        /// <summary>
        /// Null when the data has an unknown version.
        /// </summary>
        public SNESSample decodeSample()
        {
            SNESSample s = SNESSample.DeSerialize(data);
            if (s != null)
            {
                s.sampleNum = id;
            }
            return s;
        }
    }
}
