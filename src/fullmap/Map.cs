/*
 * Holds one map's pieces, objects, triggers, events and display settings, and turns them into a
 * versioned binary layout and back. Serialize always writes version 5; DeSerialize accepts
 * versions 2 to 5, reads fields in the same order Serialize writes them, and leaves fields older
 * versions lack at their defaults. BinaryWriter and BinaryReader are used throughout, so
 * multi-byte values are little-endian. Fields such as drawOrder, fgmode and useLayer2Collision are
 * never written, so they return to their defaults after a save and reload.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace Ralrator.fullmap
{
    public class Map
    {
        #region variables
        /// <summary>
        /// Untyped lists: bgpieces and fgpieces must hold only PiecePlacement, objects only
        /// ObjectPlacement and triggers only Trigger, because Serialize casts every element and
        /// throws otherwise.
        /// </summary>
        public ArrayList bgpieces = new ArrayList();
        public ArrayList fgpieces = new ArrayList();
        public ArrayList objects = new ArrayList();
        public ArrayList triggers = new ArrayList();

        /// <summary>
        /// When this is false, DeSerialize still creates a walkOnEvent with zero data and position,
        /// so a loaded map never has a null walkOnEvent.
        /// </summary>
        public bool hasWalkonEvent = false;
        public Trigger walkOnEvent = null;

        public bool flammieAvailable = false;
        public bool magicRopeAvailable = false;

        public int tileset16 = 2;
        public int fgmode = 0;
        public bool hostile = false;
        /// <summary>
        /// Its RomValue is both what Serialize saves for the type and the number of specialEvents
        /// entries DeSerialize reads back.
        /// </summary>
        public SpecialEventTileNumberEnum specialEventType = SpecialEventTileNumberEnum.NO_SPECIAL_EVENT;
        public List<Trigger> specialEvents = new List<Trigger>();

        public int npcpal = 0;
        public int tileset8 = 2;
        public int paletteSet = 0;
        public int layer1offset, layer2offset;
        public int fgTransparent;
        public bool additiveTransparency;

        /// <summary>
        /// Saved as exactly eight raw bytes; a shorter array makes Serialize throw.
        /// </summary>
        public byte[] headerData = new byte[8];
        public DrawOrderEnum drawOrder = DrawOrderEnum.BG_FG1_SP_FG2;

        public int mapNum = 0;
        public bool modified = false;

        public byte displaySettingsIndex = 0;

        public bool useLayer2Collision = false;
        #endregion

        #region Serialization

        /// <summary>
        /// Sizes the buffer first and writes into a MemoryStream over that fixed array, which
        /// cannot grow, so the total must cover every byte written. Example: 2 background pieces, 1
        /// foreground piece, no objects, 3 triggers and no walk-on or special event give 5 + 14 +
        /// 11 + 4 + 34 + 8 + 30 = 106 bytes.
        /// </summary>
        public byte[] Serialize()
        {
            int bufferLen = 5; //version number and background piece count

            //7 bytes per piece, 4 byte counts of the following entries
            bufferLen += 7 * bgpieces.Count;
            // A piece is a 2-byte piece number and five single bytes: x, y and the visibility
            // values.
            bufferLen += 4 + 7 * fgpieces.Count;

            // An object takes 11 bytes of fields plus its originalData, which DeSerialize reads
            // back as eight bytes.
            bufferLen += 4 + 19 * objects.Count;

            // A trigger is two 4-byte coordinates and a 2-byte data value.
            bufferLen += 4 + 10 * triggers.Count;

            bufferLen += 8; //8 byte map header data

            // Covers the trailing settings (28 bytes: hostile, six Int32 values, the display index
            // and two flags) plus the walk-on flag and the special event type.
            bufferLen += 30; //tilesets and npc palette setting; version 2 and higher

            if (hasWalkonEvent)
                bufferLen += 10;

            if (specialEventType != SpecialEventTileNumberEnum.NO_SPECIAL_EVENT)
                bufferLen += 10 * specialEvents.Count;

            byte[] buffer = new byte[bufferLen];

            MemoryStream mem = new MemoryStream(buffer);
            BinaryWriter writer = new BinaryWriter(mem);

            // The version tells DeSerialize which optional fields follow.
            writer.Write((byte)5);

            // write pieces and stuff
            writer.Write(bgpieces.Count);
            foreach (Object obj in bgpieces)
            {
                PiecePlacement o = (PiecePlacement)obj;
                writer.Write(o.piecenum);
                writer.Write(o.x);
                writer.Write(o.y);
                writer.Write(o.visibilityFlag);
                writer.Write(o.visMinimum);
                writer.Write(o.visMaximum);
            }
            writer.Write(fgpieces.Count);
            foreach (Object obj in fgpieces)
            {
                PiecePlacement o = (PiecePlacement)obj;
                writer.Write(o.piecenum);
                writer.Write(o.x);
                writer.Write(o.y);
                writer.Write(o.visibilityFlag);
                writer.Write(o.visMinimum);
                writer.Write(o.visMaximum);
            }
            writer.Write(objects.Count);
            foreach (Object obj in objects)
            {
                ObjectPlacement o = (ObjectPlacement)obj;
                writer.Write((byte)(o.direction.value));
                writer.Write(o.mobile);
                writer.Write((byte)(o.x));
                writer.Write((byte)(o.y));
                writer.Write((short)(o.ev));
                writer.Write(o.graphicSet);
                writer.Write(o.visibilityFlag);
                writer.Write(o.visMinimum);
                writer.Write(o.visMaximum);
                writer.Write(o.originalData);
            }
            writer.Write(triggers.Count);
            foreach (Object obj in triggers)
            {
                Trigger t = (Trigger)obj;
                writer.Write(t.sourcex);
                writer.Write(t.sourcey);
                writer.Write(t.data);
            }

            for (int i = 0; i < 8; i++)
                writer.Write(headerData[i]);

            writer.Write(hasWalkonEvent);
            if (hasWalkonEvent)
            {
                writer.Write(walkOnEvent.data);
                writer.Write(walkOnEvent.sourcex);
                writer.Write(walkOnEvent.sourcey);
            }

            // The type goes before its events, and the reader takes the event count from the type
            // rather than from a separate count field.
            writer.Write(specialEventType.RomValue);
            for (int i = 0; i < specialEvents.Count; i++)
            {
                writer.Write(specialEvents[i].data);
                writer.Write(specialEvents[i].sourcex);
                writer.Write(specialEvents[i].sourcey);
            }

            // These settings have no tags, so DeSerialize reads them back purely by position and
            // their order must stay in step.
            writer.Write(hostile);
            writer.Write(npcpal);
            writer.Write(tileset8);
            writer.Write(tileset16);
            writer.Write(paletteSet);
            writer.Write(layer1offset);
            writer.Write(layer2offset);
            writer.Write(displaySettingsIndex);
            writer.Write(flammieAvailable);
            writer.Write(magicRopeAvailable);

            return buffer;            
        }

        /// <summary>
        /// Logs and returns null for any version other than 2 to 5, so callers must check the
        /// result.
        /// </summary>
        public static Map DeSerialize(byte[] data)
        {
            MemoryStream mem = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(mem);

            int version = reader.ReadByte();

            if (version == 2 || version == 3 || version == 4 || version == 5) {
                Map m = new Map();

                int numbgpieces = reader.ReadInt32();
                for (int i = 0; i < numbgpieces; i++)
                {
                    PiecePlacement o = new PiecePlacement();
                    o.piecenum = reader.ReadUInt16();
                    o.x = reader.ReadByte();
                    o.y = reader.ReadByte();
                    o.visibilityFlag = reader.ReadByte();
                    o.visMinimum = reader.ReadByte();
                    o.visMaximum = reader.ReadByte();
                    m.bgpieces.Add(o);
                }

                int numfgpieces = reader.ReadInt32();
                for (int i = 0; i < numfgpieces; i++)
                {
                    PiecePlacement o = new PiecePlacement();
                    o.piecenum = reader.ReadUInt16();
                    o.x = reader.ReadByte();
                    o.y = reader.ReadByte();
                    o.visibilityFlag = reader.ReadByte();
                    o.visMinimum = reader.ReadByte();
                    o.visMaximum = reader.ReadByte();
                    m.fgpieces.Add(o);
                }

                int numobjects = reader.ReadInt32();
                for (int i = 0; i < numobjects; i++)
                {
                    ObjectPlacement o = new ObjectPlacement();
                    o.direction = DirectionEnum.getByValue(reader.ReadByte());
                    o.mobile = reader.ReadBoolean();
                    o.x = reader.ReadByte();
                    o.y = reader.ReadByte();
                    o.ev = reader.ReadInt16();
                    o.graphicSet = reader.ReadInt16();
                    // The object type is not stored but derived on load: a graphic set of 130
                    // becomes an NPC, 40 a monster.
                    if (o.graphicSet >= 128) { //npc
                        o.objectType = ObjectTypeEnum.NPC;
                    } else {
                        o.objectType = ObjectTypeEnum.MONSTER;
                    }
                    o.visibilityFlag = reader.ReadByte();
                    o.visMinimum = reader.ReadByte();
                    o.visMaximum = reader.ReadByte();
                    // Serialize writes originalData as it is, so it must be eight bytes long for
                    // the following fields to line up.
                    o.originalData = reader.ReadBytes(8);
                    m.objects.Add(o);
                }

                int numtriggers = reader.ReadInt32();
                for (int i = 0; i < numtriggers; i++)
                {
                    Trigger t = new Trigger();
                    t.sourcex = reader.ReadInt32();
                    t.sourcey = reader.ReadInt32();
                    t.data = reader.ReadUInt16();
                    m.triggers.Add(t);
                }

                for (int i = 0; i < 8; i++)
                    m.headerData[i] = reader.ReadByte();

                m.hasWalkonEvent = reader.ReadBoolean();
                if (m.hasWalkonEvent)
                {
                    m.walkOnEvent = new Trigger();
                    // The walk-on entry stores data first and then x and y, the reverse of the
                    // trigger list's order.
                    m.walkOnEvent.data = reader.ReadUInt16();
                    m.walkOnEvent.sourcex = reader.ReadInt32();
                    m.walkOnEvent.sourcey = reader.ReadInt32();
                }
                else
                {
                    m.walkOnEvent = new Trigger();
                    m.walkOnEvent.data = 0;
                    m.walkOnEvent.sourcex = 0;
                    m.walkOnEvent.sourcey = 0;
                }

                // Version 2 has no special event field, so specialEventType keeps its
                // NO_SPECIAL_EVENT default.
                if (version >= 3)
                {
                    if (version == 3 || version == 4)
                    {
                        bool hasSpecialEvent = reader.ReadBoolean();
                        // Versions 3 and 4 stored only an on/off flag, and true maps to TILE_BF.
                        m.specialEventType = hasSpecialEvent ? SpecialEventTileNumberEnum.TILE_BF : SpecialEventTileNumberEnum.NO_SPECIAL_EVENT;
                    }
                    else if (version >= 5)
                    {
                        byte val = reader.ReadByte();
                        m.specialEventType = SpecialEventTileNumberEnum.getFromRomValue(val);
                    }

                    // The count comes from RomValue, so it must equal the number of events
                    // Serialize wrote.
                    for (int i = 0; i < m.specialEventType.RomValue; i++)
                    {
                        Trigger t = new Trigger();
                        t.data = reader.ReadUInt16();
                        t.sourcex = reader.ReadInt32();
                        t.sourcey = reader.ReadInt32();
                        m.specialEvents.Add(t);
                    }
                }

                m.hostile = reader.ReadBoolean();
                m.npcpal = reader.ReadInt32();
                m.tileset8 = reader.ReadInt32();
                m.tileset16 = reader.ReadInt32();
                m.paletteSet = reader.ReadInt32();
                m.layer1offset = reader.ReadInt32();
                m.layer2offset = reader.ReadInt32();
                m.displaySettingsIndex = reader.ReadByte();
                // Before version 4, both flags stay false.
                if (version >= 4) {
                    m.flammieAvailable = reader.ReadBoolean();
                    m.magicRopeAvailable = reader.ReadBoolean();
                }

                return m;
            }
            LoggingServer.log("Map file bad version: " + version);
            return null;
        }
        #endregion

    }

    /// <summary>
    /// Layer drawing orders; Map keeps one in drawOrder, which Serialize does not save.
    /// </summary>
    public class DrawOrderEnum
    {
        public string label;

        public static DrawOrderEnum BG_FG1_SP_FG2 = new DrawOrderEnum("BG FG1 SP FG2");
        public static DrawOrderEnum BG_SP_FG1 = new DrawOrderEnum("BG SP FG1");
        public static DrawOrderEnum BG_SP_FG1_FG2 = new DrawOrderEnum("BG SP FG1 FG2");
        public static DrawOrderEnum BG_FG2_SP_FG1 = new DrawOrderEnum("BG FG2 SP FG1");
        public static DrawOrderEnum BG_FG1_FG2_SP = new DrawOrderEnum("BG FG1 FG2 SP");
        public static DrawOrderEnum FG1_BG_SP_FG2 = new DrawOrderEnum("FG1 BG SP FG2");
        public static DrawOrderEnum FG1_SP_BG_FG2 = new DrawOrderEnum("FG1 SP BG FG2");

        private DrawOrderEnum(string label)
        {
            this.label = label;
        }
    }
}
