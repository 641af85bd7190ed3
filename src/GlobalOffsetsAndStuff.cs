using System;

namespace Ralrator
{
    public static partial class GlobalOffsetsAndStuff
    {
        public static int numFullMaps;
        public static int fullMapTriggerDefinitionsStart;
        public static int fullMapPiecePlacementStart;
        public static int fullMapObjectsStart;
        public static int numMaps;
        public static uint mapsStart;
        public static int numCollisionTables;
        public static int collisionTableSize;
        public static int collisionTablesStart;
        public static int numTileset8s;
        public static int numTileset16s;
        public static int tileset8OffsetsStart;
        public static int tileset8AnimationOffsetsStart;
        public static int tileset16OffsetsStart;
        public static int backgroundPalettesStart;
        public static int numPalettesPerTileset;
        public static int spellTileStartOffset;
        public static int numSpellTiles;
        public static int spellSpriteStartOffset;
        public static int numSpellSprites;
        public static int[] exHiRomConversionOffsets = new int[0];

        public static void LoadThingNames()
        {
            // TODO [project]
        }
    }
}
