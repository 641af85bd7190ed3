/*
 * Holds the ROM layout as static fields that other code reads directly. LoadOffsets copies each
 * field from RegionSettings, using the field's own name as the key. The static constructor runs
 * LoadOffsets on first use of the class. Afterwards the fields keep their values until LoadOffsets
 * is called again, so it has to be rerun whenever RegionSettings switches region or version.
 */
using System;

namespace Ralrator
{
    /// <summary>
    /// Counts and table offsets of the ROM parts, read from the offsets properties of the loaded
    /// ROM's region and version (the USA table until a ROM is loaded). Offsets are file offsets,
    /// the 512-byte header included.
    /// </summary>
    public static partial class GlobalOffsetsAndStuff
    {
        public static int numFullMaps;
        public static int fullMapTriggerDefinitionsStart;
        public static int fullMapPiecePlacementStart;
        public static int fullMapObjectsStart;
        public static int numMaps;
        /// <summary>
        /// This field is unsigned while the others are int. The int from getValue is cast, so a
        /// negative setting would wrap to a large value.
        /// </summary>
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
        /// <summary>
        /// It starts as an empty array, so code looping over it does nothing before the first load.
        /// Each LoadOffsets call replaces it with a new array rather than resizing it.
        /// </summary>
        public static int[] exHiRomConversionOffsets = new int[0];

        static GlobalOffsetsAndStuff()
        {
            // Editors size their arrays from these counts when they are built, before any ROM.
            LoadOffsets();
        }

        /// <summary>
        /// Reads every value for the region and version that RegionSettings holds now.
        /// </summary>
        public static void LoadOffsets()
        {
            numFullMaps = RegionSettings.getValue("numFullMaps");
            fullMapTriggerDefinitionsStart = RegionSettings.getValue("fullMapTriggerDefinitionsStart");
            fullMapPiecePlacementStart = RegionSettings.getValue("fullMapPiecePlacementStart");
            fullMapObjectsStart = RegionSettings.getValue("fullMapObjectsStart");
            numMaps = RegionSettings.getValue("numMaps");
            mapsStart = (uint)RegionSettings.getValue("mapsStart");
            numCollisionTables = RegionSettings.getValue("numCollisionTables");
            collisionTableSize = RegionSettings.getValue("collisionTableSize");
            collisionTablesStart = RegionSettings.getValue("collisionTablesStart");
            numTileset8s = RegionSettings.getValue("numTileset8s");
            numTileset16s = RegionSettings.getValue("numTileset16s");
            tileset8OffsetsStart = RegionSettings.getValue("tileset8OffsetsStart");
            tileset8AnimationOffsetsStart = RegionSettings.getValue("tileset8AnimationOffsetsStart");
            tileset16OffsetsStart = RegionSettings.getValue("tileset16OffsetsStart");
            backgroundPalettesStart = RegionSettings.getValue("backgroundPalettesStart");
            numPalettesPerTileset = RegionSettings.getValue("numPalettesPerTileset");
            spellTileStartOffset = RegionSettings.getValue("spellTileStartOffset");
            numSpellTiles = RegionSettings.getValue("numSpellTiles");
            spellSpriteStartOffset = RegionSettings.getValue("spellSpriteStartOffset");
            numSpellSprites = RegionSettings.getValue("numSpellSprites");
            // The count setting fixes the length, then the numbered keys fill it in order. A count
            // of 3 reads exHiRom.conversionOffset0, 1 and 2; a count of 0 leaves the array empty.
            exHiRomConversionOffsets = new int[RegionSettings.getValue("exHiRom.numConversionOffsets")];
            for (int i = 0; i < exHiRomConversionOffsets.Length; i++)
            {
                exHiRomConversionOffsets[i] = RegionSettings.getValue("exHiRom.conversionOffset" + i);
            }
        }
    }
}
