/*
 * Lets the user build or change one scripted event by choosing an event kind in a tree and editing
 * it in the panel mapped to that kind. init fills three dictionaries keyed by tree-node name: the
 * event types each node accepts, the localized descriptions and the editing panels. Selecting a
 * node runs selectType, which hides every panel, switches the working event in editEvent to a
 * matching type and shows the mapped panel, or the raw panel when the node has no type list. Ok
 * reads the finished event back from the shown panel, while Cancel or closing the window leaves
 * getEvent returning null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralrator.events
{
    public partial class EventEditor : Form, EventEditorInterface, LanguageAware
    {
        // Maps the type name to the corresponding Event
        public Dictionary<string, EventType[]> typeSelections = new Dictionary<string, EventType[]>();
        /// <summary>
        /// Localized description per node name, filled by processNode and shown in label1 by
        /// selectType; a node with no translated description has no entry, and the label is hidden
        /// for it.
        /// </summary>
        public Dictionary<string, string> typeDescriptions = new Dictionary<string, string>();
        /// <summary>
        /// Editing panel per node name. Several names share one panel (both jump kinds use
        /// jumpEditorControl1), so a panel must read everything it needs from the event passed to
        /// setData.
        /// </summary>
        public Dictionary<string, EditorControlInterface> typeControls = new Dictionary<string, EditorControlInterface>();

        /// <summary>
        /// Working event that the panels edit; on Ok it is replaced with the event the shown panel
        /// returns, and on Cancel or an unconfirmed close it is set to null.
        /// </summary>
        public Event editEvent;
        /// <summary>
        /// Node name selected before the current one; treeView1_AfterSelect updates it only after
        /// selectType runs, so during selectType it still holds the earlier node, or null on the
        /// first selection.
        /// </summary>
        private string prevSelection = null;
        /// <summary>
        /// Set only by the Ok button; EventEditor_FormClosing nulls editEvent while it is false.
        /// </summary>
        private bool confirmed = false;

        /// <summary>
        /// Use this constructor to create a NEW event
        /// </summary>
        public EventEditor(EventEditorControl editorControl, MusicEditorControl musicEditor)
        {
            InitializeComponent();
            // init must run after InitializeComponent, since it translates the tree nodes and maps
            // the designer-created panels.
            init();
            // The initial type, with code -1, appears in no typeSelections list, so the selection
            // below makes selectType take the first type of the chosen node and allocate its
            // argument array.
            editEvent = new Event(new EventType(new[] { -1 }, 0, "", null), new object[0]);
            TreeNode treeNode = findByName(this.treeView1.Nodes, "TypeSelectionDialogue");
            if (treeNode != null)
            {
                // Setting SelectedNode raises AfterSelect, which runs selectType for the Dialogue
                // node and gives editEvent the Dialogue type and an empty argument array before
                // the dialog is shown.
                this.treeView1.SelectedNode = treeNode;
            }
            Form1.TRANSLATION.registerLanguageAware(this);
            jumpEditorControl1.setEventEditorControl(editorControl);
            playAudioEventControl1.setMusicEditor(musicEditor);
            // Hooks the close handler so that closing the window without Ok makes getEvent return
            // null.
            this.FormClosing += EventEditor_FormClosing;
        }

        void EventEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ok sets confirmed before calling Close, so the panel's event survives only on that
            // path.
            if (!confirmed)
            {
                editEvent = null;
            }
        }

        /// <summary>
        /// Ignores newLanguage and rereads every message through Form1.TRANSLATION, walking all
        /// root nodes, including group nodes such as Node0.
        /// </summary>
        public void languageChanged(string newLanguage)
        {
            TreeNodeCollection rootNodes = treeView1.Nodes;
            foreach (TreeNode node in rootNodes)
            {
                processNode(node);
            }
        }

        private void processNode(TreeNode tn)
        {
            // Keys are built from the node Name, not its Text, so they stay stable after Text is
            // translated; for example, the Dialogue node reads
            // eventEditor.TypeSelectionDialogue.description and
            // eventEditor.TypeSelectionDialogue.nodeText.
            string messagePrefix = "eventEditor." + tn.Name + ".";
            string desc = Form1.TRANSLATION.getMessage(messagePrefix + "description");
            string newtext = Form1.TRANSLATION.getMessage(messagePrefix + "nodeText");
            // When getMessage returns the "<<NULL>>" marker, the previous description and the
            // designer text are kept.
            if (desc != "<<NULL>>")
            {
                typeDescriptions[tn.Name] = desc;
            }
            if (newtext != "<<NULL>>")
            {
                tn.Text = newtext;
            }
            TreeNodeCollection nodes = tn.Nodes;
            if (nodes != null)
            {
                // Recurses into the children so nested nodes at any depth are translated.
                foreach (TreeNode child in nodes)
                {
                    processNode(child);
                }
            }
        }

        /// <summary>
        /// Use this constructor when EDITING an existing event (i.e. dialogue or jump event)
        /// </summary>
        public EventEditor(Event editEvent, EventEditorControl editorControl, MusicEditorControl musicEditor)
        {
            InitializeComponent();
            init();
            jumpEditorControl1.setEventEditorControl(editorControl);
            playAudioEventControl1.setMusicEditor(musicEditor);

            // The dialog edits a copy, so Cancel leaves the caller's event unchanged.
            this.editEvent = editEvent.copy();

            EventType type = editEvent.getType();
            LoggingServer.logDebug("Sel item " + listBox1.SelectedItem, "event");
            TreeNode tn;
            bool found = false;
            // Scans every node's type list for the current type, compared with ==. The loop does
            // not stop at a match, so if several lists held the type, the last key enumerated
            // would win.
            foreach (string name in typeSelections.Keys)
            {
                bool match = false;
                foreach (EventType t in typeSelections[name])
                {
                    if (t == type)
                    {
                        match = true;
                    }
                }
                if (match)
                {
                    // Setting the list box raises listBox1_SelectedIndexChanged and runs
                    // selectType once; selecting the tree node below runs it again through
                    // AfterSelect. Because the copy's type is in the list, both runs keep its type
                    // and arguments.
                    listBox1.SelectedItem = name;
                    tn = findByName(this.treeView1.Nodes, name);
                    if (tn != null)
                    {
                        this.treeView1.SelectedNode = tn;
                        found = true;
                    }
                }

            }
            LoggingServer.logDebug("Found = " + found, "event");

            // If not, open in raw editing mode.
            if (!found)
            {
                // Here editEvent is the constructor parameter, not the copy held in the field.
                unknownEditorControl1.setData(editEvent);
                unknownEditorControl1.Visible = true;
                // Selecting the raw node reaches selectType while prevSelection is still null, so
                // the raw panel is loaded again with the field's copy rather than reset.
                tn = findByName(this.treeView1.Nodes, "TypeSelectionUnknownRaw");
                if (tn != null)
                {
                    this.treeView1.SelectedNode = tn;
                }
            }
            // Closing the window without Ok makes getEvent return null, as for a new event.
            this.FormClosing += EventEditor_FormClosing;
        }

        /// <summary>
        /// Depth-first search by node Name that visits a node before its children and returns the
        /// first match, or null when no node in the collection has that name.
        /// </summary>
        private TreeNode findByName(TreeNodeCollection nodes, String text)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn.Name.Equals(text))
                {
                    return tn;
                }
                else if (tn.Nodes != null && tn.Nodes.Count != 0)
                {
                    TreeNode found = findByName(tn.Nodes, text);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null after Cancel or an unconfirmed close; otherwise returns the event built by
        /// the shown panel.
        /// </summary>
        public Event getEvent()
        {
            return editEvent;
        }

        private void init()
        {
            // Translation runs first so that typeDescriptions is filled before any selection reads
            // it.
            languageChanged(Form1.TRANSLATION.getLanguage());
            // Each key is a tree-node name. Its array lists the event types that node accepts, and
            // the first entry is the one selectType assigns when the current event matches none of
            // them.
            typeSelections["TypeSelectionEndOfEvent"] = new EventType[] { EventEditorControl.getEventByType(new[] { 0 }) };
            typeControls["TypeSelectionEndOfEvent"] = emptyEditorControl1;

            typeSelections["TypeSelectionReturnFromSubroutine"] = new EventType[] { EventEditorControl.getEventByType(new[] { 2 }) };
            typeControls["TypeSelectionReturnFromSubroutine"] = emptyEditorControl1;

            typeSelections["TypeSelectionCharacterAnimWait"] = new EventType[] { EventEditorControl.getEventByType(new[] { 8 }) };
            typeControls["TypeSelectionCharacterAnimWait"] = emptyEditorControl1;

            // Eight codes, 16 through 23, all open as Jump to Event and share jumpEditorControl1.
            // Editing an event of code 18 keeps 18, while switching here from another kind gives
            // 16.
            typeSelections["TypeSelectionJumpToEvent"] = new EventType[] { EventEditorControl.getEventByType(new[] { 16 }), EventEditorControl.getEventByType(new[] { 17 }), EventEditorControl.getEventByType(new[] { 18 }), EventEditorControl.getEventByType(new[] { 19 }), EventEditorControl.getEventByType(new[] { 20 }), EventEditorControl.getEventByType(new[] { 21 }), EventEditorControl.getEventByType(new[] { 22 }), EventEditorControl.getEventByType(new[] { 23 }) };
            typeControls["TypeSelectionJumpToEvent"] = jumpEditorControl1;

            typeSelections["TypeSelectionJumpToSubroutineEvent"] = new EventType[] { EventEditorControl.getEventByType(new[] { 32 }), EventEditorControl.getEventByType(new[] { 33 }), EventEditorControl.getEventByType(new[] { 34 }), EventEditorControl.getEventByType(new[] { 35 }), EventEditorControl.getEventByType(new[] { 36 }), EventEditorControl.getEventByType(new[] { 37 }), EventEditorControl.getEventByType(new[] { 38 }), EventEditorControl.getEventByType(new[] { 39 }) };
            typeControls["TypeSelectionJumpToSubroutineEvent"] = jumpEditorControl1;

            // Wait for Button Press and Sleep share a first code and are told apart by the longer
            // code array passed to getEventByType; the same holds for the 45 and 64 entries below.
            typeSelections["TypeSelectionWaitForButtonPress"] = new EventType[] { EventEditorControl.getEventByType(new[] { 40, 0 }) };
            typeControls["TypeSelectionWaitForButtonPress"] = emptyEditorControl1;

            typeSelections["TypeSelectionSleep"] = new EventType[] { EventEditorControl.getEventByType(new[] { 40 }) };
            typeControls["TypeSelectionSleep"] = sleepControl1;

            typeSelections["TypeSelectionIncrementEventFlag"] = new EventType[] { EventEditorControl.getEventByType(new[] { 41 }) };
            typeControls["TypeSelectionIncrementEventFlag"] = incrementDecrementEventFlagControl1;

            typeSelections["TypeSelectionDecrementEventFlag"] = new EventType[] { EventEditorControl.getEventByType(new[] { 42 }) };
            typeControls["TypeSelectionDecrementEventFlag"] = incrementDecrementEventFlagControl1;

            typeSelections["TypeSelectionPaletteFlashA"] = new EventType[] { EventEditorControl.getEventByType(new[] { 45, 5 }) };
            typeControls["TypeSelectionPaletteFlashA"] = colorEditorControl1;

            typeSelections["TypeSelectionPaletteFlashB"] = new EventType[] { EventEditorControl.getEventByType(new[] { 45, 6 }) };
            typeControls["TypeSelectionPaletteFlashB"] = colorEditorControl1;

            typeSelections["TypeSelectionPaletteFlashRestore"] = new EventType[] { EventEditorControl.getEventByType(new[] { 45, 7 }) };
            typeControls["TypeSelectionPaletteFlashRestore"] = emptyEditorControl1;

            typeSelections["TypeSelectionCenterCameraOnCharacter"] = new EventType[] { EventEditorControl.getEventByType(new[] { 45, 8 }) };
            typeControls["TypeSelectionCenterCameraOnCharacter"] = emptyEditorControl1;

            typeSelections["TypeSelectionSetEventFlag"] = new EventType[] { EventEditorControl.getEventByType(new[] { 48 }) };
            typeControls["TypeSelectionSetEventFlag"] = setEventFlagControl1;

            typeSelections["TypeSelectionCharacterAnimation"] = new EventType[] { EventEditorControl.getEventByType(new[] { 49 }) };
            typeControls["TypeSelectionCharacterAnimation"] = characterAnimationControl1;

            typeSelections["TypeSelectionCharacterMove"] = new EventType[] { EventEditorControl.getEventByType(new[] { 50 }) };
            typeControls["TypeSelectionCharacterMove"] = moveCharacterControl1;

            typeSelections["TypeSelectionConditionalJump"] = new EventType[] { EventEditorControl.getEventByType(new[] { 66 }) };
            typeControls["TypeSelectionConditionalJump"] = conditionalJumpControl1;

            typeSelections["TypeSelectionShiftText"] = new EventType[] { EventEditorControl.getEventByType(new[] { 89 }) };
            typeControls["TypeSelectionShiftText"] = shiftTextControl1;

            typeSelections["TypeSelectionOpenDialogueBox"] = new EventType[] { EventEditorControl.getEventByType(new[] { 80 }) };
            typeControls["TypeSelectionOpenDialogueBox"] = emptyEditorControl1;

            typeSelections["TypeSelectionCloseDialogueBox"] = new EventType[] { EventEditorControl.getEventByType(new[] { 81 }) };
            typeControls["TypeSelectionCloseDialogueBox"] = emptyEditorControl1;

            typeSelections["TypeSelectionClearDialogueBox"] = new EventType[] { EventEditorControl.getEventByType(new[] { 82 }) };
            typeControls["TypeSelectionClearDialogueBox"] = emptyEditorControl1;

            typeSelections["TypeSelectionBeginOptionSelection"] = new EventType[] { EventEditorControl.getEventByType(new[] { 88 }) };
            typeControls["TypeSelectionBeginOptionSelection"] = emptyEditorControl1;

            typeSelections["TypeSelectionDefineOption"] = new EventType[] { EventEditorControl.getEventByType(new[] { 90 }) };
            typeControls["TypeSelectionDefineOption"] = defineOptionControl1;

            // Two accepted types: a new End Option Selection gets the first, the three-element
            // code, while an existing event of code 91 keeps its own.
            typeSelections["TypeSelectionEndOptionSelection"] = new[] {EventEditorControl.getEventByType(new[] {91, 0, 0}),
                EventEditorControl.getEventByType(new[] { 91 })};
            typeControls["TypeSelectionEndOptionSelection"] = endOptionSelectionControl1;

            typeSelections["TypeSelectionDialogue"] = new EventType[] { EventEditorControl.getEventByType(new[] { 0x100 }) };
            typeControls["TypeSelectionDialogue"] = dialogueEditorControl2;

            typeSelections["TypeSelectionPlaySong"] = new EventType[] { EventEditorControl.getEventByType(new[] { 64, 1 }) };
            typeControls["TypeSelectionPlaySong"] = playAudioEventControl1;

            typeSelections["TypeSelectionPlaySound"] = new EventType[] { EventEditorControl.getEventByType(new[] { 64, 2 }) };
            typeControls["TypeSelectionPlaySound"] = playAudioEventControl1;

            // Raw has a panel but no type list, as have TypeSelectionInvisibilityToggle and
            // TypeSelectionEarthquake, whose bytes are entered raw. selectType treats every name
            // missing from typeSelections this way.
            typeControls["TypeSelectionUnknownRaw"] = unknownEditorControl1;
            typeControls["TypeSelectionInvisibilityToggle"] = unknownEditorControl1;
            typeControls["TypeSelectionEarthquake"] = unknownEditorControl1;

            if (dialogueEditorControl1 == null)
            {
                LoggingServer.logDebug("what the fuck?", "event");
            }
            // The list box mirrors the keys so that the edit constructor can select a kind by
            // name.
            foreach (string s in typeSelections.Keys)
            {
                this.listBox1.Items.Add(s);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectType((String)listBox1.SelectedItem);
        }

        private void selectType(string sel)
        {
            try
            {
                // All panels start hidden, so only the one chosen below is visible; group nodes
                // such as Node0 return right after this with nothing shown, the label unchanged
                // and Ok off.
                foreach (EditorControlInterface control in typeControls.Values)
                {
                    ((UserControl)control).Visible = false;
                }

                LoggingServer.logDebug("New selection " + sel, "event");
                if (sel == null || sel.Length == 0 || !sel.StartsWith("TypeSelection"))
                {
                    button1.Enabled = false;
                    return;
                }
                string desc;
                if (typeDescriptions.ContainsKey(sel))
                {
                    desc = typeDescriptions[sel];
                    // Translations store line breaks as the two characters backslash and n, which
                    // are turned here into real newlines.
                    this.label1.Text = desc.Replace("\\n", Environment.NewLine);
                    this.label1.Visible = true;
                }
                else
                {
                    this.label1.Visible = false;
                }
                if (!typeSelections.ContainsKey(sel))
                {
                    // The panel is reset only when the user moves to the raw node from another
                    // node. On the first selection, and for other names without a type list, the
                    // raw panel is loaded with the working event.
                    if (prevSelection != null && sel == "TypeSelectionUnknownRaw")
                    {
                        unknownEditorControl1.reset();
                    }
                    else
                    {
                        unknownEditorControl1.setData(editEvent);
                    }
                    unknownEditorControl1.Visible = true;
                    button1.Enabled = true;
                    // Widens the form to the 370-pixel tree column plus the panel; for example,
                    // 370 + 184 = 554 for the raw panel.
                    this.Width = 370 + unknownEditorControl1.Width;
                    return;
                }
                // Ok is enabled again on the way to a typed panel, as in the raw branch above.
                button1.Enabled = true;

                EventType type = null;
                foreach (EventType t in typeSelections[sel])
                {
                    if (t == editEvent.getType())
                    {
                        type = t;
                    }
                }
                // If the current type is one this node accepts, it and its arguments are kept.
                // Otherwise the first accepted type is set and the arguments are replaced by a
                // fresh array of getArgsNum() null slots, so values from the previous kind are
                // dropped.
                if (type == null)
                {
                    type = typeSelections[sel][0];
                    editEvent.setType(type);
                    editEvent.setArgs(new object[type.getArgsNum()]);
                }
                else
                {
                    editEvent.setType(type);
                }

                if (typeControls.ContainsKey(sel))
                {
                    typeControls[sel].setData(editEvent);
                }
                ((UserControl)typeControls[sel]).Visible = true;
                // The empty panel adds no width, so the form keeps only the 370-pixel tree column.
                if (typeControls[sel] == emptyEditorControl1)
                {
                    this.Width = 370;
                }
                else
                {
                    this.Width = 370 + ((Control)typeControls[sel]).Width;
                }
                // Empty panels are also told the node's first accepted type.
                if (typeControls[sel] is EmptyEditorControl)
                {
                    ((EmptyEditorControl)typeControls[sel]).setEventType(typeSelections[sel][0]);
                }                                                                                 
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, leaving the dialog open with the panels
                // possibly all hidden.
                LoggingServer.log("" + ex);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // This must be set before Close so that EventEditor_FormClosing keeps the result.
            confirmed = true;

            editEvent = null;

            // The key is the selected tree node's Name, so the result comes from that node's panel
            // rather than from the editEvent field.
            string selected = treeView1.SelectedNode.Name;
            editEvent = typeControls[selected].getEvent();


            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing with confirmed still false, which nulls editEvent again.
            editEvent = null;
            Close();
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode tn = this.treeView1.SelectedNode;
            if (tn != null)
            {
                // selectType runs before prevSelection is updated, which is how it tells a first
                // selection from a later one.
                selectType(tn.Name);
                prevSelection = tn.Name;
            }
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
