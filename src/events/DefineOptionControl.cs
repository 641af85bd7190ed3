/*
 * Edits Define option with one number field for the position. setData keeps the command's type and
 * loads the field, and getEvent rebuilds an event of that type from the field's byte.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Define option {0x5a}: the option's position.
    /// </summary>
    public class DefineOptionControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public DefineOptionControl()
        {
            fields = EventEditorControl.addNumbers(this, "Position");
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
