/*
 * Holds an ordered list of Event objects and converts it to and from a versioned, length-prefixed
 * byte format. Every method that changes the list sets modified, and DeSerialize marks its result
 * as modified too. Serialize writes a one-byte version and the event count, then each event's byte
 * length followed by the bytes from Event.Serialize. DeSerialize reads the same layout back
 * through Event.DeSerialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ralrator.events
{
    public class Events
    {
        private List<Event> events = new List<Event>();

        public byte[] originalData;
        /// <summary>
        /// Set by each change to the list; nothing in this class clears it.
        /// </summary>
        public bool modified = false;

        public int eventIndex;

        public Events(int eventIndex)
        {
            this.eventIndex = eventIndex;
        }

        public Events()
        {
        }

        public void addEvent(Event e)
        {
            events.Add(e);
            this.modified = true;
        }

        public Event getEvent(int index)
        {
            return events[index];
        }

        public int numEvents()
        {
            return events.Count;
        }

        public void setEvent(int index, Event newEvent)
        {
            this.events[index] = newEvent;
            this.modified = true;
        }

        public void insertEvent(int insertPos, Event newEvent)
        {
            events.Insert(insertPos, newEvent);
            this.modified = true;
        }

        /// <summary>
        /// Both bounds are inclusive, so removing 2 to 4 drops three events, and an end one below
        /// the start removes nothing.
        /// </summary>
        public void removeEvents(int startInclusive, int endInclusive)
        {
            events.RemoveRange(startInclusive, endInclusive - startInclusive + 1);
            this.modified = true;
        }

        public byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // Starts at 5 for the version byte plus the four-byte count, and each event adds its
            // length plus a four-byte prefix; two events of 10 and 20 bytes give 5 + 14 + 24 = 43.
            int sz = 5;
            w.Write((byte)1); //version
            w.Write(events.Count);

            foreach (Event e in events)
            {
                byte[] evBytes = e.Serialize();
                sz += evBytes.Length + 4;
                LoggingServer.logDebug("Serialized event total size = " + evBytes.Length, "project");
                w.Write(evBytes.Length);
                w.Write(evBytes);
            }

            // Rewinds and copies exactly sz bytes, which is the total that was counted while
            // writing.
            stream.Seek(0, SeekOrigin.Begin);
            byte[] retVal = new byte[sz];
            stream.Read(retVal, 0, sz);
            LoggingServer.logDebug("Serialized events " + eventIndex + " total size = " + sz , "project");
            return retVal;
        }

        public static Events DeSerialize(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            BinaryReader r = new BinaryReader(stream);
            byte version = r.ReadByte();
            if (version == 1)
            {
                int numEvents = r.ReadInt32();
                List<Event> eventList = new List<Event>();
                for (int i = 0; i < numEvents; i++)
                {
                    int eventSize = r.ReadInt32();
                    LoggingServer.logDebug("Unserializing event total size = " + eventSize, "project");
                    byte[] eventArray = r.ReadBytes(eventSize);
                    Event e = Event.DeSerialize(eventArray);
                    eventList.Add(e);
                }
                return new Events() { modified = true, events = eventList };
            }
            // Any version other than 1 yields null, so callers must handle a null result.
            return null;
        }
    }
}
