/*
 * Wraps a Tileset8 as a named contained file whose bytes come from Tileset8.Serialize and turns
 * those bytes back into a tileset. The tileset index is kept in id and the file name, not in the
 * data, so decodeTileset8 restores it from id.
 */
using System;
using Ralrator.fullmap;

namespace Ralrator.ProjectFiles {
    class Tileset8ContainedFile : ContainedFile {
        public Tileset8ContainedFile(String name, Byte[] data, int index) {
            this.data = data;
            this.filename = name;
            this.id = index;
        }
        /// <summary>
        /// Takes the tileset and serializes it to a contained file.
        /// </summary>
        public Tileset8ContainedFile(Tileset8 t) {
            filename = "tileset8_" + t.tileset8Index;
            id = t.tileset8Index;
            generateData(t);
        }
        /// <summary>
        /// Converts this contained file into a tileset8 object.
        /// </summary>
        public Tileset8 decodeTileset8() {
            Tileset8 t = Tileset8.DeSerialize(data);
            // Overwrites the index from id; the byte cast keeps only the low eight bits, so an id
            // of 300 would become 44.
            t.tileset8Index = (byte)id;
            return t;
        }
        /// <summary>
        /// Takes a tileset and serializes it into this file's data.
        /// </summary>
        private void generateData(Tileset8 t) {
            LoggingServer.logDebug("Writing tileset8 " + t.tileset8Index, "project");
            data = t.Serialize();
        }
    }

}
