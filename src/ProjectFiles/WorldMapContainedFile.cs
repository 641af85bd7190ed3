/*
 * Wraps the world map as the project entry "worldmap" with id 1. One constructor keeps raw bytes
 * as loaded, the other fills them from WorldMap.Serialize, and decodeWorldMap turns them back
 * into a world map (null for an unknown format).
 */
using System;

namespace Ralrator.ProjectFiles
{
    public class WorldMapContainedFile : ContainedFile
    {
        public WorldMapContainedFile(string name, byte[] data)
        {
            this.filename = name;
            this.data = data;
            this.id = 1;
        }

        public WorldMapContainedFile(WorldMap m)
        {
            this.filename = "worldmap";
            this.id = 1;
            generateData(m);
        }

        public WorldMap decodeWorldMap()
        {
            return WorldMap.DeSerialize(data);
        }

        private void generateData(WorldMap m)
        {
            LoggingServer.logDebug("Writing world map", "project");
            this.data = m.Serialize();
        }
    }
}
