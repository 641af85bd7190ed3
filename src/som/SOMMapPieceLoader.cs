/*
 * Reads a table of 16-bit pointers to compressed map pieces, decodes each piece into a width ×
 * height grid of tile bytes, and reads the collision tables stored after it. LoadMaps fills the
 * shared allmaps array, taking a piece from the project file when one is stored there and
 * otherwise from the ROM through DecodeMap. Pieces flagged as modified go back into the project
 * with SaveMapPiecesToProject, or are recompressed by one of the Encode methods and written into
 * ROM space by SaveMaps. The BinaryWriter overload of SaveMaps also rewrites the pointer table and
 * writes a small routine that selects a bank byte by piece number. Every loop over pieces starts
 * at index 3, so entries 0–2 of the piece arrays stay unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ralrator.map;
using Ralrator.ProjectFiles;

namespace Ralrator.som
{
    class SOMMapPieceLoader
    {
        private static Boolean DEBUG_mapinfo = false;
        /// <summary>
        /// Indexed by piece number and allocated by LoadMaps, so the save methods need LoadMaps to
        /// have run first. Indices 0–2 are never assigned and stay null.
        /// </summary>
        public MapPiece[] allmaps;
        /// <summary>
        /// Grows by 2 for each pointer read and by 1 for each command byte DecodeMap reads. It is
        /// never reset, so it keeps adding up across calls.
        /// </summary>
        public int totalsize = 0;

        public SOMMapPieceLoader()
        {

        }


        //saves maps to a project file.
        public void SaveMapPiecesToProject(ProjectFile project)
        {
            // Starts at 3 to match LoadMaps. Only pieces flagged as modified are added, and
            // LoadMaps sets that flag on every piece it took from the project, so those pieces are
            // written back on each save.
            for (int i=3; i<GlobalOffsetsAndStuff.numMaps; i++)
            {
                if (allmaps[i].modified == true)
                {
                    project.addFile(new MapPieceContainedFile(allmaps[i]));
                }
            }
        }

        /// <summary>
        /// One row per collision table with collisionTableSize bytes each, filled in ROM order at
        /// the end of LoadMaps.
        /// </summary>
        public byte[,] collisiontable = new byte[GlobalOffsetsAndStuff.numCollisionTables, GlobalOffsetsAndStuff.collisionTableSize];
        public void LoadMaps(ProjectFile project)
        {
            RomContainedFile rom = project.getRom();
            allmaps = new MapPiece[GlobalOffsetsAndStuff.numMaps];

            // Reads numMaps little-endian 16-bit values starting at mapsStart into rommapoffsets,
            // including entries 0–2, which the next loop uses as limits instead of as pointers.
            rom.Seek((int)GlobalOffsetsAndStuff.mapsStart);
            for (int i = 0; i < GlobalOffsetsAndStuff.numMaps; i++)
            {
                rommapoffsets[i] = rom.ReadUInt16();
                totalsize += 2;
            }

            // Converts each 16-bit pointer into a full file offset by adding one of four base
            // constants. The base is chosen by comparing i - 1 with table entries 0, 1 and 2.
            // Example: with entries 100, 200 and 300, piece 50 (49 ≤ 100) gets 0xD0200, piece 150
            // gets 0xE0200, piece 250 gets 0xF0200 and piece 400 (399 > 300) gets 0xC0200.
            for (int i = 3; i < GlobalOffsetsAndStuff.numMaps; i++)
            {

                if (i - 1 <= rommapoffsets[0])
                {
                    mapoffsets[i] = (uint)rommapoffsets[i] + 0xD0200;
                }
                else if (i - 1 > rommapoffsets[0] && i - 1 <= rommapoffsets[1])
                {
                    mapoffsets[i] = (uint)rommapoffsets[i] + 0xE0200;
                }
                else if (i - 1 > rommapoffsets[1] && i - 1 <= rommapoffsets[2])
                {
                    mapoffsets[i] = (uint)rommapoffsets[i] + 0xF0200;
                }
                else if (i - 1 > rommapoffsets[2])
                {
                    mapoffsets[i] = (uint)rommapoffsets[i] + 0xC0200;
                }
            }

            // Each slot receives the encoded byte count of its piece through DecodeMap's out
            // parameter. Slots for pieces taken from the project or made as placeholders stay 0.
            int[] datasize = new int[GlobalOffsetsAndStuff.numMaps];
            LoggingServer.logDebug("LOADING MAP PIECES.", "map");
            for (int i = 3; i < GlobalOffsetsAndStuff.numMaps; i++)
            {
                {
                    if (i != 0xa4)
                        DEBUG_mapinfo = false;

                    // A piece stored in the project takes priority over the ROM copy. If the
                    // stored file is missing or its decodeMap returns null, the code falls back to
                    // the ROM below.
                    MapPieceContainedFile m = project.getFileById<MapPieceContainedFile>(typeof(MapPieceContainedFile), i);
                    Boolean gottenFromProjectFile = false;
                    if (m != null)
                    {
                        MapPiece n = m.decodeMap();
                        if (n != null)
                        {
                            // Marks project pieces as modified so that both SaveMapPiecesToProject
                            // and SaveMaps treat them as edited and re-encode them. mapNum is not
                            // set on this path.
                            n.modified = true;
                            allmaps[i] = n;
                            gottenFromProjectFile = true;
                        }
                    }

                    if (gottenFromProjectFile == false)
                    {
                        // Only pieces below 886 and pieces 898–904 are decoded from the ROM. Every
                        // other index gets an empty 0×0 placeholder.
                        if (i < 886 || (i >= 898 && i < 905))
                        {
                            allmaps[i] = DecodeMap(mapoffsets[i], out datasize[i]);
                        }
                        else
                        {
                            // The placeholder has an empty origData, so while it stays unmodified
                            // the encoders return zero bytes for it, but SaveMaps still writes a
                            // pointer entry for it.
                            allmaps[i] = new MapPiece();
                            allmaps[i].origData = new List<byte>();
                            allmaps[i].height = 0;
                            allmaps[i].width = 0;
                            allmaps[i].data = new byte[1];
                        }
                        allmaps[i].mapNum = i;

                        DEBUG_mapinfo = false;
                    }
                }
            }

            // Reads the collision tables from Form1.currentRom, row by row, into
            // collisiontable[table, byte].
            Form1.currentRom.Seek(GlobalOffsetsAndStuff.collisionTablesStart);
            int j = 0;
            for (j = 0; j < GlobalOffsetsAndStuff.numCollisionTables; j++)
            {
                for (int k = 0; k < GlobalOffsetsAndStuff.collisionTableSize; k++)
                {
                    collisiontable[j, k] = Form1.currentRom.ReadByte();
                }
            }
        }



        /// <summary>
        /// Raw 16-bit values as read from the pointer table. Entries 0–2 are the limits that choose
        /// the base offset in LoadMaps.
        /// </summary>
        public ushort[] rommapoffsets = new ushort[GlobalOffsetsAndStuff.numMaps];
        /// <summary>
        /// Full file offsets passed to DecodeMap. Entries 0–2 stay 0.
        /// </summary>
        public uint[] mapoffsets = new uint[GlobalOffsetsAndStuff.numMaps];


        /// <summary>
        /// A rectangular block of tiles captured by an 0xFE/0xFF command. It is pasted at every
        /// position that an 0xF8–0xFD command records, once the whole piece has been decoded.
        /// </summary>
        class MapStackInfo
        {
            public MapStackInfo(int w, int h)
            {
                this.stackWidth = w;
                this.stackHeight = h;
                data = new byte[w * h];
            }

            public int stackWidth;
            public int stackHeight;
            public byte[] data;
            public List<int> positions = new List<int>();
        }
        /// <summary>
        /// Decodes one piece starting at romoffset in Form1.currentRom. It reads a two-byte size
        /// header and then command bytes until the write cursor j covers width × height tiles. Each
        /// command byte, and each argument byte some commands take, is also appended to origData,
        /// so an unmodified piece can be written back byte for byte. Stack blocks are captured
        /// during the pass and pasted at their recorded positions only after it ends. mapsize
        /// receives the number of bytes read, which always equals origData.Count.
        /// </summary>
        public MapPiece DecodeMap(uint romoffset, out int mapsize)
        {
            MapPiece data = new MapPiece();


            int j = 0;

            List<MapStackInfo> stackInfo = new List<MapStackInfo>();

            int curmapsize = 0;

            int[] stackCache = new int[16];

            LoggingServer.logDebug("LOADING MAP.  STARTS AT: " + romoffset.ToString("X"), "map");

            Form1.currentRom.Seek((Int32)romoffset);


            // The two header bytes hold the width and then the height in stored form. They are
            // kept in origData as they were read.
            byte tmp = Form1.currentRom.ReadByte();
            data.origData.Add(tmp);
            data.width = tmp;
            tmp = Form1.currentRom.ReadByte();
            data.origData.Add(tmp);
            data.height = tmp;
            curmapsize += 2;

            // A stored value s becomes s / 2 + 1, so 30 gives 16. An odd value such as 31 also
            // gives 16, so the low bit does not survive a re-encode, because the encoders write
            // (size - 1) * 2.
            data.width = data.width / 2 + 1;
            data.height = data.height  / 2 + 1;

            LoggingServer.logDebug("WIDTH = "+data.width+" HEIGHT = "+data.height, "map");


            data.data = new byte[data.width * data.height];
            data.modified = false;

            // j is the next tile to write. Multi-tile commands can move j past the end of the
            // grid, so their writes check the array length and the loop still ends.
            while (j < data.width * data.height)
            {
                byte curbyte = Form1.currentRom.ReadByte();
                data.origData.Add(curbyte);
                curmapsize++;
                totalsize++;
                byte tmpbyte;

                LoggingServer.logDebug("X = " + (j % data.width) + " Y = " + (j / data.width), "map");
                // Bytes 0x00–0xBF are literal tiles, handled by the default case. Every byte from
                // 0xC0 to 0xFF is a command.
                switch (curbyte)
                {
                    // 0xC0–0xC7 repeat the tile 1 position back, (low 3 bits + 1) times. The
                    // source index j - (1 + i) moves back as j moves forward, so every copy reads
                    // the same tile. Example: 0xC2 writes the previous tile 3 more times.
                    case 0xc0:
                    case 0xc1:
                    case 0xc2:
                    case 0xc3:
                    case 0xc4:
                    case 0xc5:
                    case 0xc6:
                    case 0xc7:
                        for (int i = 0; i < curbyte - 0xc0 + 1; i++)
                        {
                            if (j < data.data.Length && j - (1 + i) >= 0)
                                data.data[j] = data.data[j - (1 + i)];
                            j++;
                        }
                        LoggingServer.logDebug("<" + curbyte + "> REPEATING PREVIOUS [" + data.data[j - (1 + (curbyte - 0xc0 + 1))] + "] " + (curbyte - 0xc0 + 1) + " times.", "map");
                        break;
                    // Same as 0xC0–0xC7, but it repeats the tile 2 back, 1–8 times. For example,
                    // 0xCA repeats data[j - 2] three times.
                    case 0xc8:
                    case 0xc9:
                    case 0xca:
                    case 0xcb:
                    case 0xcc:
                    case 0xcd:
                    case 0xce:
                    case 0xcf:
                        for (int i = 0; i < curbyte - 0xc8 + 1; i++)
                        {
                            if (j < data.data.Length && j - (2 + i) >= 0)
                                data.data[j] = data.data[j - (2 + i)];
                            j++;
                        }
                        LoggingServer.logDebug("<" + curbyte + "> REPEATING 2ND PREVIOUS [" + data.data[j - (2 + (curbyte - 0xc8 + 1))] + "] " + (curbyte - 0xc8 + 1) + " times.", "map");
                        break;
                    // Repeats the tile 3 back, 1–8 times.
                    case 0xd0:
                    case 0xd1:
                    case 0xd2:
                    case 0xd3:
                    case 0xd4:
                    case 0xd5:
                    case 0xd6:
                    case 0xd7:
                        for (int i = 0; i < curbyte - 0xd0 + 1; i++)
                        {
                            if (j < data.data.Length && j - (3 + i) >= 0)
                                data.data[j] = data.data[j - (3 + i)];
                            j++;
                        }
                        LoggingServer.logDebug("<" + curbyte + "> REPEATING 3RD PREVIOUS [" + data.data[j - (3 + (curbyte - 0xd0 + 1))] + "] " + (curbyte - 0xd0 + 1) + " times.", "map");
                        break;
                    // Repeats the tile 4 back, 1–8 times.
                    case 0xd8:
                    case 0xd9:
                    case 0xda:
                    case 0xdb:
                    case 0xdc:
                    case 0xdd:
                    case 0xde:
                    case 0xdf:
                        for (int i = 0; i < curbyte - 0xd8 + 1; i++)
                        {
                            if (j < data.data.Length && j - (4 + i) >= 0)
                                data.data[j] = data.data[j - (4 + i)];
                            j++;
                        }
                        LoggingServer.logDebug("<" + curbyte + "> REPEATING 4TH PREVIOUS [" + data.data[j - (4 + (curbyte - 0xd8 + 1))] + "] " + (curbyte - 0xd8 + 1) + " times.", "map");
                        break;
                    // Takes one argument byte. Below 0x80 it copies arg + 1 tiles from one row
                    // above. Otherwise it copies (arg & 0x7F) + 1 tiles from two rows above, so
                    // 0xE0 0x85 copies 6 tiles from two rows up.
                    case 0xe0:
                        tmpbyte = Form1.currentRom.ReadByte();
                        data.origData.Add(tmpbyte);
                        curmapsize++;
                        if (tmpbyte < 0x80)
                        {
                            LoggingServer.logDebug("<" + curbyte + "> COPYING " + tmpbyte + " TILES FROM 1 ABOVE", "map");
                            for (int i = 0; i <= tmpbyte; i++)
                            {
                                if (j < data.data.Length && j - (data.width * 1) >= 0)
                                    data.data[j] = data.data[j - (data.width * 1)];
                                j++;
                            }
                        }
                        else
                        {
                            tmpbyte %= 0x80;
                            LoggingServer.logDebug("<" + curbyte + "> COPYING " + tmpbyte + " TILES FROM 2 ABOVE", "map");
                            for (int i = 0; i <= tmpbyte; i++)
                            {
                                if (j < data.data.Length && j - (data.width * 2) >= 0)
                                    data.data[j] = data.data[j - (data.width * 2)];
                                j++;
                            }
                        }
                        break;
                    // Short form of the row-above copy: 0xE1–0xE7 copy 2–8 tiles from directly
                    // above, for example 0xE3 copies 4.
                    case 0xe1:
                    case 0xe2:
                    case 0xe3:
                    case 0xe4:
                    case 0xe5:
                    case 0xe6:
                    case 0xe7:
                        for (int i = 0; i < curbyte - 0xe0 + 1; i++)
                        {
                            if (j < data.data.Length && j - (data.width * 1) >= 0)
                                data.data[j] = data.data[j - (data.width * 1)];

                            j++;
                        }
                        LoggingServer.logDebug("<" + curbyte + "> COPYING ABOVE " + (curbyte - 0xe0 + 1) + " times.", "map");
                        break;
                    // 0xE8–0xEF take an argument byte and repeat a short pattern built from the
                    // tiles just before j.
                    case 0xe8:
                    case 0xe9:
                    case 0xea:
                    case 0xeb:
                    case 0xec:
                    case 0xed:
                    case 0xee:
                    case 0xef:
                        {
                            byte hold = Form1.currentRom.ReadByte();
                            data.origData.Add(hold);
                            LoggingServer.logDebug("<" + curbyte + "> COPYING TILE " + (2 * (curbyte - 0xe8)) + " TILES BACK " + hold + " TIMES.", "map");
                            curmapsize++;
                            // Takes a snapshot of the 16 tiles before j, nearest first, so the
                            // pattern comes from the tiles as they were before this command began
                            // writing. Positions before the start of the grid read as 0.
                            for (int k = 0; k < 16; k++)
                            {
                                if (j - k - 1 >= 0)
                                {
                                    stackCache[k] = data.data[j - k - 1];
                                }
                                else
                                {
                                    stackCache[k] = 0;
                                }
                            }

                            // Writes (hold % 128) + 1 tiles. 0xE8 with hold below 0x80 simply
                            // repeats the previous tile.
                            for (int i = 0; i <= hold % 128; i++)
                            {
                                if (curbyte == 0xe8 && hold < 0x80)
                                {
                                    if (j < data.data.Length)
                                        data.data[j] = (byte)stackCache[0];
                                }
                                else
                                {
                                    // mul + 1 is the pattern length, and arridx counts down from
                                    // mul to 0, which replays the mul + 1 preceding tiles oldest
                                    // first. Example: 0xEA 0x85 gives mul = 2·2 + 1 = 5, six
                                    // tiles, and arridx 5,4,3,2,1,0, copying data[j0-6] through
                                    // data[j0-1].
                                    int mul = 2 * (curbyte - 0xe8) + (hold / 0x80);
                                    int arridx = mul - (i % (mul + 1));
                                    if (j < data.data.Length)
                                        data.data[j] = (byte)stackCache[arridx];
                                }

                                j++;
                            }
                        }
                        break;
                    // 0xF0 takes an argument: the low 7 bits + 1 is the count, and bit 7 chooses a
                    // descending rather than ascending run.
                    case 0xf0:
                        {
                            byte hold = Form1.currentRom.ReadByte();
                            data.origData.Add(hold);
                            LoggingServer.logDebug("<" + curbyte + "> ITERATING " + hold + " TIMES.", "map");
                            curmapsize++;
                            tmpbyte = hold;
                            bool plus = true;
                            if (tmpbyte >= 0x80)
                            {
                                tmpbyte -= 0x80;
                                plus = false;
                            }
                            for (int i = 0; i <= tmpbyte; i++)
                            {
                                if (plus)
                                {
                                    if (j < data.data.Length && j - (1 + i) >= 0)
                                        data.data[j] = (byte)((data.data[j - 1 - i] + i + 1) % 256);
                                }
                                else
                                {
                                    if (j < data.data.Length && j - (1 + i) >= 0)
                                        data.data[j] = (byte)((data.data[j - 1 - i] - i - 1) % 256);
                                }
                                j++;
                            }
                        }
                        break;
                    // Short ascending run with no argument: 0xF1–0xF7 write previous + 1 up to
                    // previous + n, where n is 2–8.
                    case 0xf1:
                    case 0xf2:
                    case 0xf3:
                    case 0xf4:
                    case 0xf5:
                    case 0xf6:
                    case 0xf7:
                        for (int i = 0; i < curbyte - 0xf0 + 1; i++)
                        {
                            if (j < data.data.Length && j - (1 + i) >= 0)
                                data.data[j] = (byte)(data.data[j - (1 + i)] + i + 1);
                            j++;
                        }

                        LoggingServer.logDebug("<" + curbyte + "> ITERATING " + (curbyte - 0xf0 + 1) + " TIMES.", "map");

                        break;
                    case 0xf8:
                    case 0xf9:
                    case 0xfa:
                    case 0xfb:
                    case 0xfc:
                    case 0xfd:
                        {
                            // The low bits select a stack by the order of its 0xFE/0xFF
                            // definition. The current j is recorded and skipped over for a later
                            // paste. If no stack has that index, the byte is consumed and j does
                            // not move.
                            int stackIndex = (curbyte - 0xf8);
                            if (stackIndex < stackInfo.Count)
                            {
                                stackInfo[stackIndex].positions.Add(j);
                                j++;
                                LoggingServer.logDebug("<" + curbyte + "> UNRESET", "map");
                            }
                        }
                        break;
                    // 0xFE/0xFF define a stack from tiles already decoded at the start of the
                    // grid. data[0] holds the dimensions, and the block's tiles follow it row by
                    // row.
                    case 0xfe:
                    case 0xff:
                        //Setting up a stack.
                        byte dimensions = data.data[0];
                        // Low nibble + 1 is the width and high nibble + 1 is the height, so
                        // data[0] = 0x21 gives a 2-wide, 3-high block copied from data[1..6].
                        int stackWidth = (dimensions & 0xF) + 1;
                        int stackHeight = ((dimensions & 0xf0) >> 4) + 1;
                        MapStackInfo s = new MapStackInfo(stackWidth, stackHeight);
                        LoggingServer.logDebug("<" + curbyte + "> RESET: width=" + stackWidth + " height=" + stackHeight, "map");

                        int x = 0, y = 0;
                        while (y < stackHeight)
                        {
                            if (x + y * stackWidth + 1 < data.data.Length)
                                s.data[y * stackWidth + x] = data.data[x + y * stackWidth + 1];
                            x++;
                            if (x >= stackWidth)
                            {
                                x = 0;
                                y++;
                            }
                        }
                        // Moves j back by the block size + 1 (clamped at 0), so the tiles that
                        // described the stack are overwritten by the commands that follow. In the
                        // 2×3 example, j goes from 7 back to 0.
                        j = j - (stackWidth * stackHeight + 1);
                        if (j < 0)
                            j = 0;
                        stackInfo.Add(s);

                        break;
                    // Literal tile. The loop condition keeps j in range here.
                    default:
                        //put the byte
                        LoggingServer.logDebug("<" + curbyte + "> SINGLE TILE.", "map");
                        data.data[j] = curbyte;
                        j++;
                        break;

                }
            }


            // Pastes each stack with its top-left corner at every recorded position, stepping rows
            // by the map width. This happens after all commands, so pasted tiles overwrite command
            // output, later stacks win where blocks overlap, and commands that read those cells
            // during decoding saw the values held before the paste.
            foreach (MapStackInfo s in stackInfo)
            {
                foreach (int position in s.positions)
                {
                    for (int y = 0; y < s.stackHeight; y++)
                    {
                        for (int x = 0; x < s.stackWidth; x++)
                        {
                            if (position + x + y * data.width < data.data.Length)
                                data.data[position + x + y * data.width] = s.data[y * s.stackWidth + x];
                        }
                    }
                }
            }

            // Counts the header, command and argument bytes, the same bytes that were added to
            // origData.
            mapsize = curmapsize;
            return data;
        }

        /// <summary>
        /// Rewrites every piece from index 3 into two fixed file ranges, updates the pointer table,
        /// and writes a bank-selection routine. The ROM is left untouched unless at least one piece
        /// is modified.
        /// </summary>
        public void SaveMaps(BinaryWriter romFile)
        {

            // The two fixed file ranges that getNextWriteOffset places pieces into. The first
            // range's startInclusive is where placement begins.
            List<ContiguousDataBlock> blocks = new List<ContiguousDataBlock>();
            blocks.Add(new ContiguousDataBlock(790016, 819168));
            blocks.Add(new ContiguousDataBlock(854532, 1048318));
            bool haveModifiedMaps = false;
            for (int i = 3; i<allmaps.Length; i++)
                if (allmaps[i].modified == true)
                {
                    haveModifiedMaps = true;
                    break;
                }

            Dictionary<int, uint> mapsWhichCrossedBankBoundaries = new Dictionary<int,uint>();

            if (haveModifiedMaps == true)
            {
                uint nextWriteOffset = (uint)blocks[0].startInclusive;
                uint prevWriteOffset = 0;

                // Once any piece is modified, all pieces are written again in index order, because
                // moving one piece shifts every piece after it.
                for (int i = 3; i < allmaps.Length; i++)
                {
                    byte[] actualMapData;
                    if (allmaps[i].modified == true)
                    {
                        actualMapData = EncodeMapExperimental(allmaps[i]);
                    }
                    else
                    {
                        // Unmodified pieces keep their exact original bytes, including any stack
                        // commands, which the encoders never produce.
                        actualMapData = allmaps[i].origData.ToArray();
                    }

                    nextWriteOffset = RomExpansionController.getInstance().getNextWriteOffset(blocks, nextWriteOffset, actualMapData.Length);
                    // The bank is (offset - 512) >> 16. prevWriteOffset starts at 0, and as a uint
                    // 0 - 512 is 0xFFFFFE00, which shifts to 0xFFFF, so the first piece is always
                    // recorded. The key is i - 2, so piece 3 is key 1.
                    if (((nextWriteOffset - 512) >> 16) != ((prevWriteOffset - 512) >> 16))
                        mapsWhichCrossedBankBoundaries.Add(i - 2, ((nextWriteOffset - 512) >> 16));

                    romFile.BaseStream.Seek(nextWriteOffset, SeekOrigin.Begin);
                    romFile.Write(actualMapData);
                    romFile.BaseStream.Seek(GlobalOffsetsAndStuff.mapsStart + i * 2, SeekOrigin.Begin);
                    // The pointer keeps only the low 16 bits of offset - 512, so the recorded bank
                    // supplies the rest.
                    romFile.Write((UInt16)((nextWriteOffset - 512)));

                    prevWriteOffset = nextWriteOffset;
                    nextWriteOffset = nextWriteOffset + (uint)actualMapData.Length;
                }

                /****************** map bank change handling *********************/

                int theOffset = RomExpansionController.getInstance().requestSpace(11 * mapsWhichCrossedBankBoundaries.Count);
                // hold is the file position of the space returned by requestSpace. theOffset turns
                // it into the 24-bit value written after 0x22. The 11 bytes per entry cover the
                // 8-byte compare blocks and the 3-byte tail.
                int hold = theOffset;
                theOffset -= 512;
                theOffset += 0xC00000;

                // Writes byte 0x22 and theOffset as three little-endian bytes at 0xCE79. The
                // writer then sits at 0xCE7D, and the next loop fills 0xCE7D–0xCE90 (20 bytes)
                // with 0xEA.
                romFile.BaseStream.Seek(0xCE79, SeekOrigin.Begin);
                romFile.Write((byte)(0x22));
                romFile.Write((byte)(theOffset));
                romFile.Write((byte)(theOffset >> 8));
                romFile.Write((byte)(theOffset >> 16));
                for (int i = 0xCE7D; i <= 0xCE90; i++)
                {
                    romFile.Write((byte)0xea);
                }

                LoggingServer.logDebug("Dropping new code at " + hold.ToString("X"), "map");
                romFile.BaseStream.Seek(hold, SeekOrigin.Begin);

                // Emits one block per recorded bank change, from the highest key down. Each block
                // compares with the key and branches past its load and return when the value is
                // lower, so the first key not above the value selects its bank. Example: {1:0x0C,
                // 200:0x0D, 500:0x0E} emits cmp 500/ldx 0xCE, cmp 200/ldx 0xCD, and then an
                // unconditional ldx 0xCC.
                while (mapsWhichCrossedBankBoundaries.Count > 1)
                {
                    // Keys are at least 1 because i starts at 3, so starting max at 0 always finds
                    // a key.
                    int max = 0;
                    foreach (int i in mapsWhichCrossedBankBoundaries.Keys)
                    {
                        if (i > max)
                        {
                            max = i;
                        }
                    }
                    uint bank = mapsWhichCrossedBankBoundaries[max];
                    mapsWhichCrossedBankBoundaries.Remove(max);
                    romFile.Write((byte)(0xC9)); // cmp imm.
                    romFile.Write((byte)(max & 255));
                    romFile.Write((byte)((max >> 8) & 255));

                    romFile.Write((byte)(0x90)); // bcc (branch if cmp less than)
                    // A branch distance of 3 skips exactly the two-byte ldx and the one-byte rtl
                    // that follow.
                    romFile.Write((byte)(0x03));

                    romFile.Write((byte)0xA2); // ldx imm.
                    romFile.Write((byte)(bank + 0xC0));
                    romFile.Write((byte)0x6B); // rtl.

                }

                // This ensures safety:  at least one bank.  
                {
                    // After the loop only the smallest key remains, which is the first piece's
                    // bank, and it becomes the default. keptBank stays 0 only if the dictionary is
                    // empty.
                    uint keptBank = 0;
                    foreach (int i in mapsWhichCrossedBankBoundaries.Keys)
                    {
                        keptBank = mapsWhichCrossedBankBoundaries[i];
                    }

                    romFile.Write((byte)0xA2); // ldx imm.
                    romFile.Write((byte)(keptBank + 0xC0));
                    romFile.Write((byte)0x6B); // rtl.
                }

                /****************** end map chaneg handling *************************/
            }
        }

        /// <summary>
        /// Writes pieces 3–888 to Form1.RomWrite: the data is packed from 0x300A04 onward and each
        /// pointer is stored relative to 0x300200, so the first piece's pointer is 0x300A04 -
        /// 0x300200 = 0x804.
        /// </summary>
        public void SaveMaps()
        {
            int history = 0x300A04;
            for (int i = 3; i < 889; i++)
            {
                Form1.RomWrite.BaseStream.Seek(0x300200 + i * 2, SeekOrigin.Begin);
                // The short cast keeps the low 16 bits of the relative offset.
                Form1.RomWrite.Write((short)(history - 0x300200));
                byte[] tmp_data = EncodeMapExperimental(allmaps[i]);
                Form1.RomWrite.BaseStream.Seek(history, SeekOrigin.Begin);
                Form1.RomWrite.Write(tmp_data);
                history += tmp_data.Length;
            }
        }

        /// <summary>
        /// Unmodified pieces return their original bytes. Otherwise the first tile is written as a
        /// literal, and each later tile becomes either a literal or an 0xE8–0xEF command with a
        /// run-length argument.
        /// </summary>
        public static byte[] EncodeMapOld(MapPiece m)
        {
            /****************
             * Encodes the map data into SOM format map data.
             */
            int i = 0;
            if (m.modified == false)
                return m.origData.ToArray();
            List<byte> nums = new List<byte>();

            // Inverts the decoder's s / 2 + 1, so width 16 is stored as 30.
            nums.Add((byte)((m.width-1)*2));
            nums.Add((byte)((m.height-1)*2));

            int composit = m.height * m.width;

            while (i < (m.height * m.width))
            {
                if (i == 0)
                {
                    nums.Add(m.data[i]);
                    i++;
                }
                else
                {
                    byte curbyte = m.data[i - 1];
                    int tempcount = i;
                    int indexOfGain = 0;
                    int indexOfGainGain = 0;
                    // For each distance q + 1 from 1 to 15, counts how many tiles from i each equal
                    // the tile q + 1 before them, that is repeat the q + 1 tiles before i, up to
                    // 127, and keeps the distance with the longest run. Ties go to the smaller
                    // distance.
                    for (int q = 0; q < 15; q++)
                    {
                        tempcount = i;
                        int tempgain = 0;
                        if (i >= (q + 1))
                        {
                            while (tempcount < composit)
                            {
                                if (m.data[tempcount] == m.data[tempcount - (q + 1)])
                                {
                                    tempgain++;
                                    tempcount++;
                                }
                                else
                                    break;
                                if (tempgain == 127)
                                    break;
                            }
                            if (tempgain > indexOfGainGain)
                            {
                                indexOfGain = q;
                                indexOfGainGain = tempgain;
                            }
                        }
                    }

                    // Length of an ascending-by-one run after data[i - 1]. It is used only to
                    // reject the back-reference below.
                    tempcount = i;
                    int tempGain2 = 0;
                    while (tempcount < composit)
                    {
                        if (m.data[tempcount] == curbyte + tempGain2 + 1)
                            tempGain2++;
                        else
                            break;
                        if (tempGain2 == 255)
                            break;

                        tempcount++;
                    }

                    // Length of the run matching one row above, replaced by the two-rows-above run
                    // when that is longer. It is also used only to reject the back-reference.
                    tempcount = i;
                    int tempGain3 = 0;
                    while (tempcount < composit)
                    {
                        if (tempcount >= m.width)
                            if (m.data[tempcount] == m.data[tempcount - m.width])
                                tempGain3++;
                            else
                                break;
                        else
                            break;

                        if (tempGain3 == 127)
                            break;

                        tempcount++;
                    }
                    tempcount = i;

                    int tempGain4 = 0;
                    while (tempcount < composit)
                    {
                        if (tempcount >= m.width * 2)
                            if (m.data[tempcount] == m.data[tempcount - m.width * 2])
                                tempGain4++;
                            else
                                break;
                        else
                            break;

                        if (tempGain4 == 127)
                            break;

                        tempcount++;
                    }
                    if (tempGain4 > tempGain3)
                        tempGain3 = tempGain4;

                    // A back-reference is emitted only when its run is longer than 8 and at least
                    // as long as the other two runs.
                    bool modded = (indexOfGainGain > 8 && indexOfGainGain >= tempGain2 && indexOfGainGain >= tempGain3);

                    if (modded)
                    {
                        // The distance goes into the command's low bits (q / 2) and into bit 7 of
                        // the argument (q odd). The run length - 1 is the argument, so q = 3
                        // with 10 tiles gives 0xE9 0x89.
                        byte toInsert = (byte)(0xe8 + (indexOfGain) / 2);
                        byte tempMult = (byte)(indexOfGainGain - 1);
                        if (indexOfGain % 2 == 1)
                            tempMult += 0x80;
                        nums.Add(toInsert);
                        nums.Add(tempMult);
                        i += indexOfGainGain;
                    }
                    else
                    {
                        nums.Add(m.data[i]);
                        i++;
                    }
                }
            }
            return nums.ToArray();
        }

        /// <summary>
        /// Single-pass greedy encoder. At each position it tries an ascending run, a repeating
        /// pattern, a row-above copy, a two-rows-above copy and a repeat of one earlier tile, keeps
        /// the longest, and emits a literal when none covers at least 2 tiles. Later candidates
        /// replace earlier ones only with a strictly longer run, so ties keep the earlier
        /// candidate.
        /// </summary>
        public static byte[] EncodeMap(MapPiece m)
        {
            int i = 0;
            if (m.modified == false)
                return m.origData.ToArray();
            List<byte> nums = new List<byte>();

            nums.Add((byte)((m.width - 1) * 2));
            nums.Add((byte)((m.height - 1) * 2));

            int height = m.height;
            int width = m.width;

            while (i < (m.height * m.width))
            {
                int cmd = 0, arg = -1;
                int gain = 0;

                //i number of tiles from i are sequential incrementals.  
                //  the potential problem with this is that the incremental
                //  and the general increment will be confused in the actual command.
                //  so just don't do it for those.
                int runningTotal = 0;
                // Counts the tiles from i on, at most 128, that continue an ascending-by-one
                // sequence after data[i - 1], the tile the decoder counts up from.
                while (i > 0 && (i + runningTotal) < (width * height) && runningTotal < 128 && m.data[i + runningTotal] == m.data[i - 1] + runningTotal + 1)
                    runningTotal++;

                if (runningTotal > 1 && runningTotal > gain)
                {
                    // Runs longer than 8 use 0xF0 with argument run - 1. Shorter ones use 0xEF +
                    // run, so a run of 5 gives 0xF4.
                    if (runningTotal > 8)
                    {
                        cmd = 0xf0;
                        arg = runningTotal - 1;
                        gain = runningTotal;
                    }
                    else
                    {
                        cmd = 0xef + runningTotal;
                        gain = runningTotal;
                        arg = -1;
                    }
                }
                // Tries patterns of length 1–16, taken from the tiles before i oldest first, as
                // the decoder replays them, and cycled over the tiles from i on, with at most 128
                // tiles.
                for (int this_nybble = 0x0; this_nybble <= 0xF; this_nybble++)
                {
                    if (i >= (this_nybble + 1))
                    {
                        byte[] stackers = new byte[this_nybble + 1];
                        for (int e = 0; e < this_nybble + 1; e++)
                            stackers[e] = m.data[i - (this_nybble + 1) + e];

                        int tempgain = 0;
                        while ((i + tempgain) < (m.width * m.height) &&
                            m.data[i + tempgain] == stackers[tempgain % (this_nybble + 1)] &&
                            tempgain < 128)
                        {
                            tempgain++;
                        }
                        if (tempgain > 1 && tempgain > gain && tempgain <= 128)
                        {
                            cmd = 0xe8 + ((this_nybble) / 2);
                            // The command's low bits hold nybble / 2 and bit 7 of the argument
                            // holds nybble's low bit. The remaining bits hold gain - 1, so nybble
                            // 3 with 10 tiles gives 0xE9 0x89.
                            arg = (this_nybble % 2) * 0x80 + (tempgain - 1);
                            gain = tempgain;
                        }
                    }
                }


                // Row-above copy: runs of 9–128 use 0xE0 with argument gain - 1, and runs of 2–8
                // use the short form 0xDF + gain, which is 0xE1–0xE7.
                if (i >= m.width)
                {
                    int tempcount = i;
                    while ((tempcount) < (m.width * m.height) &&
                        m.data[tempcount - m.width] == m.data[tempcount] &&
                        (tempcount - i) < 128)
                        tempcount++;

                    int tempGain3 = tempcount - i;

                    if (tempGain3 > 1 && tempGain3 > gain && tempGain3 <= 128)
                    {
                        if (tempGain3 > 8)
                        {
                            cmd = 0xe0;
                            arg = tempGain3 - 1;
                            gain = tempGain3;
                        }
                        else
                        {
                            cmd = 0xdf + tempGain3;
                            arg = -1;
                            gain = tempGain3;
                        }
                    }
                }

                // The two-rows-above copy exists only in the 0xE0 form with bit 7 set, so it is
                // taken only for runs of 9–127.
                if (i >= m.width * 2)
                {
                    int tempcount = i;
                    while ((tempcount) < (m.width * m.height) &&
                        m.data[tempcount - m.width * 2] == m.data[tempcount] &&
                        (tempcount - i) < 127)
                        tempcount++;

                    int tempGain3 = tempcount - i;

                    if (tempGain3 > 1 &&
                        tempGain3 > gain &&
                        tempGain3 < 128 && tempGain3 > 8)
                    {
                        cmd = 0xe0;
                        arg = 0x80 + tempGain3 - 1;
                        gain = tempGain3;
                    }
                }

                // Repeats the single tile 1–4 back. The count is uncapped, but only runs of 2–8
                // fit a one-byte command, 0xBF + nybble·8 + gain. For example, nybble 2 with 4
                // tiles gives 0xD3.
                for (int this_nybble = 0x0; this_nybble <= 0x3; this_nybble++)
                {
                    if (i >= (this_nybble + 1))
                    {
                        int tempgain = 0;
                        while ((i + tempgain) < m.data.Length &&
                            m.data[i + tempgain] == m.data[i - (this_nybble + 1)])
                        {
                            tempgain++;
                        }
                        if (tempgain > 1 && tempgain <= 8 && tempgain > gain)
                        {
                            cmd = 0xbf + this_nybble * 8 + tempgain;
                            arg = -1;
                            gain = tempgain;
                        }
                    }
                }

                // cmd stays 0 when no candidate covered more than one tile, and the tile is then
                // written as a literal.
                if (cmd == 0)
                {
                    nums.Add(m.data[i]);
                    i++;
                }
                else
                {
                    LoggingServer.logDebug("Compressing; cmd = " + cmd.ToString("X") + "[" + gain + " tiles.]", "map");
                    nums.Add((byte)cmd);
                    if (arg != -1)
                    {
                        nums.Add((byte)arg);
                    }
                    i += gain;
                }
            }
            return nums.ToArray();
        }

        /// <summary>
        /// One chosen encoding: the command bytes to emit and the number of tiles they cover.
        /// </summary>
        public class CompressionInfo
        {
            public byte[] cmd;
            public int numSourceBytes;

            public CompressionInfo(byte[] cmd, int numSourceBytes)
            {
                this.cmd = cmd;
                this.numSourceBytes = numSourceBytes;
            }

        }

        //this method doesn't find the best solution, but it doesn't loop forever, 
        //and that's mostly what I'm striving for, at the moment.
        public static byte[] EncodeMapExperimental(MapPiece m)
        {
            // Global greedy encoder. Each round scans every position not yet covered, picks the
            // single longest run among the same families EncodeMap uses apart from the ascending
            // run, and marks its tiles as covered. Rounds stop when no run longer than 1 remains,
            // and the tiles still uncovered become literals. This always ends, because each round
            // either covers at least 2 tiles or finishes.
            int i = 0;
            // Maps a starting tile index to the command chosen there. Each tile is covered by
            // exactly one entry.
            Dictionary<int, CompressionInfo> selections = new Dictionary<int,CompressionInfo>();

            // True for tiles already covered by a chosen command. Runs stop at covered tiles, so
            // two commands never cover the same tile.
            bool[] dontChangeMe = new bool[m.width*m.height];
            for (int x = 0; x < dontChangeMe.Length; x++)
                dontChangeMe[x] = false;

            if (m.modified == false)
                return m.origData.ToArray();

            LoggingServer.logDebug("starting.", "map");
            List<byte> nums = new List<byte>();

            nums.Add((byte)((m.width - 1) * 2));
            nums.Add((byte)((m.height - 1) * 2));

            int height = m.height;
            int width = m.width;

            Boolean foundMaximum = false;
            // Each round starts from gain 0. Only a strictly longer run replaces the current
            // winner, so ties go to the lowest index and then to the earliest candidate family.
            while (!foundMaximum)
            {
                LoggingServer.logDebug("hi!", "map");
                int cmdOfWinner = 0, argOfWinner = -1;
                int gain = 0;
                int indexOfWinner = 0;
                for (i = 0; i < (m.height * m.width); i++)
                {
                    if (!dontChangeMe[i])
                    {
                        //command where it is copying a tile from 1, 2, 3, 4
                        for (int this_nybble = 0x0; this_nybble <= 0xF; this_nybble++)
                        {
                            if (i >= (this_nybble + 1))
                            {
                                byte[] stackers = new byte[this_nybble + 1];
                                for (int e = 0; e < this_nybble + 1; e++)
                                    stackers[e] = m.data[i - (this_nybble + 1) + e];

                                int tempgain = 0;
                                // Source tiles before i may already be covered. That is allowed,
                                // since the decoder will have rebuilt them by the time it reaches
                                // i.
                                while ((i + tempgain) < (m.width * m.height) &&
                                    m.data[i + tempgain] == stackers[tempgain % (this_nybble + 1)] &&
                                    tempgain < 128 && !dontChangeMe[i + tempgain])
                                {
                                    tempgain++;
                                }
                                if (tempgain > 1 && tempgain > gain && tempgain <= 128)
                                {
                                    cmdOfWinner = 0xe8 + ((this_nybble) / 2);
                                    argOfWinner = (this_nybble % 2) * 0x80 + (tempgain - 1);
                                    gain = tempgain;
                                    indexOfWinner = i;
                                }
                            }
                        }

                        // command where it is copying from 1 above
                        if (i >= m.width)
                        {
                            int tempcount = i;
                            while ((tempcount) < (m.width * m.height) &&
                                m.data[tempcount - m.width] == m.data[tempcount] &&
                                (tempcount - i) < 128 &&
                                !dontChangeMe[tempcount])
                                tempcount++;

                            int tempGain3 = tempcount - i;

                            if (tempGain3 > 1 && tempGain3 > gain && tempGain3 <= 128)
                            {
                                if (tempGain3 > 8)
                                {
                                    cmdOfWinner = 0xe0;
                                    argOfWinner = tempGain3 - 1;
                                    gain = tempGain3;
                                    indexOfWinner = i;
                                }
                                else
                                {
                                    cmdOfWinner = 0xdf + tempGain3;
                                    argOfWinner = -1;
                                    gain = tempGain3;
                                    indexOfWinner = i;
                                }
                            }
                        }

                        //command where it is copying from 2 above
                        if (i >= m.width * 2)
                        {
                            int tempcount = i;
                            while ((tempcount) < (m.width * m.height) &&
                                m.data[tempcount - m.width * 2] == m.data[tempcount] &&
                                (tempcount - i) < 127 &&
                                !dontChangeMe[tempcount])
                                tempcount++;

                            int tempGain3 = tempcount - i;

                            if (tempGain3 > 1 &&
                                tempGain3 > gain &&
                                tempGain3 < 128 && tempGain3 > 8)
                            {
                                cmdOfWinner = 0xe0;
                                argOfWinner = 0x80 + tempGain3 - 1;
                                gain = tempGain3;
                                indexOfWinner = i;
                            }
                        }



                        //command where it is repeating a certain tile.
                        for (int this_nybble = 0x0; this_nybble <= 0x3; this_nybble++)
                        {
                            if (i >= (this_nybble + 1))
                            {
                                int tempgain = 0;
                                while ((i + tempgain) < m.data.Length &&
                                    m.data[i + tempgain] == m.data[i - (this_nybble + 1)] &&
                                    !dontChangeMe[i + tempgain])
                                {
                                    tempgain++;
                                }
                                if (tempgain > 1 && tempgain <= 8 && tempgain > gain)
                                {
                                    cmdOfWinner = 0xbf + this_nybble * 8 + tempgain;
                                    argOfWinner = -1;
                                    gain = tempgain;
                                    indexOfWinner = i;
                                }
                            }
                        }
                    }
                }

                // No run of 2 or more remains, so every uncovered tile becomes a one-byte literal.
                if (gain <= 1)
                {
                    foundMaximum = true;
                    for (int x = 0; x < dontChangeMe.Length; x++)
                    {
                        if (!dontChangeMe[x])
                            selections.Add(x, new CompressionInfo(new byte[] { m.data[x] }, 1));
                    }
                }
                else
                {
                    LoggingServer.logDebug("lgst amt = " + gain + " cmd = " + cmdOfWinner + " arg = " + argOfWinner + " index= " + indexOfWinner, "map");
                    // Marks the winning run's tiles as covered so that later rounds cannot overlap
                    // it.
                    for (int x = indexOfWinner; x < indexOfWinner + gain; x++)
                    {
                        dontChangeMe[x] = true;
                    }
                    byte[] bi;
                    if (argOfWinner == -1)
                        bi = new byte[] { (byte)cmdOfWinner };
                    else
                        bi = new byte[] { (byte)cmdOfWinner, (byte)argOfWinner };

                    selections.Add(indexOfWinner, new CompressionInfo(bi, gain));
                    Boolean allCovered = true;

                    // When the winner covered the last free tiles, the loop ends without another
                    // full scan.
                    for (int x = 0; x < dontChangeMe.Length; x++)
                    {
                        if (!dontChangeMe[x])
                        {
                            allCovered = false;
                            break;
                        }
                    }
                    foundMaximum = allCovered;
                        
                    LoggingServer.logDebug("lalala", "map");
                    
                }

            }

            // Emits the selections in tile order, because every command reads tiles before its own
            // position, and the decoder has already filled those tiles.
            for (i = 0; i < m.height * m.width; i++)
            {
                if (selections.ContainsKey(i))
                {
                    byte[] cmd = selections[i].cmd;
                    for (int c = 0; c < cmd.Length; c++)
                    {
                        nums.Add(cmd[c]);
                    }
                }
            }
            
            return nums.ToArray();
        }
    }
}
