/*
 * Contract for the command editors: setData loads an event into the editor's fields, and getEvent
 * builds an event from them.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    public interface EditorControlInterface
    {
        void setData(Event e);
        Event getEvent();
    }
}
