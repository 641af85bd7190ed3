using System;
using System.IO;

namespace Ralrator
{
    /// <summary>
    /// Appends every message it receives, one a line, to a file.
    /// </summary>
    public class FileLogger : LoggingServer
    {
        private string fileName;

        public FileLogger(string fileName)
        {
            this.fileName = Path.GetFullPath(fileName);
        }

        public override void logMessage(string msg)
        {
            lock (this)
            {
                File.AppendAllText(fileName, DateTime.Now.ToString("HH:mm:ss") + " " + msg + Environment.NewLine);
            }
        }
    }
}
