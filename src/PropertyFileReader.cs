/*
 * Turns key=value text, read from an embedded resource or a byte array, into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Ralrator
{
    /// <summary>
    /// Reads key=value lines; blank lines and lines starting with # are skipped.
    /// </summary>
    public class PropertyFileReader
    {
        public Dictionary<string, string> readPropertyResourceFile(string name)
        {
            // Resources are looked up under the "Ralrator.Resources." prefix, and a missing one
            // gives an empty dictionary.
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ralrator.Resources." + name);
            if (s == null)
                return new Dictionary<string, string>();
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                s.Close();
                return readByteArray(ms.ToArray());
            }
        }

        public Dictionary<string, string> readByteArray(byte[] data)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The text is read as UTF-8, and any leading byte order mark is dropped.
            string text = new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || eq < 0)
                    continue;
                // Keys are trimmed but values keep their spaces. The split is at the first =, so a
                // value may contain =, and a repeated key keeps its last value.
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
            }
            return values;
        }
    }
}
