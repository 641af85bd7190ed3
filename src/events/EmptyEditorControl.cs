using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// A command without arguments, of the type its tree node names.
    /// </summary>
    public class EmptyEditorControl : UserControl, EditorControlInterface
    {
        private EventType type;

        public void setData(Event e)
        {
            type = e.getType();
        }

        public Event getEvent()
        {
            return new Event(type, new object[0]);
        }

        public void setEventType(EventType t)
        {
            type = t;
        }
    }
}
