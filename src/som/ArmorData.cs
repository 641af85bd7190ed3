/*
 * Holds one armor's editable stats, wear flags and resist flags, decoded from and packed back into
 * a 10-byte ROM record.
 */
namespace Ralrator.som
{
    public class ArmorData
    {
        public bool strBoost, agiBoost, conBoost, intBoost, wisBoost;
        public byte def, evade, magDef, magEvade;
        public bool char0CanWear, char1CanWear, char2CanWear;
        public byte unknownByte;
        public bool confuResist, stoneResist, freezeResist, stunResist, unknown1Resist, slowResist, unknown2Resist, unknown3Resist;
        public bool instantDeathResist, engulfResist, poisonResist, moogleResist, transformResist, barrelResist, midgetResist, balloonResist;
        public byte unknownByte2;
        /// <summary>
        /// Raw record bytes, kept so that bits no field models are written back unchanged.
        /// </summary>
        public byte[] origData = new byte[10];
    }
}
