/*
 * Moves the armor table of a ROM between three places: the editor's lists, a project settings
 * section named "armor", and the ROM image. LoadArmor fills the editor's armors, armorTileRefs and
 * armorPaletteRefs lists. It either decodes the 10-byte ROM records directly or, when the project
 * already holds an "armor" section, takes edited values from that section and only the raw record
 * bytes from the ROM. SaveArmorToProject writes those lists back as string properties, and
 * SaveArmorToRom packs them into ROM bytes. Both save methods check the editor's modified flag,
 * which LoadArmor sets, and write nothing when it is false. The three editor lists are
 * index-aligned, so entry i of each describes the same armor.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Ralrator.som
{ 

    /// <summary>
    /// Holds no armor data itself; every method reads or rewrites the lists on the editor passed to
    /// the constructor.
    /// </summary>
    public class SomArmorLoader
    {
        /// <summary>
        /// Shared editor whose lists and modified flag are the only state these methods work on.
        /// </summary>
        private ArmorEditor editor;

        public SomArmorLoader(ArmorEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>
        /// Replaces the whole "armor" settings section with one flat key per field, named "armor" +
        /// index + "." + field, such as "armor5.mdef". Booleans become "yes" or "no" and bytes
        /// become decimal strings, which is the form LoadArmor parses back.
        /// </summary>
        public void SaveArmorToProject(ProjectFiles.ProjectFile project)
        {
            // When modified is false, the existing section, if any, is left as it is.
            if (editor.modified)
            {
                List<ArmorData> armors = editor.armors;

                ProjectFiles.ProjectSettingsContainedFile data = project.getProjectSettings("armor");
                // Clearing first drops keys for indices no longer in the list, so only the keys
                // written below remain.
                data.clear();

                // The count is stored as a decimal string; for 62 armors this is "62".
                data.setProperty("numarmors", Convert.ToString(armors.Count));
                for (int i = 0; i < armors.Count; i++)
                {
                    data.setProperty("armor" + i + ".strboost", (armors[i].strBoost ? "yes" : "no"));
                    data.setProperty("armor" + i + ".agiboost", (armors[i].agiBoost ? "yes" : "no"));
                    data.setProperty("armor" + i + ".conboost", (armors[i].conBoost ? "yes" : "no"));
                    data.setProperty("armor" + i + ".intboost", (armors[i].intBoost ? "yes" : "no"));
                    data.setProperty("armor" + i + ".wisboost", (armors[i].wisBoost ? "yes" : "no"));
                    data.setProperty("armor" + i + ".def", Convert.ToString(armors[i].def));
                    data.setProperty("armor" + i + ".evade", Convert.ToString(armors[i].evade));
                    data.setProperty("armor" + i + ".mdef", Convert.ToString(armors[i].magDef));
                    data.setProperty("armor" + i + ".mevade", Convert.ToString(armors[i].magEvade));
                    // The three wear flags are stored under the short names char0 to char2, not
                    // under the field names.
                    data.setProperty("armor" + i + ".char0", (armors[i].char0CanWear ? "yes" : "no"));
                    data.setProperty("armor" + i + ".char1", (armors[i].char1CanWear ? "yes" : "no"));
                    data.setProperty("armor" + i + ".char2", (armors[i].char2CanWear ? "yes" : "no"));
                    // Both unmodelled bytes are kept as numbers, so record bytes 6 and 9 survive a
                    // round trip through the project.
                    data.setProperty("armor" + i + ".unknown1", Convert.ToString(armors[i].unknownByte));
                    data.setProperty("armor" + i + ".unknown2", Convert.ToString(armors[i].unknownByte2));
                    data.setProperty("armor" + i + ".confuresist", (armors[i].confuResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".stoneresist", (armors[i].stoneResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".freezeresist", (armors[i].freezeResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".stunresist", (armors[i].stunResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".unknown1resist", (armors[i].unknown1Resist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".slowresist", (armors[i].slowResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".unknown2resist", (armors[i].unknown2Resist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".unknown3resist", (armors[i].unknown3Resist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".deathresist", (armors[i].instantDeathResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".engulfresist", (armors[i].engulfResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".poisonresist", (armors[i].poisonResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".moogleresist", (armors[i].moogleResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".transformresist", (armors[i].transformResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".barrelresist", (armors[i].barrelResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".midgetresist", (armors[i].midgetResist ? "yes" : "no"));
                    data.setProperty("armor" + i + ".balloonresist", (armors[i].balloonResist ? "yes" : "no"));

                    // Tile and palette refs are looked up by the armor index, so both editor lists
                    // must hold at least as many entries as armors.
                    data.setProperty("armor" + i + ".tileref", Convert.ToString(editor.armorTileRefs[i]));
                    data.setProperty("armor" + i + ".palref", Convert.ToString(editor.armorPaletteRefs[i]));
                }
            }
        }

        /// <summary>
        /// Writes each armor back into its 10-byte record and its two-byte tile/palette entry in
        /// the ROM. Each record starts from the bytes read at load time in origData, and only the
        /// bits and bytes the fields model are changed, so unmodelled bits keep their ROM values.
        /// </summary>
        public void SaveArmorToRom(BinaryWriter romFile)
        {
            if (editor.modified)
            {
                List<ArmorData> armors = editor.armors;

                //save the armor attributes
                for (int i = 0; i < armors.Count; i++)
                {
                    // Working copy of origData, so origData itself keeps the load-time bytes
                    // across repeated saves.
                    byte[] armor = new byte[10];
                    for (int j = 0; j < 10; j++)
                        armor[j] = armors[i].origData[j];

                    // Byte 0 holds the five stat boost flags in bits 4 down to 0. Each flag either
                    // sets its bit with OR or clears it with AND of the complement mask, for
                    // example 0x10 and 0xef; a stored 0x35 with strBoost false becomes 0x25. Bits
                    // 5 to 7 are never touched.
                    if (armors[i].strBoost)
                        armor[0] |= 0x10;
                    else
                        armor[0] &= 0xef;
                    if (armors[i].agiBoost)
                        armor[0] |= 0x08;
                    else
                        armor[0] &= 0xf7;
                    if (armors[i].conBoost)
                        armor[0] |= 0x04;
                    else
                        armor[0] &= 0xfb;
                    if (armors[i].intBoost)
                        armor[0] |= 0x02;
                    else
                        armor[0] &= 0xfd;
                    if (armors[i].wisBoost)
                        armor[0] |= 0x01;
                    else
                        armor[0] &= 0xfe;
                    // Bytes 1 to 4 are plain values and are overwritten whole.
                    armor[1] = armors[i].def;
                    armor[2] = armors[i].evade;
                    armor[3] = armors[i].magDef;
                    armor[4] = armors[i].magEvade;
                    // Byte 5 keeps the wear flags in its top three bits, 0x80, 0x40 and 0x20 for
                    // char0 to char2; its low five bits pass through from origData.
                    if (armors[i].char0CanWear)
                        armor[5] |= 0x80;
                    else
                        armor[5] &= 0x7f;
                    if (armors[i].char1CanWear)
                        armor[5] |= 0x40;
                    else
                        armor[5] &= 0xbf;
                    if (armors[i].char2CanWear)
                        armor[5] |= 0x20;
                    else
                        armor[5] &= 0xdf;
                    // Byte 6 is copied back whole from unknownByte.
                    armor[6] = armors[i].unknownByte;
                    // Byte 7 packs eight resist flags, from confuResist in bit 7 down to
                    // unknown3Resist in bit 0, so every bit of it is rewritten.
                    if (armors[i].confuResist)
                        armor[7] |= 0x80;
                    else
                        armor[7] &= 0x7f;
                    if (armors[i].stoneResist)
                        armor[7] |= 0x40;
                    else
                        armor[7] &= 0xbf;
                    if (armors[i].freezeResist)
                        armor[7] |= 0x20;
                    else
                        armor[7] &= 0xdf;
                    if (armors[i].stunResist)
                        armor[7] |= 0x10;
                    else
                        armor[7] &= 0xef;
                    if (armors[i].unknown1Resist)
                        armor[7] |= 0x08;
                    else
                        armor[7] &= 0xf7;
                    if (armors[i].slowResist)
                        armor[7] |= 0x04;
                    else
                        armor[7] &= 0xfb;
                    if (armors[i].unknown2Resist)
                        armor[7] |= 0x02;
                    else
                        armor[7] &= 0xfd;
                    if (armors[i].unknown3Resist)
                        armor[7] |= 0x01;
                    else
                        armor[7] &= 0xfe;
                    // Byte 8 likewise packs the second eight resist flags, from instantDeathResist
                    // in bit 7 down to balloonResist in bit 0.
                    if (armors[i].instantDeathResist)
                        armor[8] |= 0x80;
                    else
                        armor[8] &= 0x7f;
                    if (armors[i].engulfResist)
                        armor[8] |= 0x40;
                    else
                        armor[8] &= 0xbf;
                    if (armors[i].poisonResist)
                        armor[8] |= 0x20;
                    else
                        armor[8] &= 0xdf;
                    if (armors[i].moogleResist)
                        armor[8] |= 0x10;
                    else
                        armor[8] &= 0xef;
                    if (armors[i].transformResist)
                        armor[8] |= 0x08;
                    else
                        armor[8] &= 0xf7;
                    if (armors[i].barrelResist)
                        armor[8] |= 0x04;
                    else
                        armor[8] &= 0xfb;
                    if (armors[i].midgetResist)
                        armor[8] |= 0x02;
                    else
                        armor[8] &= 0xfd;
                    if (armors[i].balloonResist)
                        armor[8] |= 0x01;
                    else
                        armor[8] &= 0xfe;
                    armor[9] = armors[i].unknownByte2;

                    // Records sit 10 bytes apart from 0x1040D0, the same offsets LoadArmor reads;
                    // armor 3 goes to 0x1040EE and the last of 62, index 61, goes to 0x104332.
                    romFile.Seek(0x1040D0 + i * 10, SeekOrigin.Begin);
                    romFile.Write(armor);

                    // The tile byte and then the palette byte of armor i sit at 0x190072 + 2i and
                    // the byte after it, so armor 3 writes 0x190078 and 0x190079. The casts keep
                    // only the low byte of each ref.
                    romFile.Seek(0x190072 + i * 2, SeekOrigin.Begin);
                    romFile.Write((byte)editor.armorTileRefs[i]);
                    romFile.Write((byte)editor.armorPaletteRefs[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the three editor lists with exactly 62 entries each and sets modified according
        /// to whether the project has an "armor" settings section. Call it before either save
        /// method, since those depend on origData and on the lists it fills.
        /// </summary>
        public void LoadArmor(ProjectFiles.ProjectFile project)
        {
            // Clearing all three lists first keeps them index-aligned when loading again into the
            // same editor.
            editor.armors.Clear();
            editor.armorTileRefs.Clear();
            editor.armorPaletteRefs.Clear();

            ProjectFiles.RomContainedFile rom = project.getRom();

            // A stored section means edits exist, so modified is set to true and a later save
            // writes everything back even if nothing else changes.
            if (project.hasProjectSettings("armor"))
            {
                //something was changed
                editor.modified = true;

                ProjectFiles.ProjectSettingsContainedFile data = project.getProjectSettings("armor");

                int ctArmors = int.Parse(data.getProperty("numarmors"));

                // The loop covers 62 armors, the size of the ROM table, reading the keys for each
                // index from the section.
                for (int i = 0; i < 62; i++)
                {
                    ArmorData thisArmor = new ArmorData();

                    // Any value other than exactly "yes" reads as false.
                    thisArmor.strBoost = data.getProperty("armor" + i + ".strboost") == "yes";
                    thisArmor.agiBoost = data.getProperty("armor" + i + ".agiboost") == "yes";
                    thisArmor.conBoost = data.getProperty("armor" + i + ".conboost") == "yes";
                    thisArmor.intBoost = data.getProperty("armor" + i + ".intboost") == "yes";
                    thisArmor.wisBoost = data.getProperty("armor" + i + ".wisboost") == "yes";
                    // Numeric fields go through byte.Parse, which accepts decimal text from 0 to
                    // 255, the form SaveArmorToProject writes.
                    thisArmor.def = byte.Parse(data.getProperty("armor" + i + ".def"));
                    thisArmor.evade = byte.Parse(data.getProperty("armor" + i + ".evade"));
                    thisArmor.magDef = byte.Parse(data.getProperty("armor" + i + ".mdef"));
                    thisArmor.magEvade = byte.Parse(data.getProperty("armor" + i + ".mevade"));
                    thisArmor.char0CanWear = data.getProperty("armor" + i + ".char0") == "yes";
                    thisArmor.char1CanWear = data.getProperty("armor" + i + ".char1") == "yes";
                    thisArmor.char2CanWear = data.getProperty("armor" + i + ".char2") == "yes";
                    thisArmor.unknownByte = byte.Parse(data.getProperty("armor" + i + ".unknown1"));
                    thisArmor.unknownByte2 = byte.Parse(data.getProperty("armor" + i + ".unknown2"));
                    thisArmor.confuResist = data.getProperty("armor" + i + ".confuresist") == "yes";
                    thisArmor.stoneResist = data.getProperty("armor" + i + ".stoneresist") == "yes";
                    thisArmor.freezeResist = data.getProperty("armor" + i + ".freezeresist") == "yes";
                    thisArmor.stunResist = data.getProperty("armor" + i + ".stunresist") == "yes";
                    thisArmor.unknown1Resist = data.getProperty("armor" + i + ".unknown1resist") == "yes";
                    thisArmor.slowResist = data.getProperty("armor" + i + ".slowresist") == "yes";
                    thisArmor.unknown2Resist = data.getProperty("armor" + i + ".unknown2resist") == "yes";
                    thisArmor.unknown3Resist = data.getProperty("armor" + i + ".unknown3resist") == "yes";
                    thisArmor.instantDeathResist = data.getProperty("armor" + i + ".deathresist") == "yes";
                    thisArmor.engulfResist = data.getProperty("armor" + i + ".engulfresist") == "yes";
                    thisArmor.poisonResist = data.getProperty("armor" + i + ".poisonresist") == "yes";
                    thisArmor.moogleResist = data.getProperty("armor" + i + ".moogleresist") == "yes";
                    thisArmor.transformResist = data.getProperty("armor" + i + ".transformresist") == "yes";
                    thisArmor.barrelResist = data.getProperty("armor" + i + ".barrelresist") == "yes";
                    thisArmor.midgetResist = data.getProperty("armor" + i + ".midgetresist") == "yes";
                    thisArmor.balloonResist = data.getProperty("armor" + i + ".balloonresist") == "yes";

                    // origData still comes from the ROM, so the bits and bytes not held in the
                    // settings match the ROM when saving.
                    rom.Seek(0x1040D0 + i * 10);
                    for (int j = 0; j < 10; j++)
                        thisArmor.origData[j] = rom.ReadByte();

                    editor.armors.Add(thisArmor);

                    // Tile and palette refs fall back to the ROM table entry when their key
                    // returns null, so a section without these keys still yields a full set of
                    // refs.
                    string tileRef = data.getProperty("armor" + i + ".tileref");
                    if (tileRef != null)
                    {
                        byte tile = byte.Parse(tileRef);
                        editor.armorTileRefs.Add(tile);
                    }
                    else
                    {
                        rom.Seek(0x190072 + i * 2);
                        byte tile = rom.ReadByte();
                        editor.armorTileRefs.Add(tile);
                    }

                    // The palette byte is the second byte of each two-byte entry, hence the + 1 in
                    // the fallback seek below.
                    string palRef = data.getProperty("armor" + i + ".palref");
                    if (palRef != null)
                    {
                        byte pal = byte.Parse(palRef);
                        editor.armorPaletteRefs.Add(pal);
                    }
                    else
                    {
                        rom.Seek(0x190072 + i * 2 + 1);
                        byte pal = rom.ReadByte();
                        editor.armorPaletteRefs.Add(pal);
                    }
                }
            }
            else
            {
                //nothing was changed
                editor.modified = false;

                // Without a section, every field is decoded from the ROM record using the same bit
                // layout SaveArmorToRom writes.
                for (int i = 0; i < 62; i++)
                {
                    rom.Seek(0x1040D0 + i * 10);

                    ArmorData thisArmor = new ArmorData();

                    for (int j = 0; j < 10; j++)
                        thisArmor.origData[j] = rom.ReadByte();

                    // A flag is true when its bit is set; byte 0 = 0x12 gives true for strBoost
                    // and intBoost and false for the other three boosts.
                    thisArmor.strBoost = (thisArmor.origData[0] & 0x10) > 0;
                    thisArmor.agiBoost = (thisArmor.origData[0] & 0x08) > 0;
                    thisArmor.conBoost = (thisArmor.origData[0] & 0x04) > 0;
                    thisArmor.intBoost = (thisArmor.origData[0] & 0x02) > 0;
                    thisArmor.wisBoost = (thisArmor.origData[0] & 0x01) > 0;
                    thisArmor.def = thisArmor.origData[1];
                    thisArmor.evade = thisArmor.origData[2];
                    thisArmor.magDef = thisArmor.origData[3];
                    thisArmor.magEvade = thisArmor.origData[4];
                    // Only the top three bits of byte 5 are decoded; the rest stay in origData.
                    thisArmor.char0CanWear = (thisArmor.origData[5] & 0x80) > 0;
                    thisArmor.char1CanWear = (thisArmor.origData[5] & 0x40) > 0;
                    thisArmor.char2CanWear = (thisArmor.origData[5] & 0x20) > 0;
                    thisArmor.unknownByte = thisArmor.origData[6];
                    thisArmor.confuResist = (thisArmor.origData[7] & 0x80) > 0;
                    thisArmor.stoneResist = (thisArmor.origData[7] & 0x40) > 0;
                    thisArmor.freezeResist = (thisArmor.origData[7] & 0x20) > 0;
                    thisArmor.stunResist = (thisArmor.origData[7] & 0x10) > 0;
                    thisArmor.unknown1Resist = (thisArmor.origData[7] & 0x08) > 0;
                    thisArmor.slowResist = (thisArmor.origData[7] & 0x04) > 0;
                    thisArmor.unknown2Resist = (thisArmor.origData[7] & 0x02) > 0;
                    thisArmor.unknown3Resist = (thisArmor.origData[7] & 0x01) > 0;
                    thisArmor.instantDeathResist = (thisArmor.origData[8] & 0x80) > 0;
                    thisArmor.engulfResist = (thisArmor.origData[8] & 0x40) > 0;
                    thisArmor.poisonResist = (thisArmor.origData[8] & 0x20) > 0;
                    thisArmor.moogleResist = (thisArmor.origData[8] & 0x10) > 0;
                    thisArmor.transformResist = (thisArmor.origData[8] & 0x08) > 0;
                    thisArmor.barrelResist = (thisArmor.origData[8] & 0x04) > 0;
                    thisArmor.midgetResist = (thisArmor.origData[8] & 0x02) > 0;
                    thisArmor.balloonResist = (thisArmor.origData[8] & 0x01) > 0;
                    thisArmor.unknownByte2 = thisArmor.origData[9];

                    editor.armors.Add(thisArmor);
                    // The tile and palette bytes are read back to back from the two-byte entry of
                    // index i, so the second read needs no seek of its own.
                    rom.Seek(0x190072 + i * 2);
                    byte tileIndex = rom.ReadByte();
                    byte paletteIndex = rom.ReadByte();
                    editor.armorTileRefs.Add(tileIndex);
                    editor.armorPaletteRefs.Add(paletteIndex);
                }
            }
        }
    }
}
