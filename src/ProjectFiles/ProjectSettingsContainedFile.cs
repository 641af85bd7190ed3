/*
 * Keeps project settings in a string dictionary and mirrors it into data as UTF-8 text, one
 * key=value line per entry; loading parses that text back through PropertyFileReader. setProperty
 * rewrites data at once, clear does not. Static helpers turn byte arrays into hex text for storing
 * as values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

namespace Ralrator.ProjectFiles {
	public class ProjectSettingsContainedFile : ContainedFile {

		/*
		 * Used for holding all the key/value pairs
		 */
		private Dictionary<String, String> values;

		public ProjectSettingsContainedFile(String filename, byte[] data) {
			this.data = data;
			this.filename = filename;

			this.values = new PropertyFileReader().readByteArray(data);
		}

		public ProjectSettingsContainedFile(String filename) {
			this.filename = filename;
			values = new Dictionary<string, string>();
			generateData();
		}

		public bool containsKey(String key) {
			return values.ContainsKey(key);
		}

		public String getProperty(String key) {
			// Throws KeyNotFoundException for an absent key, so check containsKey first.
			return values[key];
		}

		public void setProperty(String key, String value) {
			values[key] = value;
			generateData();
		}

		public void clear() {
			// data keeps the old text until generateData runs.
			values.Clear();
		}

		/*
		 * (re)produces the data from the key-value pairs
		 */
		public void generateData() {
			MemoryStream s = new MemoryStream();
			StreamWriter w = new StreamWriter(s);

			foreach(String key in values.Keys) {
				w.WriteLine(key + "=" + values[key]);
			}
			w.Flush();

			// Rewinds after flushing so the written bytes can be read back into data.
			s.Seek(0, SeekOrigin.Begin);
			this.data = new byte[s.Length];
			s.Read(data, 0, data.Length);

		}

		/*
		 * takes an byte[] and turns it into a 
		 * String w/ base16 characters.
		 */
		public static String encodeByteArray(byte[] stuff) {
			String output = "";

			for(int i = 0; i < stuff.Length; i++) {
				// Gives uppercase hex without padding, so 0x0A becomes "A" and is padded to "0A";
				// {0x0A, 0xFF} encodes as "0AFF".
				String conv = stuff[i].ToString("X");
				if(conv.Length == 1) {
					conv = "0" + conv;
				}
				output += conv;
			}
			return output;
		}
		/*
		 * takes a string of base16 characters and
		 * turns it into a byte[]
		 */
		public static byte[] decodeByteArray(String stuff) {
			List<byte> output = new List<byte>();
			// Reads two characters per byte, so an odd-length string makes Substring throw; either
			// letter case parses.
			for(int i = 0; i < stuff.Length; i += 2) {
				String sub = stuff.Substring(i, 2);
				byte b = Convert.ToByte(sub, 16);
				output.Add(b);
			}
			return output.ToArray();
		}
	}
}
