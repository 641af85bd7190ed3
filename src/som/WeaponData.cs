/*
 * Plain holder for one weapon's unpacked fields; SomWeaponLoader fills it from a ROM record or
 * from settings and repacks it on save.
 */
namespace Ralrator.som
{
    public class WeaponData
    {
        public byte graphic1, affectsAgi, affectsCon, affectsInt, affectsWis, affectsStr, graphic2, palette;
        public bool effectiveAgainstDragon, effectiveAgainstGhost, effectiveAgainstEvil, effectiveAgainstLizard, effectiveAgainstAnimal, effectiveAgainstInsect, effectiveAgainstPlants, effectiveAgainstHumanoid;
        public byte critRate, hitRate, atk;
        public bool causeConfusion, causeStone, causeFreeze, causeStun, causeUnknown1, causeSlow, causeUnknown2, causeUnknown3;
        public bool causeDeath, causeEngulf, causePoison, causeMoogle, causeTransform, causeBarrel, causeMidget, causeBalloon;
        public byte additionalEffectRate;

        /// <summary>
        /// Raw 12-byte ROM record, allocated with each instance; SaveToRom copies it before
        /// overwriting the fields.
        /// </summary>
        public byte[] origData = new byte[12];
    }
}
