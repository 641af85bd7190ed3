/*
 * Lists the four special-event tile choices. Each pairs the byte stored in the ROM with the first
 * tile index it uses and a label that ToString returns. Rom value n selects the tiles from 0xC0
 * minus n up to 0xBF, so value 3 uses 0xBD, 0xBE and 0xBF.
 */
namespace Ralrator.fullmap
{
    public class SpecialEventTileNumberEnum
    {
        private byte romValue;
        private byte associatedTileIndex;
        private string description;

        public static SpecialEventTileNumberEnum NO_SPECIAL_EVENT = new SpecialEventTileNumberEnum(0, 0xC0, "No Special Event");

        public static SpecialEventTileNumberEnum TILE_BF = new SpecialEventTileNumberEnum(0x01, 0xbf, "Use Tile 0xBF");

        public static SpecialEventTileNumberEnum TILE_BE = new SpecialEventTileNumberEnum(0x02, 0xbe, "Use Tiles 0xBE, 0xBF");

        public static SpecialEventTileNumberEnum TILE_BD = new SpecialEventTileNumberEnum(0x3, 0xbd, "Use Tiles 0xBD, 0xBE, 0xBF");

        /// <summary>
        /// getFromRomValue searches only this array, so a new choice must be added here as well.
        /// </summary>
        public static SpecialEventTileNumberEnum[] values = new SpecialEventTileNumberEnum[] { NO_SPECIAL_EVENT, TILE_BF, TILE_BE, TILE_BD };

        private SpecialEventTileNumberEnum(byte romValue, byte associatedTileIndex, string description)
        {
            this.romValue = romValue;
            this.associatedTileIndex = associatedTileIndex;
            this.description = description;
        }

        public byte RomValue
        {
            get { return this.romValue; }
        }



        public byte AssociatedTileIndex
        {
            get { return this.associatedTileIndex; }
        }

        public override string ToString()
        {
            return this.description;
        }


        /// <summary>
        /// Scans every entry and keeps the last match. A byte with no match, such as 7, falls back
        /// to NO_SPECIAL_EVENT, whose associated tile is 0xC0.
        /// </summary>
        public static SpecialEventTileNumberEnum getFromRomValue(byte romValue)
        {
            SpecialEventTileNumberEnum retVal = NO_SPECIAL_EVENT;
            foreach (SpecialEventTileNumberEnum ste in values)
            {
                if (ste.romValue == romValue)
                {
                    retVal = ste;
                }
            }

            return retVal;
        }
    }
}
