/*
 * One named, numbered project entry that holds raw bytes.
 */
using System;

namespace Ralrator.ProjectFiles
{
    public class ContainedFile
    {
        public byte[] data;
        public string filename;
        public int id;
    }
}
