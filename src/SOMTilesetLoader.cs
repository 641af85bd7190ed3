/*
 * Moves SNES tile graphics, palettes and two kinds of tilesets between a ROM image and the
 * TileManager given to setTileManager. When loading, project files take precedence over ROM data.
 * LoadAll8x8Tiles and SaveTiles read and write three fixed regions of 8x8 tile rows. LoadTilesets
 * and SaveTilesets handle the palettes, the run-length-encoded 8x8 tile lists with their animation
 * bytes, and the bit-packed Tile16 tilesets. The Tile16 data passes through DecodeBSNew and
 * EncodeBSNew, which share the static cursor bitNum/byteNum with extractBits and dropBits; callers
 * read that cursor straight afterwards to get the compressed length, while DecodeBS and its subr
 * helpers decode the same stream with their own static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ralrator.ProjectFiles;
using Ralrator.tile;

namespace Ralrator
{
    /// <summary>
    /// Apart from the TileManager reference, all state here is static and therefore shared by every
    /// instance and every codec call.
    /// </summary>
    class SOMTilesetLoader
    {
        /// <summary>
        /// Added to each 16-bit tileset 8 pointer read in LoadTilesets; SaveTilesets stores the low
        /// 16 bits of file offset minus 512, so offset 0xCE500 is stored as 0xE300 and read back as
        /// 0xE300 + 0xC0200 = 0xCE500.
        /// </summary>
        private const int TILESET_8_OFFSET_BANK = 0x0C0200;
        /// <summary>
        /// 0x40 rows of 512 bytes from here end exactly at TILE_8_4BPP_DATA_START, so the animated
        /// and regular 4bpp regions are adjacent.
        /// </summary>
        private const int ANIM_4BPP_DATA_START = 0x1C8200;
        private const int TILE_8_ANIMATED_DATA_NUM_ROWS = 0x40;
        /// <summary>
        /// 0x180 rows of 16 tiles give 6144 regular 4bpp tiles of 32 bytes each, reaching file
        /// offset 0x200200.
        /// </summary>
        private const int TILE_8_4BPP_DATA_START = 0x1D0200;
        private const int TILE_8_4BPP_DATA_NUM_ROWS = 0x180;
        /// <summary>
        /// 0x6A rows of 384 bytes run from here to 0x200100, inside the range of 4bpp rows 0x130
        /// onward; those bytes are read both as 4bpp and as 3bpp tiles, and on save the 3bpp pass
        /// runs last and decides their final content.
        /// </summary>
        private const int TILE_8_3BPP_DATA_START = 0x1F6200;
        private const int TILE_8_3BPP_DATA_NUM_ROWS = 0x6A;
        /// <summary>
        /// Set through setTileManager; every load and save method uses it without a null check, so
        /// it must be set first.
        /// </summary>
        private TileManager tileManager;

        /// <summary>
        /// Bit position (0..7, most significant first) inside compressed[byteNum] for extractBits
        /// and dropBits. DecodeBSNew and EncodeBSNew reset it, and LoadTilesets and SaveTilesets
        /// read it right after them to size the data, so no other codec call may run in between.
        /// </summary>
        private static int bitNum = 0;
        /// <summary>
        /// Index of the byte being read or written; after a full pass, byteNum plus one when bitNum
        /// is nonzero is the number of bytes touched.
        /// </summary>
        private static int byteNum = 0;
        /// <summary>
        /// Number of 2-bit pairs still unread in compressed_value_lsb during DecodeBS; reset to 4
        /// whenever a new byte is loaded.
        /// </summary>
        public static byte xx = 4;
        /// <summary>
        /// DecodeBS state: compressed_value_lsb holds the unread bits of the current byte shifted
        /// to the top, compressed_value_MSB is scratch or a sign bit for the subr helpers, and the
        /// decompressed pair is the word being built, starting at 0x3000, which is palette 4 with
        /// bit 13 set, the same start state DecodeBSNew uses.
        /// </summary>
        public static byte compressed_value_lsb = 0, compressed_value_MSB = 0,
            decompressed_value_lsb = 0, decompressed_value_MSB = 0x30;
        /// <summary>
        /// Reset to 0 by DecodeBS; it then indexes the byte of compressed whose bits sit in
        /// compressed_value_lsb.
        /// </summary>
        public static ushort compressed_offset = 0x4F77;
        /// <summary>
        /// Next slot of the output array that storeDecompressedValue fills.
        /// </summary>
        public static int uncomp_ptr = 0;

        public void setTileManager(TileManager mgr)
        {
            this.tileManager = mgr;
        }

        /*
         * Loads all 8x8 tiles, either from the project's tile file or from the rom.
         */
        public void LoadAll8x8Tiles(ProjectFile project)
        {
            RomContainedFile romFile = project.getRom();

            // Project tile file 1 takes precedence; the ROM is read only when that file is absent
            // or its decodeTiles call returns false.
            TileContainedFile tileFile = project.getFileById<TileContainedFile>(typeof(TileContainedFile), 1);
            bool foundTiles = false;
            if (tileFile != null)
            {
                bool result = tileFile.decodeTiles(tileManager);
                if (result)
                {
                    LoggingServer.logDebug("Found tiles", "project");
                    foundTiles = true;
                }
            }
            if (!foundTiles)
            {
                int start = TILE_8_4BPP_DATA_START;
                //read 4bpp tiles
                romFile.Seek(start);
                // The manager is cleared only on this ROM path. SaveTiles later fetches 4bpp tile
                // row*16+column, which matches the order of the add calls below.
                tileManager.clearAllTiles();
                for (int row = 0; row < TILE_8_4BPP_DATA_NUM_ROWS; row++)
                {
                    // Each 512-byte row decodes to 16 tiles of 32 bytes; ReadBytes advances the
                    // position, so rows are read back to back after the single Seek.
                    byte[] rowData = romFile.ReadBytes(512);
                    SNESTile[] tiles = SNESTile.LoadTileRow4bppBuffer(rowData);
                    for (int x = 0; x < 16; x++)
                    {
                        tileManager.add4BPPTile(tiles[x]);
                    }
                }
                start = ANIM_4BPP_DATA_START;
                //read 4bpp animated tiles
                romFile.Seek(start);
                // The animated region is read the same way into its own list, from the offset just
                // below the regular 4bpp tiles.
                for (int row = 0; row < TILE_8_ANIMATED_DATA_NUM_ROWS; row++)
                {
                    byte[] rowData = romFile.ReadBytes(512);
                    SNESTile[] tiles = SNESTile.LoadTileRow4bppBuffer(rowData);
                    for (int x = 0; x < 16; x++)
                    {
                        tileManager.add4BPPAnimatedTile(tiles[x]);
                    }
                }
                start = TILE_8_3BPP_DATA_START;
                //read 3bpp tiles, 384 bytes per row
                romFile.Seek(start);
                for (int row = 0; row < TILE_8_3BPP_DATA_NUM_ROWS; row++)
                {
                    // 3bpp rows are 384 bytes, 24 per tile, and go through the 3bpp row decoder.
                    byte[] rowData = romFile.ReadBytes(384);
                    SNESTile[] tiles = SNESTile.LoadTileRow3bppBuffer(rowData);
                    for (int x = 0; x < 16; x++)
                    {
                        tileManager.add3BPPTile(tiles[x]);
                    }
                }
            }
        }

        /**
         * writes all rows of tiles in tileManager to file.
         */
        public void SaveTiles(BinaryWriter romFile) {
            // Any exception raised below is logged and swallowed, so rows written before the
            // failure stay written and the caller is not told.
            try
            {
                // Nothing is written unless the manager flags a change; then all three regions are
                // rewritten in full, at the offsets and row sizes LoadAll8x8Tiles reads, in the
                // order 4bpp, animated, 3bpp.
                if (tileManager.tilesModified)
                {
                    int start = TILE_8_4BPP_DATA_START;
                    //write 4bpp tiles
                    romFile.BaseStream.Seek(start, SeekOrigin.Begin);
                    for (int row = 0; row < TILE_8_4BPP_DATA_NUM_ROWS; row++)
                    {
                        SNESTile[] tiles = new SNESTile[16];
                        // Row r collects tiles r*16 to r*16+15; for row 2 that is tiles 32..47
                        // placed in slots 0..15.
                        for (int x = row * 16; x < row * 16 + 16; x++)
                        {
                            tiles[x - (row * 16)] = tileManager.get4BPPTile(x);
                        }
                        SNESTile.WriteTileRow4bpp(romFile, tiles);
                    }
                    start = ANIM_4BPP_DATA_START;
                    //write 4bpp animated tiles
                    romFile.BaseStream.Seek(start, SeekOrigin.Begin);
                    for (int row = 0; row < TILE_8_ANIMATED_DATA_NUM_ROWS; row++)
                    {
                        SNESTile[] tiles = new SNESTile[16];
                        for (int x = row * 16; x < row * 16 + 16; x++)
                        {
                            tiles[x - (row * 16)] = tileManager.getAnimatedTile(x);
                        }
                        SNESTile.WriteTileRow4bpp(romFile, tiles);
                    }
                    start = TILE_8_3BPP_DATA_START;
                    //write 3bpp tiles
                    romFile.BaseStream.Seek(start, SeekOrigin.Begin);
                    for (int row = 0; row < TILE_8_3BPP_DATA_NUM_ROWS; row++)
                    {
                        SNESTile[] tiles = new SNESTile[16];
                        for (int x = row * 16; x < row * 16 + 16; x++)
                        {
                            tiles[x - (row * 16)] = tileManager.get3BPPTile(x);
                        }
                        SNESTile.WriteTileRow3bpp(romFile, tiles);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServer.log(ex + "");
            }
        }

        /// <summary>
        /// Packs a Tile8 into one word: tile index in the low bits, 0x8000 for 3bpp, 0x4000 for b1
        /// and 0x2000 for b2. A 4bpp tile 0x12 with b1 set gives 0x4012; compressTileset8_0_863
        /// compares these words to find runs.
        /// </summary>
        private static ushort Tile8ToUshort(Tile8 ti) {
		    ushort retval = ti.getTileIndex ();
		    if (ti.getBpp () == 3) {
			    retval |= 0x8000;
		    }
		    if (ti.b1) {
			    retval |= 0x4000;
		    }
		    if (ti.b2) {
			    retval |= 0x2000;
		    }
		    return retval;
	    }

        /// <summary>
        /// Run-length encodes slots 0..0x35F of a tileset. Each run of words that climb by one
        /// becomes three bytes: the first word plus 0x4800, low byte then high byte, then the run
        /// length minus one. Words 0x0010, 0x0011, 0x0012 followed by 0x0050 give 10 48 02 for the
        /// first run.
        /// </summary>
        private static List<byte> compressTileset8_0_863(Tileset8 tileset)
        {
		    List<byte> ret = new List<byte> ();
            int index = 0;
            while (index < 0x360) {
                int tileBlockStartIndex = index;
                Tile8 ti = tileset.getTile(index);
                if (ti != null) {
                    ushort lastUsed = Tile8ToUshort(ti);
                    index++;
                    Tile8 nextTile = tileset.getTile(index);
                    ushort currTile = lastUsed;
                    ushort nextUsed = Tile8ToUshort(nextTile);
                    // A run ends when the next word does not continue it or once it holds 256
                    // tiles, which keeps the length byte within 0..255.
                    while (nextUsed == currTile + 1 && index - tileBlockStartIndex <= 255) {
                        currTile = nextUsed;
                        index++;
                        nextTile = tileset.getTile(index);
                        nextUsed = Tile8ToUshort(nextTile);
                    }
                    int numBytesUsed = index - tileBlockStartIndex;
                    ushort toEncode = (ushort) (lastUsed + 0x4800);
                    ret.Add((byte) (toEncode & 0xFF));
			        ret.Add((byte) (toEncode >> 8));
			        ret.Add((byte) (numBytesUsed - 1));
                } else {
                    // A null tile ends the whole encoding by pushing index to the loop limit.
                    index = 0x360;
			    }
            }
            return ret;
        }

        /// <summary>
        /// Builds one byte for each fourth slot from 0x360 to 0x37C, at most eight bytes: the tile
        /// index divided by 16 in the low six bits and the animation ROM value in the top two. Tile
        /// 0x120 with ROM value 2 gives 0x12 | 0x80 = 0x92. The first null slot ends the list.
        /// </summary>
        private static List<byte> compressTileset8_864_1023(Tileset8 tileset)
        {
            List<byte> rVal = new List<byte>();
            for(int index = 0x360; index < 0x380; index+=4)
            {
                Tile8 tile = tileset.getTile(index);
                if (tile == null)
                    break;

                int val = tile.getTileIndex();
                val >>= 4;
                AnimationInfoEnum ai = tile.animInfo;
                if (ai != null)
                {
                    val |= ai.getRomValue() << 6;
                }
                byte toWrite = (byte)val;
                rVal.Add(toWrite);
            }
            return rVal;
        }

        /// <summary>
        /// Writes the edited tileset data back: the 8x8 tile lists and their animation bytes when
        /// any Tileset8 is modified, the palettes when the manager flags them, and the first 32
        /// Tileset16s when any of them is modified. Each part uses the layout LoadTilesets reads.
        /// </summary>
        public void SaveTilesets(BinaryWriter romFile)
        {
            List<ContiguousDataBlock> tileset8DataBlocks = new List<ContiguousDataBlock>();
            // The region available for tileset 8 data; getNextWriteOffset picks each write
            // position from this list.
            tileset8DataBlocks.Add(new ContiguousDataBlock(0xCE500, 0xCECDA));

		    // A single modified tileset causes every tileset 8 and all animation bytes to be
		    // rewritten, since each tileset's data is placed straight after the previous one's.
		    bool tileset8AnimationDataModified = false;
            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset8s; index++) {
                if (tileManager.getTileset8 (index).modified) {
                    tileset8AnimationDataModified = true;
                }
            }

		    //write tileset 8s
		    uint tileset8Offset = (uint)tileset8DataBlocks[0].startInclusive;
            if (tileset8AnimationDataModified)
            {
                //banked pointer to 8bit tileset data 
                Dictionary<int, byte> renderBankStartingPoints = new Dictionary<int, byte>();

                // -1 matches no bank byte, so tileset 0 opens the first bank entry.
                int lastBank = -1;

                for (int tilesetIndex = 0; tilesetIndex < GlobalOffsetsAndStuff.numTileset8s; tilesetIndex++)
                {
                    List<byte> compressedData = new List<byte>();

                    Tileset8 tileset = tileManager.getTileset8(tilesetIndex);
                    //this is running-length encoded
                    int localIndex1 = 0;
                    // Starts at -1 so that a tileset with no tiles still produces one record, FF
                    // FF 00, after the loop.
                    int lastRepresentation = -1;
                    int occurrenceCounter = 1;
                    // Stops at the first null tile or at slot 0x360; slots from 0x360 upward hold
                    // animated tiles and are saved separately below.
                    for (; tileset.getTile(localIndex1) != null && localIndex1 < 0x360; localIndex1++)
                    {

                        Tile8 ti = tileset.getTile(localIndex1);
                        // Builds the word LoadTilesets expects. A 3bpp tile 0x10 gives 0x3810,
                        // masked to 0x1810, plus 0x8000 is 0x9810, and adding 0xC800 wraps to
                        // 0x6010; the loader subtracts 0x4800 to get 0x1810, sees 0x8000 clear,
                        // marks it 3bpp, subtracts 0x3800 and masks back to 0x10. A 4bpp tile 0x10
                        // becomes 0xC810, which loads as 0x8010, 4bpp tile 0x10.
                        ushort almostUShortRepresentation = ti.getTileIndex();
                        if (ti.getBpp() == 3)
                        {
                            almostUShortRepresentation += 0x3800;
                        }
                        // The mask keeps the sum in 13 bits, leaving bits 13..15 free for the
                        // flags set below.
                        ushort ushortRepresentation = (ushort)(almostUShortRepresentation & 0x1FFF);
                        if (ti.b2)
                        {
                            ushortRepresentation |= 0x2000;
                        }
                        if (ti.b1)
                        {
                            ushortRepresentation |= 0x4000;
                        }
                        if (ti.getBpp() == 3)
                        {
                            ushortRepresentation |= 0x8000;
                        }
                        ushortRepresentation += 0xC800;
                        // The first tile only opens a run; after it, a word one above the previous
                        // extends the run up to 255 tiles, and any other word closes it.
                        if (localIndex1 != 0)
                        {
                            if (ushortRepresentation == lastRepresentation + 1 && occurrenceCounter < 255)
                            {
                                occurrenceCounter++;
                            }
                            else
                            {
                                //write previous chunk to file
                                ushort lastAlmostUshort = (ushort)(lastRepresentation - (occurrenceCounter - 1));
                                // Record of a closed run: its first word, found by stepping back
                                // count-1 from its last word, low byte first, then the count minus
                                // one.
                                compressedData.Add((byte)(lastAlmostUshort & 0xFF));
                                compressedData.Add((byte)((lastAlmostUshort >> 8) & 0xFF));
                                compressedData.Add((byte)(occurrenceCounter - 1));
                                occurrenceCounter = 1;
                            }
                        }
                        lastRepresentation = ushortRepresentation;
                    }
                    //write last data
                    ushort almostUshort = (ushort)(lastRepresentation - (occurrenceCounter - 1));
                    // The final run is written after the loop.
                    compressedData.Add((byte)(almostUshort & 0xFF));
                    compressedData.Add((byte)((almostUshort >> 8) & 0xFF));
                    compressedData.Add((byte)(occurrenceCounter - 1));

                    byte[] writeData = compressedData.ToArray();
                    // Position for this tileset's bytes, searched from the end of the previous
                    // tileset.
                    tileset8Offset = RomExpansionController.getInstance().getNextWriteOffset(tileset8DataBlocks, tileset8Offset, writeData.Length);

                    romFile.BaseStream.Seek(tileset8Offset, SeekOrigin.Begin);
                    romFile.Write(writeData);

                    //write tileset 8 pointer
                    romFile.BaseStream.Seek(GlobalOffsetsAndStuff.tileset8OffsetsStart + tilesetIndex * 2, SeekOrigin.Begin);
                    // Only the low 16 bits of the file offset minus 512 are stored; LoadTilesets
                    // adds TILESET_8_OFFSET_BANK back.
                    romFile.Write((ushort)(tileset8Offset - 512));
                    // Advanced before the bank is computed, so the bank below is the one holding
                    // the end of this tileset's data.
                    tileset8Offset += (uint)writeData.Length;

                    //record render bank for this tileset
                    byte bank = (byte)(((tileset8Offset - 512) >> 16) + 0xC0);
                    // Only bank changes are kept: each entry maps the first tileset whose end
                    // falls in a new bank to that bank byte. An end offset of 0xCE500 gives
                    // (0xCE300 >> 16) + 0xC0 = 0xCC.
                    if (lastBank != bank)
                    {
                        renderBankStartingPoints.Add(tilesetIndex, bank);
                        lastBank = bank;
                    }
                }

                //write end offset of the last tileset
                romFile.BaseStream.Seek(GlobalOffsetsAndStuff.tileset8OffsetsStart + GlobalOffsetsAndStuff.numTileset8s * 2, SeekOrigin.Begin);
                // The extra pointer after the last tileset marks its end, because LoadTilesets
                // takes the difference of neighbouring pointers as each tileset's byte count.
                romFile.Write((ushort)(tileset8Offset - 512));

                //write render routine
                int len = 4 + 8 * renderBankStartingPoints.Count;
                // requestSpace gives a file offset for the generated routine; renderOffset turns
                // it into a 24-bit value by subtracting 512 and adding 0xC00000.
                int renderSpace = RomExpansionController.getInstance().requestSpace(len);
                int renderOffset = renderSpace - 512 + 0xC00000;
                // Four bytes at 0x1F61A: 0x22 followed by renderOffset, low byte first.
                romFile.BaseStream.Seek(0x1F61A, SeekOrigin.Begin);
                romFile.Write((byte)0x22);
                romFile.Write((byte)renderOffset);
                romFile.Write((byte)(renderOffset >> 8));
                romFile.Write((byte)(renderOffset >> 16));

                // The routine is a fixed 4-byte prefix, then one 9-byte block for each bank entry
                // except one, then a 5-byte tail.
                romFile.BaseStream.Seek(renderSpace, SeekOrigin.Begin);
                romFile.Write((byte)0xA5);
                romFile.Write((byte)0x1c);
                romFile.Write((byte)0x29);
                romFile.Write((byte)0x3F);

                // Each pass takes the largest remaining tileset index, so the blocks come out in
                // descending index order; each block embeds that index, cut to a byte, and its
                // bank byte.
                while (renderBankStartingPoints.Count > 1)
                {

                    // index starts at 0 and keys are never negative, so this loop finds the
                    // largest key.
                    int index = 0;
                    foreach (int key in renderBankStartingPoints.Keys)
                    {
                        if (key > index)
                        {
                            index = key;
                        }
                    }
                    byte bank = renderBankStartingPoints[index];
                    renderBankStartingPoints.Remove(index);
                    romFile.Write((byte)0xc9);
                    romFile.Write((byte)index);
                    romFile.Write((byte)0x90);
                    romFile.Write((byte)0x5);
                    romFile.Write((byte)0xa9);
                    romFile.Write(bank);
                    romFile.Write((byte)0x85);
                    romFile.Write((byte)0x12);
                    romFile.Write((byte)0x6b);
                }
                //we do the next two outside the above for loop because otherwise when we only have one entry left in the dict, the last 6b gets skipped
                byte bankToWrite = 0;
                // After the loop one entry is left, the smallest key; that is tileset 0, which is
                // recorded first whenever there is at least one tileset, and its bank goes into
                // the tail.
                foreach (int i in renderBankStartingPoints.Keys)
                {
                    bankToWrite = renderBankStartingPoints[i];
                }

                romFile.Write((byte)0xa9);
                romFile.Write(bankToWrite);
                romFile.Write((byte)0x85);
                romFile.Write((byte)0x12);
                romFile.Write((byte)0x6b);


                // Running byte offset into the animation data at 0x80641; it is kept even so that
                // pointer / 2 is exact for the one-byte entry written per tileset, which
                // LoadTilesets doubles back.
                int pointer = 0;
                for (int tilesetIndex = 0; tilesetIndex < GlobalOffsetsAndStuff.numTileset8s; tilesetIndex++)
                {
                    Tileset8 tileset = tileManager.getTileset8(tilesetIndex);

                    // Slots 0x360..0x37C in steps of four hold the first tile of each animated 4x4
                    // group, as LoadTilesets lays them out.
                    int localIndex2 = 0x360;
                    List<byte> compressedData = new List<byte>();
                    for (; tileset.getTile(localIndex2) != null && localIndex2 < 0x380; localIndex2 += 4)
                    {
                        Tile8 tile = tileset.getTile(localIndex2);
                        // Yields the tile index divided by 16 in six bits: tile 0x120 gives 18*2 +
                        // 0x80 = 0xA4, masked to 0x24, halved to 0x12. The animation ROM value
                        // goes in the top two bits, so every tile in these slots needs animInfo
                        // set.
                        byte working = (byte)(tile.getTileIndex() / 16 * 2 + 0x80);
                        working &= 0x7F;
                        working /= 2;
                        working |= (byte)(tile.animInfo.getRomValue() << 6);
                        compressedData.Add(working);
                    }

                    //write load data
                    romFile.BaseStream.Seek(GlobalOffsetsAndStuff.tileset8AnimationOffsetsStart + tilesetIndex, SeekOrigin.Begin);
                    // One start entry per tileset, counted in units of two bytes.
                    romFile.Write((byte)(pointer / 2));

                    romFile.BaseStream.Seek(0x80641 + pointer, SeekOrigin.Begin);
                    romFile.Write(compressedData.ToArray());

                    pointer += compressedData.Count;
                    // Pads to an even offset; the pad byte keeps whatever the file held, and
                    // LoadTilesets reads it as part of this tileset's range.
                    if (pointer % 2 == 1)
                        pointer++;
                }

                //last data
                romFile.BaseStream.Seek(GlobalOffsetsAndStuff.tileset8AnimationOffsetsStart + GlobalOffsetsAndStuff.numTileset8s, SeekOrigin.Begin);
                // Terminal entry giving the end of the last tileset's animation bytes.
                romFile.Write((byte)(pointer / 2));
            }

            //write new t16 palettes
            int start = GlobalOffsetsAndStuff.backgroundPalettesStart;
            // Each palette is 16 colours of two bytes, 32 bytes, but palettes start 30 bytes
            // apart, so the last colour of one shares its two bytes with the first colour of the
            // next; on save the later palette's first colour is what remains.
            int skip = 30;
            if (tileManager.palettesModified)
            {
                // numPalettesPerTileset * 7 + 1 palettes, the same count LoadTilesets reads.
                for (int paletteIndex = 0; paletteIndex < GlobalOffsetsAndStuff.numPalettesPerTileset * 7 + 1; paletteIndex++)
                {
                    byte[] data = tileManager.getPalette(paletteIndex).ToRawData();

                    //write palette
                    romFile.BaseStream.Seek(start, SeekOrigin.Begin);

                    for (int x = 0; x < 16; x++)
                    {
                        romFile.Write(data[x * 2]);
                        romFile.Write(data[x * 2 + 1]);
                    }

                    start += skip;
                }
            }
            List<ContiguousDataBlock> tileset16DataBlocks = new List<ContiguousDataBlock>();
            // Regions available for Tileset16 data; getNextWriteOffset picks each write position
            // from this list.
            tileset16DataBlocks.Add(new ContiguousDataBlock(0xB4280, 0xC0AE3));
            tileset16DataBlocks.Add(new ContiguousDataBlock(0x8F200, 0x90200));

            // Reads the existing 3-byte pointer table through the writer's own stream, before the
            // loop below overwrites it.
            BinaryReader b = new BinaryReader(romFile.BaseStream);

            b.BaseStream.Seek(GlobalOffsetsAndStuff.tileset16OffsetsStart, SeekOrigin.Begin);
            uint[] offsets = new uint[GlobalOffsetsAndStuff.numTileset16s];
            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset16s; index++)
            {
                ushort first2 = b.ReadUInt16();
                byte last1 = b.ReadByte();
                // A pointer is a 16-bit value plus a third byte times 65536, and adding 512 gives
                // the file offset; bytes 00 80 0B give 0xB8000 + 512 = 0xB8200.
                offsets[index] = first2 + (uint)(last1 * 65536);
                offsets[index] += 512;
            }

            bool tileset16DataModified = false;
            // Only the first 32 Tileset16s are checked here and rewritten below.
            for (int index = 0; index < 32; index++)
            {
                if (tileManager.getTileset16(index).modified)
                {
                    tileset16DataModified = true;
                }
            }

			if(tileset16DataModified) {
				// Writing starts at the position of the first existing tileset and continues back
				// to back.
				uint tileset16Write = offsets[0];

                for (int tilesetIndex = 0; tilesetIndex < 32; tilesetIndex++)
                {
                    // 10000 bytes matches the 0x2710 bytes LoadTilesets reads per tileset;
                    // EncodeBSNew writes into it with no limit of its own.
                    byte[] t = new byte[10000];
                    // 0x180 Tile16 entries of four parts each, 1536 words.
                    short[] basePacked = new short[1536];
                    for (int x = 0; x < 0x180; x++)
                    {
                        for (int z = 0; z < 4; z++)
                        {
                            ushort working = 0;
                            Tile8WithinTile16 part = tileManager.getTileset16(tilesetIndex).getTile(x).getTile(z);
                            working |= part.getTileIndex();
                            // Packs each part as LoadTilesets unpacks it: index in bits 0..9,
                            // palette from bit 10, foreground in bit 13, hflip in 14, vflip in 15.
                            // Tile 5 with palette 2 and hflip gives 0x4805; a palette above 7
                            // would reach bit 13.
                            working |= (ushort)(part.getPalette() << 10);
                            if (part.isVFlipped())
                            {
                                working |= (1 << 15);
                            }
                            if (part.isHFlipped())
                            {
                                working |= (1 << 14);
                            }
                            if (part.isDrawFgLayer())
                            {
                                working |= (1 << 13);
                            }
                            basePacked[x * 4 + z] = (short)working;
                        }
                    }

                    EncodeBSNew(t, basePacked);


                    // Bytes used: whole bytes plus one for a partly filled last byte; 20 bits end
                    // at byteNum 2, bitNum 4, giving length 3.
                    int length = byteNum;
                    if (bitNum != 0)
                        length++;

                    tileset16Write = RomExpansionController.getInstance().getNextWriteOffset(tileset16DataBlocks, tileset16Write, length);

                    romFile.BaseStream.Seek(tileset16Write, SeekOrigin.Begin);
                    romFile.Write(t, 0, length);
                    romFile.BaseStream.Seek(GlobalOffsetsAndStuff.tileset16OffsetsStart + tilesetIndex * 3, SeekOrigin.Begin);
                    // 3-byte pointer, low byte first, holding the file offset minus 512 as
                    // LoadTilesets expects.
                    uint toWrite = tileset16Write - 512;
                    byte b1 = (byte)((toWrite) & 0xFF);
                    byte b2 = (byte)((toWrite >> 8) & 0xFF);
                    byte b3 = (byte)((toWrite >> 16) & 0xFF);
                    romFile.Write(b1);
                    romFile.Write(b2);
                    romFile.Write(b3);
                    tileset16Write += (uint)length;
                }
            }
        }

        /*
         * Loads all data about all tilesets.
         */
        public void LoadTilesets(ProjectFile project)
        {
            // begin load palette/tile information
            int start = GlobalOffsetsAndStuff.backgroundPalettesStart;
            // Same 30-byte palette stride as SaveTilesets.
            int skip = 30;

            RomContainedFile romFile = project.getRom();

            tileManager.clearAllTilesets();
            tileManager.clearAllPalettes();

            bool foundPalettes = false;
            // Project palettes file 1 replaces the ROM palettes when its decodePalettes call
            // returns true.
            TilesetPalettesContainedFile palettes = project.getFileById <TilesetPalettesContainedFile>(typeof(TilesetPalettesContainedFile), 1);
            if( palettes != null)
            {
                bool result = palettes.decodePalettes(tileManager);
                if(result)
                {
                    LoggingServer.logDebug("Found palettes", "project");
                    foundPalettes = true;
                }
            }
            if(!foundPalettes)
            {
                for (int paletteIndex = 0; paletteIndex < GlobalOffsetsAndStuff.numPalettesPerTileset * 7 + 1; paletteIndex++)
                {
                    byte[] t = new byte[32];
                    romFile.Seek(start);


                    for (int x = 0; x < 16; x++)
                    {
                        byte data1 = romFile.ReadByte();
                        byte data2 = romFile.ReadByte();
                        t[x * 2] = data1;
                        t[x * 2 + 1] = data2;
                    }
                    SNESPalette newObj = new SNESPalette();
                    newObj.FromRawData(t);
                    tileManager.addPalette(newObj);
                    start += skip;
                }
            }

            // numTileset8s + 1 pointers: the extra one marks where the last tileset ends.
            int[] tileset8RomOffsets = new int[GlobalOffsetsAndStuff.numTileset8s + 1];
            romFile.Seek(GlobalOffsetsAndStuff.tileset8OffsetsStart);

            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset8s + 1; index++)
            {
                tileset8RomOffsets[index] = romFile.ReadUInt16();
                tileset8RomOffsets[index] += TILESET_8_OFFSET_BANK;
            }
            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset8s; index++)
            {
                Tileset8 t = new Tileset8(index);
                tileManager.addTileset8(t);
                // Byte length of this tileset's records, three bytes per record.
                int decompressedDataSize = tileset8RomOffsets[index + 1] - tileset8RomOffsets[index];
                romFile.Seek(tileset8RomOffsets[index]);

                int localIndex1 = 0;
                int index2 = 0;
                int decompressedIndex = 0;
                // Each record is a signed 16-bit start word and a count byte meaning count+1
                // consecutive words. Bytes 10 C8 02 give 0xC810 and three words; minus 0x4800 they
                // are 0x8010..0x8012, 4bpp tiles 0x10..0x12.
                while (localIndex1 < decompressedDataSize)
                {
                    short first2 = romFile.ReadInt16();
                    byte last1 = romFile.ReadByte();
                    index2 = 0;
                    while (index2 < last1 + 1)
                    {
                        ushort almostActualNumberFilePointer = (ushort)(first2 - 0x4800 + index2);
                        // A clear 0x8000 bit marks 3bpp; SaveTilesets shows the matching 0x3800
                        // offset.
                        bool is3bpp = (almostActualNumberFilePointer & 0x8000) == 0;
                        bool b1 = ((almostActualNumberFilePointer & 0x4000) > 0);
                        bool b2 = ((almostActualNumberFilePointer & 0x2000) > 0);

                        if (is3bpp)
                        {
                            almostActualNumberFilePointer -= 0x3800;
                        }
                        almostActualNumberFilePointer &= 0x1FFF;

                        // Words beyond slot 0x35F are decoded and counted but dropped, since the
                        // animation data below fills those slots.
                        if (decompressedIndex < 0x360)
                        {
                            Tile8 ti = new Tile8(almostActualNumberFilePointer, is3bpp ? 3 : 4);
                            ti.b1 = b1;
                            ti.b2 = b2;
                            t.addTile(decompressedIndex, ti);
                        }                  
                        decompressedIndex++;
                        index2++;
                    }
                    localIndex1 += 3;
                }
            }
            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset8s; index++)
            {
                Tileset8 t = tileManager.getTileset8(index);

                romFile.Seek(GlobalOffsetsAndStuff.tileset8AnimationOffsetsStart + index);
                // Start and end of this tileset's animation bytes are neighbouring entries; both
                // are doubled to get byte offsets from 0x80641.
                byte animDataStart = romFile.ReadByte();
                byte animDataEnd = romFile.ReadByte();
                animDataStart *= 2;
                animDataEnd *= 2;
                int animatedColumn = 0x360;


                // Each byte describes one 4x4 group of tiles: the low six bits times 16 give its
                // first tile, the top two bits its AnimationInfoEnum.
                for (int index2 = 0; index2 < animDataEnd - animDataStart; index2++)
                {
                    romFile.Seek(0x80641 + animDataStart + index2);

                    byte working = romFile.ReadByte();
                    byte lastTwoBits = (byte)((working & 0xC0) >> 6);
                    AnimationInfoEnum info = AnimationInfoEnum.getByRomValue(lastTwoBits);
                    byte discovered = (byte)((working & 0x3F) * 2 + 0x80);

                    // Works out to startPoint = (working & 0x3F) * 16.
                    int startPoint = ((discovered - 0x80) / 2) * 16;
                    // The group fills four columns from animatedColumn; column j gets tiles
                    // start+j, +4, +8 and +12 in slots 32 apart. Byte 0x12 puts 0x120, 0x124,
                    // 0x128, 0x12C in slots 0x360, 0x380, 0x3A0, 0x3C0.
                    for (int index3 = startPoint; index3 < startPoint + 4; index3++)
                    {
                        // Columns at 1024 and above are skipped.
                        if (animatedColumn < 1024)
                        {
                            for (int x = 0; x < 4; x++)
                            {
                                Tile8 toWrite = new Tile8((ushort)(index3 + x * 4), 4);
                                toWrite.animInfo = info;
                                t.addTile(animatedColumn + x * 32, toWrite);
                            }
                            animatedColumn++;
                        }
                    }
                }
            }


            // Project Tileset8 files, looked up by tileset index, replace the ROM-decoded tilesets
            // and are marked modified so the next SaveTilesets writes them.
            for (int index = 0; index < GlobalOffsetsAndStuff.numTileset8s; index++)
            {
                Tileset8ContainedFile file = project.getFileById<Tileset8ContainedFile>(typeof(Tileset8ContainedFile), index);
                if(file != null)
                {
                    Tileset8 t = file.decodeTileset8();
                    if(t != null)
                    {
                        t.tileset8Index = index;
                        t.modified = true; 
                        tileManager.setTileset8(index, t);
                    }
                }
            }

            // The same 3-byte pointer table that SaveTilesets reads and rewrites.
            romFile.Seek(GlobalOffsetsAndStuff.tileset16OffsetsStart);
            uint[] offsets = new uint[GlobalOffsetsAndStuff.numTileset16s];
		
            for(int index = 0; index < GlobalOffsetsAndStuff.numTileset16s; index++) {
                ushort first2 = romFile.ReadUInt16();
                byte last1 = romFile.ReadByte();
                offsets[index] = first2 + (uint) (last1 * 65536);
                offsets[index] += 512;
            }
	

            for(int index = 0; index < GlobalOffsetsAndStuff.numTileset16s; index++) {

                // A project Tileset16 file is used when it decodes, and it is marked modified so
                // SaveTilesets encodes it into the ROM.
                Tileset16ContainedFile file = project.getFileById<Tileset16ContainedFile>(typeof(Tileset16ContainedFile), index);
                bool foundFile = false;
                if(file != null)
                {
                    Tileset16 t16 = file.decodeTileset16();
                    if(t16 != null)
                    {
                        t16.tileset16Index = index;
                        t16.modified = true;
                        foundFile = true;
                        tileManager.addTileset16(t16);
                    }
                }
                if(!foundFile)
                {
                    short[] uncompressedData = new short[0x1800];

                    romFile.Seek((int)offsets[index]);
                    // Reads a fixed 0x2710 bytes per tileset; extractBits treats any bit past the
                    // end of this array as 0.
                    byte[] compressed = romFile.ReadBytes(0x2710);
                    Tileset16 t16 = new Tileset16(index);

                    DecodeBSNew(compressed, uncompressedData);

                    // The decoder's cursor now gives the compressed length, and originalData keeps
                    // exactly that many bytes.
                    int osomadeLength = byteNum;
                    if (bitNum != 0)
                        osomadeLength++;
                    t16.originalData = new byte[osomadeLength];
                    for (int x = 0; x < osomadeLength; x++)
                    {
                        t16.originalData[x] = compressed[x];
                    }

                    for (int row = 0; row < 0x180; row++)
                    {
                        Tile16 t = new Tile16();
                        for (int z = 0; z < 4; z++)
                        {
                            // Unpacks the word EncodeBSNew packs: bits 0..9 index, 10..12 palette,
                            // 13 foreground, 14 hflip, 15 vflip; 0x4805 is tile 5, hflip, palette
                            // 2.
                            int index3 = uncompressedData[row * 4 + z] & 0x3FF;
                            byte vflip = (byte)((uncompressedData[row * 4 + z] & 0x8000) >> 15);
                            byte hflip = (byte)((uncompressedData[row * 4 + z] & 0x4000) >>14);
                            byte palleteNumber = (byte)((uncompressedData[row * 4 + z] & 0x3C00) >> 10);
                            // Bit 3 of the four bits taken is word bit 13, the foreground flag.
                            byte drawFGLayer = (byte)(palleteNumber & 8);

                            palleteNumber &= 7;

                            Tile8WithinTile16 u = new Tile8WithinTile16((ushort)index3, hflip > 0, vflip > 0, palleteNumber, drawFGLayer > 0);
                            t.addTile8(u);
                        }
                        t16.addTile(t);
                    }
                    tileManager.addTileset16(t16);
                }

            }
        }

        private void saveTiles() {
            

        }

        /// <summary>
        /// Reads numBits bits, most significant first, at the shared cursor and returns them
        /// right-aligned; reading 2 and then 2 bits from a byte 0xB0 gives 2, then 3. Bits past the
        /// end of the array read as 0, but the cursor still advances.
        /// </summary>
        private static ushort extractBits(byte[] compressed, int numBits) {
            ushort ret = 0;
            for (int x = 0; x < numBits; x++) {
                ret <<= 1;
                byte comparison = (byte)(1 << (7 - bitNum));
                if (byteNum < compressed.Length && (compressed [byteNum] & comparison) > 0) {
                    ret |= 1;
                }
                bitNum++;
                if (bitNum == 0x08) {
                    byteNum ++;
                    bitNum = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the low numBits of data, most significant first, at the shared cursor, setting or
        /// clearing each bit so any earlier content is overwritten; dropBits(c, 4, 15) writes 1111.
        /// The array must have room for every bit, as an index past its end throws.
        /// </summary>
        private static void dropBits(byte[] compressed, int numBits, ushort data) {
            for (int x = 0; x < numBits; x++) {
                byte comparison = (byte)(1 << (7 - bitNum));
                ushort comparison2 = (ushort) (1 << (numBits - x - 1));
                if ((data & comparison2) > 0) {
                    compressed [byteNum] |= comparison;
                } else {
                    compressed [byteNum] &= (byte)~comparison;
                }
                bitNum++;
                if (bitNum == 0x08) {
                    byteNum ++;
                    bitNum = 0;
                }
            }
        }

        //builds an individual tile from the tile, hv&pal, and num bits
        private static ushort constructTileData(ushort tileNum, bool vflip, bool hflip, bool altbg, byte pal) {
            // Builds a word in the Tileset16 layout; tile 5 with bit 13 set and palette 4 gives
            // 0x3005.
            ushort ret = tileNum;
            if (vflip)
                ret |= (1 << 15);
            if (hflip)
                ret |= (1 << 14);
            if (altbg)
                ret |= (1 << 13);
            ret |= (ushort)(pal << 10);
            return ret;
        }

        /*
         * DecodeBSNew takes compressed and populates the passed in uncompressed array.
         */
        public static void DecodeBSNew(byte[] compressed, short[] uncompressed) {
            // Starts from the state EncodeBSNew also assumes: tile 0, no flips, bit 13 set,
            // palette 4.
            byteNum = 0;
            bitNum = 0;
            ushort lastTile = 0;
            bool vflip, hflip, altbg;
            vflip = hflip = false;
            altbg = true;
            byte paletteNumber = 0x04;
            // Decodes 0x180 * 4 = 1536 words, one per Tile16 part. Each starts with two bits: 0
            // repeats the last word, 1 and 2 step the tile number by one, 3 introduces a longer
            // code.
            for (int x = 0; x < 0x180 * 4; x++) { //for each tile that is decoded
                ushort currFirstTwoBits = extractBits(compressed, 2);
                switch (currFirstTwoBits) {
                case 0: //tile same as prev tile
                    uncompressed[x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                    break;
                case 1:
                    // The step wraps inside a 256-tile page: 0x1FF goes to 0x100 here, and in the
                    // decrement case 0x100 goes to 0x1FF.
                    if ((lastTile & 0xFF) == 0xFF)
                        lastTile -= 255;
                    else
                        lastTile++;
                    uncompressed[x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                    break;
                case 2:
                    if ((lastTile & 0xFF) == 0x00)
                        lastTile += 0xFF;
                    else
                        lastTile--;
                    uncompressed[x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                    break;
                case 3: //tile different from previous, remainingbits is ...
                    // After 3, a 0 bit means a 7-bit signed tile delta with the other fields kept;
                    // a 1 bit leads to the two forms below.
                    ushort remainingOne = extractBits(compressed, 1);
                    if (remainingOne == 1) { //remaining is 1x
                        ushort remainingOrNot = extractBits(compressed, 1);
                        // Code 1111: the full word follows as vflip, hflip, bit 13, three palette
                        // bits and ten tile bits, the word's own bit order, so EncodeBSNew writes
                        // it as 16 raw bits.
                        if (remainingOrNot == 1) { //remaining is 11
                            vflip = extractBits(compressed, 1) > 0;
                            hflip = extractBits(compressed, 1) > 0;
                            altbg = extractBits(compressed, 1) > 0;
                            paletteNumber = (byte)extractBits(compressed, 3);
                            lastTile = extractBits(compressed, 10);

                            uncompressed[x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                        } else { //remaining is 10
                            // Code 1110 then 1 carries three new flag bits, code 1110 then 0 a new
                            // palette; either is followed by a 6-bit signed tile delta.
                            ushort firstTwoRemain = extractBits(compressed, 1);
                            if (firstTwoRemain == 1) {
                                ushort vhbit = extractBits(compressed, 3);
                                vflip = (vhbit & 0x4) > 0;
                                hflip = (vhbit & 0x2) > 0;
                                altbg = (vhbit & 0x1) > 0;
                            } else {
                                ushort paletterbit = extractBits(compressed, 3);
                                paletteNumber = (byte)paletterbit;
                            }
                            ushort remainingSix = extractBits(compressed, 6);
                            short diff;
                            // Sign extension: 6-bit 0x3E becomes 0xFFFE, a delta of -2; the 7-bit
                            // form below uses bit 0x40 the same way, so 0x7F is -1.
                            if ((remainingSix & 0x20) > 0) {
                                remainingSix |= 0xFFC0;
                                diff = (short) remainingSix;
                            } else {
                                diff = (short) remainingSix;
                            }
                            // The sum is cut to 16 bits; lastTile 0x10 with delta -2 becomes 0x0E.
                            lastTile = (ushort) (lastTile + diff);
                            uncompressed[x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                        }
                    } else { //remaining is 0xxxxxxx
                        ushort remainingSeven = extractBits(compressed, 7);
                        short diff;
                        if ((remainingSeven & 0x40) > 0) {
                            remainingSeven |= 0xFF80;
                            diff = (short) remainingSeven;
                        } else {
                            diff = (short) remainingSeven;
                        }
                        lastTile = (ushort) (lastTile + diff);
                        uncompressed [x] = (short) (constructTileData(lastTile, vflip, hflip, altbg, paletteNumber));
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the bit stream DecodeBSNew reads, choosing for each word a code based on which of
        /// palette, flags and tile number differ from the previous word. The caller reads byteNum
        /// and bitNum for the length. Words 0x3005, 0x3006, 0x3006 take 20 + 2 + 2 = 24 bits, three
        /// bytes.
        /// </summary>
        public static void EncodeBSNew(byte[] compressed, short[] uncompressed) {
            byteNum = 0;
            bitNum = 0;
            int x = 0;
            ushort lastTile = 0;
            bool vflip, hflip, altbg;
            vflip = hflip = false;
            altbg = true;
            byte paletteNumber = 0x04;
            for (; x < (0x180 * 4); x++) {
                // Bits 0..9 feed the tile deltas and bits 10..12 form the palette; a full code
                // writes all 16 bits.
                ushort currTile = (ushort) uncompressed [x];
                ushort tileNum = (ushort)(currTile & 0x3FF);
                bool currVFlip, currHFlip, currAltbg;
                currVFlip = (currTile & 0x8000) > 0;
                currHFlip = (currTile & 0x4000) > 0;
                currAltbg = (currTile & 0x2000) > 0;

                byte currPalette = (byte)((currTile & 0x1C00) >>10);

                // The first word is written in full even when it equals the decoder's start state.
                if (x == 0) { //first tile of set
                    dropBits(compressed, 4, 15); //'1111'
                    dropBits(compressed, 16, currTile); //initial bits
                } else if (currPalette == paletteNumber &&
                    currVFlip == vflip &&
                    currHFlip == hflip &&
                    currAltbg == altbg) { //if we only have to worry about the tile number changing (compress by using a new case)
                    // With palette and flags unchanged, the tests try the 2-bit codes first, then
                    // the 10-bit delta code, then the 20-bit full code.
                    if (tileNum == lastTile) { //same as before
                        dropBits(compressed, 2, 0);
                    } else if (tileNum == lastTile + 1 && (lastTile & 0xFF) != 0xFF) { //incremented, within the page as the decoder does
                        dropBits(compressed, 2, 1);
                    } else if (tileNum == lastTile - 1 && (lastTile & 0xFF) != 0) { //decremented, within the page
                        dropBits(compressed, 2, 2);
                    } else if (tileNum < lastTile && (lastTile - tileNum) <= 0x40) {
                        // 110 plus a 7-bit two's complement delta covers -64..63, hence the limits
                        // 0x40 below and 63 above; a delta of -3 is written as 1111101.
                        dropBits(compressed, 3, 6); //'110'
                        int minus = (tileNum - lastTile);
                        dropBits(compressed, 7, (ushort)minus); //trailing 7bits
                    } else if (tileNum > lastTile && (tileNum - lastTile) <= 63) {
                        dropBits(compressed, 3, 6); //'110'
                        int plus = (tileNum - lastTile);
                        dropBits(compressed, 7, (ushort)plus); //trailing 7bits
                    } else { //too different - just save the whole tile
                        dropBits(compressed, 4, 15); //'1111'
                        dropBits(compressed, 16, currTile); //trailing 16bits
                    }
                } else if (currPalette == paletteNumber) { //if we can only save tile number and v/h/altbg
                    // Flags changed, palette kept: 1110, 1, the three flag bits and a 6-bit delta,
                    // 14 bits in all, covering -32..31.
                    if (tileNum < lastTile && (lastTile - tileNum) <= 32) { //can compress this way
                        dropBits(compressed, 4, 14); //write '1110'
                        dropBits(compressed, 1, 1); //write followed by 1
                        dropBits(compressed, 1, (ushort)(currVFlip ? 1 : 0)); //compress v num to 1 bit
                        dropBits(compressed, 1, (ushort)(currHFlip ? 1 : 0)); //compress h num to 1 bit
                        dropBits(compressed, 1, (ushort)(currAltbg ? 1 : 0)); //compress t num to 1 bit
                        int minus = (tileNum - lastTile);
                        dropBits(compressed, 6, (ushort)minus); //trailing 6bits
                    } else if (tileNum > lastTile && (tileNum - lastTile) <= 31) { //can compress this way
                        dropBits(compressed, 4, 14); //write '1110'
                        dropBits(compressed, 1, 1); //write followed by 1
                        dropBits(compressed, 1, (ushort)(currVFlip ? 1 : 0)); //compress v num to 1 bit
                        dropBits(compressed, 1, (ushort)(currHFlip ? 1 : 0)); //compress h num to 1 bit
                        dropBits(compressed, 1, (ushort)(currAltbg ? 1 : 0)); //compress t num to 1 bit
                        int plus = (tileNum - lastTile);
                        dropBits(compressed, 6, (ushort)plus); //trailing 6bits
                    } else { //too different - just save the whole tile
                        dropBits(compressed, 4, 15);
                        dropBits(compressed, 16, currTile);
                    }
                } else if (currVFlip == vflip && currHFlip == hflip && currAltbg == altbg) {
                    // Palette changed, flags kept: 1110, 0, three palette bits and a 6-bit delta.
                    if (tileNum < lastTile && (lastTile - tileNum) <= 32) { //can compress this way
                        dropBits(compressed, 4, 14); //write '1110'
                        dropBits(compressed, 1, 0); //write followed by 0
                        dropBits(compressed, 3, currPalette); //compress palette number to 3 bits
                        int minus = (tileNum - lastTile);
                        dropBits(compressed, 6, (ushort)minus); //trailing 6bits
                    } else if (tileNum > lastTile && (tileNum - lastTile) <= 31) { //can compress this way
                        dropBits(compressed, 4, 14); //write '1110'
                        dropBits(compressed, 1, 0); //write followed by 0
                        dropBits(compressed, 3, currPalette); //compress palette number to 3 bits
                        int plus = (tileNum - lastTile);
                        dropBits(compressed, 6, (ushort)plus); //trailing 6bits
                    } else { //too different - just save the whole tile
                        dropBits(compressed, 4, 15);
                        dropBits(compressed, 16, currTile);
                    }
                } else { //we can't compress anywhere, so just save the whole tile
                    // With both palette and flags changed, the full 20-bit code is used.
                    dropBits(compressed, 4, 15);
                    dropBits(compressed, 16, currTile);
                }
                // The state is updated the way the decoder updates it after each word, keeping
                // both sides in step.
                lastTile = tileNum;
                paletteNumber = currPalette;
                vflip = currVFlip;
                hflip = currHFlip;
                altbg = currAltbg;
            }
        }

        /// <summary>
        /// Decodes the same bit stream as DecodeBSNew but pair by pair, building each word in
        /// decompressed_value_MSB and decompressed_value_lsb and appending it through
        /// storeDecompressedValue until 1536 words are written. Pair 0 repeats the word, 1 and 2
        /// step the low byte, which wraps inside the byte like the page wrap in DecodeBSNew, and 3
        /// reads a second pair that processCompressedValue expands.
        /// </summary>
        public static void DecodeBS(byte[] compressed, short[] uncompressed) {
            xx = 4;
            // The first two bytes are loaded; pairs are then taken from compressed_value_lsb,
            // which starts with four left.
            compressed_value_lsb = compressed [0];
            compressed_value_MSB = compressed [1];
            decompressed_value_lsb = 0;
            decompressed_value_MSB = 0x30;
            compressed_offset = 0;

            uncomp_ptr = 0;
            while (uncomp_ptr < 0x180 * 4) {
                // Takes the top two bits and shifts them out so the next pair sits at the top;
                // when xx reaches zero the next byte is loaded.
                byte working_data = (byte)(compressed_value_lsb >> 6);
                compressed_value_lsb <<= 2;
                xx--;
                if (xx <= 0) {
                    compressed_offset++;
                    xx = 4;
                    compressed_value_lsb = compressed [compressed_offset];
                }


                // The second pair after 3 selects the code: 0 or 1 is the 7-bit delta whose top
                // bit is that pair's low bit, 2 is the 1110 flag-or-palette code, 3 is the full
                // word.
                if (working_data == 3) {
                    working_data = (byte)(compressed_value_lsb >> 6);
                    compressed_value_lsb <<= 2;
                    xx--;
                    if (xx == 0) {
                        xx = 4;
                        compressed_offset++;
                        ushort cmpd_ptr = compressed_offset;
                        compressed_value_lsb = compressed [cmpd_ptr];
                        compressed_value_MSB = compressed [cmpd_ptr + 1];
                    }
                    processCompressedValue(compressed, uncompressed, working_data);
                } else {
                    switch (working_data) {
                    case 0:
                        storeDecompressedValue(compressed, uncompressed);
                        break;
                    case 1:
                        // Incrementing a byte wraps 0xFF to 0x00 without touching the high byte.
                        decompressed_value_lsb++;
                        storeDecompressedValue(compressed, uncompressed);
                        break;
                    default:
                        decompressed_value_lsb--;
                        storeDecompressedValue(compressed, uncompressed);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Joins the two halves into one word and appends it; uncomp_ptr advances only here.
        /// </summary>
        public static void storeDecompressedValue(byte[] compressed, short[] uncompressed) {
            ushort res = (ushort)(decompressed_value_lsb + (decompressed_value_MSB << 8));
            uncompressed [uncomp_ptr] = (short)res;
            uncomp_ptr++;
        }

        public static void processCompressedValue(byte[] compressed, short[] uncompressed, byte workingData) {
            // Pairs 0 and 1: the pair's low bit is the delta's sign, parked in
            // compressed_value_MSB for subr1, and subr4 supplies the other six bits.
            if (workingData < 2) {
                compressed_value_MSB = workingData;
                byte wb = subr4(compressed);
                subr1(wb);
            } else if (workingData >= 3) {
                // Pair 3: subr3 reads 16 raw bits as the new word.
                subr3(compressed);
            } else {
                // Pair 2: subr5 reads the selector bit and three data bits, subr4 the 6-bit delta,
                // and subr2 applies it.
                subr5(compressed);
                byte wb = subr4(compressed);
                subr2(wb);
            }
            // Each path ends by storing the word now held.
            storeDecompressedValue(compressed, uncompressed);
        }

        /// <summary>
        /// Reads four bits, from the current byte when at least two pairs remain, otherwise two
        /// from it and two from the next byte. If the first of the four is 0, the other three
        /// become the palette in bits 2..4 of the high byte; if 1, they become bits 5..7.
        /// </summary>
        public static void subr5(byte[] compressed) {
            byte new_val;
            if (xx >= 2) {
                new_val = (byte)(compressed_value_lsb >> 4);
                compressed_value_lsb <<= 4;
                xx -= 2;
                if (xx == 0) {
                    xx = 4;
                    compressed_offset++;
                    compressed_value_lsb = compressed [compressed_offset];
                }
            } else {
                byte inter1 = (byte)(compressed_value_lsb >> 6);
                compressed_value_MSB = (byte)(compressed_value_lsb << 5);
                compressed_offset++;
                byte inter2 = (byte)(compressed [compressed_offset] >> 6);
                compressed_value_lsb = (byte)(compressed [compressed_offset] << 2);
                xx = 3;
                new_val = (byte)((inter1 << 2) + inter2);
            }
            byte store = (byte)((new_val & 0xf) << 2);
            // store below 32 means the selector bit was 0; value 0101 gives store 0x14, and with
            // high byte 0x30 the result is 0x20 | 0x14 = 0x34, palette 5 with bit 13 kept.
            if (store < 32) {
                compressed_value_MSB = store;
                store = decompressed_value_MSB;
                store &= 0xE3;
                store |= compressed_value_MSB;
                decompressed_value_MSB = store;
            } else {
                // Selector 1: value 1vha shifted left by 5 within a byte drops the selector and
                // puts v, h, a at bits 7, 6, 5, while 0x1F keeps the palette and high tile bits.
                store <<= 3;
                compressed_value_MSB = store;
                store = decompressed_value_MSB;
                store &= 0x1F;
                store |= compressed_value_MSB;
                decompressed_value_MSB = store;
            }
        }

        /// <summary>
        /// Returns the next six bits. With three or more pairs left they come from the current
        /// byte; with two, four come from it and two from the next byte, leaving xx at 3; with one,
        /// two come from it and four from the next, leaving xx at 2.
        /// </summary>
        public static byte subr4(byte[] compressed) {
            byte working_value = compressed_value_lsb;
            if (xx < 3) {
                working_value >>= 2;
                working_value &= 0x3c;
                if (xx != 2)
                    working_value &= 0x30;
                compressed_offset++;
                byte store_2 = (byte)(compressed [compressed_offset] >> 6);
                compressed_value_lsb = (byte)(compressed [compressed_offset] << 2);
                if (xx != 2) {
                    byte store_3 = (byte)(compressed [compressed_offset] >> 4 & 3);
                    compressed_value_lsb <<= 2;
                    xx = 2;
                    return (byte)(working_value | (store_2 << 2) | store_3);
                } else {
                    store_2 &= 3;
                    xx = 3;
                    store_2 |= working_value;
                    return store_2;
                }
            } else {
                // The two leftover bits rotate to the top for the next read; the lower bits filled
                // by the rotation are not read before the byte is replaced.
                compressed_value_lsb = (byte)((compressed_value_lsb >> 3) + (compressed_value_lsb << 6));
                xx -= 3;
                if (xx <= 0) {
                    xx = 4;
                    compressed_offset++;
                    compressed_value_lsb = compressed [compressed_offset];
                }
                return (byte)(working_value >> 2);
            }
        }

        /// <summary>
        /// Assembles a 16-bit word from the 2*xx bits left in the current byte, all of the next
        /// byte and the top bits of the byte after, which then becomes the current byte with xx
        /// unchanged. With xx = 2, four bits come from here, eight from the next byte and four from
        /// the one after.
        /// </summary>
        public static void subr3(byte[] compressed) {
            byte working_data = compressed_value_lsb;
            compressed_offset++;
            compressed_value_lsb = compressed [compressed_offset + 1];
            compressed_value_MSB = compressed [compressed_offset];
            compressed_offset += 1;
            decompressed_value_lsb = compressed_value_MSB;
            decompressed_value_MSB = working_data;
            byte store_250C = 0;
            switch (xx) {
            case 3:
                decompressed_value_MSB = (byte)((working_data & 0xFC) | (decompressed_value_lsb >> 6));
                decompressed_value_lsb <<= 2;
                store_250C = (byte)(compressed_value_lsb >> 6);
                compressed_value_lsb <<= 2;
                decompressed_value_lsb |= store_250C;
                break;
            case 2:
                decompressed_value_MSB = (byte)((working_data & 0xF0) | (decompressed_value_lsb >> 4));
                decompressed_value_lsb <<= 4;
                store_250C = (byte)(compressed_value_lsb >> 4);
                compressed_value_lsb <<= 4;
                decompressed_value_lsb |= store_250C;
                break;
            case 1:
                decompressed_value_MSB = (byte)((working_data & 0xC0) | (decompressed_value_lsb >> 2));
                decompressed_value_lsb <<= 6;
                store_250C = (byte)(compressed_value_lsb >> 2);
                compressed_value_lsb <<= 6;
                decompressed_value_lsb |= store_250C;
                break;
            // Other xx values leave the word as it was.
            default:
                return;
            }
        }

        /// <summary>
        /// Applies the 7-bit delta: a sign of 0 adds the six bits with a carry into the high byte,
        /// a sign of 1 subtracts 64 minus the six bits with a borrow. Pair 01 followed by 0x3E is
        /// -2: (0x3E ^ 0x3F) + 1 = 2 is subtracted.
        /// </summary>
        public static void subr1(byte wb) {
            int add_val = wb;
            int check_bit = compressed_value_MSB % 2;
		    compressed_value_MSB >>= 1;
            if (check_bit == 0) {
                add_val += decompressed_value_lsb;
                decompressed_value_lsb = (byte)add_val;
                if (add_val >= 256)
                    decompressed_value_MSB++;
            } else {
                add_val ^= 0x3f;
                add_val++;
                compressed_value_MSB = (byte)add_val; 
                if (decompressed_value_lsb < compressed_value_MSB)
                    decompressed_value_MSB--;
                decompressed_value_lsb -= compressed_value_MSB;
            }
        }

        /// <summary>
        /// Applies a 6-bit signed delta the same way, with 0x20 as the sign bit; 0x21 subtracts
        /// (0x21 ^ 0x3F) + 1 = 31.
        /// </summary>
        public static void subr2(byte wb) {
            int add_val = wb; 
            if (add_val >= 32) /*sign bit check 0x20*/ {
                add_val ^= 0x3F;
                add_val++;
                compressed_value_MSB = (byte)add_val;
                if (decompressed_value_lsb < compressed_value_MSB)
                    decompressed_value_MSB--;
                decompressed_value_lsb -= compressed_value_MSB;
            } else {
                add_val += decompressed_value_lsb;
                decompressed_value_lsb = (byte)add_val;
                if (add_val >= 256) 
                    decompressed_value_MSB++;
            }
        }

    }
}
