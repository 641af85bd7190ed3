/*
 * Wraps a font as a project file entry with id 1. One constructor keeps raw bytes as loaded, the
 * other names the entry "font" and fills its bytes from Somfont.Serialize, and decodeFont turns
 * the bytes back into a font through Somfont.DeSerialize.
 */
using System;
using Ralrator.menufont;

namespace Ralrator.ProjectFiles
{
    public class FontContainedFile : ContainedFile
    {
        public FontContainedFile(String name, byte[] data)
        {
            this.data = data;
            this.filename = name;
            this.id = 1;
        }

        public  FontContainedFile(Somfont f)
        {
            this.filename = "font";
            this.id = 1;
            this.generateData(f);
        }

        public Somfont decodeFont()
        {
            return Somfont.DeSerialize(data);
        }

        private void generateData(Somfont f) {
            LoggingServer.logDebug("Writing font", "project");
            this.data = f.Serialize();
	    }
    }
}
