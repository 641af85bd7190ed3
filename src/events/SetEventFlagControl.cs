/*
 * Edits Set event flag with two number fields, the flag and its value. The command's type is kept
 * from setData and reused by getEvent.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Set event flag {48}: the flag and its value.
    /// </summary>
    public class SetEventFlagControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public SetEventFlagControl()
        {
            fields = EventEditorControl.addNumbers(this, "Event flag", "Value");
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
