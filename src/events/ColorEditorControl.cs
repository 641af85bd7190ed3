/*
 * Edits a palette flash colour with three decimal fields and a swatch that follows them. setData
 * keeps the command's type and fills the fields, and getEvent returns an event of that same type,
 * so flash A stays A and flash B stays B.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Palette flash A {45,5} or B {45,6}: red, green and blue, 0 to 248 in steps of 8; the
    /// command keeps its type.
    /// </summary>
    public class ColorEditorControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private Panel swatch = new Panel();
        private EventType type;

        public ColorEditorControl()
        {
            fields = EventEditorControl.addNumbers(this, "Red", "Green", "Blue");
            foreach (NumericUpDown f in fields)
            {
                f.Hexadecimal = false;
                f.Increment = 8;
                f.Maximum = 248;
                // The swatch takes the raw 0 to 248 field values as 8-bit red, green and blue, so
                // it shows the colour without any scaling.
                f.ValueChanged += delegate { swatch.BackColor = Color.FromArgb((int)fields[0].Value, (int)fields[1].Value, (int)fields[2].Value); };
            }
            swatch.Location = new Point(3, 135);
            swatch.Size = new Size(80, 40);
            swatch.BorderStyle = BorderStyle.FixedSingle;
            swatch.BackColor = Color.Black;
            this.Controls.Add(swatch);
        }

        public void setData(Event e)
        {
            type = e.getType();
            EventEditorControl.setNumbers(e, fields);
        }

        public Event getEvent()
        {
            foreach (NumericUpDown f in fields)
            {
                // Rounds each field down to a multiple of 8 in the field itself, for example 13
                // becomes 8, because Increment only steps the arrows and a typed value can fall
                // between steps.
                f.Value -= f.Value % 8;
            }
            return new Event(type, EventEditorControl.getBytes(fields));
        }
    }
}
