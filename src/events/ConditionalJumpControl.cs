using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Conditional execute {66}: the next command runs when the event flag lies between the lowest
    /// and highest value (0 to 15).
    /// </summary>
    public class ConditionalJumpControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public ConditionalJumpControl()
        {
            fields = EventEditorControl.addNumbers(this, "Event flag", "Lowest", "Highest");
            fields[1].Maximum = 15;
            fields[2].Maximum = 15;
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
