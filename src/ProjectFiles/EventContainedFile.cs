/*
 * Wraps one event as a project file entry whose id equals the event index; when built from an
 * Events object, the entry is named "event_" plus that index. decodeEvent sets eventIndex from
 * this entry after Events.DeSerialize, so the index kept here wins over whatever the decoded
 * object holds.
 */
using System;
using Ralrator.events;

namespace Ralrator.ProjectFiles
{
    class EventContainedFile:ContainedFile
    {

        public int eventIndex;

        public EventContainedFile(String name, byte[] data, int index)
        {
            this.data = data;
            this.filename = name;
            this.eventIndex = index;
            this.id = eventIndex;
        }

        public EventContainedFile(Events e)
        {
            this.filename = "event_" + e.eventIndex;
            this.eventIndex = e.eventIndex;
            this.id = eventIndex;
            this.generateData(e);
        }

        public Events decodeEvent()
        {
            Events e = Events.DeSerialize(data);
            e.eventIndex = this.eventIndex;
            return e;
        }

        private void generateData(Events ev)
	    {
            LoggingServer.logDebug("Writing event " + ev.eventIndex, "project");
            this.data = ev.Serialize();

	    }

    }
}
