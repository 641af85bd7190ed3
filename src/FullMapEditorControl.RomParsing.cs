/*
 * Decodes a map's raw byte blocks into a fullmap.Map: piece placements into foreground and
 * background lists, a header plus object placements, and door/trigger events. ParseDoorData reads
 * the piece lists and tileset16 that the other two methods fill, plus the map's
 * useLayer2Collision, so it should run after ParsePieceData and ParseObjectData. Door events get
 * coordinates by scanning the collision layer for door tiles and pairing those cells, in scan
 * order, with the trigger list. All three write straight into the given map and add to its lists
 * without clearing them.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Ralrator
{
    public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl
    {
        /// <summary>
        /// Walks a byte stream of marker bytes and 5-byte records. 255 starts a run of foreground
        /// pieces and 254 a run of background pieces. Parsing ends at any record before the first
        /// marker, or at a record with fewer than 5 bytes left. Because 254 and 255 are read as
        /// markers, a record's first (visibility) byte can never hold those values.
        /// </summary>
        public void ParsePieceData(fullmap.Map map, byte[] data)
        {
            int index = 0;
            bool on = false, fg = false;
            while (index < data.Length)
            {
                switch (data[index])
                {
                    case 255:
                        on = true;
                        fg = true;
                        index++;
                        break;
                    case 254:
                        on = true;
                        fg = false;
                        index++;
                        break;
                    default:
                        if (on == false)
                        {
                            return;
                        }
                        // Stops when bytes index..index+4 don't all exist, so a truncated trailing
                        // record is dropped.
                        if (index + 4 >= data.Length)
                        {
                            return;
                        }
                        // The piece number is 10 bits: the low 8 come from byte 2, bit 8 from x's
                        // low bit and bit 9 from y's low bit. x and y then keep only their upper 7
                        // bits. Example: bytes 2-4 = 0x10, 0x05, 0x08 give piece 16+256=272, x=2,
                        // y=4.
                        UInt16 piece = data[index + 2];
                        byte x = data[index + 3];
                        byte y = data[index + 4];
                        if (x % 2 == 1) piece += 256;
                        if (y % 2 == 1) piece += 512;
                        x /= 2;
                        y /= 2;

                        fullmap.PiecePlacement pp = new fullmap.PiecePlacement();
                        pp.visibilityFlag = data[index];
                        // The high nibble of byte 1 is the minimum and the low nibble the maximum,
                        // so 0x3A gives 3 and 10.
                        pp.visMinimum = (byte)(data[index + 1] >> 4);
                        pp.visMaximum = (byte)(data[index + 1] & 0x0F);
                        index += 5;
                        pp.piecenum = piece;
                        pp.x = x; pp.y = y;
                        if (fg)
                            map.fgpieces.Add(pp);
                        else
                            map.bgpieces.Add(pp);
                        break;

                }
            }
        }
        /// <summary>
        /// Reads an 8-byte header, then consecutive 8-byte object records. Data shorter than 8
        /// bytes leaves the map untouched. Since index is still 0 throughout the header, data[index
        /// + k] is header byte k.
        /// </summary>
        public void ParseObjectData(fullmap.Map map, byte[] data)
        {

            int index = 0;

            if (index + 7 >= data.Length)
            {
                return;
            }

            int i;
            for (i = 0; i < 8; i++)
            {
                map.headerData[i] = data[i];
            }

            map.tileset8 = data[index] & 0x3F; // 128 + 64 = 0 - 63
            map.paletteSet = data[index + 1] & 0x7F;// 0 - 127
            // These only ever set the offsets to 0xC0; a clear bit leaves whatever value the map
            // already had.
            if ((data[index + 2] & 0x80) == 0x80)
                map.layer2offset = 0xC0;
            if ((data[index + 2] & 0x40) == 0x40)
                map.layer1offset = 0xC0;

            map.tileset16 = data[index + 2] & 0x1F; // 0 - 31

            // In byte 3, bit 2 flags a walk-on event and bits 0-1 give the special-event count
            // that ParseDoorData uses.
            map.hasWalkonEvent = (data[index + 3] & 0x04) > 0;
            map.specialEventType = fullmap.SpecialEventTileNumberEnum.getFromRomValue((byte)(data[index + 3] & 0x03));
            map.flammieAvailable = (data[index + 4] & 0x80) > 0;
            map.magicRopeAvailable = (data[index + 4] & 0x20) > 0;
            // fgmode takes byte 4 as its high byte and byte 5 as its low byte. So fgmode % 8 below
            // is just the low three bits of byte 5, while displaySettingsIndex takes byte 5's low
            // six bits.
            map.fgmode = data[index + 5] + data[index + 4] * 0x100;
            map.displaySettingsIndex = (byte)(data[index + 5] & 0x3F);

            // Each of the eight values picks a layer order, which layer is transparent and whether
            // blending is additive; modes 2 and 3 are identical.
            int mode = map.fgmode % 8;
            switch (mode)
            {
                case 0:
                    map.drawOrder = fullmap.DrawOrderEnum.FG1_BG_SP_FG2;
                    map.fgTransparent = 0;
                    map.additiveTransparency = false;
                    break;
                case 1:
                    map.drawOrder = fullmap.DrawOrderEnum.FG1_BG_SP_FG2;
                    map.fgTransparent = 2;
                    map.additiveTransparency = false;
                    break;
                case 2:
                    map.drawOrder = fullmap.DrawOrderEnum.BG_FG1_SP_FG2;
                    map.fgTransparent = 1;
                    map.additiveTransparency = true;
                    break;
                case 3:
                    map.drawOrder = fullmap.DrawOrderEnum.BG_FG1_SP_FG2;
                    map.fgTransparent = 1;
                    map.additiveTransparency = true;
                    break;
                case 4:
                    map.drawOrder = fullmap.DrawOrderEnum.BG_FG1_SP_FG2;
                    map.fgTransparent = 1;
                    map.additiveTransparency = false;
                    break;
                case 5:
                    map.drawOrder = fullmap.DrawOrderEnum.FG1_SP_BG_FG2;
                    map.fgTransparent = 2;
                    map.additiveTransparency = false;
                    break;
                case 6:
                    map.drawOrder = fullmap.DrawOrderEnum.BG_FG1_SP_FG2;
                    map.fgTransparent = 2;
                    map.additiveTransparency = false;
                    break;
                case 7:
                    map.drawOrder = fullmap.DrawOrderEnum.FG1_SP_BG_FG2;
                    map.fgTransparent = 0;
                    map.additiveTransparency = false;
                    break;
            }

            // 255 marks a hostile map. Otherwise the low 7 bits give the NPC palette, which a
            // hostile map leaves unchanged.
            if (data[index + 7] == 255)
            {
                map.hostile = true;
            }
            else
            {
                map.hostile = false;
                map.npcpal = data[index + 7] & 0x7F;
            }
            index += 8;
            // Only whole records are read; any trailing 1-7 bytes are ignored.
            while (index + 7 < data.Length)
            {
                fullmap.ObjectPlacement op = new fullmap.ObjectPlacement();

                for (i = 0; i < 8; i++)
                {
                    op.originalData[i] = data[index + i];
                }

                // Bit 7 of byte 3 is masked off the y coordinate and doubles as the immobility
                // flag; a clear bit makes the object mobile.
                op.x = data[index + 2] & 0x7F;
                op.y = data[index + 3] & 0x7F;
                // The event number is bytes 6-7 read little-endian and masked to 11 bits (0-2047).
                op.ev = (short)(data[index + 6] + data[index + 7] * 0x100);
                op.ev &= (0x07FF);
                op.graphicSet = data[index + 5];
                // A graphicSet of 128-255 marks an NPC, 0-127 a monster.
                if (op.graphicSet >= 128)
                {
                    op.objectType = fullmap.ObjectTypeEnum.NPC;
                }
                else
                {
                    op.objectType = fullmap.ObjectTypeEnum.MONSTER;
                }
                op.visibilityFlag = data[index];
                op.visMinimum = (byte)((data[index + 1] & 0xF0) >> 4);
                op.visMaximum = (byte)(data[index + 1] & 0x0F);
                // Facing comes from the top two bits of byte 4.
                op.direction = fullmap.DirectionEnum.getByValue((byte)((data[index + 4] & 0xC0) >> 6));
                if ((data[index + 3] & 0x80) == 0) op.mobile = true;
                else op.mobile = false;
                map.objects.Add(op);
                index += 8;
            }


        }
        /// <summary>
        /// Builds the list of door source cells from the collision layer, then splits the event
        /// table into the walk-on event, special events and triggers. Any exception is logged and
        /// swallowed, leaving the map partially filled.
        /// </summary>
        public void ParseDoorData(fullmap.Map map, byte[] data)
        {
            try
            {
                // Holds at most 64 door cells; further matches are counted but not stored.
                int[] sourcex = new int[64];
                int[] sourcey = new int[64];
                int dest = 0;
                int tileset16 = map.tileset16;

                // Collision is read from whichever layer useLayer2Collision selects.
                ArrayList collisionPieces = map.useLayer2Collision ? map.fgpieces : map.bgpieces;
                Tileset16 t16 = tileManager.getTileset16(tileset16);

                int maxw = 0, maxh = 0;

                // The first pass finds the map's extent in 16-pixel tiles; a piece reaching past
                // 128 tiles doesn't widen it.
                foreach (fullmap.PiecePlacement placement in collisionPieces)
                {
                    int piecenum = placement.piecenum;
                    // piecenum 65535 is None, also it wouldnt be a tile with triggers.
                    if (((piecenum + 2) < MapEditorControl.allmaps.Length) && ((piecenum + 2) >= 3))
                    {

                        // allmaps is indexed at piecenum + 2, and the guard admits only piecenum
                        // values from 1 up to allmaps.Length - 3.
                        Ralrator.map.MapPiece piece = MapEditorControl.allmaps[piecenum + 2];
                        int w = placement.x + piece.width;
                        if ((w > maxw) && (w <= 128))
                            maxw = w;

                        int h = placement.y + piece.height;
                        if ((h > maxh) && (h <= 128))
                            maxh = h;
                    }
                }
                maxw *= 16;
                maxh *= 16;

                // Scans cells row by row, left to right, so door sources are ordered by y, then x.
                for (int y = 0; y < maxh; y += 16)
                {
                    for (int x = 0; x < maxw; x += 16)
                    {
                        foreach (fullmap.PiecePlacement placement in collisionPieces)
                        {
                            int piecenum = placement.piecenum;
                            // piecenum 65535 is None, also it wouldnt be a tile with triggers.
                            if (((piecenum + 2) < MapEditorControl.allmaps.Length) && ((piecenum + 2) >= 3))
                            {
                                Ralrator.map.MapPiece piece = MapEditorControl.allmaps[piecenum + 2];
                                int piecex = placement.x * 16;
                                int piecey = placement.y * 16;
                                int rx = x - piecex;
                                int ry = y - piecey;
                                // b indexes the piece's row-major tile data. It is only used after
                                // rx and ry are checked to lie inside the piece.
                                int b = (ry / 16) * piece.width + (rx / 16);

                                if ((rx >= 0) && (rx < (piece.width * 16)) &&
                                    (ry >= 0) && (ry < (piece.height * 16)) &&
                                    (b >= 0) && (b < piece.data.Length))
                                {
                                    int val = piece.data[b];
                                    if (map.useLayer2Collision)
                                    {
                                        // Layer 2 tiles sit 192 entries further into the 16x16
                                        // tileset.
                                        val += 192;
                                    }
                                    tile.Tile16 t = t16.getTile(val);
                                    // Bit 7 of b2 in the collision table marks a door tile.
                                    if ((t != null) && ((tileManager.collisionTableEntries[t.getCollisionType().getSomType()].b2 & 128) > 0))
                                    {
                                        if (dest < 64)
                                        {
                                            sourcex[dest] = x / 16;
                                            sourcey[dest] = y / 16;
                                        }
                                        dest++;
                                        // The first listed piece with a door tile at this cell
                                        // decides the cell; later overlapping pieces aren't
                                        // checked.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    int offset = 0;
                    dest = 0;
                    // Events are 2-byte entries, with entry n at offset 2n. With a walk-on event,
                    // entry 0 is that event and the special entries follow it. With none,
                    // walkOnOffset stays -1, so no offset matches and the special entries start at
                    // entry 0.
                    int walkOnOffset = -1;

                    if (map.hasWalkonEvent) walkOnOffset = 0;
                    int firstSpecialEvent = walkOnOffset + 1;
                    int lastSpecialEvent = firstSpecialEvent - 1;
                    // lastSpecialEvent ends RomValue entries after firstSpecialEvent. For example,
                    // a walk-on event with RomValue 2 makes entries 1 and 2 special, and entries
                    // from 3 onward are triggers. RomValue 0 leaves last below first, so no entry
                    // is special.
                    for (int j = 0; j < map.specialEventType.RomValue; j++) lastSpecialEvent++;

                    while (offset + 1 < data.Length)
                    {

                        // Reads a little-endian word. 0xFFFF ends the table, as does running out
                        // of bytes.
                        ushort eventData = (ushort)(data[offset] + data[offset + 1] * 0x100);
                        if (eventData == 0xFFFF)
                            break;
                        fullmap.Trigger ev = new fullmap.Trigger();
                        ev.data = eventData;
                        // Only regular triggers advance dest, so the n-th trigger takes the n-th
                        // door cell found above. From the 65th trigger on, source coordinates
                        // aren't set here.
                        if (dest < 64)
                        {
                            ev.sourcex = sourcex[dest];
                            ev.sourcey = sourcey[dest];
                        }

                        if (offset == walkOnOffset)
                            map.walkOnEvent = ev;
                        else if (((offset / 2) >= firstSpecialEvent) && ((offset / 2) <= lastSpecialEvent))
                        {
                            map.specialEvents.Add(ev);
                        }
                        else
                        {
                            map.triggers.Add(ev);
                            dest++;
                        }
                        offset += 2;
                    }
                    // Guarantees walkOnEvent is non-null after parsing, with data 0 when the table
                    // held none.
                    if (map.walkOnEvent == null)
                    {
                        map.walkOnEvent = new fullmap.Trigger();
                        map.walkOnEvent.data = 0;
                    }
                }

            }
            catch (Exception e)
            {
                LoggingServer.log("" + e);
                return;
            }

        }
    }
}
