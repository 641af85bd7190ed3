/*
 * Edits Shift text with one number field for the character count. The command's type is kept from
 * setData and reused by getEvent.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Shift text {0x59}: the characters to move the text right.
    /// </summary>
    public class ShiftTextControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public ShiftTextControl()
        {
            fields = EventEditorControl.addNumbers(this, "Characters");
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
