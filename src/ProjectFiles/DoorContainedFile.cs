/*
 * Packs exactly 1,024 doors into a fixed 6,145-byte block, a version byte of 1 followed by six
 * bytes per door, and reads that block back into a list. id is always 1 and the name is always
 * "doors", so one such file holds the whole door table.
 */
using System;
using System.Collections.Generic;
using Ralrator.fullmap;
using System.IO;

namespace Ralrator.ProjectFiles {
    public class DoorContainedFile : ContainedFile {
        public DoorContainedFile(String name, Byte[] data) {
            this.data = data;
            this.filename = name;
            this.id = 1;
        }
        /// <summary>
        /// Takes the doors and serializes them to a contained file.
        /// </summary>
        public DoorContainedFile(List<Door> ds) {
            filename = "doors";
            id = 1;
            generateData(ds);
        }
        /// <summary>
        /// Converts this contained file into a list of doors.
        /// </summary>
        public List<Door> decodeDoors() {
            return DeSerialize();
        }
        /// <summary>
        /// Processes a serialized set of doors
        /// </summary>
        private List<Door> DeSerialize() {
            MemoryStream ms = new MemoryStream(this.data);
            BinaryReader reader = new BinaryReader(ms);
            List<Door> doors = new List<Door>();
            byte header = reader.ReadByte();
            // Each door takes 6 bytes (bool 1, UInt16 2, three single bytes), so 1 + 1024 × 6 =
            // 6145; the field order must match generateData exactly.
            if (header == 1) {//type 1. 1024 doors. 6145 bytes large
                for (int i = 0; i < 1024; i++) {
                    Door newDoor = new Door();
                    newDoor.ignoreCollision = reader.ReadBoolean();
                    newDoor.targetMap = reader.ReadUInt16();
                    newDoor.targetX = reader.ReadByte();
                    newDoor.targetY = reader.ReadByte();
                    newDoor.transitionType = reader.ReadByte();
                    doors.Add(newDoor);
                }
            } else {
                // Any other version byte gives null instead of an exception, so callers must check
                // for null.
                return null;
            }
            return doors;
        }
        private void generateData(List<Door> ds) {
            LoggingServer.logDebug("Writing doors."  , "project");
            // The MemoryStream wraps this fixed array and cannot grow, so the layout must total
            // exactly 6,145 bytes.
            data = new byte[6145];
            MemoryStream ms = new MemoryStream(data);
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write((byte)1);
            for (int i = 0; i < 1024; i++) {
                // ds must hold at least 1,024 doors or indexing throws; any doors past 1,024 are
                // never written.
                Door door = ds[i];
                writer.Write(door.ignoreCollision);
                writer.Write(door.targetMap);
                writer.Write(door.targetX);
                writer.Write(door.targetY);
                writer.Write(door.transitionType);
            }
        }
    }
}
