/*
 * Checks the Events view on projects built from the test ROM. It covers the command lines listed
 * for an event; editing, inserting and deleting lines through the event dialog; and keeping those
 * edits through Save events, the project file, ROM export and .s_e files. Editor and List reach
 * the form's event editor and its command list, Show picks an event and line, and Dialog answers
 * the dialog a view method opens. Lines reads each listed command's description, so a whole event
 * can be compared as one array. The panel test also builds events straight from the panels and
 * runs them through SOMEventLoader's private encoder and decoder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralrator.events;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The Events node's view, the event dialog's panels, Save events, .s_e files and the
    /// jump from a composite map object.
    /// </summary>
    public class EventTests : IDisposable
    {
        /// <summary>
        /// The editor is looked up on every use, so after a reopen it comes from the current
        /// TestApp.Form.
        /// </summary>
        private static EventEditorControl Editor
        {
            get { return TestApp.Get<EventEditorControl>(TestApp.Form, "eventEditor"); }
        }

        private static ListBox List
        {
            get { return TestApp.Get<ListBox>(Editor, "commandList"); }
        }

        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Reads the list on the UI thread; each item is an Event, and its description is the text
        /// the view shows.
        /// </summary>
        private static string[] Lines()
        {
            return TestApp.UI(() => List.Items.Cast<Event>().Select(e => e.getDescription()).ToArray());
        }

        /// <summary>
        /// Selects line 'line' of event ev in the view; edit, insert and delete then act on that
        /// selected line.
        /// </summary>
        private static void Show(int ev, int line)
        {
            TestApp.UI(() => Editor.ShowEvent(ev, line));
        }

        /// <summary>
        /// Runs the view's method that opens the event dialog; 'fill' picks the dialog's node and
        /// panel values before Ok is pressed, or the window is closed when 'ok' is false.
        /// </summary>
        private static void Dialog(string method, string node, Action<Control> fill, bool ok = true)
        {
            TestApp.UI(() =>
            {
                // The timer is started before the view method runs, so its ticks, handled on the
                // UI thread, can reach the dialog that method opens. A tick that comes before the
                // dialog exists does nothing.
                Timer t = new Timer { Interval = 50 };
                t.Tick += delegate
                {
                    EventEditor d = Application.OpenForms.OfType<EventEditor>().FirstOrDefault();
                    if (d == null)
                        return;
                    // Stopping at the first tick that finds the dialog means the panel is filled
                    // and the dialog answered only once.
                    t.Stop();
                    TreeView tree = TestApp.Get<TreeView>(d, "treeView1");
                    // With a null node, the node the dialog opens with is kept.
                    if (node != null)
                        tree.SelectedNode = tree.Nodes.Find(node, true)[0];
                    // typeControls maps a tree node name to the panel for that command type; the
                    // panel of the selected node is handed to fill.
                    fill(TestApp.Get<Dictionary<string, EditorControlInterface>>(d, "typeControls")[tree.SelectedNode.Name] as Control);
                    // button1 is Ok; closing the window instead must leave the line as it was.
                    if (ok)
                        TestApp.Get<Button>(d, "button1").PerformClick();
                    else
                        d.Close();
                };
                t.Start();
                TestApp.Call(Editor, method);
            });
        }

        private static void Number(Control panel, int field, int value)
        {
            // fields holds a panel's number boxes in order, and 'field' is an index into that
            // array.
            TestApp.Get<NumericUpDown[]>(panel, "fields")[field].Value = value;
        }

        [Fact]
        public void TheEventsNodeShowsAnEventsCommandsAndText()
        {
            TestApp.NewProject(TestRom.Build(), "events-view");
            Show(0, 0);
            TestApp.UI(() =>
            {
                TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
                // Selecting the events node must place the event editor inside panel2 of the form.
                tree.SelectedNode = tree.Nodes.Find("eventsNode", true)[0];
                Assert.Contains(Editor, TestApp.Get<Panel>(TestApp.Form, "panel2").Controls.Cast<Control>());
            });
            // In event 0 of the test ROM, the second command has no known type, and a text
            // command's description keeps its line break as \r.
            Assert.Equal(new[] { "Open dialogue box", "UNKNOWN B", "Hi [BOY]!\rthe end.", "Halt dialogue until button pressed", "Close dialogue box", "--End of Event--" }, Lines());
            // Changing the event number box must show event 1 without a call to ShowEvent.
            TestApp.UI(() => TestApp.Get<NumericUpDown>(Editor, "eventNumber").Value = 1);
            Assert.Equal(new[] { "Set event flag 0x12 to 0x01", "Play Song 0x05 (0x00 0x00)", "Open dialogue box", "Bye", "Close dialogue box", "--End of Event--" }, Lines());
        }

        [Fact]
        public void TheDialogEditsInsertsAndTheViewDeletesCommands()
        {
            TestApp.NewProject(TestRom.Build(), "events-edit");
            Show(1, 3);
            Dialog("editLine", null, p => TestApp.Get<TextBox>(p, "text").Text = "Bye" + Environment.NewLine + "[GIRL]!");
            Show(1, 0);
            Dialog("editLine", null, p => Number(p, 1, 2));
            Show(1, 1);
            Dialog("insertLine", "TypeSelectionJumpToEvent", p => TestApp.Get<NumericUpDown>(p, "target").Value = 0x123);
            Dialog("editLine", null, p => TestApp.Get<NumericUpDown>(p, "target").Value = 0x2FF);
            // Records whether Ok is enabled while the group node Node0 is selected; it must be
            // off, and the sleep node is then picked again before its box is filled.
            bool okOnGroup = true;
            Dialog("insertLine", "TypeSelectionSleep", p =>
            {
                TreeView tree = TestApp.Get<TreeView>(p.FindForm(), "treeView1");
                tree.SelectedNode = tree.Nodes.Find("Node0", true)[0];
                okOnGroup = TestApp.Get<Button>(p.FindForm(), "button1").Enabled;
                tree.SelectedNode = tree.Nodes.Find("TypeSelectionSleep", true)[0];
                Number(p, 0, 0x3C);
            });
            Assert.False(okOnGroup);
            Dialog("editLine", null, p => Number(p, 0, 0x10));
            Dialog("editLine", "TypeSelectionSetEventFlag", p => Number(p, 0, 0x20), false);
            // The Earthquake panel takes raw bytes as text; 2D 02 is listed as Earthquake
            // vertical.
            Dialog("insertLine", "TypeSelectionEarthquake", p => TestApp.Get<TextBox>(p, "bytes").Text = "2D 02");
            Show(1, 4);
            TestApp.UI(() => TestApp.Call(Editor, "deleteLine"));
            Assert.Equal(new[] { "Set event flag 0x12 to 0x02", "Earthquake vertical", "Sleep for 0x10 ticks", "Jump to event 0x2ff",
                "Open dialogue box", "Bye\r[GIRL]!", "Close dialogue box", "--End of Event--" }, Lines());
            // The jump line at index 3 must carry the one-element type code 18.
            Assert.Equal(new[] { 18 }, TestApp.UI(() => ((Event)List.Items[3]).getType().getType()));
            // The list shows eight lines, but the stored event is expected still to hold six, the
            // count it had before the edits.
            Assert.Equal(6, Editor.getEvents()[1].numEvents());
            // No message shown during the steps may mention an exception.
            Assert.DoesNotContain("Exception", TestApp.Messages());
        }

        [Fact]
        public void SaveEventsKeepsTheEditsThroughSaveProjectReopenAndExport()
        {
            string path = TestApp.NewProject(TestRom.Build(), "events-save");
            // The number of event types is kept so the test can check that reopening adds no type
            // for the unknown command.
            int types = Editor.getEventTypes().Count;
            Show(0, 2);
            Dialog("editLine", null, p => TestApp.Get<TextBox>(p, "text").Text = "So long");
            Show(0, 3);
            TestApp.UI(() => TestApp.Call(Editor, "deleteLine"));
            // Save events writes the view's lines into the stored events, so the project saved
            // next contains them.
            TestApp.Click("saveEventsToolStripMenuItem");
            TestApp.Click("saveProjectToolStripMenuItem");
            TestApp.OpenProject(path);
            Show(0, 0);
            // the unknown command comes back from the project as the same type
            string[] saved = { "Open dialogue box", "UNKNOWN B", "So long", "Close dialogue box", "--End of Event--" };
            Assert.Equal(saved, Lines());
            Assert.Equal(types, Editor.getEventTypes().Count);

            byte[] rom = TestApp.ExportRom();
            // The table at EventTableA holds 16-bit little-endian offsets from the table's start;
            // for example, bytes 0x06 0x00 give EventTableA + 6. Event i's bytes run from at[i] up
            // to at[i + 1].
            int[] at = Enumerable.Range(0, 3).Select(i => TestRom.EventTableA + rom[TestRom.EventTableA + i * 2] + (rom[TestRom.EventTableA + i * 2 + 1] << 8)).ToArray();
            // Event 0's bytes alone are decoded by the private getEvents and must give the saved
            // lines.
            Events back = (Events)TestApp.Call(new SOMEventLoader(Editor), "getEvents", rom.Skip(at[0]).Take(at[1] - at[0]).ToArray(), 0);
            Assert.Equal(saved, Enumerable.Range(0, back.numEvents()).Select(i => back.getEvent(i).getDescription()));
            // Event 1 was not edited, so its exported bytes must equal the test ROM's own Event1
            // bytes.
            Assert.Equal(TestRom.Event1, rom.Skip(at[1]).Take(at[2] - at[1]));
        }

        [Fact]
        public void AnExportedEventFileImportsIntoAnotherEvent()
        {
            TestApp.NewProject(TestRom.Build(), "events-file");
            // The .s_e file carries a whole event from one event number to another.
            string file = Path.Combine(TestApp.Dir, "event1.s_e");
            Show(1, 0);
            string[] event1 = Lines();
            TestApp.UI(() =>
            {
                using (BinaryWriter w = new BinaryWriter(new FileStream(file, FileMode.Create)))
                    Editor.WriteToFile(w);
                // Event 0x10 is shown so that reading the file replaces its lines with event 1's
                // lines.
                Editor.ShowEvent(0x10);
                using (BinaryReader r = new BinaryReader(new FileStream(file, FileMode.Open)))
                    Editor.ReadFromFile(r);
            });
            Assert.Equal(event1, Lines());
            // Only after Save events does the stored event 0x10 hold the imported line and carry
            // the modified mark.
            TestApp.Click("saveEventsToolStripMenuItem");
            Assert.Equal(event1[3], Editor.getEvents()[0x10].getEvent(3).getDescription());
            Assert.True(Editor.getEvents()[0x10].modified);
        }

        [Fact]
        public void TheViewLinkOfAMapObjectShowsItsEvent()
        {
            TestApp.NewProject(TestRom.Build(), "events-link");
            TestApp.UI(() => TestApp.Form.ShowEvent(1, 3));
            Assert.Equal("eventsNode", TestApp.UI(() => TestApp.Get<TreeView>(TestApp.Form, "categoriesTree").SelectedNode.Name));
            Assert.Equal("Bye", Lines()[3]);
            Assert.Equal(3, TestApp.UI(() => List.SelectedIndex));
        }

        /// <summary>
        /// Builds an event of the given type code with these arguments, taking the type from the
        /// editor's type table.
        /// </summary>
        private static Event E(int[] code, params object[] args)
        {
            return new Event(EventEditorControl.getEventByType(code), args);
        }

        [Fact]
        public void ThePanelsGiveTheArgumentTypesTheEncoderWrites()
        {
            TestApp.NewProject(TestRom.Build(), "events-panels");
            Events list = new Events(1);
            TestApp.UI(() =>
            {
                // The jump and audio panels need the event editor and the music editor set before
                // use, so they are made here and reused.
                JumpEditorControl jump = new JumpEditorControl();
                jump.setEventEditorControl(Editor);
                PlayAudioEventControl audio = new PlayAudioEventControl();
                audio.setMusicEditor(TestApp.Get<MusicEditorControl>(TestApp.Form, "musicEditor"));
                var cases = new List<Tuple<EditorControlInterface, Event>> {
                    Tuple.Create<EditorControlInterface, Event>(new DialogueEditorControl(), E(new[] { 0x100 }, "Hi\r[SPRITE]", 2)),
                    Tuple.Create<EditorControlInterface, Event>(jump, E(new[] { 17 }, 0x1A0)),
                    Tuple.Create<EditorControlInterface, Event>(jump, E(new[] { 39 }, 0x7FF)),
                    Tuple.Create<EditorControlInterface, Event>(new SleepControl(), E(new[] { 40 }, (byte)0x3C)),
                    Tuple.Create<EditorControlInterface, Event>(new IncrementDecrementEventFlagControl(), E(new[] { 42 }, (byte)5)),
                    Tuple.Create<EditorControlInterface, Event>(new ColorEditorControl(), E(new[] { 45, 6 }, (byte)8, (byte)128, (byte)248)),
                    Tuple.Create<EditorControlInterface, Event>(new SetEventFlagControl(), E(new[] { 48 }, (byte)0x12, (byte)3)),
                    Tuple.Create<EditorControlInterface, Event>(new CharacterAnimationControl(), E(new[] { 49 }, (byte)1, (byte)2)),
                    Tuple.Create<EditorControlInterface, Event>(new MoveCharacterControl(), E(new[] { 50 }, (byte)1, "left", (byte)5)),
                    Tuple.Create<EditorControlInterface, Event>(new ConditionalJumpControl(), E(new[] { 66 }, (byte)7, (byte)1, (byte)3, 0, 0)),
                    Tuple.Create<EditorControlInterface, Event>(new ShiftTextControl(), E(new[] { 0x59 }, (byte)4)),
                    Tuple.Create<EditorControlInterface, Event>(new DefineOptionControl(), E(new[] { 0x5a }, (byte)6)),
                    Tuple.Create<EditorControlInterface, Event>(new EndOptionSelectionControl(), E(new[] { 0x5b })),
                    Tuple.Create<EditorControlInterface, Event>(new EndOptionSelectionControl(), E(new[] { 0x5b, 0, 0 })),
                    Tuple.Create<EditorControlInterface, Event>(audio, E(new[] { 64, 1 }, (byte)5, (byte)0, (byte)1)),
                    Tuple.Create<EditorControlInterface, Event>(new UnknownEditorControl(), E(new[] { 45, 2 })),
                    Tuple.Create<EditorControlInterface, Event>(new EmptyEditorControl(), E(new[] { 0x50 })),
                };
                // Each panel is given an event and asked for one back, so the list holds the
                // panels' output rather than the events built above.
                foreach (var c in cases)
                {
                    c.Item1.setData(c.Item2);
                    list.addEvent(c.Item1.getEvent());
                }
                // The raw panel is filled for code 0x51, then its byte box is set to 0b; the
                // output shows 0x0B where 0x51 would be.
                UnknownEditorControl raw = new UnknownEditorControl();
                raw.setData(E(new[] { 0x51 }));
                TestApp.Get<TextBox>(raw, "bytes").Text = "0b";
                list.addEvent(raw.getEvent());
                // Code 0 ends the data, as the final 0 byte of the expected bytes shows.
                list.addEvent(E(new[] { 0 }));
            });
            // Traced on the plain cases: sleep code 40 with 0x3C gives 0x28 0x3C, and set flag 48
            // with 0x12 and 3 gives 0x30 0x12 3. End option 0x5B with no arguments gives the
            // single byte 0x5B, while its form with two zero arguments gives 0x5B 0 0.
            byte[] data = (byte[])TestApp.Call(new SOMEventLoader(Editor), "getRomData", list, new Dictionary<string, byte>());
            Assert.Equal(TestRom.Text("Hi").Concat(new byte[] { 0x7F, 0x57, 2, 0x11, 0xA0, 0x27, 0xFF, 0x28, 0x3C, 0x2A, 5, 0x2D, 6, 0x01, 0x7E,
                0x30, 0x12, 3, 0x31, 1, 2, 0x32, 1, 0xC5, 0x42, 7, 0x13, 0x59, 4, 0x5A, 6, 0x5B, 0x5B, 0, 0, 0x40, 1, 5, 0, 1, 0x2D, 2, 0x50, 0x0B, 0 }), data);
            // Decoding the bytes again must give the same descriptions, line by line.
            Events back = (Events)TestApp.Call(new SOMEventLoader(Editor), "getEvents", data, 1);
            Assert.Equal(Enumerable.Range(0, list.numEvents()).Select(i => list.getEvent(i).getDescription()),
                Enumerable.Range(0, back.numEvents()).Select(i => back.getEvent(i).getDescription()));

            // a conditional right before the end of the data; an argument with no value
            back = (Events)TestApp.Call(new SOMEventLoader(Editor), "getEvents", new byte[] { 0x42, 7, 0x13, 0 }, 1);
            Assert.Equal(new[] { 66, 0 }, Enumerable.Range(0, back.numEvents()).Select(i => back.getEvent(i).getType().getType()[0]));
            // A null argument must survive Serialize and DeSerialize as null, between its two
            // neighbours.
            Assert.Equal(new object[] { (byte)1, null, (byte)5 }, Event.DeSerialize(E(new[] { 50 }, (byte)1, null, (byte)5).Serialize()).getArgs());
        }
    }
}
