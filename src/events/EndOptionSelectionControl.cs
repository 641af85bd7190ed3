/*
 * Edits End option selection by choosing between its two codes. setData reads which code the event
 * has, and getEvent looks up the registered type for the chosen code and gives it no arguments.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// End option selection: {0x5b} lets the player cancel, {0x5b,0,0} does not.
    /// </summary>
    public class EndOptionSelectionControl : UserControl, EditorControlInterface
    {
        private CheckBox cancel = new CheckBox();

        public EndOptionSelectionControl()
        {
            cancel.Text = "The player can cancel";
            cancel.AutoSize = true;
            cancel.Location = new System.Drawing.Point(3, 6);
            this.Controls.Add(cancel);
        }

        public void setData(Event e)
        {
            // The one-byte code {0x5b} means cancelling is allowed, and the three-byte code means
            // it is not.
            cancel.Checked = e.getType().getType().Length == 1;
        }

        public Event getEvent()
        {
            return new Event(EventEditorControl.getEventByType(cancel.Checked ? new[] { 0x5b } : new[] { 0x5b, 0, 0 }), new object[0]);
        }
    }
}
