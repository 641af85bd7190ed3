/*
 * Fills a SpellEditor with the spell data for one project. LoadSpells first empties the editor's
 * spell, tile and effect-palette lists. It then always reads effect palettes, 3BPP tiles and
 * sprites from the image. Spell attributes and the tile and palette references for 42 spells and 8
 * elements come from the project's "spells" settings when those exist, and otherwise from
 * fixed-size records in the image. The editor's modified flag records which of the two sources was
 * used, and SpellData is the record that both paths fill.
 */
namespace Ralrator.som
{
    /// <summary>
    /// Holds only the target editor; every LoadSpells call writes into that editor's collections
    /// and its modified flag.
    /// </summary>
    public class SomSpellLoader
    {
        SpellEditor editor;
        public SomSpellLoader(SpellEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>
        /// The settings branch throws from int.Parse or byte.Parse if any expected key holds text
        /// that is not a number or is out of range for the target type.
        /// </summary>
        public void LoadSpells(Ralrator.ProjectFiles.ProjectFile project)
        {
            // Cleared so the Add calls below start again from index 0; spellSprites is not cleared
            // here but written by index further down.
            this.editor.spells.Clear();
            this.editor.spellTiles.Clear();
            editor.spellEffectPalettes.Clear();
            editor.spellTileRefs.Clear();
            editor.spellPaletteRefs.Clear();
            editor.elementTileRefs.Clear();
            editor.elementPaletteRefs.Clear();

            Ralrator.ProjectFiles.RomContainedFile rom = project.getRom();

            // Reads 256 palettes of 32 bytes each whose start positions are only 10 bytes apart,
            // so successive reads share bytes: palette 0 covers 1177598 to 1177629 and palette 1
            // starts at 1177608.
            for (int i = 0; i < 256; i++)
            {
                rom.Seek(1177598 + i*10);
                SNESPalette pal = new SNESPalette();
                pal.FromRawData(rom.ReadBytes(32));
                editor.spellEffectPalettes.Add(pal);
            }

            // One seek followed by back-to-back reads, so tile i starts at spellTileStartOffset +
            // 24*i; a 3-bitplane 8x8 tile takes 3 * 8 = 24 bytes.
            rom.Seek(GlobalOffsetsAndStuff.spellTileStartOffset);
            for (int i = 0; i < GlobalOffsetsAndStuff.numSpellTiles; i++)
            {
                byte[] data = rom.ReadBytes(24);
                SNESTile tile = SNESTile.LoadTile3BPPPlanar(data);
                editor.spellTiles.Add(tile);
            }

            // Each 2-byte table entry holds a 16-bit value, and 1245696 is added to it to get the
            // sprite's position; for example, a stored 256 leads to a seek to 1245952.
            for (int i =0;i<GlobalOffsetsAndStuff.numSpellSprites;i++)
            {
                rom.Seek(GlobalOffsetsAndStuff.spellSpriteStartOffset + i * 2);
                int spriteStart = rom.ReadUInt16() + 1245696;
                rom.ReadUInt16();
                

                // MakeSpellSprite reads from the current position of rom, so this seek must come
                // before the call.
                rom.Seek(spriteStart);
                editor.spellSprites[i] = Ralrator.Util.MakeSpellSprite(rom);
            }
            

            // Palettes, tiles and sprites above come from the image in both branches; only
            // attributes and references switch source, and modified is true exactly when saved
            // settings supplied them.
            if (project.hasProjectSettings("spells"))
            {
                this.editor.modified = true;

                Ralrator.ProjectFiles.ProjectSettingsContainedFile properties = project.getProjectSettings("spells");

                int numSpells = int.Parse(properties.getProperty("numspells"));

                // Always 42 spells, with keys built as "spell" + i + "." + field name, for example
                // "spell3.mpCost".
                for (int i = 0; i < 42; i++)
                {
                    SpellData spell = new SpellData();

                    // byte.Parse accepts only 0 to 255; a larger, negative or non-numeric value
                    // throws.
                    spell.L12Track = byte.Parse(properties.getProperty("spell" + i + ".L12Track"));
                    spell.L34Track = byte.Parse(properties.getProperty("spell" + i + ".L34Track"));
                    spell.L56Track = byte.Parse(properties.getProperty("spell" + i + ".L56Track"));
                    spell.L78Track = byte.Parse(properties.getProperty("spell" + i + ".L78Track"));
                    spell.L9Track = byte.Parse(properties.getProperty("spell" + i + ".L9Track"));

                    spell.mpCost = byte.Parse(properties.getProperty("spell" + i + ".mpCost"));

                    // Any stored text other than exactly "yes" reads as false.
                    spell.targetEnemy = properties.getProperty("spell" + i + ".targetEnemy") == "yes";
                    spell.targetManaSword = properties.getProperty("spell" + i + ".targetManaSword") == "yes";
                    spell.targetOrb = properties.getProperty("spell" + i + ".targetOrb") == "yes";
                    spell.multiTarget = properties.getProperty("spell" + i + ".multiTarget") == "yes";

                    spell.eleDryad = properties.getProperty("spell" + i + ".eleDryad") == "yes";
                    spell.eleLuna = properties.getProperty("spell" + i + ".eleLuna") == "yes";
                    spell.eleLumina = properties.getProperty("spell" + i + ".eleLumina") == "yes";
                    spell.eleShade = properties.getProperty("spell" + i + ".eleShade") == "yes";
                    spell.eleSalamando = properties.getProperty("spell" + i + ".eleSalamando") == "yes";
                    spell.eleUndine = properties.getProperty("spell" + i + ".eleUndine") == "yes";
                    spell.eleSylphid = properties.getProperty("spell" + i + ".eleSylphid") == "yes";
                    spell.eleGnome = properties.getProperty("spell" + i + ".eleGnome") == "yes";

                    spell.causeConfusion = properties.getProperty("spell" + i + ".causeConfusion") == "yes";
                    spell.causeStone = properties.getProperty("spell" + i + ".causeStone") == "yes";
                    spell.causeFreeze = properties.getProperty("spell" + i + ".causeFreeze") == "yes";
                    spell.causeStun = properties.getProperty("spell" + i + ".causeStun") == "yes";
                    spell.causeUnknown1 = properties.getProperty("spell" + i + ".causeUnknown1") == "yes";
                    spell.causeSlow = properties.getProperty("spell" + i + ".causeSlow") == "yes";
                    spell.causeUnknown2 = properties.getProperty("spell" + i + ".causeUnknown2") == "yes";
                    spell.causeUnknown3 = properties.getProperty("spell" + i + ".causeUnknown3") == "yes";
                    spell.causeDeath = properties.getProperty("spell" + i + ".causeDeath") == "yes";
                    spell.causeEngulf = properties.getProperty("spell" + i + ".causeEngulf") == "yes";
                    spell.causePoison = properties.getProperty("spell" + i + ".causePoison") == "yes";
                    spell.causeMoogle = properties.getProperty("spell" + i + ".causeMoogle") == "yes";
                    spell.causeTransform = properties.getProperty("spell" + i + ".causeTransform") == "yes";
                    spell.causeBarrel = properties.getProperty("spell" + i + ".causeBarrel") == "yes";
                    spell.causeMidget = properties.getProperty("spell" + i + ".causeMidget") == "yes";
                    spell.causeBalloon = properties.getProperty("spell" + i + ".causeBalloon") == "yes";

                    // This branch sets no origData, tileStart or palette, so those keep their
                    // defaults: 64 zero bytes, 0 and 0.
                    this.editor.spells.Add(spell);

                    // References are stored as ints here, while the image branch adds bytes to the
                    // same lists; either way entry i belongs to spell i.
                    int tileRef = int.Parse(properties.getProperty("spell" + i + ".tileRef"));
                    this.editor.spellTileRefs.Add(tileRef);

                    int paletteRef = int.Parse(properties.getProperty("spell" + i + ".palRef"));
                    this.editor.spellPaletteRefs.Add(paletteRef);
                }

                // Eight element entries, read from keys "element0" through "element7".
                for(int i = 0; i < 8; i++)
                {
                    int tileRef = int.Parse(properties.getProperty("element" + i + ".tileRef"));
                    this.editor.elementTileRefs.Add(tileRef);

                    int paletteRef = int.Parse(properties.getProperty("element" + i + ".palRef"));
                    this.editor.elementPaletteRefs.Add(paletteRef);
                }
            }
            else
            {
                this.editor.modified = false;

                // Each spell is a 64-byte record at 1060000 + 64*i, so spell 2 starts at 1060128;
                // all 64 bytes are copied into origData before any field is decoded.
                for (int i = 0; i < 42; i++)
                {
                    rom.Seek(1060000 + i * 64);

                    SpellData spell = new SpellData();

                    for (int j = 0; j < 64; j++)
                    {
                        spell.origData[j] = rom.ReadByte();
                    }

                    // Bytes 61 and 62 are decoded from the most significant bit down: mask 128 is
                    // bit 7 and mask 1 is bit 0, giving 16 status flags.
                    spell.causeConfusion = (spell.origData[61] &128) > 0;
                    spell.causeStone = (spell.origData[61] & 64) > 0;
                    spell.causeFreeze = (spell.origData[61] & 32) > 0;
                    spell.causeStun = (spell.origData[61] & 16) > 0;
                    spell.causeUnknown1 = (spell.origData[61] & 8) > 0;
                    spell.causeSlow = (spell.origData[61] & 4) > 0;
                    spell.causeUnknown2 = (spell.origData[61] & 2) > 0;
                    spell.causeUnknown3 = (spell.origData[61] & 1) > 0;

                    spell.causeDeath = (spell.origData[62] & 128) > 0;
                    spell.causeEngulf = (spell.origData[62] & 64) > 0;
                    spell.causePoison = (spell.origData[62] & 32) > 0;
                    spell.causeMoogle = (spell.origData[62] & 16) > 0;
                    spell.causeTransform = (spell.origData[62] & 8) > 0;
                    spell.causeBarrel = (spell.origData[62] & 4) > 0;
                    spell.causeMidget = (spell.origData[62] & 2) > 0;
                    spell.causeBalloon = (spell.origData[62] & 1) > 0;

                    // Builds an 11-bit value from byte 2 as the low 8 bits and the low 3 bits of
                    // byte 3 as the high bits. For example, byte 2 = 64 and byte 3 = 0x0B give 64
                    // + 3*256 = 832, and 832 - 807 = 25. Raw values below 807 give a negative
                    // tileStart.
                    int tileStart = spell.origData[2] + ((spell.origData[3] &7) * 256);
                    tileStart -= 807;
                    spell.tileStart = tileStart;
                    spell.palette = spell.origData[8];

                    // The five track bytes sit 8 apart in the record, at 9, 17, 25, 33 and 41.
                    spell.L12Track = spell.origData[9];
                    spell.L34Track = spell.origData[17];
                    spell.L56Track = spell.origData[25];
                    spell.L78Track = spell.origData[33];
                    spell.L9Track = spell.origData[41];

                    // Only bits 7, 6, 5 and 0 of byte 56 are decoded; bits 1 to 4 are not read
                    // here.
                    spell.targetEnemy = (spell.origData[56] & 128) > 0;
                    spell.targetManaSword=(spell.origData[56] & 64) > 0;
                    spell.targetOrb=(spell.origData[56] & 32) > 0;
                    spell.multiTarget = (spell.origData[56] & 1) > 0;

                    spell.eleDryad = (spell.origData[60] & 128) > 0;
                    spell.eleLuna = (spell.origData[60] & 64) > 0;
                    spell.eleLumina = (spell.origData[60] & 32) > 0;
                    spell.eleShade = (spell.origData[60] & 16) > 0;
                    spell.eleSalamando = (spell.origData[60] & 8) > 0;
                    spell.eleUndine = (spell.origData[60] & 4) > 0;
                    spell.eleSylphid = (spell.origData[60] & 2) > 0;
                    spell.eleGnome = (spell.origData[60] & 1) > 0;

                    spell.mpCost = spell.origData[63];

                    this.editor.spells.Add(spell);

                    // Two bytes per spell at 1638270 + 2*i: the tile reference first, then the
                    // palette reference.
                    rom.Seek(1638270 + i * 2);

                    byte tileRef = rom.ReadByte();
                    byte paletteRef = rom.ReadByte();
                    this.editor.spellTileRefs.Add(tileRef);
                    this.editor.spellPaletteRefs.Add(paletteRef);
                }

                // load elements
                for (int i = 0; i < 8; i++)
                {
                    // 1638270 + 42*2 = 1638354, so the element table begins directly after the
                    // last spell entry.
                    rom.Seek(1638354 + i * 2);

                    byte tileRef = rom.ReadByte();
                    byte paletteRef = rom.ReadByte();
                    this.editor.elementTileRefs.Add(tileRef);
                    this.editor.elementPaletteRefs.Add(paletteRef);
                }
            }
        }
    }

    /// <summary>
    /// One spell's decoded fields; when loaded from the image it also keeps the raw record in
    /// origData.
    /// </summary>
    public class SpellData
    {
        public byte L12Track;
        public byte L12Effect;
        public byte L34Track;
        public byte L34Effect;
        public byte L56Track;
        public byte L56Effect;
        public byte L78Track;
        public byte L78Effect;
        public byte L9Track;
        public byte L9Effect;

        public bool targetEnemy;
        public bool targetManaSword;
        public bool targetOrb;
        public bool multiTarget;

        public bool eleDryad;
        public bool eleLuna;
        public bool eleLumina;
        public bool eleShade;
        public bool eleSalamando;
        public bool eleUndine;
        public bool eleSylphid;
        public bool eleGnome;

        public bool causeConfusion;
        public bool causeStone;
        public bool causeFreeze;
        public bool causeStun;
        public bool causeUnknown1;
        public bool causeSlow;
        public bool causeUnknown2;
        public bool causeUnknown3;
        public bool causeDeath;
        public bool causeEngulf;
        public bool causePoison;
        public bool causeMoogle;
        public bool causeTransform;
        public bool causeBarrel;
        public bool causeMidget;
        public bool causeBalloon;

        public byte mpCost;

        /// <summary>
        /// Can be negative, because LoadSpells subtracts 807 from an 11-bit raw value.
        /// </summary>
        public int tileStart;
        public byte palette;

        /// <summary>
        /// Always 64 bytes, matching the record length; the image branch fills indices 0 through
        /// 63.
        /// </summary>
        public byte[] origData = new byte[64];
    }
}
