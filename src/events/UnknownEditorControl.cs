using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    public class UnknownEditorControl : UserControl, EditorControlInterface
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

        public void reset()
        {
            // TODO [events]
        }

    }
}
