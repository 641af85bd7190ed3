/*
 * Lets the user pick a .properties font file and reads its binary contents into the form's menu
 * font, showing a status message when the stream cannot be read. The nested Logger queues log
 * messages into a list it shares with the form, locking on that list, and passes flushing back to
 * the form's static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Ralrator
{
    public partial class Form1 : MouseWheelFilterForm
    {
        private void sOMEditPropertiesFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Font File (*.properties)|*.properties";
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string fileName = dialog.FileName;
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (stream.CanRead)
                {
                    BinaryReader reader = new BinaryReader(stream);
                    this.menufont.ReadFromFileNew(reader);
                    // Closing the reader also closes the file stream underneath it.
                    reader.Close();
                    return;
                }
                StatusMessage("Could not read from file.");
            }
        }

        public static string VERSION = "0213";

        public static Boolean FSOUND_AVAILABLE = true;

        #region Nested type: Logger

        private class Logger : LoggingServer
        {
            private Form1 form;
            private List<string> pendingLogMessages;

            public Logger(Form1 form, List<string> pendingLogMessages)
            {
                this.form = form;
                this.pendingLogMessages = pendingLogMessages;
            }

            public override void logMessage(string msg)
            {
                // Locks on the list itself, so any code that drains the list must lock on the same
                // object.
                lock (pendingLogMessages)
                {
                    pendingLogMessages.Add(msg);
                }
            }

            public override void forceLogFlush()
            {
                Form1.instance.flushLog();
            }
        }

        #endregion
    }
}
