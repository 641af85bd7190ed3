/*
 * Loads every full map into allmaps, saves changed maps to the project, and draws map layers into
 * a pixel buffer. LoadFullMaps reads three ROM pointer tables. It then takes each map from a
 * decoded project map file, or else from its compositemapN.properties settings, or else from the
 * ROM bytes between consecutive pointers. SaveMapsToProject writes modified maps back under the
 * same property keys. DrawBG, DrawFG1 and DrawFG2 fill the visible part of buffer from hscroll,
 * vscroll, the view size and the shown map's tilesets and palettes. DrawLayersNew chooses which
 * layers renderMapLayer draws and in what order.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections;
using System.Drawing.Drawing2D;
using Ralrator.tile;
using Ralrator.ProjectFiles;
using Ralrator.map;
using Ralrator.fullmap;

namespace Ralrator
{
    public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl
    {
        /// <summary>
        /// doorEditor.allDoors and tileManager must be loaded before this runs, because maps read
        /// from ROM use door targets and 16x16 tiles for collision. Each map slot takes its data
        /// from one source, and mapAlreadyLoaded records that a source was found.
        /// </summary>
        public void LoadFullMaps(ProjectFile project)
        {
            // Each of the three tables holds one 16-bit entry per map, and 0x80200 is added to
            // every entry before it is used with Seek.
            Form1.currentRom.Seek(GlobalOffsetsAndStuff.fullMapTriggerDefinitionsStart);

            int[] doorDefinitionsPointers = new int[GlobalOffsetsAndStuff.numFullMaps];

            for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps; i++)
            {
                doorDefinitionsPointers[i] = Form1.currentRom.ReadUInt16() + 0x80200;
            }

            Form1.currentRom.Seek(GlobalOffsetsAndStuff.fullMapPiecePlacementStart);

            int[] piecePlacementPointers = new int[GlobalOffsetsAndStuff.numFullMaps];

            for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps; i++)
            {
                piecePlacementPointers[i] = Form1.currentRom.ReadUInt16() + 0x80200;
            }

            Form1.currentRom.Seek(GlobalOffsetsAndStuff.fullMapObjectsStart);

            int[] objectDefinitionsPointers = new int[GlobalOffsetsAndStuff.numFullMaps];

            for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps; i++)
            {
                objectDefinitionsPointers[i] = Form1.currentRom.ReadUInt16() + 0x80200;
            }

            // Stops one map short of numFullMaps, because the ROM path takes a map's length as the
            // next pointer minus its own and so needs entry i + 1.
            for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps-1; i++)
            {
                Ralrator.ProjectFiles.FullMapContainedFile fullMapFile = project.getFileById<Ralrator.ProjectFiles.FullMapContainedFile>(typeof(Ralrator.ProjectFiles.FullMapContainedFile), i);
                bool mapAlreadyLoaded = false;
                if (fullMapFile != null)
                {
                    // A map file that decodes to null falls through to the properties file, and
                    // then to the ROM.
                    Map tempMap = fullMapFile.decodeMap();
                    if (tempMap != null)
                    {
                        LoggingServer.logDebug("Found map " + i,"map");
                        allmaps[i] = tempMap;
                        mapAlreadyLoaded = true;
                        // Marked modified so SaveMapsToProject writes it again; maps read from ROM
                        // stay unmodified and are not saved.
                        tempMap.modified = true;
                    }
                }
                if (!mapAlreadyLoaded)
                {
                    // Values are read with Parse, so text that is not a number in the target
                    // type's range throws.
                    if (project.hasProjectSettings("compositemap" + i + ".properties"))
                    {
                        Map propertiesMap = new Map();
                        mapAlreadyLoaded = true;
                        Ralrator.ProjectFiles.ProjectSettingsContainedFile mapFile = project.getProjectSettings("compositemap" + i + ".properties");
                        // Keys are numbered from 0 up to the count, as SavePiecePlacements writes
                        // them, for example bgPiece0.x and bgPiece1.x.
                        int numBgPieces = int.Parse(mapFile.getProperty("numBgPieces"));
                        for (int j = 0; j < numBgPieces; j++)
                        {
                            PiecePlacement tempPlacement = new PiecePlacement();
                            tempPlacement.piecenum = ushort.Parse(mapFile.getProperty("bgPiece" + j + ".pieceNum"));
                            tempPlacement.x = byte.Parse(mapFile.getProperty("bgPiece" + j + ".x"));
                            tempPlacement.y = byte.Parse(mapFile.getProperty("bgPiece" + j + ".y"));
                            tempPlacement.visibilityFlag = byte.Parse(mapFile.getProperty("bgPiece" + j + ".visFlag"));
                            tempPlacement.visMinimum = byte.Parse(mapFile.getProperty("bgPiece" + j + ".visMin"));
                            tempPlacement.visMaximum = byte.Parse(mapFile.getProperty("bgPiece" + j + ".visMax"));
                            propertiesMap.bgpieces.Add(tempPlacement);
                        }
                        int numFgPieces = int.Parse(mapFile.getProperty("numFgPieces"));
                        for (int j = 0; j < numFgPieces; j++)
                        {
                            PiecePlacement tempPlacement = new PiecePlacement();
                            tempPlacement.piecenum = ushort.Parse(mapFile.getProperty("fgPiece" + j + ".pieceNum"));
                            tempPlacement.x = byte.Parse(mapFile.getProperty("fgPiece" + j + ".x"));
                            tempPlacement.y = byte.Parse(mapFile.getProperty("fgPiece" + j + ".y"));
                            tempPlacement.visibilityFlag = byte.Parse(mapFile.getProperty("fgPiece" + j + ".visFlag"));
                            tempPlacement.visMinimum = byte.Parse(mapFile.getProperty("fgPiece" + j + ".visMin"));
                            tempPlacement.visMaximum = byte.Parse(mapFile.getProperty("fgPiece" + j + ".visMax"));
                            propertiesMap.fgpieces.Add(tempPlacement);
                        }
                        int numObjects = int.Parse(mapFile.getProperty("numObjects"));
                        for (int j = 0; j < numObjects; j++)
                        {
                            ObjectPlacement tempObject = new ObjectPlacement();
                            tempObject.direction = DirectionEnum.getByValue(byte.Parse(mapFile.getProperty("object"+j+".direction")));
                            tempObject.mobile = mapFile.getProperty("object" + j + ".mobile") == "yes";
                            tempObject.x = byte.Parse(mapFile.getProperty("object" + j + ".x"));
                            tempObject.y = byte.Parse(mapFile.getProperty("object" + j + ".y"));
                            tempObject.ev = short.Parse(mapFile.getProperty("object" + j + ".event"));
                            tempObject.graphicSet = short.Parse(mapFile.getProperty("object" + j + ".graphicsSet"));
                            // The kind comes from the graphics set alone: 0x85 gives an NPC and
                            // 0x10 gives a monster.
                            if (tempObject.graphicSet >= 0x80) { tempObject.objectType = ObjectTypeEnum.NPC; }
                            else { tempObject.objectType = ObjectTypeEnum.MONSTER; }
                            tempObject.visibilityFlag = byte.Parse(mapFile.getProperty("object" + j + ".visFlag"));
                            tempObject.visMinimum = byte.Parse(mapFile.getProperty("object" + j + ".visMin"));
                            tempObject.visMaximum = byte.Parse(mapFile.getProperty("object" + j + ".visMax"));
                            tempObject.originalData = Ralrator.ProjectFiles.ProjectSettingsContainedFile.decodeByteArray(mapFile.getProperty("object" + j + ".originalData"));
                            propertiesMap.objects.Add(tempObject);
                        }
                        int numTriggers = int.Parse(mapFile.getProperty("numTriggers"));
                        for (int j = 0; j < numTriggers; j++)
                        {
                            Trigger tempTrigger = new Trigger();
                            tempTrigger.sourcex = int.Parse(mapFile.getProperty("trigger" + j + ".x"));
                            tempTrigger.sourcey = int.Parse(mapFile.getProperty("trigger" + j + ".y"));
                            tempTrigger.data = ushort.Parse(mapFile.getProperty("trigger" + j + ".data"));
                            propertiesMap.triggers.Add(tempTrigger);
                        }
                        // A walkOnEvent trigger is made in both cases. With an event it is placed
                        // at 0x80, 0x80 and given the stored data; without one it is placed at 0,
                        // 0 with data 0.
                        bool hasWalkonEvent = propertiesMap.hasWalkonEvent = mapFile.getProperty("hasWalkonEvent") == "yes";
                        if (hasWalkonEvent)
                        {
                            propertiesMap.walkOnEvent = new Trigger();
                            propertiesMap.walkOnEvent.data = ushort.Parse(mapFile.getProperty("walkOnEvent.data"));
                            propertiesMap.walkOnEvent.sourcex = 0x80;
                            propertiesMap.walkOnEvent.sourcey = 0x80;
                        }
                        else
                        {
                            propertiesMap.walkOnEvent = new Trigger();
                            propertiesMap.walkOnEvent.data = 0;
                            propertiesMap.walkOnEvent.sourcex = 0x00;
                            propertiesMap.walkOnEvent.sourcey = 0x00;
                        }
                        // Two layouts are read. A file with hasSpecialEvent gets one event from
                        // specialEvent.data and type 1 for yes or 0 for no; the event is added in
                        // both cases. A file with specialEventTileType, which SaveMapsToProject
                        // writes, gets that many events from specialEvent0.data,
                        // specialEvent1.data and so on. With neither key the type is 0 and the
                        // list stays empty.
                        byte specialEventTileType = 0;
                        if (mapFile.containsKey("hasSpecialEvent"))
                        {
                            specialEventTileType = (mapFile.getProperty("hasSpecialEvent") == "yes") ? (byte)1 : (byte)0;
                            Trigger specialEvent = new Trigger();
                            specialEvent.data = ushort.Parse(mapFile.getProperty("specialEvent.data"));
                            specialEvent.sourcex = 0x80;
                            specialEvent.sourcey = 0x80;
                            propertiesMap.specialEvents.Add(specialEvent);
                        }
                        else if (mapFile.containsKey("specialEventTileType"))
                        {
                            specialEventTileType = byte.Parse(mapFile.getProperty("specialEventTileType"));
                            for (int j = 0; j < specialEventTileType; j++)
                            {
                                Trigger specialEvent = new Trigger();
                                specialEvent.data = ushort.Parse(mapFile.getProperty("specialEvent" + j + ".data"));
                                specialEvent.sourcex = 0x80;
                                specialEvent.sourcey = 0x80;
                                propertiesMap.specialEvents.Add(specialEvent);
                            }
                        }
                        propertiesMap.specialEventType = SpecialEventTileNumberEnum.getFromRomValue(specialEventTileType);
                        propertiesMap.hostile = mapFile.getProperty("hostile") == "yes";
                        propertiesMap.npcpal = int.Parse(mapFile.getProperty("npcpal"));
                        propertiesMap.tileset8 = int.Parse(mapFile.getProperty("tileset8"));
                        propertiesMap.tileset16 = int.Parse(mapFile.getProperty("tileset16"));
                        propertiesMap.paletteSet = int.Parse(mapFile.getProperty("paletteSet"));
                        propertiesMap.layer1offset = int.Parse(mapFile.getProperty("layer1offset"));
                        propertiesMap.layer2offset = int.Parse(mapFile.getProperty("layer2offset"));
                        propertiesMap.displaySettingsIndex = byte.Parse(mapFile.getProperty("displaySettingsIndex"));
                        propertiesMap.flammieAvailable = mapFile.getProperty("flammie") == "yes";
                        propertiesMap.magicRopeAvailable = mapFile.getProperty("magicrope") == "yes";
                        propertiesMap.useLayer2Collision = mapFile.getProperty("layer2collision") == "yes";
                        propertiesMap.mapNum = i;
                        // Only the first 8 bytes are copied, so the stored data needs at least 8;
                        // any further bytes are ignored.
                        byte[] headerTempData = Ralrator.ProjectFiles.ProjectSettingsContainedFile.decodeByteArray(mapFile.getProperty("headerData"));
                        for (int j = 0; j < 8; j++) { propertiesMap.headerData[j] = headerTempData[j]; }
                        allmaps[i] = propertiesMap;
                        propertiesMap.modified = true;
                    }
                }
                if (!mapAlreadyLoaded)
                {
                    allmaps[i] = new Map();

                    // Check if the door returns to a map that ignores layer 2 monster collision
                    // if so, apply the data to this map.
                    for (int j = 0; j < doorEditor.allDoors.Count; j++)
                    {
                        int returnMap = doorEditor.allDoors[j].targetMap;
                        if (i == returnMap)
                        {
                            allmaps[i].useLayer2Collision = doorEditor.allDoors[j].ignoreCollision;
                            // Only the first door that targets this map sets the value.
                            break;
                        }
                    }

                    // A map's data runs from its pointer to the next map's: pointers 0x81000 and
                    // 0x81040 give 0x40 bytes.
                    int dataLength = piecePlacementPointers[i + 1] - piecePlacementPointers[i];
                    Form1.currentRom.Seek(piecePlacementPointers[i]);
                    byte[] pieceData = Form1.currentRom.ReadBytes(dataLength);
                    // Pieces must be parsed before the collision scan below, which walks the
                    // placements.
                    ParsePieceData(allmaps[i],pieceData);


                    dataLength = objectDefinitionsPointers[i + 1] - objectDefinitionsPointers[i];
                    Form1.currentRom.Seek(objectDefinitionsPointers[i]);
                    byte[] objectData = Form1.currentRom.ReadBytes(dataLength);
                    ParseObjectData(allmaps[i], objectData);
                    
                    dataLength = doorDefinitionsPointers[i + 1] - doorDefinitionsPointers[i];
                    Form1.currentRom.Seek(doorDefinitionsPointers[i]);
                    byte[] doorData = Form1.currentRom.ReadBytes(dataLength);
                    ParseDoorData(allmaps[i], doorData);

                    // Generate a list of all tiles flagged as doors
                    ArrayList collisionPieces = allmaps[i].bgpieces; if (allmaps[i].useLayer2Collision) { collisionPieces = allmaps[i].fgpieces; }
                    // The shared 128 by 128 buffer is indexed [x, y] and is zeroed, so values left
                    // by the previous map do not become doors here.
                    for (int j = 0; j < 128; j++) { for (int k = 0; k < 128; k++) { collisionSearchBuffer[k, j] = 0; } }
                    // Collision comes from the background pieces, or from the foreground pieces
                    // when useLayer2Collision is set. Each cell a piece covers gets its tile's
                    // collision type, and later pieces overwrite earlier ones where they overlap.
                    // For example, a piece at x=10, y=4 that is 3 wide fills x 10 to 12, and cell
                    // (11, 4) reads mp.data[0 * 3 + 1].
                    for (int j = 0; j < collisionPieces.Count; j++)
                    {
                        PiecePlacement placement = (PiecePlacement)collisionPieces[j];
                        int sourceMap = placement.piecenum;
                        MapPiece mp = MapEditorControl.allmaps[sourceMap + 2];
                        for (int k = placement.y; k < placement.y + mp.height; k++)
                        {
                            for (int m = placement.x; m < placement.x + mp.width; m++)
                            {
                                int tileset16Num = allmaps[i].tileset16;
                                Tileset16 tileset16 = tileManager.getTileset16(tileset16Num);
                                // When layer 2 collision is used, the tile number is looked up
                                // 0xC0 entries further into the 16x16 tileset.
                                int adj = 0; if (allmaps[i].useLayer2Collision) { adj = 0xC0; }
                                Tile16 tileType = tileset16.getTile(adj + mp.data[(k - placement.y) * mp.width + (m - placement.x)]);
                                collisionSearchBuffer[m, k] = tileType.getCollisionType().getSomType();
                            }
                        }
                    }
                    // Every cell with collision type 22 gets its own visible trigger at that cell,
                    // whose data is the lower bound of SOMEDIT_RETURN_DOOR; neighbouring cells
                    // give separate triggers.
                    for (int k = 0; k < 128; k++)
                    {
                        for (int m = 0; m < 128; m++)
                        {
                            if (collisionSearchBuffer[m, k] == 22)
                            {
                                Trigger newDoor = new Trigger();
                                newDoor.data = (ushort)TriggerTypeEnum.SOMEDIT_RETURN_DOOR.lowerBoundValue;
                                newDoor.sourcex = m;
                                newDoor.sourcey = k;
                                newDoor.visible = true;
                                allmaps[i].triggers.Add(newDoor);
                            }
                        }
                    }
                    allmaps[i].mapNum = i;
                }
            }
            // The flag list is built only once every map is loaded. After the combo is refilled no
            // flag is selected, so setting the value to 0 makes its handler return at once.
            FillMapPieceFilterList();
            flagValueUpDown.Value = 0;
        }

        /// <summary>
        /// Only maps flagged modified are written, each to compositemapN.properties under the keys
        /// LoadFullMaps reads. mapFile.clear() first removes keys left from an earlier save, such
        /// as bgPiece5 after a map drops to five pieces.
        /// </summary>
        public void SaveMapsToProject(ProjectFile project)
        {
            for (int i = 0; i < allmaps.Length; i++)
            {
                if (allmaps[i].modified)
                {
                    Ralrator.ProjectFiles.ProjectSettingsContainedFile mapFile = project.getProjectSettings("compositemap" + i + ".properties");
                    mapFile.clear();
                    Map m = allmaps[i];
                    SavePiecePlacements(mapFile, "numBgPieces", "bgPiece", m.bgpieces);
                    SavePiecePlacements(mapFile, "numFgPieces", "fgPiece", m.fgpieces);
                    mapFile.setProperty("numObjects", m.objects.Count.ToString());
                    for (int j = 0; j < m.objects.Count; j++)
                    {
                        ObjectPlacement o = (ObjectPlacement)m.objects[j];
                        string key = "object" + j;
                        // The direction is stored as its number, which LoadFullMaps turns back
                        // with DirectionEnum.getByValue.
                        mapFile.setProperty(key + ".direction", o.direction.value.ToString());
                        mapFile.setProperty(key + ".mobile", o.mobile ? "yes" : "no");
                        mapFile.setProperty(key + ".x", o.x.ToString());
                        mapFile.setProperty(key + ".y", o.y.ToString());
                        mapFile.setProperty(key + ".event", o.ev.ToString());
                        mapFile.setProperty(key + ".graphicsSet", o.graphicSet.ToString());
                        mapFile.setProperty(key + ".visFlag", o.visibilityFlag.ToString());
                        mapFile.setProperty(key + ".visMin", o.visMinimum.ToString());
                        mapFile.setProperty(key + ".visMax", o.visMaximum.ToString());
                        mapFile.setProperty(key + ".originalData", ProjectSettingsContainedFile.encodeByteArray(o.originalData));
                    }
                    mapFile.setProperty("numTriggers", m.triggers.Count.ToString());
                    for (int j = 0; j < m.triggers.Count; j++)
                    {
                        Trigger t = (Trigger)m.triggers[j];
                        mapFile.setProperty("trigger" + j + ".x", t.sourcex.ToString());
                        mapFile.setProperty("trigger" + j + ".y", t.sourcey.ToString());
                        mapFile.setProperty("trigger" + j + ".data", t.data.ToString());
                    }
                    // walkOnEvent.data is written even when hasWalkonEvent is no; loading then
                    // ignores it and makes a trigger with data 0.
                    mapFile.setProperty("hasWalkonEvent", m.hasWalkonEvent ? "yes" : "no");
                    mapFile.setProperty("walkOnEvent.data", m.walkOnEvent.data.ToString());
                    // Only the specialEventTileType layout is written. Its RomValue is also the
                    // count of events written, so specialEvents must hold at least that many.
                    mapFile.setProperty("specialEventTileType", m.specialEventType.RomValue.ToString());
                    for (int j = 0; j < m.specialEventType.RomValue; j++)
                    {
                        mapFile.setProperty("specialEvent" + j + ".data", m.specialEvents[j].data.ToString());
                    }
                    mapFile.setProperty("hostile", m.hostile ? "yes" : "no");
                    mapFile.setProperty("npcpal", m.npcpal.ToString());
                    mapFile.setProperty("tileset8", m.tileset8.ToString());
                    mapFile.setProperty("tileset16", m.tileset16.ToString());
                    mapFile.setProperty("paletteSet", m.paletteSet.ToString());
                    mapFile.setProperty("layer1offset", m.layer1offset.ToString());
                    mapFile.setProperty("layer2offset", m.layer2offset.ToString());
                    mapFile.setProperty("displaySettingsIndex", m.displaySettingsIndex.ToString());
                    mapFile.setProperty("flammie", m.flammieAvailable ? "yes" : "no");
                    mapFile.setProperty("magicrope", m.magicRopeAvailable ? "yes" : "no");
                    mapFile.setProperty("layer2collision", m.useLayer2Collision ? "yes" : "no");
                    mapFile.setProperty("headerData", ProjectSettingsContainedFile.encodeByteArray(m.headerData));
                }
            }
        }

        /// <summary>
        /// Writes the count of pieces under countKey and each piece under key + its index, as
        /// LoadFullMaps reads them.
        /// </summary>
        private void SavePiecePlacements(ProjectSettingsContainedFile mapFile, string countKey, string key, ArrayList pieces)
        {
            mapFile.setProperty(countKey, pieces.Count.ToString());
            for (int j = 0; j < pieces.Count; j++)
            {
                PiecePlacement p = (PiecePlacement)pieces[j];
                mapFile.setProperty(key + j + ".pieceNum", p.piecenum.ToString());
                mapFile.setProperty(key + j + ".x", p.x.ToString());
                mapFile.setProperty(key + j + ".y", p.y.ToString());
                mapFile.setProperty(key + j + ".visFlag", p.visibilityFlag.ToString());
                mapFile.setProperty(key + j + ".visMin", p.visMinimum.ToString());
                mapFile.setProperty(key + j + ".visMax", p.visMaximum.ToString());
            }
        }

        /// <summary>
        /// Draws every visible background piece into buffer at 3 bytes per pixel, with one row of
        /// viewWidth pixels per line of the view. For each placement it walks every pixel of the
        /// view and skips those outside the piece, so later placements overwrite earlier ones.
        /// </summary>
        private void DrawBG()
        {
            int index = (int)mapNumberUpDown.Value;
            int viewWidth = pictureBox1Width;
            int viewHeight = pictureBox1Height;
            // Rounded down to a multiple of 4: 1003 becomes 1000, and a row of 3 bytes per pixel
            // is then 3000 bytes, also a multiple of 4. All three draw methods round the same way,
            // so they index the same rows.
            if (viewWidth % 4 != 0) { viewWidth -= (viewWidth % 4); }
            if (viewHeight % 4 != 0) { viewHeight -= (viewHeight % 4); }
            int startx = hscroll;
            int endx = hscroll + viewWidth;
            int starty = vscroll;
            int endy = vscroll + viewHeight;
            int tileset16Num = allmaps[index].tileset16;
            Tileset16 tileset16 = tileManager.getTileset16(tileset16Num);
            foreach (PiecePlacement placement in allmaps[index].bgpieces)
            {
                if (!placement.visible) { continue; }
                int sourceMap = placement.piecenum;
                // Pieces are taken from MapEditorControl.allmaps at the placement number + 2.
                MapPiece piece = MapEditorControl.allmaps[sourceMap + 2];
                int mx = placement.x * 16; int my = placement.y * 16;
                int mwidth = piece.width * 16; int mheight = piece.height * 16;
                for (int i = starty; i < endy; i++)
                {
                    int yy = i - starty; int x2 = yy * viewWidth;
                    // ytile is computed before the range check, so a row with a negative y2 is
                    // skipped before its negative remainder is used.
                    int y2 = i - my; int ytile = y2 % 16; int ytilxy = (y2 >> 4) * piece.width;
                    if (y2 < 0 || y2 >= mheight) { continue; }
                    for (int j = startx; j < endx; j++)
                    {
                        // For example, a placement at x=2, y=1 starts at pixel (32, 16). At scroll
                        // 0, view pixel (40, 20) gives xx=8 and y2=4, which is the piece's first
                        // 16x16 tile, with xi=8, yi=4 and quadrant 1, the top-right 8x8 tile. That
                        // tile is read at column 0 after xi -= 8 below.
                        int xx = j - mx; int xytile = ytilxy + (xx >> 4);
                        if (xx < 0 || xx >= mwidth || xytile < 0 || xytile >= piece.data.Length) { continue; }
                        // layer1offset is added to every background tile number before the 16x16
                        // tileset lookup; the foreground methods add layer2offset instead.
                        int xx2 = j - startx; int tilechoice = piece.data[xytile]; int tilechoice2 = tilechoice + allmaps[index].layer1offset;
                        int xi = xx % 16; int yi = ytile;
                        int quadrant = (xi >> 3) + (yi >> 3) * 2;
                        Tile16 tileFromPiece = tileset16.getTile(tilechoice2);
                        Tile8WithinTile16 tile8wt16 = tileFromPiece.getTile(quadrant);
                        Tileset8 tileset8 = tileManager.getTileset8(allmaps[index].tileset8);
                        Tile8 tileFromTile = tileset8.getTile(tile8wt16.getTileIndex());
                        SNESTile snestile = tile8wt16.getTile(tileManager, tileset8);
                        if (snestile != null)
                        {
                            if (xi >= 8) { xi -= 8; }
                            if (yi >= 8) { yi -= 8; }
                            // Flips mirror within the 8x8 tile, so column 0 is read as column 7.
                            if (tile8wt16.isHFlipped()) { xi = 7 - xi; }
                            if (tile8wt16.isVFlipped()) { yi = 7 - yi; }
                            SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, tile8wt16.getPalette());
                            int c = snestile.data[yi * 8 + xi];
                            int plus = 0;
                            // Colour 0 is taken from palette 7 of the map's palette set instead of
                            // from the tile's own palette.
                            if (c == 0) { palette = tileManager.getPalette(allmaps[index].paletteSet, 7); }
                            // For a tile with b1 set and 3 bits per pixel, the colour index moves
                            // 8 entries up, so colour 3 reads entry 11. This also applies to
                            // colour 0 after the switch to palette 7.
                            if (tileFromTile.b1)
                            {
                                if (tileFromTile.getBpp() == 3) { plus = 8; }
                            }
                            byte r = palette.data[c + plus, 0];
                            byte gr = palette.data[c + plus, 1];
                            byte b = palette.data[c + plus, 2];
                            
                            // Bytes are stored blue, green, red, in that order.
                            buffer[(x2 + xx2) * 3 + 0] = b;
                            buffer[(x2 + xx2) * 3 + 1] = gr;
                            buffer[(x2 + xx2) * 3 + 2] = r;
                        }
                        else
                        {
                            // Where the tile has no pixel data, palette 7 colour 0 is filled in
                            // only while drawBG2 is off; otherwise the pixel already in buffer
                            // stays.
                            if (!drawBG2)
                            {
                                SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, 7);
                                int c = 0;
                                byte r = palette.data[c, 0];
                                byte gr = palette.data[c, 1];
                                byte b = palette.data[c, 2];
                                buffer[(x2 + xx2) * 3 + 0] = b;
                                buffer[(x2 + xx2) * 3 + 1] = gr;
                                buffer[(x2 + xx2) * 3 + 2] = r;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pixel walk as DrawBG over the foreground pieces, but writes only the
        /// quadrants whose isDrawFgLayer is false. Tile numbers use layer2offset, and those at 384
        /// or above are skipped. With bgcolor, tiles without pixel data get palette 7 colour 0.
        /// </summary>
        private void DrawFG1(bool bgcolor)
        {
            int index = (int)mapNumberUpDown.Value;
            int viewWidth = pictureBox1Width;
            int viewHeight = pictureBox1Height;
            if (viewWidth % 4 != 0) { viewWidth -= (viewWidth % 4); }
            if (viewHeight % 4 != 0) { viewHeight -= (viewHeight % 4); }
            int startx = hscroll;
            int endx = hscroll + viewWidth;
            int starty = vscroll;
            int endy = vscroll + viewHeight;
            int tileset16Num = allmaps[index].tileset16;
            Tileset16 tileset16 = tileManager.getTileset16(tileset16Num);

            foreach (PiecePlacement placement in allmaps[index].fgpieces)
            {
                if (!placement.visible) { continue; }
                int sourceMap = placement.piecenum;
                MapPiece piece = MapEditorControl.allmaps[sourceMap + 2];
                int mx = placement.x * 16; int my = placement.y * 16;
                int mwidth = piece.width * 16; int mheight = piece.height * 16;
                for (int i = starty; i < endy; i++)
                {
                    int y2 = i - my;
                    int yy = i - starty; int x2 = yy * viewWidth;
                    int ytilxy = (y2 >> 4) * piece.width;
                    int ytile = y2 % 16;
                    if (y2 < 0 || y2 >= mheight) { continue; }
                    for (int j = startx; j < endx; j++)
                    {
                        int xx = j - mx; int xytile = ytilxy + (xx >> 4);
                        if (xx < 0 || xx >= mwidth || xytile < 0 || xytile >= piece.data.Length) { continue; }
                        int xx2 = j - startx; int tilechoice = piece.data[xytile];
                        int xi = xx % 16; int yi = ytile;
                        int quadrant = (xi >> 3) + (yi >> 3) * 2;
                        int tilechoice2 = tilechoice + allmaps[index].layer2offset;
                        if (tilechoice2 >= 384) { continue; }
                        Tile16 tileFromPiece = tileset16.getTile(tilechoice2);
                        Tile8WithinTile16 tile8wt16 = tileFromPiece.getTile(quadrant);
                        Tileset8 tileset8 = tileManager.getTileset8(allmaps[index].tileset8);
                        Tile8 tileFromTile = tileset8.getTile(tile8wt16.getTileIndex());
                        SNESTile snestile = tile8wt16.getTile(tileManager, tileset8);
                        if (snestile != null)
                        {
                            if (xi >= 8) { xi -= 8; }
                            if (yi >= 8) { yi -= 8; }
                            if (tile8wt16.isHFlipped()) { xi = 7 - xi; }
                            if (tile8wt16.isVFlipped()) { yi = 7 - yi; }
                            int c = snestile.data[yi * 8 + xi];
                            SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, tile8wt16.getPalette());
                            int plus = 0;
                            if (tileFromTile.b1)
                            {
                                if (tileFromTile.getBpp() == 3) { plus = 8; }
                            }
                            if (c == 0) { palette = tileManager.getPalette(allmaps[index].paletteSet, 7); }
                            byte r = palette.data[c + plus, 0];
                            byte g = palette.data[c + plus, 1];
                            byte b = palette.data[c + plus, 2];
                            if (!tile8wt16.isDrawFgLayer())
                            {
                                buffer[(x2 + xx2) * 3 + 0] = b;
                                buffer[(x2 + xx2) * 3 + 1] = g;
                                buffer[(x2 + xx2) * 3 + 2] = r;
                            }
                        }
                        else
                        {
                            if (bgcolor)
                            {
                                SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, 7);
                                int c = 0;
                                byte r = palette.data[c, 0];
                                byte gr = palette.data[c, 1];
                                byte b = palette.data[c, 2];
                                buffer[(x2 + xx2) * 3 + 0] = b;
                                buffer[(x2 + xx2) * 3 + 1] = gr;
                                buffer[(x2 + xx2) * 3 + 2] = r;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The counterpart of DrawFG1 over the same foreground pieces: it writes only the quadrants
        /// with isDrawFgLayer set. Running both methods writes each foreground quadrant once.
        /// </summary>
        private void DrawFG2(bool bgcolor)
        {
            int index = (int)mapNumberUpDown.Value;
            int viewWidth = pictureBox1Width;
            int viewHeight = pictureBox1Height;
            if (viewWidth % 4 != 0) { viewWidth -= (viewWidth % 4); }
            if (viewHeight % 4 != 0) { viewHeight -= (viewHeight % 4); }
            int startx = hscroll;
            int endx = hscroll + viewWidth;
            int starty = vscroll;
            int endy = vscroll + viewHeight;
            int tileset16Num = allmaps[index].tileset16;
            Tileset16 tileset16 = tileManager.getTileset16(tileset16Num);

            foreach (PiecePlacement placement in allmaps[index].fgpieces)
            {
                if (!placement.visible) { continue; }
                int sourceMap = placement.piecenum;
                MapPiece piece = MapEditorControl.allmaps[sourceMap + 2];
                int mx = placement.x * 16; int my = placement.y * 16;
                int mwidth = piece.width * 16; int mheight = piece.height * 16;
                for (int i = starty; i < endy; i++)
                {
                    int y2 = i - my;
                    int yy = i - starty; int x2 = yy * viewWidth;
                    int ytilxy = (y2 >> 4) * piece.width;
                    int ytile = y2 % 16;
                    // The row part of the quadrant number, 0 or 2, depends only on the row, so it
                    // is found once per line; for example, ytile 9 gives 2.
                    int ytilq = ((ytile >> 3)) * 2;
                    if (y2 < 0 || y2 >= mheight) { continue; }
                    for (int j = startx; j < endx; j++)
                    {
                        int xx = j - mx; int xytile = ytilxy + (xx >> 4);
                        if (xx < 0 || xx >= mwidth || xytile < 0 || xytile >= piece.data.Length) { continue; }
                        int xx2 = j - startx; int tilechoice = piece.data[xytile];
                        int xi = xx % 16; int yi = ytile;
                        int quadrant = ((xi >> 3)) + ytilq;
                        int tilechoice2 = tilechoice + allmaps[index].layer2offset;
                        if (tilechoice2 >= 384) { continue; }
                        Tile16 tileFromPiece = tileset16.getTile(tilechoice2);
                        Tile8WithinTile16 tile8wt16 = tileFromPiece.getTile(quadrant);
                        Tileset8 tileset8 = tileManager.getTileset8(allmaps[index].tileset8);
                        Tile8 tileFromTile = tileset8.getTile(tile8wt16.getTileIndex());
                        SNESTile snestile = tile8wt16.getTile(tileManager, tileset8);
                        if (snestile != null)
                        {
                            if (xi >= 8) { xi -= 8; }
                            if (yi >= 8) { yi -= 8; }
                            if (tile8wt16.isHFlipped()) { xi = 7 - xi; }
                            if (tile8wt16.isVFlipped()) { yi = 7 - yi; }
                            int c = snestile.data[yi * 8 + xi];
                            SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, tile8wt16.getPalette());
                            int plus = 0;
                            if (tileFromTile.b1)
                            {
                                if (tileFromTile.getBpp() == 3) { plus = 8; }
                            }
                            if (c == 0) { palette = tileManager.getPalette(allmaps[index].paletteSet, 7); }
                            byte r = palette.data[c + plus, 0];
                            byte g = palette.data[c + plus, 1];
                            byte b = palette.data[c + plus, 2];
                            if(tile8wt16.isDrawFgLayer()) {
                                buffer[(x2 + xx2) * 3 + 0] = b;
                                buffer[(x2 + xx2) * 3 + 1] = g;
                                buffer[(x2 + xx2) * 3 + 2] = r;
                            }
                        }
                        else
                        {
                            if (bgcolor)
                            {
                                SNESPalette palette = tileManager.getPalette(allmaps[index].paletteSet, 7);
                                int c = 0;
                                byte r = palette.data[c, 0];
                                byte gr = palette.data[c, 1];
                                byte b = palette.data[c, 2];
                                buffer[(x2 + xx2) * 3 + 0] = b;
                                buffer[(x2 + xx2) * 3 + 1] = gr;
                                buffer[(x2 + xx2) * 3 + 2] = r;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes run in the order layer 2 back, layer 1 back, layer 2 front, layer 1 front. Each
        /// pass needs both its view switch and the layer being enabled in the map's display
        /// settings. The third argument is true only for the layer that transparencySettings names.
        /// The last argument is false for the back passes and true for the front passes.
        /// </summary>
        private void DrawLayersNew(bool bgcolor)
        {
            int index = (int)mapNumberUpDown.Value;
            // displaySettingsIndex selects an entry of dispSettings.displaySettings, so it must be
            // within that list.
            Ralrator.fullmap.DisplaySettings displaySettings = dispSettings.displaySettings[allmaps[index].displaySettingsIndex];
            // Draw Layer 2 (background)
            if (drawBG2 && displaySettings.enableLayer2)
            {
                renderMapLayer(2, bgcolor, false, false);
            }
            // Draw Layer 1 (background)
            if (drawBG1 && displaySettings.enableLayer1)
            {
                renderMapLayer(1, bgcolor, displaySettings.transparencySettings == TransparencySettingsEnum.LAYER1, false);
            }
            // Draw Layer 2 (foreground)
            if (drawFG2 && displaySettings.enableLayer2)
            {
                renderMapLayer(2, bgcolor, displaySettings.transparencySettings == TransparencySettingsEnum.LAYER2, true);
            }
            // Draw Layer 1 (foreground)
            if (drawFG1 && displaySettings.enableLayer1)
            {
                renderMapLayer(1, bgcolor, displaySettings.transparencySettings == TransparencySettingsEnum.LAYER1, true);
            }
        }
    }
}
