/*
 * Keeps the user's settings in memory as a dictionary loaded through PropertyFileReader and
 * answers string and integer lookups. It saves the whole set back to disk each time one value
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ralrator
{
    /// <summary>
    /// The user's settings: key=value lines in a file in the application-data folder, read when
    /// created and written again on each change.
    /// </summary>
    public class RalratorConfig
    {
        private string fileName;
        private Dictionary<string, string> properties;

        public RalratorConfig()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralrator");
            fileName = Path.Combine(dir, "config.properties");
            if (File.Exists(fileName))
                properties = new PropertyFileReader().readByteArray(File.ReadAllBytes(fileName));
            else
                properties = new Dictionary<string, string>();
        }

        public int getIntProperty(string key)
        {
            int value;
            // A missing key and a value that is not a whole number both read as 0.
            if (properties.ContainsKey(key) && int.TryParse(properties[key], out value))
                return value;
            return 0;
        }

        public string getStringProperty(string key)
        {
            return properties.ContainsKey(key) ? properties[key] : null;
        }

        public void setConfigProperty(string key, string value)
        {
            properties[key] = value;
            // The file is rewritten in full, one key=value per line in dictionary order, and the
            // folder is created first so the first save works.
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> p in properties)
                sb.Append(p.Key).Append('=').Append(p.Value).Append('\n');
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false));
        }

        public void addDefaultProperty(string key, string value)
        {
            // Only absent keys are set, so a value the user already has is kept.
            if (getStringProperty(key) == null)
                setConfigProperty(key, value);
        }
    }
}
