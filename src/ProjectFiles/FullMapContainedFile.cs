/*
 * Holds one map's data as a serialized byte array and converts a Map to and from those bytes; the
 * generated name "fullmap_<number>" matches the prefix ProjectFile.load parses to restore the id.
 */
namespace Ralrator.ProjectFiles {
    using fullmap;

    internal class FullMapContainedFile : ContainedFile {
        public FullMapContainedFile(string name, byte[] data, int index) {
            this.data = data;
            this.filename = name;
            this.id = index;
        }
        public FullMapContainedFile(Map m) {
            this.filename = "fullmap_" + m.mapNum;
            this.id = m.mapNum;
            generateData(m);
        }
        public Map decodeMap() {
            Map m = Map.DeSerialize(data);
            // The map number comes from the container's id, which load parses from the entry name.
            m.mapNum = id;
            return m;
        }
        private void generateData(Map m) {
            LoggingServer.logDebug("Writing map " + m.mapNum, "project");
            this.data = m.Serialize();
        }
    }
}
