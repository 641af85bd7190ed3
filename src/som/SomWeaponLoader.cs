/*
 * Moves 190 weapon records between the ROM image, a "weapons" project-settings section of
 * key/value strings, and the editor's weapons, weaponTileRefs and weaponPaletteRefs lists, which
 * share one index per weapon. LoadWeapons fills the lists from settings when the project has them,
 * and otherwise unpacks each weapon's 12-byte ROM record and its two reference bytes.
 * SaveToProject flattens the lists back into settings. SaveToRom repacks the fields into copies of
 * each record's original bytes and writes them at the same ROM offsets. Both saves do nothing
 * unless the editor's modified flag is set, and LoadWeapons sets that flag according to the source
 * it used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrator.ProjectFiles;
using System.IO;

namespace Ralrator.som
{
    /// <summary>
    /// Holds no weapon data of its own: every load and save reads or writes the lists and modified
    /// flag of the WeaponEditor given to the constructor.
    /// </summary>
    public class SomWeaponLoader
    {
        /// <summary>
        /// The only state used; its weapons, weaponTileRefs and weaponPaletteRefs lists are filled
        /// by LoadWeapons and read back in the same index order by both save methods.
        /// </summary>
        private WeaponEditor editor;

        public SomWeaponLoader(WeaponEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>
        /// Picks the source once: saved settings win over the ROM, so a project saved with edits
        /// reloads those edits instead of the ROM bytes. Either branch appends exactly 190 entries
        /// to each of the three lists, in weapon order.
        /// </summary>
        public void LoadWeapons(ProjectFile project)
        {
            editor.weapons.Clear();
            editor.weaponTileRefs.Clear();
            editor.weaponPaletteRefs.Clear();

            // Fetched up front for the raw records that both branches read.
            RomContainedFile rom = project.getRom();

            if(project.hasProjectSettings("weapons"))
            {
                // Marks the data as modified so that SaveToProject and SaveToRom write it out
                // again; without this, values loaded from settings would never reach the ROM.
                editor.modified = true;
                ProjectSettingsContainedFile settings = project.getProjectSettings("weapons");

                int numweapons = int.Parse(settings.getProperty("numweapons"));

                // The count is fixed at 190, the same number of records the ROM branch reads, so
                // keys for weapon0 through weapon189 are read for every field.
                for(int i = 0; i < 190; i++)
                {
                    WeaponData data = new WeaponData();
                    // The bits no field holds come from the ROM, as SaveToRom keeps them.
                    rom.Seek(1053184 + i * 12);
                    data.origData = rom.ReadBytes(12);

                    // Numbers are stored as decimal strings; Byte.Parse throws for text that is
                    // not a number or lies outside 0–255, which stops the load with the lists
                    // partly filled.
                    data.graphic1 = Byte.Parse(settings.getProperty("weapon" + i + ".graphic1"));
                    data.affectsAgi = Byte.Parse(settings.getProperty("weapon" + i + ".affectsAgi"));
                    data.affectsCon = Byte.Parse(settings.getProperty("weapon" + i + ".affectsCon"));
                    data.affectsInt = Byte.Parse(settings.getProperty("weapon" + i + ".affectsInt"));
                    data.affectsWis = Byte.Parse(settings.getProperty("weapon" + i + ".affectsWis"));
                    data.affectsStr = Byte.Parse(settings.getProperty("weapon" + i + ".affectsStr"));
                    data.graphic2 = Byte.Parse(settings.getProperty("weapon" + i + ".graphic2"));
                    data.palette = Byte.Parse(settings.getProperty("weapon" + i + ".palette"));
                    // Flags are stored as "yes" or "no"; any other text, including a different
                    // capitalisation, reads as false.
                    data.effectiveAgainstDragon = settings.getProperty("weapon" + i + ".effectiveAgainstDragon") == "yes";
                    data.effectiveAgainstGhost = settings.getProperty("weapon" + i + ".effectiveAgainstGhost") == "yes";
                    data.effectiveAgainstEvil = settings.getProperty("weapon" + i + ".effectiveAgainstEvil") == "yes";
                    data.effectiveAgainstLizard = settings.getProperty("weapon" + i + ".effectiveAgainstLizard") == "yes";
                    data.effectiveAgainstAnimal = settings.getProperty("weapon" + i + ".effectiveAgainstAnimal") == "yes";
                    data.effectiveAgainstInsect = settings.getProperty("weapon" + i + ".effectiveAgainstInsect") == "yes";
                    data.effectiveAgainstPlants = settings.getProperty("weapon" + i + ".effectiveAgainstPlants") == "yes";
                    data.effectiveAgainstHumanoid = settings.getProperty("weapon" + i + ".effectiveAgainstHumanoid") == "yes";
                    data.critRate = Byte.Parse(settings.getProperty("weapon" + i + ".critRate"));
                    data.hitRate = Byte.Parse(settings.getProperty("weapon" + i + ".hitRate"));
                    data.atk = Byte.Parse(settings.getProperty("weapon" + i + ".atk"));
                    data.causeConfusion = settings.getProperty("weapon" + i + ".causeConfusion") == "yes";
                    data.causeStone = settings.getProperty("weapon" + i + ".causeStone") == "yes";
                    data.causeFreeze = settings.getProperty("weapon" + i + ".causeFreeze") == "yes";
                    data.causeStun = settings.getProperty("weapon" + i + ".causeStun") == "yes";
                    data.causeUnknown1 = settings.getProperty("weapon" + i + ".causeUnknown1") == "yes";
                    data.causeSlow = settings.getProperty("weapon" + i + ".causeSlow") == "yes";
                    data.causeUnknown2 = settings.getProperty("weapon" + i + ".causeUnknown2") == "yes";
                    data.causeUnknown3 = settings.getProperty("weapon" + i + ".causeUnknown3") == "yes";
                    data.causeDeath = settings.getProperty("weapon" + i + ".causeDeath") == "yes";
                    data.causeEngulf = settings.getProperty("weapon" + i + ".causeEngulf") == "yes";
                    data.causePoison = settings.getProperty("weapon" + i + ".causePoison") == "yes";
                    data.causeMoogle = settings.getProperty("weapon" + i + ".causeMoogle") == "yes";
                    data.causeTransform = settings.getProperty("weapon" + i + ".causeTransform") == "yes";
                    data.causeBarrel = settings.getProperty("weapon" + i + ".causeBarrel") == "yes";
                    data.causeMidget = settings.getProperty("weapon" + i + ".causeMidget") == "yes";
                    data.causeBalloon = settings.getProperty("weapon" + i + ".causeBalloon") == "yes";
                    data.additionalEffectRate = Byte.Parse(settings.getProperty("weapon" + i + ".additionalEffectRate"));

                    // Added before the two reference values so all three lists grow together and
                    // index i names the same weapon in each.
                    editor.weapons.Add(data);

                    // Parsed as int, although the ROM keeps each reference in a single byte.
                    int tileRef = int.Parse(settings.getProperty("weapon" + i + ".tileRef"));
                    editor.weaponTileRefs.Add(tileRef);

                    int palRef = int.Parse(settings.getProperty("weapon" + i + ".palRef"));
                    editor.weaponPaletteRefs.Add(palRef);
                }

            }
            else
            {
                // Data read straight from the ROM counts as unmodified, so both save methods skip
                // it while the flag stays false.
                editor.modified = false;

                for(int i = 0; i < 190; i++)
                {
                    // Records are 12 bytes each, back to back from offset 1053184; weapon 2, for
                    // example, starts at 1053184 + 2 × 12 = 1053208.
                    rom.Seek(1053184 + i * 12);

                    WeaponData data = new WeaponData();

                    for(int j = 0; j < 12; j++)
                    {
                        // origData is the only copy of the raw record; SaveToRom copies it first
                        // and then overwrites it field by field.
                        data.origData[j] = rom.ReadByte();
                    }

                    data.graphic1 = data.origData[0x00];
                    // Byte 0x01 packs four 2-bit fields, high to low: agi, con, int, wis. For 0x1B
                    // (binary 00 01 10 11) that gives agi 0, con 1, int 2, wis 3.
                    data.affectsAgi = (byte)((data.origData[0x01] & 0xC0) >> 6);
                    data.affectsCon = (byte)((data.origData[0x01] & 0x30) >> 4);
                    data.affectsInt = (byte)((data.origData[0x01] & 0x0C) >> 2);
                    data.affectsWis = (byte)((data.origData[0x01] & 0x03));
                    // Only the low two bits of byte 0x02 belong to affectsStr; no field reads its
                    // upper six bits, which are kept only in origData.
                    data.affectsStr = (byte)((data.origData[0x02] & 0x03));
                    data.graphic2 = data.origData[0x03];
                    data.palette = data.origData[0x04];
                    // Bytes 0x05, 0x09 and 0x0A each hold eight one-bit flags, with mask 0x80 for
                    // the first flag listed and 0x01 for the last; for example 0x05 = 0x81 sets
                    // only Dragon and Humanoid.
                    data.effectiveAgainstDragon = (data.origData[0x05] & 0x80) > 0;
                    data.effectiveAgainstGhost = (data.origData[0x05] & 0x40) > 0;
                    data.effectiveAgainstEvil = (data.origData[0x05] & 0x20) > 0;
                    data.effectiveAgainstLizard = (data.origData[0x05] & 0x10) > 0;
                    data.effectiveAgainstAnimal = (data.origData[0x05] & 0x08) > 0;
                    data.effectiveAgainstInsect = (data.origData[0x05] & 0x04) > 0;
                    data.effectiveAgainstPlants = (data.origData[0x05] & 0x02) > 0;
                    data.effectiveAgainstHumanoid = (data.origData[0x05] & 0x01) > 0;
                    // Bytes 0x06, 0x07, 0x08 and 0x0B are whole-byte values taken as they are,
                    // 0–255.
                    data.critRate = data.origData[0x06];
                    data.hitRate = data.origData[0x07];
                    data.atk = data.origData[0x08];
                    data.causeConfusion = (data.origData[0x09] & 0x80) > 0;
                    data.causeStone = (data.origData[0x09] & 0x40) > 0;
                    data.causeFreeze = (data.origData[0x09] & 0x20) > 0;
                    data.causeStun = (data.origData[0x09] & 0x10) > 0;
                    data.causeUnknown1 = (data.origData[0x09] & 0x08) > 0;
                    data.causeSlow = (data.origData[0x09] & 0x04) > 0;
                    data.causeUnknown2 = (data.origData[0x09] & 0x02) > 0;
                    data.causeUnknown3 = (data.origData[0x09] & 0x01) > 0;
                    data.causeDeath = (data.origData[0x0A] & 0x80) > 0;
                    data.causeEngulf = (data.origData[0x0A] & 0x40) > 0;
                    data.causePoison = (data.origData[0x0A] & 0x20) > 0;
                    data.causeMoogle = (data.origData[0x0A] & 0x10) > 0;
                    data.causeTransform = (data.origData[0x0A] & 0x08) > 0;
                    data.causeBarrel = (data.origData[0x0A] & 0x04) > 0;
                    data.causeMidget = (data.origData[0x0A] & 0x02) > 0;
                    data.causeBalloon = (data.origData[0x0A] & 0x01) > 0;
                    data.additionalEffectRate = data.origData[0x0B];

                    editor.weapons.Add(data);

                    // A separate table holds two bytes per weapon, tile reference then palette
                    // reference, starting at 1638370; weapon 3's pair is at 1638370 + 3 × 2 =
                    // 1638376.
                    rom.Seek(1638370 + i * 2);
                    byte tileRef = rom.ReadByte();
                    byte paletteRef = rom.ReadByte();

                    // Widened from byte to int as they are added, matching the int values the
                    // settings branch stores.
                    editor.weaponTileRefs.Add(tileRef);
                    editor.weaponPaletteRefs.Add(paletteRef);
                }
            }
        }

        /// <summary>
        /// Rewrites the whole "weapons" settings section from the editor lists when modified is
        /// set, and otherwise leaves any existing section untouched. Keys follow "weapon" + index +
        /// "." + field, e.g. weapon5.atk, the same keys LoadWeapons reads.
        /// </summary>
        public void SaveToProject(ProjectFile project)
        {
            if (editor.modified)
            {
                ProjectSettingsContainedFile settings = project.getProjectSettings("weapons");
                // Clearing first drops every old key, so the section ends up holding exactly the
                // entries written below.
                settings.clear();
                List<WeaponData> weapons = editor.weapons;

                settings.setProperty("numweapons", "" + weapons.Count);
                // Indexes weaponTileRefs and weaponPaletteRefs with the same i as weapons, so
                // those lists need at least as many entries as weapons or the indexer throws
                // ArgumentOutOfRangeException.
                for(int i = 0; i < weapons.Count; i++)
                {
                    // byte.ToString gives plain decimal text, e.g. 200 becomes "200", the form
                    // Byte.Parse expects on load.
                    settings.setProperty("weapon" + i + ".graphic1", weapons[i].graphic1.ToString());
                    settings.setProperty("weapon" + i + ".affectsAgi", weapons[i].affectsAgi.ToString());
                    settings.setProperty("weapon" + i + ".affectsCon", weapons[i].affectsCon.ToString());
                    settings.setProperty("weapon" + i + ".affectsInt", weapons[i].affectsInt.ToString());
                    settings.setProperty("weapon" + i + ".affectsWis", weapons[i].affectsWis.ToString());
                    settings.setProperty("weapon" + i + ".affectsStr", weapons[i].affectsStr.ToString());
                    settings.setProperty("weapon" + i + ".graphic2", weapons[i].graphic2.ToString());
                    settings.setProperty("weapon" + i + ".palette", weapons[i].palette.ToString());
                    // Booleans are written as "yes" or "no"; LoadWeapons treats only "yes" as
                    // true, so every flag comes back the same after a round trip.
                    settings.setProperty("weapon" + i + ".effectiveAgainstDragon", (weapons[i].effectiveAgainstDragon) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstGhost", (weapons[i].effectiveAgainstGhost) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstEvil", (weapons[i].effectiveAgainstEvil) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstLizard", (weapons[i].effectiveAgainstLizard) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstAnimal", (weapons[i].effectiveAgainstAnimal) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstInsect", (weapons[i].effectiveAgainstInsect) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstPlants", (weapons[i].effectiveAgainstPlants) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".effectiveAgainstHumanoid", (weapons[i].effectiveAgainstHumanoid) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".critRate", weapons[i].critRate.ToString());
                    settings.setProperty("weapon" + i + ".hitRate", weapons[i].hitRate.ToString());
                    settings.setProperty("weapon" + i + ".atk", weapons[i].atk.ToString());
                    settings.setProperty("weapon" + i + ".causeConfusion", (weapons[i].causeConfusion) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeStone", (weapons[i].causeStone) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeFreeze", (weapons[i].causeFreeze) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeStun", (weapons[i].causeStun) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeUnknown1", (weapons[i].causeUnknown1) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeSlow", (weapons[i].causeSlow) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeUnknown2", (weapons[i].causeUnknown2) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeUnknown3", (weapons[i].causeUnknown3) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeDeath", (weapons[i].causeDeath) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeEngulf", (weapons[i].causeEngulf) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causePoison", (weapons[i].causePoison) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeMoogle", (weapons[i].causeMoogle) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeTransform", (weapons[i].causeTransform) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeBarrel", (weapons[i].causeBarrel) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeMidget", (weapons[i].causeMidget) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".causeBalloon", (weapons[i].causeBalloon) ? "yes" : "no");
                    settings.setProperty("weapon" + i + ".additionalEffectRate", weapons[i].additionalEffectRate.ToString());

                    settings.setProperty("weapon" + i + ".tileRef", editor.weaponTileRefs[i].ToString());
                    settings.setProperty("weapon" + i + ".palRef", editor.weaponPaletteRefs[i].ToString());
                }
            }
        }

        /// <summary>
        /// Writes each weapon's repacked 12-byte record over the offset it was read from, plus its
        /// tile and palette reference bytes. The caller owns romFile, and its position is left
        /// after the last write. Nothing is written unless modified is set.
        /// </summary>
        public void SaveToRom(BinaryWriter romFile)
        {
            //write the weapons
            if (editor.modified)
            {
                List<WeaponData> weapons = editor.weapons;
                for(int i = 0; i < weapons.Count; i++)
                {
                    // A fresh buffer for each weapon, seeded from origData below instead of being
                    // built from scratch.
                    byte[] data = new byte[12];

                    for(int j = 0; j  < 12; j++)
                    {
                        //so that unused bytes are undisturbed
                        data[j] = weapons[i].origData[j];
                    }

                    data[0x00] = weapons[i].graphic1;
                    // Each 2-bit field is cleared with its inverted mask before the shifted value
                    // is ORed in. Without the clear, new bits would merge with old ones: old con 1
                    // and new con 2 would give 3. Values must be 0–3, since a larger one would
                    // spill into a neighbouring field's bits or be cut off by the byte cast.
                    data[0x01] &= 0x3F;
                    data[0x01] |= (byte)(weapons[i].affectsAgi << 6);
                    data[0x01] &= 0xCF;
                    data[0x01] |= (byte)(weapons[i].affectsCon << 4);
                    data[0x01] &= 0xF3;
                    data[0x01] |= (byte)(weapons[i].affectsInt << 2);
                    data[0x01] &= 0xFC;
                    data[0x01] |= (byte)(weapons[i].affectsWis);
                    // Only the low two bits of byte 0x02 are replaced; the other six keep their
                    // origData values.
                    data[0x02] &= 0xFC;
                    data[0x02] |= (byte)(weapons[i].affectsStr);
                    data[0x03] = weapons[i].graphic2;
                    data[0x04] = weapons[i].palette;
                    // Each flag sets its bit with OR or clears it with AND of the inverted mask
                    // (0x80 and 0x7F, and so on), so the other seven bits of byte 0x05 are left as
                    // they were.
                    if (weapons[i].effectiveAgainstDragon)
                        data[0x05] |= 0x80;
                    else
                        data[0x05] &= 0x7F;
                    if (weapons[i].effectiveAgainstGhost)
                        data[0x05] |= 0x40;
                    else
                        data[0x05] &= 0xBF;
                    if (weapons[i].effectiveAgainstEvil)
                        data[0x05] |= 0x20;
                    else
                        data[0x05] &= 0xDF;
                    if (weapons[i].effectiveAgainstLizard)
                        data[0x05] |= 0x10;
                    else
                        data[0x05] &= 0xEF;
                    if (weapons[i].effectiveAgainstAnimal)
                        data[0x05] |= 0x08;
                    else
                        data[0x05] &= 0xF7;
                    if (weapons[i].effectiveAgainstInsect)
                        data[0x05] |= 0x04;
                    else
                        data[0x05] &= 0xFB;
                    if (weapons[i].effectiveAgainstPlants)
                        data[0x05] |= 0x02;
                    else
                        data[0x05] &= 0xFD;
                    if (weapons[i].effectiveAgainstHumanoid)
                        data[0x05] |= 0x01;
                    else
                        data[0x05] &= 0xFE;
                    // Whole-byte values simply overwrite their slot.
                    data[0x06] = weapons[i].critRate;
                    data[0x07] = weapons[i].hitRate;
                    data[0x08] = weapons[i].atk;
                    // Same set-or-clear pattern for the two status-effect bytes 0x09 and 0x0A, one
                    // bit per flag, in the same order LoadWeapons reads them.
                    if (weapons[i].causeConfusion)
                        data[0x09] |= 0x80;
                    else
                        data[0x09] &= 0x7F;
                    if (weapons[i].causeStone)
                        data[0x09] |= 0x40;
                    else
                        data[0x09] &= 0xBF;
                    if (weapons[i].causeFreeze)
                        data[0x09] |= 0x20;
                    else
                        data[0x09] &= 0xDF;
                    if (weapons[i].causeStun)
                        data[0x09] |= 0x10;
                    else
                        data[0x09] &= 0xEF;
                    if (weapons[i].causeUnknown1)
                        data[0x09] |= 0x08;
                    else
                        data[0x09] &= 0xF7;
                    if (weapons[i].causeSlow)
                        data[0x09] |= 0x04;
                    else
                        data[0x09] &= 0xFB;
                    if (weapons[i].causeUnknown2)
                        data[0x09] |= 0x02;
                    else
                        data[0x09] &= 0xFD;
                    if (weapons[i].causeUnknown3)
                        data[0x09] |= 0x01;
                    else
                        data[0x09] &= 0xFE;
                    if (weapons[i].causeDeath)
                        data[0x0A] |= 0x80;
                    else
                        data[0x0A] &= 0x7F;
                    if (weapons[i].causeEngulf)
                        data[0x0A] |= 0x40;
                    else
                        data[0x0A] &= 0xBF;
                    if (weapons[i].causePoison)
                        data[0x0A] |= 0x20;
                    else
                        data[0x0A] &= 0xDF;
                    if (weapons[i].causeMoogle)
                        data[0x0A] |= 0x10;
                    else
                        data[0x0A] &= 0xEF;
                    if (weapons[i].causeTransform)
                        data[0x0A] |= 0x08;
                    else
                        data[0x0A] &= 0xF7;
                    if (weapons[i].causeBarrel)
                        data[0x0A] |= 0x04;
                    else
                        data[0x0A] &= 0xFB;
                    if (weapons[i].causeMidget)
                        data[0x0A] |= 0x02;
                    else
                        data[0x0A] &= 0xFD;
                    if (weapons[i].causeBalloon)
                        data[0x0A] |= 0x01;
                    else
                        data[0x0A] &= 0xFE;
                    data[0x0B] = weapons[i].additionalEffectRate;

                    // Same offset formula as LoadWeapons, so record i lands where it was read;
                    // SeekOrigin.Begin makes the offset count from the start of the file.
                    romFile.Seek(1053184 + i * 12, SeekOrigin.Begin);
                    romFile.Write(data);

                    // Only weapons 0–71 get their reference pair written; for higher indices those
                    // ROM bytes stay unchanged whatever the lists hold.
                    if (i < 72)
                    {
                        romFile.Seek(1638370 + i * 2, SeekOrigin.Begin);
                        // Cast to byte so BinaryWriter writes one byte each, matching the one-byte
                        // slots LoadWeapons reads; an int above 255 keeps only its low 8 bits.
                        romFile.Write((byte)editor.weaponTileRefs[i]);
                        romFile.Write((byte)editor.weaponPaletteRefs[i]);
                    }
                }
            }
        }
    }
}
