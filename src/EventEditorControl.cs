using Ralrator.events;
using Ralrator.ProjectFiles;
using System.IO;
using System.Collections.Generic;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class EventEditorControl : UserControl
    {
        /// <summary>
        /// The event types in registration order; shared, since Event.DeSerialize looks types up
        /// without an editor. A code registered again keeps its first instance.
        /// </summary>
        private static List<EventType> eventTypes = new List<EventType>();
        /// <summary>
        /// The event lists, indexed by event number.
        /// </summary>
        private List<Events> events = new List<Events>();
        private SOMEventLoader loader;
        private MusicEditorControl musicEditor;

        public static EventType getEventByType(int[] code)
        {
            return eventTypes.Find(t => System.Linq.Enumerable.SequenceEqual(t.getType(), code));
        }

        public EventType addEventType(int[] code, int argsNum, string format, EventFontSettings fontSettings)
        {
            EventType t = getEventByType(code);
            if (t == null)
            {
                t = new EventType(code, argsNum, format, fontSettings);
                eventTypes.Add(t);
            }
            return t;
        }

        public List<EventType> getEventTypes()
        {
            return eventTypes;
        }

        public List<Events> getEvents()
        {
            return events;
        }

        public void addEvents(Events e)
        {
            events.Add(e);
        }

        public void LoadEvents(ProjectFile p)
        {
            events.Clear();
            loader = new SOMEventLoader(this);
            loader.LoadEvents(p);
        }

        public void SaveEvents(BinaryWriter w)
        {
            loader.SaveEvents(w);
        }

        public void SaveEventsToProject(ProjectFile p)
        {
            foreach (Events e in events)
            {
                if (e.modified)
                {
                    p.addFile(new EventContainedFile(e));
                }
            }
        }

        public void setMusicEditor(MusicEditorControl m)
        {
            musicEditor = m;
        }

        public void UpdateEventDisplay()
        {
            // TODO [events]
        }

        public void ShowEvent(int eventNum)
        {
            // TODO [events]
        }

        public void ShowEvent(int eventNum, int line)
        {
            // TODO [events]
        }

        public void saveEvents()
        {
            // TODO [events]
        }

        public void WriteToFile(BinaryWriter w)
        {
            // TODO [events]
        }

        public void ReadFromFile(BinaryReader r)
        {
            // TODO [events]
        }

        public void abort()
        {
            // TODO [events]
        }

    }
}
