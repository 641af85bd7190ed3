/*
 * Edits Move character with number fields for the character and the distance and a list for the
 * direction. The event's arguments come in the order character, direction, distance, so the two
 * number fields are mapped to the first and third arguments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Move character {50}: the character, the direction ("up", "down", "right" or "left") and the
    /// distance (0 to 63).
    /// </summary>
    public class MoveCharacterControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private ComboBox direction = new ComboBox();

        public MoveCharacterControl()
        {
            fields = EventEditorControl.addNumbers(this, "Character", "Distance");
            fields[1].Maximum = 63;
            Label label = new Label();
            label.Text = "Direction";
            label.AutoSize = true;
            label.Location = new Point(3, 91);
            direction.DropDownStyle = ComboBoxStyle.DropDownList;
            direction.Items.AddRange(new object[] { "up", "down", "right", "left" });
            direction.Location = new Point(3, 107);
            direction.Width = 80;
            this.Controls.Add(label);
            this.Controls.Add(direction);
        }

        public void setData(Event e)
        {
            object[] args = e.getArgs();
            // Builds a two-argument event so setNumbers fills Character from args[0] and Distance
            // from args[2].
            EventEditorControl.setNumbers(new Event(e.getType(), new object[] { args[0], args[2] }), fields);
            // A missing direction shows as "down".
            direction.SelectedItem = args[1] ?? "down";
        }

        public Event getEvent()
        {
            object[] n = EventEditorControl.getBytes(fields);
            // Always uses type {50}, and puts the arguments back in the event's order: character,
            // direction, distance.
            return new Event(EventEditorControl.getEventByType(new[] { 50 }), new object[] { n[0], direction.SelectedItem, n[1] });
        }
    }
}
