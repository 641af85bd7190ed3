/*
 * Edits the character animation command with two number fields, Character and Animation. setData
 * keeps the command's type and loads its arguments into the fields, and getEvent builds a new
 * Event of that same type from the field bytes, so setData has to run before getEvent.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Character animation {49}: the character and the animation.
    /// </summary>
    public class CharacterAnimationControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private EventType type;

        public CharacterAnimationControl()
        {
            fields = EventEditorControl.addNumbers(this, "Character", "Animation");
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
