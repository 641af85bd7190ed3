/*
 * Wraps a 16x16 tileset as a project entry named "tileset16_" plus its index, with id set to that
 * index. It is built either from loaded bytes or from Tileset16.Serialize, which is logged at
 * debug level, and decodeTileset16 turns the bytes back into a tileset.
 */
using System;

namespace Ralrator.ProjectFiles
{
    public class Tileset16ContainedFile : ContainedFile
    {
        public Tileset16ContainedFile(string name, byte[] data, int index)
        {
            this.filename = name;
            this.data = data;
            this.id = index;
        }

        public Tileset16ContainedFile(Tileset16 t)
        {
            this.filename = "tileset16_" + t.tileset16Index;
            this.id = t.tileset16Index;
            LoggingServer.logDebug("Writing tileset16 " + t.tileset16Index, "project");
            this.data = t.Serialize();
        }

        /// <summary>
        /// Null for an unknown version; the index comes from id.
        /// </summary>
        public Tileset16 decodeTileset16()
        {
            Tileset16 t = Tileset16.DeSerialize(data);
            if (t != null)
                t.tileset16Index = id;
            return t;
        }
    }
}
