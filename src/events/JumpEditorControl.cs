/*
 * Edits a jump or a jump to subroutine. The target is shown in hexadecimal and split across the
 * code and the argument: the code keeps its kind bits and carries the target's high bits. Each
 * change of the target lists that target's commands. setEventEditorControl must be called before
 * any target is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Jump {16..23} or jump to subroutine {32..39}: the target event (0 to 0x7FF), whose high
    /// bits the code carries; shows the target's commands.
    /// </summary>
    public class JumpEditorControl : UserControl, EditorControlInterface
    {
        private NumericUpDown target = new NumericUpDown();
        private ListBox preview = new ListBox();
        private EventEditorControl editorControl;
        private int baseCode;

        public JumpEditorControl()
        {
            Label label = new Label();
            label.Text = "Target event";
            label.AutoSize = true;
            label.Location = new Point(3, 3);
            target.Location = new Point(3, 19);
            target.Width = 80;
            target.Hexadecimal = true;
            target.Maximum = 0x7FF;
            target.ValueChanged += delegate { showTarget(); };
            preview.Location = new Point(3, 47);
            preview.Size = new Size(318, 160);
            this.Controls.Add(label);
            this.Controls.Add(target);
            this.Controls.Add(preview);
        }

        public void setData(Event e)
        {
            // Keeps only bits 0x30 of the first code byte: 0x10 for codes 16 to 23 and 0x20 for
            // codes 32 to 39.
            baseCode = e.getType().getType()[0] & 0x30;
            target.Value = e.getArgs()[0] == null ? 0 : (int)e.getArgs()[0];
            showTarget();
        }

        public Event getEvent()
        {
            int n = (int)target.Value;
            // The target's bits above the low 8 are added to the kind bits. For example, n = 0x2A5
            // with base 0x20 gives code 0x22 and argument 0x2A5.
            return new Event(EventEditorControl.getEventByType(new[] { baseCode + (n >> 8) }), new object[] { n });
        }

        public void setEventEditorControl(EventEditorControl c)
        {
            editorControl = c;
        }

        private void showTarget()
        {
            preview.Items.Clear();
            // Indexes the event list by the target number; 0x7FF is the field's upper bound.
            Events ev = editorControl.getEvents()[(int)target.Value];
            for (int i = 0; i < ev.numEvents(); i++)
            {
                preview.Items.Add(ev.getEvent(i).getDescription().Replace('\r', ' '));
            }
        }
    }
}
