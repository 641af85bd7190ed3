using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class SampleEditorControl : UserControl
    {
        public void LoadSamples(ProjectFile p)
        {
            // TODO [samples]
        }

        public void SaveSamplesToProject(ProjectFile p)
        {
            // TODO [samples]
        }

        public void SaveSamples(BinaryWriter w)
        {
            // TODO [samples]
        }

        public void WriteToSampleFile(BinaryWriter w)
        {
            // TODO [samples]
        }

        public void ReadFromSampleFile(BinaryReader r)
        {
            // TODO [samples]
        }

        public void WriteWave(BinaryWriter w)
        {
            // TODO [samples]
        }

        public void ReadWave(BinaryReader r)
        {
            // TODO [samples]
        }

        public void updateSampleSelection()
        {
            // TODO [samples]
        }

    }
}
