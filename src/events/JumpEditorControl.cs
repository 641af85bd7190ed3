using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    public class JumpEditorControl : UserControl, EditorControlInterface
    {
        public void setData(Event e)
        {
            // TODO [events]
        }

        public Event getEvent()
        {
            // TODO [events]
            return null;
        }

        public void setEventEditorControl(EventEditorControl c)
        {
            // TODO [events]
        }

    }
}
