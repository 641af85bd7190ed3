using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    public class ColorEditorControl : UserControl, EditorControlInterface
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

    }
}
