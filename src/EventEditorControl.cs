/*
 * Shows one event's command list, chosen by a hexadecimal number, and edits a copy of it through
 * dialogs and keys. Events > Save events puts the copy into the event list and marks it modified;
 * a project save then adds a file for each modified list. Picking another number offers to keep
 * unsaved edits first. Loading and ROM writing go through a SOMEventLoader, which fills the list
 * through addEvents. Event types live in a static registry that is shared by every instance.
 */
using Ralrator.events;
using Ralrator.ProjectFiles;
using System.IO;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    public class EventEditorControl : UserControl
    {
        /// <summary>
        /// The event types in registration order; shared, since Event.DeSerialize looks types up
        /// without an editor. A code registered again keeps its first instance.
        /// </summary>
        private static List<EventType> eventTypes = new List<EventType>();
        /// <summary>
        /// The event lists, indexed by event number.
        /// </summary>
        private List<Events> events = new List<Events>();
        /// <summary>
        /// A new loader is made on each LoadEvents call, and SaveEvents writes through it.
        /// </summary>
        private SOMEventLoader loader;
        /// <summary>
        /// This is handed to every EventEditor dialog and stays null until setMusicEditor is
        /// called.
        /// </summary>
        private MusicEditorControl musicEditor;
        private NumericUpDown eventNumber = new NumericUpDown();
        private ListBox commandList = new ListBox();
        private Label unsavedLabel = new Label();
        private int shownIndex;
        /// <summary>
        /// The shown event's list in the event list, and the copy the view edits.
        /// </summary>
        private Events shownSource;
        private Events shown;
        /// <summary>
        /// Whether the copy has changes that Save events has not kept yet.
        /// </summary>
        private bool unsaved;

        public EventEditorControl()
        {
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 34;
            Label label = new Label();
            label.Text = "Event";
            label.AutoSize = true;
            label.Location = new Point(8, 10);
            eventNumber.Location = new Point(50, 6);
            eventNumber.Width = 60;
            eventNumber.Hexadecimal = true;
            // UpdateEventDisplay indexes events directly with the picked number, so the list must
            // hold an entry for every number that can be chosen.
            eventNumber.Maximum = 0x9FF;
            eventNumber.ValueChanged += delegate { pickEvent(); };
            top.Controls.Add(label);
            top.Controls.Add(eventNumber);
            string[] names = { "Edit...", "Insert...", "Delete" };
            // The handlers are parallel to names, so button i runs clicks[i].
            EventHandler[] clicks = { delegate { editLine(); }, delegate { insertLine(); }, delegate { deleteLine(); } };
            for (int i = 0; i < 3; i++)
            {
                Button b = new Button();
                b.Text = names[i];
                b.Location = new Point(125 + i * 80, 5);
                b.Click += clicks[i];
                top.Controls.Add(b);
            }
            unsavedLabel.Text = "Changed: Events > Save events keeps the changes.";
            unsavedLabel.AutoSize = true;
            unsavedLabel.Location = new Point(370, 10);
            unsavedLabel.Visible = false;
            top.Controls.Add(unsavedLabel);
            commandList.Dock = DockStyle.Fill;
            commandList.BackColor = Color.Black;
            // With variable owner drawing, MeasureItem sets each line's height as the line is
            // added, and DrawItem paints it.
            commandList.DrawMode = DrawMode.OwnerDrawVariable;
            // Without integral height, the list fills the docked area exactly instead of snapping
            // to whole lines.
            commandList.IntegralHeight = false;
            commandList.MeasureItem += commandList_MeasureItem;
            commandList.DrawItem += commandList_DrawItem;
            commandList.DoubleClick += delegate { editLine(); };
            commandList.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Delete) deleteLine();
                if (e.KeyCode == Keys.Enter) editLine();
                if (e.KeyCode == Keys.Insert) insertLine();
            };
            // The top panel is added last, so it is docked first, and the Fill list takes the
            // space that remains.
            this.Controls.Add(commandList);
            this.Controls.Add(top);
        }

        public static EventType getEventByType(int[] code)
        {
            // Codes are compared element by element, not by reference, and the first match is
            // returned, or null when none matches.
            return eventTypes.Find(delegate(EventType t) { return System.Linq.Enumerable.SequenceEqual(t.getType(), code); });
        }

        public EventType addEventType(int[] code, int argsNum, string format, EventFontSettings fontSettings)
        {
            // If the code is already registered, its existing type is returned and the arguments
            // count, format and font settings passed here are ignored.
            EventType t = getEventByType(code);
            if (t == null)
            {
                t = new EventType(code, argsNum, format, fontSettings);
                eventTypes.Add(t);
            }
            return t;
        }

        public List<EventType> getEventTypes()
        {
            return eventTypes;
        }

        public List<Events> getEvents()
        {
            return events;
        }

        public void addEvents(Events e)
        {
            events.Add(e);
        }

        public void LoadEvents(ProjectFile p)
        {
            // The list is emptied before the new loader fills it. The shown copy then no longer
            // matches an entry, so UpdateEventDisplay takes a fresh copy.
            events.Clear();
            loader = new SOMEventLoader(this);
            loader.LoadEvents(p);
        }

        public void SaveEvents(BinaryWriter w)
        {
            loader.SaveEvents(w);
        }

        public void SaveEventsToProject(ProjectFile p)
        {
            foreach (Events e in events)
            {
                // Only lists marked by saveEvents, or flagged by the loader, become contained
                // files.
                if (e.modified)
                {
                    p.addFile(new EventContainedFile(e));
                }
            }
        }

        public void setMusicEditor(MusicEditorControl m)
        {
            musicEditor = m;
        }

        /// <summary>
        /// Redraws the shown event's commands. The view edits a copy of the event's list; when the
        /// list it was copied from is gone (a project was loaded) a fresh copy is taken.
        /// </summary>
        public void UpdateEventDisplay()
        {
            if (events.Count == 0)
            {
                return;
            }
            // The comparison is by reference. After saveEvents, shownSource is the list's entry,
            // so the copy stays. After a load, the entries are new objects, so the copy is retaken
            // and its edits are dropped.
            if (shownSource != events[shownIndex])
            {
                shownSource = events[shownIndex];
                shown = copy(shownSource);
                unsaved = false;
            }
            int selected = commandList.SelectedIndex;
            commandList.BeginUpdate();
            commandList.Items.Clear();
            for (int i = 0; i < shown.numEvents(); i++)
            {
                commandList.Items.Add(shown.getEvent(i));
            }
            commandList.EndUpdate();
            commandList.SelectedIndex = Math.Min(selected, commandList.Items.Count - 1);
            unsavedLabel.Visible = unsaved;
        }

        public void ShowEvent(int eventNum)
        {
            // Setting Value to its current value raises no ValueChanged, so the view is redrawn
            // here. A number outside 0 to 0x9FF makes the assignment throw.
            if (eventNumber.Value == eventNum)
            {
                UpdateEventDisplay();
            }
            eventNumber.Value = eventNum;
        }

        public void ShowEvent(int eventNum, int line)
        {
            ShowEvent(eventNum);
            // The line is clamped to the last command, so a line past the end selects the last
            // one.
            commandList.SelectedIndex = Math.Min(line, commandList.Items.Count - 1);
        }

        /// <summary>
        /// Events > Save events: the shown event's edits replace its list, which is then marked
        /// modified for Save project and Export.
        /// </summary>
        public void saveEvents()
        {
            if (!unsaved)
            {
                return;
            }
            // The copy becomes the list itself and also its source, so UpdateEventDisplay keeps
            // it. A new copy is then taken so later edits leave the saved list alone.
            shown.modified = true;
            events[shownIndex] = shown;
            shownSource = shown;
            shown = copy(shown);
            unsaved = false;
            unsavedLabel.Visible = false;
        }

        public void WriteToFile(BinaryWriter w)
        {
            // This writes the view's copy, including edits that Save events has not kept.
            w.Write(shown.Serialize());
        }

        /// <summary>
        /// Reads a list written by WriteToFile as the shown event's edits.
        /// </summary>
        public void ReadFromFile(BinaryReader r)
        {
            // The rest of the stream is read as one block.
            Events read = Ralrator.events.Events.DeSerialize(r.ReadBytes((int)r.BaseStream.Length));
            if (read == null)
            {
                Form1.instance.StatusMessage("Not an event file.");
                return;
            }
            // The read list takes the shown number. Its source still matches the list entry, so
            // UpdateEventDisplay keeps it, and changed(0) marks it unsaved with the first line
            // selected.
            read.eventIndex = shownIndex;
            shown = read;
            changed(0);
        }

        public void abort()
        {
            // The view starts no thread.
        }

        /// <summary>
        /// Number fields under their labels, for the event dialog's panels: hexadecimal, 0 to 0xFF.
        /// </summary>
        internal static NumericUpDown[] addNumbers(Control panel, params string[] labels)
        {
            NumericUpDown[] fields = new NumericUpDown[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.AutoSize = true;
                // Each pair sits 44 pixels below the previous one, with the field 16 pixels under
                // its label. For i = 2, for example, the label is at y 91 and the field at 107.
                label.Location = new Point(3, 3 + i * 44);
                fields[i] = new NumericUpDown();
                fields[i].Location = new Point(3, 19 + i * 44);
                fields[i].Width = 80;
                fields[i].Hexadecimal = true;
                fields[i].Maximum = 0xFF;
                panel.Controls.Add(label);
                panel.Controls.Add(fields[i]);
            }
            return fields;
        }

        /// <summary>
        /// Shows an event's arguments in the fields; a new event's empty arguments show the minimum.
        /// </summary>
        internal static void setNumbers(Event e, params NumericUpDown[] fields)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                // Fields map to arguments by position, so the event needs at least as many
                // arguments as there are fields.
                object arg = e.getArgs()[i];
                fields[i].Value = arg == null ? fields[i].Minimum : Convert.ToDecimal(arg);
            }
        }

        /// <summary>
        /// The fields' values as byte arguments, the type the encoder unboxes.
        /// </summary>
        internal static object[] getBytes(params NumericUpDown[] fields)
        {
            object[] args = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                // Value never exceeds 0xFF, so the cast to byte keeps the whole value.
                args[i] = (byte)fields[i].Value;
            }
            return args;
        }

        /// <summary>
        /// Each command is copied on its own, so edits to the copy leave the source list untouched.
        /// The modified flag carries over.
        /// </summary>
        private static Events copy(Events source)
        {
            Events c = new Events(source.eventIndex);
            for (int i = 0; i < source.numEvents(); i++)
            {
                c.addEvent(source.getEvent(i).copy());
            }
            c.modified = source.modified;
            c.originalData = source.originalData;
            return c;
        }

        private void pickEvent()
        {
            // edits of a list a project load has replaced are dropped without asking
            if (unsaved && events[shownIndex] == shownSource && MessageBox.Show("Keep the changes to event 0x" + shownIndex.ToString("X3") + "?", "Events", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // This runs before shownIndex changes, so the edits are saved under the old
                // number.
                saveEvents();
            }
            shownIndex = (int)eventNumber.Value;
            // Clearing the source forces UpdateEventDisplay to copy the new event's list. A
            // selection of -1 makes the new event start with no line selected.
            shownSource = null;
            commandList.SelectedIndex = -1;
            UpdateEventDisplay();
        }

        /// <summary>
        /// Marks the shown event changed and redraws it with the given line selected.
        /// </summary>
        private void changed(int line)
        {
            unsaved = true;
            UpdateEventDisplay();
            commandList.SelectedIndex = Math.Min(line, commandList.Items.Count - 1);
        }

        private void editLine()
        {
            int line = commandList.SelectedIndex;
            if (line < 0)
            {
                return;
            }
            EventEditor dialog = new EventEditor(shown.getEvent(line), this, musicEditor);
            dialog.ShowDialog();
            // A null result leaves the line unchanged and the view not marked as changed.
            if (dialog.getEvent() != null)
            {
                shown.setEvent(line, dialog.getEvent());
                changed(line);
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Inserts a new command before the selected line, or before the last one.
        /// </summary>
        private void insertLine()
        {
            if (shown == null)
            {
                return;
            }
            int line = commandList.SelectedIndex >= 0 ? commandList.SelectedIndex : Math.Max(0, shown.numEvents() - 1);
            EventEditor dialog = new EventEditor(this, musicEditor);
            dialog.ShowDialog();
            if (dialog.getEvent() != null)
            {
                shown.insertEvent(line, dialog.getEvent());
                changed(line);
            }
            dialog.Dispose();
        }

        private void deleteLine()
        {
            int line = commandList.SelectedIndex;
            if (line >= 0)
            {
                // The same start and end are passed, for the selected line only. Afterwards the
                // line now at that index is selected, clamped to the last one.
                shown.removeEvents(line, line);
                changed(line);
            }
        }

        private string lineText(int i)
        {
            Event e = (Event)commandList.Items[i];
            string text = e.getDescription();
            // For multiline types, carriage returns become newlines, so MeasureItem counts several
            // rows. Other types get spaces and stay on one row.
            return e.getType().getFontSettings().isMultiline() ? text.Replace('\r', '\n') : text.Replace("\r", " ");
        }

        private Font lineFont(int i)
        {
            EventFontSettings f = ((Event)commandList.Items[i]).getType().getFontSettings();
            // Game-font types use the generic monospace family, and other types use the control's
            // family. The size is always the control's font size, and the style comes from the
            // settings. Each call makes a new Font, which callers dispose.
            return new Font(f.isGameFont() ? FontFamily.GenericMonospace : Font.FontFamily, Font.Size, f.getStyle());
        }

        private void commandList_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            using (Font f = lineFont(e.Index))
            {
                // The two extra pixels leave room for the one-pixel top offset that DrawItem uses.
                e.ItemHeight = (int)e.Graphics.MeasureString(lineText(e.Index), f).Height + 2;
            }
        }

        private void commandList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can be raised with index -1, for example when the list is empty.
            if (e.Index < 0)
            {
                return;
            }
            bool selected = (e.State & DrawItemState.Selected) != 0;
            e.Graphics.FillRectangle(selected ? Brushes.DarkSlateGray : Brushes.Black, e.Bounds);
            // The line number is written as three decimal digits, so 7 becomes "007". The command
            // text starts 36 pixels in to clear it.
            e.Graphics.DrawString(e.Index.ToString("D3"), Font, Brushes.DimGray, e.Bounds.X + 2, e.Bounds.Y + 1);
            using (Font f = lineFont(e.Index))
            using (Brush b = new SolidBrush(((Event)commandList.Items[e.Index]).getType().getFontSettings().getColor()))
            {
                e.Graphics.DrawString(lineText(e.Index), f, b, e.Bounds.X + 36, e.Bounds.Y + 1);
            }
        }

    }
}
