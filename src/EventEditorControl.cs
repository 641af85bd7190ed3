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
        public static EventType getEventByType(int[] code)
        {
            // TODO [loaders]
            return null;
        }

        public EventType addEventType(int[] code, int argsNum, string format, EventFontSettings fontSettings)
        {
            // TODO [loaders]
            return null;
        }

        public List<EventType> getEventTypes()
        {
            // TODO [loaders]
            return null;
        }

        public List<Events> getEvents()
        {
            // TODO [loaders]
            return null;
        }

        public void addEvents(Events e)
        {
            // TODO [loaders]
        }

        public void LoadEvents(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveEvents(BinaryWriter w)
        {
            // TODO [loaders]
        }

        public void SaveEventsToProject(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void setMusicEditor(MusicEditorControl m)
        {
            // TODO [loaders]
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
