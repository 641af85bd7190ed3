using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Sleep {40}: the ticks to wait.
    /// </summary>
    public class SleepControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;

        public SleepControl()
        {
            fields = EventEditorControl.addNumbers(this, "Ticks");
            // a sleep of 0 would be the code of Wait for button press {40, 0}
            fields[0].Minimum = 1;
        }

        public void setData(Event e)
        {
            EventEditorControl.setNumbers(e, fields);
        }

        public Event getEvent()
        {
            return new Event(EventEditorControl.getEventByType(new[] { 40 }), EventEditorControl.getBytes(fields));
        }
    }
}
