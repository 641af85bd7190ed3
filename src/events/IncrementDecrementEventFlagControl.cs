/*
 * Edits increment or decrement of an event flag with a single number field. setData keeps the
 * command's type, so getEvent rebuilds the same kind of command from the field's byte.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Increment {41} or decrement {42} an event flag; the command keeps its type.
    /// </summary>
    public class IncrementDecrementEventFlagControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public IncrementDecrementEventFlagControl()
        {
            fields = EventEditorControl.addNumbers(this, "Event flag");
        }

        public void setData(Event e)
        {
            type = e.getType();
            EventEditorControl.setNumbers(e, fields);
        }

        public Event getEvent()
        {
            return new Event(type, EventEditorControl.getBytes(fields));
        }
    }
}
