/*
 * Reads, edits and writes the game's event scripts. The constructor registers every known opcode
 * with the editor control. LoadEvents reads the pointer tables and the DTE pair tables, then takes
 * each event either from a project override or by parsing its bytes in getEvents. SaveEvents picks
 * a new set of frequent character pairs from the current dialogue, re-encodes each event through
 * getRomData, rewrites the pointer table and patches in small machine-code routines. Most opcode
 * families are decoded in getEvents and encoded in getRomData by matching branches, so a change to
 * one side must be made on the other as well.
 */
using Ralrator.events;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Holds the editor control and the DTE table shared by loading and parsing; getEvents depends
    /// on dteTable, so LoadEvents must fill it before any event bytes are parsed.
    /// </summary>
    public class SOMEventLoader
    {
        /// <summary>
        /// File offset of the 16-bit event pointer table. SaveEvents writes 0xA00 entries here, two
        /// bytes each, so its end marker lands at 0x90200 + 0x1400 = 0x91600, just before the first
        /// write block at 0x91602.
        /// </summary>
        private const int EVENT_LOCATION_DEFINITIONS_START_A = 0x90200;
        /// <summary>
        /// Base of the second pointer table that LoadEvents reads for entries past lastEventUsed;
        /// SaveEvents also uses it as the start of the second write block.
        /// </summary>
        private const int EVENT_LOCATION_DEFINITIONS_START_B = 0xa0200;

        /// <summary>
        /// File offset of the three-byte little-endian address of the DTE pair table, read by
        /// LoadEvents and rewritten by SaveEvents.
        /// </summary>
        private const int DTE_SOURCE = 0x191a;

        /// <summary>
        /// File offset of one byte giving the first code of the upper DTE range; LoadEvents maps
        /// each code from that byte up to 0xFF.
        /// </summary>
        private const int DTE_BLOCK2_START_SOURCE = 0x18f6;

        /// <summary>
        /// Owns the registered event types and the per-event Events lists; every read and write in
        /// this class goes through it.
        /// </summary>
        EventEditorControl editControl;

        /// <summary>
        /// Type with code 0x100, which does not fit in a byte; getEvents attaches it to decoded
        /// text runs, and getRomData recognises dialogue by that code.
        /// </summary>
        EventType dialogueEventType;

        /// <summary>
        /// Maps a single code byte to the two characters it expands to; filled by LoadEvents, read
        /// by getEvents.
        /// </summary>
        Dictionary<byte, string> dteTable = new Dictionary<byte, string>();

        /// <summary>
        /// Gates the pair-selection loop in SaveEvents; when false no pairs are chosen, so the pair
        /// table is not written and dialogue is saved one byte per character.
        /// </summary>
        bool doDteStuff = true;
     
        /// <summary>
        /// Registers the opcode table on the given control at once, so the control can match events
        /// before LoadEvents is called.
        /// </summary>
        public SOMEventLoader(EventEditorControl editControl)
        {
            this.editControl = editControl;
            addSomEventTypes();
        }

        /// <summary>
        /// Each call passes the code bytes, the count of argument bytes after them, a format string
        /// whose {n} slots are filled from the arguments, and a font. getEvents' generic branch
        /// reads exactly that many bytes after the code.
        /// </summary>
        private void addSomEventTypes()
        {
            EventFontSettings func = new EventFontSettings(FontStyle.Regular, Color.Gray, false, false);
            EventFontSettings dialogue = new EventFontSettings(FontStyle.Bold, Color.FromArgb(0x80, 0x80, 0xff), true, true);
            EventFontSettings textOption = new EventFontSettings(FontStyle.Bold, Color.FromArgb(0x80, 0x80, 0xff), false, true);
            EventFontSettings jump = new EventFontSettings(FontStyle.Regular, Color.FromArgb(0xff, 0xff, 0x80), false, false);
            EventFontSettings redundant = new EventFontSettings(FontStyle.Regular, Color.FromArgb(0x80, 0xff, 0x80), false, false);

            // Code 0 also ends parsing: getEvents returns as soon as it adds an event with this
            // code.
            editControl.addEventType(new int[] { 0 }, 0, "--End of Event--", func);
            editControl.addEventType(new int[] { 1 }, 0, "UNKNOWN 1", redundant);

            editControl.addEventType(new int[] { 2 }, 0, "Return to calling event", jump);
            editControl.addEventType(new int[] { 3 }, 0, "Move all chars to player 1 position", jump);

            editControl.addEventType(new int[] { 4 }, 0, "Toggle Invisibility A", redundant);
            editControl.addEventType(new int[] { 5 }, 0, "Toggle Invisibility B", redundant);
            editControl.addEventType(new int[] { 6 }, 0, "UNKNOWN 6", redundant);
            editControl.addEventType(new int[] { 7 }, 0, "UNKNOWN 7", redundant);
            editControl.addEventType(new int[] { 8 }, 0, "Wait for character animation", redundant);
            editControl.addEventType(new int[] { 9 }, 0, "UNKNOWN x09", func);
            editControl.addEventType(new int[] { 10 }, 0, "Refresh map state", func);
            editControl.addEventType(new int[] { 13 }, 0, "Intro scene", func);
            editControl.addEventType(new int[] { 14 }, 0, "Open Sell menu", func);
            editControl.addEventType(new int[] { 15 }, 0, "Open Weapon Upgrade menu", func);

            // For 0x10–0x17 the low three bits of the code select a 0x100-wide page of event
            // numbers. getEvents adds the page and getRomData subtracts it; for example 0x12
            // followed by 0x34 means event 0x234.
            editControl.addEventType(new int[] { 16 }, 1, "Jump to event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 17 }, 1, "Jump to event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 18 }, 1, "Jump to event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 19 }, 1, "Jump to event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 20 }, 1, "Jump to event 0x{0:x2}", jump);

            // Decoded and encoded the same way as 0x10–0x14; only the font differs.
            editControl.addEventType(new int[] { 21 }, 1, "Jump to event 0x{0:x2}", func);
            editControl.addEventType(new int[] { 22 }, 1, "Jump to event 0x{0:x2}", func);
            editControl.addEventType(new int[] { 23 }, 1, "Jump to event 0x{0:x2}", func);

            // getEvents adds 0, 0x100, 0x200 or 0x300 to the argument for 0x18–0x1B, and
            // getRomData writes the argument cast to a byte.
            editControl.addEventType(new int[] { 24 }, 1, "Use doorway 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 25 }, 1, "Use doorway 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 26 }, 1, "Use doorway 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 27 }, 1, "Use doorway 0x{0:x2}", redundant);

            editControl.addEventType(new int[] { 28 }, 1, "Flammie from pos 0x{0:x2}", func);
            editControl.addEventType(new int[] { 29 }, 1, "Cannon from pos 0x{0:x2}", func);

            editControl.addEventType(new int[] { 30 }, 1, "Add item/weapon/armor 0x{0:x2} to inventory", func);

            // Two-byte codes are registered ahead of the one-byte fallback with the same first
            // byte. getEvents takes the first type whose match succeeds, so when getEventTypes
            // keeps this order, 31 followed by a listed subcode reads as that command and any
            // other second byte becomes the argument of the {31} fallback.
            editControl.addEventType(new int[] { 31, 0 }, 0, "Name male character", func);
            editControl.addEventType(new int[] { 31, 1 }, 0, "Name female character", func);
            editControl.addEventType(new int[] { 31, 2 }, 0, "Name sprite character", func);
            editControl.addEventType(new int[] { 31, 3 }, 0, "Show flammie over rising continent", func);
            editControl.addEventType(new int[] { 31, 4 }, 0, "Show flammie over sinking continent", func);
            editControl.addEventType(new int[] { 31, 6 }, 0, "Save box", func);
            editControl.addEventType(new int[] { 31, 7 }, 0, "Reset game", func);

            editControl.addEventType(new int[] { 31, 8 }, 0, "Update weapons", func);
            editControl.addEventType(new int[] { 31, 9 }, 0, "Update weapons", func);
            editControl.addEventType(new int[] { 31, 10 }, 0, "Update weapons", func);
            editControl.addEventType(new int[] { 31, 11 }, 0, "Update weapons", func);

            editControl.addEventType(new int[] { 31, 12 }, 0, "Get chest item", func);

            editControl.addEventType(new int[] { 31 }, 1, "End game", func);



            // 0x20–0x27 use the same page-of-0x100 event numbering as 0x10–0x17 in both getEvents
            // and getRomData.
            editControl.addEventType(new int[] { 32 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 33 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 34 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 35 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 36 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 37 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 38 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 39 }, 1, "Jump to sub-routine event 0x{0:x2}", jump);

            // Added before {40}, so a 0x28 0x00 pair reads as this halt rather than as a zero-tick
            // sleep when types are tried in order.
            editControl.addEventType(new int[] { 40, 0 }, 0, "Halt dialogue until button pressed", func);

            editControl.addEventType(new int[] { 40 }, 1, "Sleep for 0x{0:x2} ticks", jump);



            editControl.addEventType(new int[] { 41 }, 1, "Increment event flag 0x{0:x2}", jump);
            editControl.addEventType(new int[] { 42 }, 1, "Decrement event flag 0x{0:x2}", jump);




            editControl.addEventType(new int[] { 43, 0 }, 0, "Add boy character to party", func);
            editControl.addEventType(new int[] { 43, 1 }, 0, "Add girl character to party", func);
            editControl.addEventType(new int[] { 43, 2 }, 0, "Add sprite character to party", func);
            editControl.addEventType(new int[] { 43 }, 1, "Add invalid character to party", func);

            editControl.addEventType(new int[] { 44, 0 }, 0, "Remove boy character from party", func);
            editControl.addEventType(new int[] { 44, 1 }, 0, "Remove girl character from party", func);
            editControl.addEventType(new int[] { 44, 2 }, 0, "Remove sprite character from party", func);
            editControl.addEventType(new int[] { 44 }, 1, "Remove invalid character from party", func);

            editControl.addEventType(new int[] { 45, 0 }, 0, "Screen flash", redundant);
            editControl.addEventType(new int[] { 45, 1 }, 0, "Screen flash off", redundant);
            editControl.addEventType(new int[] { 45, 2 }, 0, "Earthquake vertical", redundant);
            editControl.addEventType(new int[] { 45, 3 }, 0, "Earthquake horizontal", redundant);
            editControl.addEventType(new int[] { 45, 4 }, 0, "Earthquake off", redundant);
            // These two subcodes declare three arguments but take only two bytes. getEvents and
            // getRomData unpack and pack three 5-bit colour components specially.
            editControl.addEventType(new int[] { 45, 5 }, 3, "Palette flash; R={0} G={1} B={2}", redundant);
            editControl.addEventType(new int[] { 45, 6 }, 3, "Palette flash; R={0} G={1} B={2}", redundant);
            editControl.addEventType(new int[] { 45, 7 }, 0, "Palette flash: restore", redundant);
            editControl.addEventType(new int[] { 45, 8 }, 0, "Center camera on character", redundant);

            editControl.addEventType(new int[] { 46 }, 1, "Buy [0x{0:x2}]", func);

            editControl.addEventType(new int[] { 47, 0 }, 0, "Heal all", func);
            editControl.addEventType(new int[] { 47, 1 }, 0, "Restore boy character's HP", func);
            editControl.addEventType(new int[] { 47, 2 }, 0, "Restore girl character's HP", func);
            editControl.addEventType(new int[] { 47, 3 }, 0, "Restore sprite character's HP", func);
            // Subcodes 0x82 and 0x83 have the high bit set; any other second byte falls to the
            // {47} fallback.
            editControl.addEventType(new int[] { 47, 0x82 }, 0, "Restore girl character's MP", func);
            editControl.addEventType(new int[] { 47, 0x83 }, 0, "Restore sprite character's MP", func);
            editControl.addEventType(new int[] { 47 }, 1, "Heal unknown 0x{0:x2}", func);

            editControl.addEventType(new int[] { 48 }, 2, "Set event flag 0x{0:x2} to 0x{1:x2}", jump);

            editControl.addEventType(new int[] { 49 }, 2, "Player animation: 0x{0:x2} 0x{1:x2}", redundant);

            // Three arguments packed into two bytes: a character byte, then direction and distance
            // sharing one byte; both directions of conversion are handled specially.
            editControl.addEventType(new int[] { 50 }, 3, "Move character 0x{0:x2} {1}, distance 0x{2:x2}", redundant);

            editControl.addEventType(new int[] { 51 }, 2, "Background color 0x{0:x2} 0x{1:x2}", redundant);

            editControl.addEventType(new int[] { 52, 0 }, 1, "All players, animation: 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 52, 1 }, 1, "Boy character, animation: 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 52, 2 }, 1, "Girl character, animation: 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 52, 3 }, 1, "Sprite character, animation: 0x{0:x2}", redundant);
            editControl.addEventType(new int[] { 52 }, 2, "Character 0x{0:x2}, animation: 0x{1:x2}", redundant);

            editControl.addEventType(new int[] { 53 }, 0, "UNKNOWN 35", redundant);

            // Three declared arguments but only a 16-bit amount and one byte are stored; getEvents
            // builds two arguments from the three bytes.
            editControl.addEventType(new int[] { 54 }, 3, "Add gold: {0}. Unknown param (always 5F): 0x{1:x2}", redundant);

            editControl.addEventType(new int[] { 55 }, 3, "Remove gold: {0}. Unknown param (always 5F): 0x{1:x2}", redundant);

            editControl.addEventType(new int[] { 56 }, 1, "Unknown x38: 0x{0:x2}", func);

            editControl.addEventType(new int[] { 57, 0 }, 2, "Set current char's attribute 0x{0:x2} to 0x{1:x2}", func);
            editControl.addEventType(new int[] { 57, 1 }, 2, "Set boy char's attribute 0x{0:x2} to 0x{1:x2}", func);
            editControl.addEventType(new int[] { 57, 2 }, 2, "Set girl char's attribute 0x{0:x2} to 0x{1:x2}", func);
            editControl.addEventType(new int[] { 57, 3 }, 2, "Set sprite char's attribute 0x{0:x2} to 0x{1:x2}", func);
            editControl.addEventType(new int[] { 57 }, 3,
                "Set unknown char 0x{0:x2}'s attribute 0x{1:x2} to 0x{2:x2}", func);

            // Two code bytes plus three argument bytes; any other second byte is taken by the {64}
            // fallback as one of its four arguments.
            editControl.addEventType(new int[] { 64, 0x1 }, 3, "Play Song 0x{0:x2} (0x{1:x2} 0x{2:x2})", func);
            editControl.addEventType(new int[] { 64, 0x2 }, 3, "Play Sound effect 0x{0:x2} (0x{1:x2} 0x{2:x2})", func);
            editControl.addEventType(new int[] { 64, 0x80 }, 3, "Fade out audio? 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);

            editControl.addEventType(new int[] { 64 }, 4, "Play Unknown 0x{0:x2} 0x{1:x2} 0x{2:x2} 0x{3:x2}", func);

            // Stores the flag byte and one byte holding two 4-bit bounds; getRomData packs the
            // bounds into that byte.
            editControl.addEventType(new int[] { 66 }, 2,
                "If event flag 0x{0:x2} between 0x{1:x2} and 0x{2:x2} execute the next command:", jump);

            editControl.addEventType(new int[] { 0x49 }, 3,
                "Unknown 49 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);
            editControl.addEventType(new int[] { 0x4a }, 3,
                "Unknown 4A 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);
            editControl.addEventType(new int[] { 0x4b }, 3,
                "Unknown 4B 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);
            editControl.addEventType(new int[] { 0x4c }, 3,
                "Unknown 4C 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);
            editControl.addEventType(new int[] { 0x4d }, 3,
                "Unknown 4D 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);
            editControl.addEventType(new int[] { 0x4e }, 3,
                "Unknown 4E 0x{0:x2} 0x{1:x2} 0x{2:x2}", func);

            editControl.addEventType(new int[] { 0x50 }, 0, "Open dialogue box", func);
            editControl.addEventType(new int[] { 0x51 }, 0, "Close dialogue box", func);
            editControl.addEventType(new int[] { 0x52 }, 0, "Clear dialogue box", func);
            editControl.addEventType(new int[] { 0x58 }, 0, "Begin option selection", func);
            editControl.addEventType(new int[] { 0x59 }, 1, "Shift text 0x{0:x2} characters right", func);
            editControl.addEventType(new int[] { 0x5a }, 1, "Define option at 0x{0:x2}", func);
            // Three-byte form with two zero bytes, added before plain 0x5b so it wins when tried
            // first.
            editControl.addEventType(new int[] { 0x5b, 0, 0 }, 0, "End option selection, without cancel.  Define options.", func);
            editControl.addEventType(new int[] { 0x5b }, 0, "End option selection.  Define options.", func);
            editControl.addEventType(new int[] { 0x5d, 0x5f }, 0, "Open GP view", func);
            editControl.addEventType(new int[] { 0x5e }, 0, "Close GP view", func);

            // Two arguments: the decoded text and its line count. The format prints only the text.
            dialogueEventType = editControl.addEventType(new int[] { 0x100 }, 2, "{0}", dialogue);
        }
        /// <summary>
        /// Turns one Events back into bytes. An unmodified event is returned as its original bytes
        /// only when no pair table is in use. As soon as SaveEvents chose pairs, every event is
        /// re-encoded from its event list so that its dialogue uses the new codes.
        /// </summary>
        private byte[] getRomData(Events events, Dictionary<string, byte> dteRomValues)
        {
            if (!events.modified && dteRomValues.Count == 0)
            {
                return events.originalData;
            }
            List<byte> data = new List<byte>();
            for (int i = 0; i < events.numEvents(); i++)
            {
                Event e = events.getEvent(i);
                int[] type = e.getType().getType();
                object[] args = e.getArgs();
                LoggingServer.logDebug("Processing modified event " + e.getDescription(), "event");
                // Dialogue is written character by character, with name tags and pair codes
                // replacing the matching text.
                if (type[0] == 0x100)
                {
                    String dialogue = (String)args[0];
                    char[] dialogueChars = dialogue.ToCharArray();
                    int j = 0;
                    // Tracks the position within a 28-column line, so a pair code is never placed
                    // across the line boundary.
                    int column = 0;
                    while (j < dialogueChars.Length)
                    {
                        // Each name tag becomes 0x57 followed by 0, 1 or 2, the two-byte form
                        // getEvents turns back into a tag, and counts as six columns.
                        if (dialogue.Substring(j).StartsWith("[BOY]"))
                        {
                            data.Add(0x57);
                            data.Add(0x0);
                            j += 5;
                            column += 6;
                        }
                        else if (dialogue.Substring(j).StartsWith("[GIRL]"))
                        {
                            data.Add(0x57);
                            data.Add(0x1);
                            j += 6;
                            column += 6;
                        }
                        else if (dialogue.Substring(j).StartsWith("[SPRITE]"))
                        {
                            data.Add(0x57);
                            data.Add(0x2);
                            j += 8;
                            column += 6;
                        }
                        else
                        {
                            Boolean isValidDte = false;
                            // A pair is tried only for events below 0x800 (the same range
                            // SaveEvents counted), only when two characters remain, and not at
                            // column 27. Example: at column 26 a pair brings the column to 28,
                            // which wraps to 0; at column 27 a single character is written
                            // instead.
                            if (events.eventIndex < 0x800 && dteRomValues.Count > 0 && j < dialogueChars.Length - 1 && column != 27)
                            {
                                String str = dialogue.Substring(j, 2);
                                if (dteRomValues.ContainsKey(str))
                                {
                                    data.Add(dteRomValues[str]);
                                    j += 2;
                                    column += 2;
                                    isValidDte = true;
                                }
                            }
                            if (!isValidDte)
                            {
                                // The column is increased first and then reset on a carriage
                                // return, so a new line starts at 0.
                                data.Add(GlobalOffsetsAndStuff.byteTranslate(dialogueChars[j]));
                                column++;
                                if (dialogueChars[j] == '\r')
                                {
                                    column = 0;
                                }
                                j++;
                            }
                        }
                        // Wraps the column, e.g. 27 + 6 for a name tag gives 33, which becomes 5.
                        if (column >= 28)
                        {
                            column -= 28;
                        }
                    }
                }
                else
                {
                    // Non-dialogue events write their code bytes first, then their arguments in
                    // the form the matching getEvents branch read them.
                    for (int j = 0; j < type.Length; j++)
                    {
                        data.Add((byte)type[j]);
                    }
                    if (type[0] == 0x10 || type[0] == 0x20)
                    {
                        // Pages 0x10 and 0x20 hold event numbers below 0x100, so the value is
                        // written as is.
                        int first = (int)args[0];
                        data.Add((byte)(first));
                    }
                    else if (type[0] == 0x11 || type[0] == 0x21)
                    {
                        int first = (int)args[0];
                        // Removes the page added by getEvents, e.g. event 0x1A7 under code 0x11 is
                        // written as 0xA7.
                        data.Add((byte)(first - 0x100));
                    }
                    else if (type[0] == 0x12 || type[0] == 0x22)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x200));
                    }
                    else if (type[0] == 0x13 || type[0] == 0x23)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x300));
                    }
                    else if (type[0] == 0x14 || type[0] == 0x24)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x400));
                    }
                    else if (type[0] == 0x15 || type[0] == 0x25)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x500));
                    }
                    else if (type[0] == 0x16 || type[0] == 0x26)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x600));
                    }
                    else if (type[0] == 0x17 || type[0] == 0x27)
                    {
                        int first = (int)args[0];
                        data.Add((byte)(first - 0x700));
                    }
                    else if (type[0] == 0x18 || type[0] == 0x19 || type[0] == 0x1a || type[0] == 0x1b)
                    {
                        // getEvents adds a page chosen by the code for 0x18–0x1B; only the low
                        // byte of the event number is stored.
                        int first = (int)args[0];
                        data.Add((byte)(first));
                    }
                    else if (type[0] == 0x36 || type[0] == 0x37)
                    {
                        // The amount is written little-endian, then the extra byte; for example
                        // 1000 (0x03E8) is written E8 03.
                        int first = (int)args[0];
                        byte second = (byte)args[1];
                        data.Add((byte)first);
                        data.Add((byte)(first >> 8));
                        data.Add(second);
                    }
                    else if (type[0] == 0x2d && (type[1] == 0x05 || type[1] == 0x06))
                    {
                        // Each component is divided by 8 to five bits and packed into 15 bits: R
                        // in bits 0–4, G in bits 5–9, B in bits 10–14. Example: R=248, G=8, B=16
                        // gives 31, 1, 2, which pack to 0x3F and 0x08.
                        byte first = (byte)args[0];
                        byte second = (byte)args[1];
                        byte third = (byte)args[2];
                        first = (byte)(first / 8);
                        second = (byte)(second / 8);
                        third = (byte)(third / 8);
                        byte firstElem = (byte)((first) | ((second & 7) << 5));
                        byte secondElem = (byte)(second >> 3 | third << 2);
                        data.Add(firstElem);
                        data.Add(secondElem);
                    }
                    else if (type[0] == 0x32)
                    {
                        // The direction goes into the top two bits and the distance into the low
                        // six, so the distance must stay below 64. "left" with distance 5 gives
                        // 0xC5; an unrecognised direction string is written as up.
                        byte charSelect = (byte)args[0];
                        string dir = (string)args[1];
                        byte dist = (byte)args[2];
                        byte dirCode = 0;
                        if (dir == "up")
                        {
                            dirCode = 0;
                        }
                        if (dir == "down")
                        {
                            dirCode = 1;
                        }
                        if (dir == "right")
                        {
                            dirCode = 2;
                        }
                        if (dir == "left")
                        {
                            dirCode = 3;
                        }
                        data.Add(charSelect);
                        data.Add((byte)((dirCode << 6) | dist));
                    }
                    else if (type[0] == 0x42)
                    {
                        // The lower bound goes into the high nibble and the upper bound into the
                        // low nibble, e.g. 2 and 5 give 0x25.
                        byte expLineNum = (byte)args[0];
                        byte range = 0;
                        range |= (byte)(((byte)args[1]) << 4);
                        range |= (byte)args[2];
                        data.Add(expLineNum);
                        data.Add(range);
                    }
                    else
                    {
                        // Every argument here must be a boxed byte, as getEvents' generic branch
                        // stores them. A boxed int or string fails the unboxing cast; the code and
                        // value are logged and the exception is rethrown.
                        for (int j = 0; j < args.Length; j++)
                        {
                            try
                            {
                                data.Add((byte)args[j]);
                            }
                            catch(InvalidCastException ex)
                            {
                                LoggingServer.log("Oh fuck: " + type[0] + " .. " + args[j]);
                                throw ex;
                            }
                        }
                    }
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Parses one event's raw bytes into an Events list. At each position it tries the
        /// registered types, then a run of text, then falls back to a one-byte unknown event. It
        /// stops after the first code-0 event.
        /// </summary>
        private Events getEvents(byte[] romData, int eventNum)
        {
            Events eventObject = new Events(eventNum);
            // Keeps the raw bytes so getRomData can return them unchanged while the event stays
            // unmodified.
            eventObject.modified = false;
            eventObject.originalData = romData;
            int i = 0;
            while (i < romData.Length)
            {
                EventType e = null;
                // The first type in getEventTypes order whose match succeeds is used, which is why
                // registration order decides between overlapping codes.
                foreach (EventType et in editControl.getEventTypes())
                {
                    if (et.match(romData, i))
                    {
                        e = et;
                        break;
                    }
                }
                Event addedEvent;
                if (e != null)
                {
                    if (e.getType()[0] == 0x10 || e.getType()[0] == 0x20)
                    {
                        // Cast to int so the boxed argument is an int, which getRomData unboxes
                        // with (int); a boxed byte there would fail the cast.
                        object[] args = new object[]
                        {
                            (int)romData[i + 1]
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x11 || e.getType()[0] == 0x21)
                    {
                        // Adding the page turns the byte into an int, e.g. 0x34 under code 0x11
                        // becomes event 0x134.
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x100
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x12 || e.getType()[0] == 0x22)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x200
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x13 || e.getType()[0] == 0x23)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x300
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x14 || e.getType()[0] == 0x24)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x400
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x15 || e.getType()[0] == 0x25)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x500
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x16 || e.getType()[0] == 0x26)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x600
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x17 || e.getType()[0] == 0x27)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x700
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x18)
                    {
                        // Code 0x18 uses page 0; the cast keeps the boxed type an int like the
                        // other pages.
                        object[] args = new object[]
                        {
                            (int)(romData[i + 1])
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x19)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x100
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x1a)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x200
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x1b)
                    {
                        object[] args = new object[]
                        {
                            romData[i + 1] + 0x300
                        };
                        addedEvent = new Event(e, args);
                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x2d && (e.getType()[1] == 0x05 || e.getType()[1] == 0x06))
                    {
                        object[] args = new object[3];

                        // Reverses getRomData's packing: bits 0–4 of the first byte, bits 5–7 of
                        // the first byte joined with bits 0–1 of the second, and bits 2–6 of the
                        // second. From 0x3F, 0x08 this gives 31, 1, 2, which are then scaled by 8.
                        byte first = (byte)(romData[i + 2] & 0x1f);
                        byte second = (byte)((romData[i + 2] >> 5) + ((romData[i + 3] & 3) << 3));
                        byte third = (byte)((romData[i + 3] >> 2) & 0x1f);

                        first *= 8;
                        second *= 8;
                        third *= 8;
                        args[0] = first;
                        args[1] = second;
                        args[2] = third;

                        addedEvent = new Event(e, args);
                        // Advances by two data bytes rather than getArgsNum, because three
                        // arguments come from two bytes.
                        i += e.getType().Length + 2;
                    }
                    else if (e.getType()[0] == 0x32)
                    {
                        object[] args = new object[3];
                        args[0] = romData[i + 1];
                        // The top two bits give four possible values, and each has a case, so
                        // args[1] is always set.
                        byte dirCode = (byte)((romData[i + 2] & 0xc0) >> 6);
                        switch (dirCode)
                        {
                            case 0x00:
                                args[1] = "up";
                                break;
                            case 0x01:
                                args[1] = "down";
                                break;
                            case 0x02:
                                args[1] = "right";
                                break;
                            case 0x03:
                                args[1] = "left";
                                break;
                        }
                        args[2] = (byte)(romData[i + 2] & 0x3f);
                        addedEvent = new Event(e, args);

                        // Two data bytes again, although three arguments were built.
                        i += e.getType().Length + 2;
                    }
                    else if (e.getType()[0] == 0x36 || e.getType()[0] == 0x37)
                    {
                        object[] args = new object[2];
                        // Little-endian 16-bit amount; stored as a boxed int so getRomData's (int)
                        // unboxing works.
                        args[0] = romData[i + 1] + romData[i + 2] * 256;
                        args[1] = romData[i + 3];
                        addedEvent = new Event(e, args);

                        i += e.getType().Length + e.getArgsNum();
                    }
                    else if (e.getType()[0] == 0x42)
                    {
                        object[] args = new object[5];
                        args[0] = romData[i + 1];
                        args[1] = (byte)(romData[i + 2] >> 4);
                        args[2] = (byte)(romData[i + 2] & 0xf);
                        // Reads the two bytes after the condition high byte first, using 0 if the
                        // second lies past the end of the data. The top five bits and the low
                        // eleven bits become two further arguments.
                        short thirdarg = (short)((romData[i + 3] << 8) + (i + 4 < romData.Length ? romData[i + 4] : 0));
                        args[3] = (thirdarg & 0xf800) >> 10;
                        args[4] = thirdarg & 0x7ff;
                        addedEvent = new Event(e, args);

                        i += e.getType().Length + e.getArgsNum();
                    }
                    else
                    {
                        // Generic case: each argument byte is stored as a boxed byte, the form
                        // getRomData's generic branch expects.
                        int typeLength = e.getType().Length;
                        int argLength = e.getArgsNum();
                        object[] args = new object[argLength];
                        for (int j = 0; j < argLength; j++)
                        {
                            args[j] = romData[i + typeLength + j];
                        }
                        addedEvent = new Event(e, args);

                        i += e.getType().Length + e.getArgsNum();
                    }
                }
                else if (GlobalOffsetsAndStuff.charTranslate(romData[i]) != '_' || dteTable.ContainsKey(romData[i]))
                {
                    // Line count starts at 1 and goes up by one per carriage return.
                    int lineNumber = 1;
                    String addedString = "";
                    char dteChar = GlobalOffsetsAndStuff.charTranslate(romData[i]);
                    if (dteChar == '_')
                    {
                        if (dteTable.ContainsKey(romData[i]))
                        {
                            // '*' marks a pair code inside this loop so it is expanded from
                            // dteTable.
                            dteChar = '*';
                        }
                        else
                        {
                            i++;
                        }
                    }
                    // Collects characters until a byte neither translates nor is a pair code. That
                    // byte is left for the next pass of the outer loop, where it can match an
                    // event type.
                    while (dteChar != '_')
                    {
                        // '>' marks a name insertion: the next byte picks the tag, and both bytes
                        // are consumed. When the marker is the last byte, an error text with its
                        // hex value is added instead.
                        if (dteChar == '>')
                        {
                            if (i + 1 < romData.Length)
                            {
                                if (romData[i + 1] == 0)
                                {
                                    addedString += "[BOY]";
                                }
                                else if (romData[i + 1] == 1)
                                {
                                    addedString += "[GIRL]";
                                }
                                else if (romData[i + 1] == 2)
                                {
                                    addedString += "[SPRITE]";
                                }
                                else
                                {
                                    addedString += "[???]";
                                }
                            }
                            else
                            {
                                addedString += romData[i].ToString("X") + ": " + "Text error";
                            }
                            i += 2;
                        }
                        else if (dteChar == '*')
                        {
                            // Expands one code byte into its two stored characters.
                            addedString += dteTable[romData[i]];
                            i++;
                        }
                        else
                        {
                            addedString += dteChar.ToString();
                            i++;
                        }
                        if (dteChar == '\r')
                        {
                            lineNumber++;
                        }
                        // Stops at the end of the data; the run built so far is still added as a
                        // dialogue event.
                        if (i >= romData.Length)
                        {
                            break;
                        }
                        // Pair codes are detected only where charTranslate yields '_', so a byte
                        // with a character of its own is never expanded.
                        dteChar = GlobalOffsetsAndStuff.charTranslate(romData[i]);
                        if (dteChar == '_' && dteTable.ContainsKey(romData[i]))
                        {
                            dteChar = '*';
                        }
                    }
                    object[] args = new object[]
                    {
                        addedString, lineNumber
                    };
                    addedEvent = new Event(dialogueEventType, args);
                }
                else
                {
                    object[] args = new object[] { };
                    // An unmatched, non-text byte becomes a one-byte event drawn in red. Its type
                    // is created here and not registered on the control.
                    addedEvent = new Event(new EventType(new int[] { romData[i] }, 0,
                        "UNKNOWN " + romData[i].ToString("X"),
                        new EventFontSettings(FontStyle.Regular, Color.Red, false, false)), args);
                    i++;
                }
                eventObject.addEvent(addedEvent);
                // After the end code the rest of the data is not parsed; those bytes survive only
                // in originalData.
                if (addedEvent.getType().getType()[0] == 0)
                {
                    return eventObject;
                }

            }
            return eventObject;
        }

        /// <summary>
        /// Writes all events back only if at least one of the 0xA00 events changed. It chooses pair
        /// codes, writes the pair table, the events and their pointers, and then patches three
        /// routines that look up each event's bank and pointer.
        /// </summary>
        public void SaveEvents(BinaryWriter stream)
        {
            Boolean modifiedCheck = false;
            int i;
            // Scans events 0–0x9FF and leaves at the first modified one; with none modified
            // nothing is written at all.
            for (i = 0; i < 0xa00; i++)
            {
                if (editControl.getEvents()[i].modified)
                {
                    modifiedCheck = true;
                    break;
                }
            }
            if (!modifiedCheck)
            {
                return;
            }
            List<ContiguousDataBlock> relatedBlocks = new List<ContiguousDataBlock>();
            // The two areas event data may occupy: from just after the end marker at 0x91602, and
            // from the second table base, each up to a region-specific end.
            relatedBlocks.Add(new ContiguousDataBlock(0x91602, RegionSettings.getValue("events.endOfOriginalEventsBlock1")));
            relatedBlocks.Add(new ContiguousDataBlock(EVENT_LOCATION_DEFINITIONS_START_B, RegionSettings.getValue("events.endOfOriginalEventsBlock2")));
            uint eventEndPointer = (uint)relatedBlocks[0].startInclusive;
            Dictionary<int, uint> bankStarts = new Dictionary<int, uint>();
            Dictionary<int, uint> bankStarts2 = new Dictionary<int, uint>();
            uint prevEventEndPointer = 0;
            // Starts from 74 pair codes and gives up one for each extra menu-font character this
            // region has over USA; with two extra characters the target is 72.
            int totalNumMappable = 74;
            int orig = RegionSettings.getValue("menuFont.numCharacters");
            int usa = RegionSettings.getValue("menuFont.numCharacters", RegionSettings.RegionEnum.USA);
            totalNumMappable -= orig - usa;
            List<String> dteMapping = new List<String>();
            // Greedy selection: each round counts every adjacent character pair in the dialogue
            // and keeps the most frequent pair not yet chosen.
            for (int cscount = 0; doDteStuff && cscount < totalNumMappable; cscount++)
            {
                Dictionary<String, int> pairCounts = new Dictionary<String, int>();
                // Only events below 0x800 are counted, the same range getRomData packs.
                for (int k = 0; k < 0x800; k++)
                {
                    Events e = editControl.getEvents()[k];
                    for (int j = 0; j < e.numEvents(); j++)
                    {
                        Event ev = e.getEvent(j);
                        if (ev.getType().getType()[0] == 0x100)
                        {
                            object[] argsCopy = ev.getArgs();
                            String dialogueCopy = (String)argsCopy[0];
                            for (int kLoop = 0; kLoop < dialogueCopy.Length - 1; kLoop++)
                            {
                                String dialoguebit = dialogueCopy.Substring(kLoop);
                                // Name tags are skipped so their letters are never counted as
                                // pairs.
                                if (dialoguebit.StartsWith("[BOY]"))
                                {
                                    kLoop += 5;
                                }
                                else if (dialoguebit.StartsWith("[GIRL]"))
                                {
                                    kLoop += 6;
                                }
                                else if (dialoguebit.StartsWith("[SPRITE]"))
                                {
                                    kLoop += 8;
                                }
                                else
                                {
                                    String pair = dialogueCopy.Substring(kLoop, 2);
                                    // Pairs containing a carriage return are left out.
                                    if (pair[0] != '\r' && pair[1] != '\r')
                                    {
                                        if (!dteMapping.Contains(pair))
                                        {
                                            if (pairCounts.ContainsKey(pair))
                                            {
                                                pairCounts[pair]++;
                                            }
                                            else
                                            {
                                                pairCounts.Add(pair, 1);
                                            }
                                        }
                                        else
                                        {
                                            // Text already covered by a chosen pair is stepped
                                            // over, so the pair's second character does not start
                                            // a new pair.
                                            kLoop++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                int maxCount = 0;
                String maxString = "";
                // Strict greater-than keeps the first pair met at the highest count, in dictionary
                // enumeration order.
                foreach (String key in pairCounts.Keys)
                {
                    if (pairCounts[key] > maxCount)
                    {
                        maxCount = pairCounts[key];
                        maxString = key;
                    }
                }
                // When no pair is left, nothing is added, so the list stays short and no table is
                // written.
                if (maxString.Length > 0)
                {
                    dteMapping.Add(maxString);
                }
            }
            Dictionary<String, byte> dteRomValues = new Dictionary<string, byte>();
            // The table is written only when the full target count was found; otherwise
            // dteRomValues stays empty and getRomData writes plain text.
            if (dteMapping.Count == totalNumMappable)
            {
                // Asks for a place for two bytes per pair, starting from the current write
                // pointer.
                eventEndPointer = RomExpansionController.getInstance().getNextWriteOffset(relatedBlocks, eventEndPointer, totalNumMappable * 2);
                stream.Seek((int)eventEndPointer, SeekOrigin.Begin);
                uint dteTableStart = eventEndPointer;
                for (int mappingCounter = 0; mappingCounter < totalNumMappable; mappingCounter++)
                {
                    char c1 = dteMapping[mappingCounter][0];
                    byte b1 = GlobalOffsetsAndStuff.byteTranslate(c1);
                    char c2 = dteMapping[mappingCounter][1];
                    byte b2 = GlobalOffsetsAndStuff.byteTranslate(c2);
                    stream.Write(b1);
                    stream.Write(b2);
                    // The first 29 pairs get codes 0x60–0x7C; the rest count upward so that the
                    // last one always ends at 0xFF. With 74 pairs, pair 29 gets 0xD3 and pair 73
                    // gets 0xFF; with 72 pairs the range starts at 0xD5.
                    if (mappingCounter <= 28) {
                        LoggingServer.logDebug("MAPPING STRING [" + dteMapping[mappingCounter] + "] to ROM string " + b1.ToString("X") + " " + b2.ToString("X") + " EVENT VALUE " + (mappingCounter + 0x60).ToString("X"), "event");
                        dteRomValues.Add(dteMapping[mappingCounter], (byte)(mappingCounter + 0x60));
                    } else {
                        LoggingServer.logDebug("MAPPING STRING [" + dteMapping[mappingCounter] + "] to ROM string " + b1.ToString("X") + " " + b2.ToString("X") + " EVENT VALUE " + (mappingCounter + 0xB6).ToString("X"), "event");
                        dteRomValues.Add(dteMapping[mappingCounter], (byte)(mappingCounter + (0xB6 + (74-totalNumMappable))));
                    }
                }
                // Writes 0xB6 plus the number of codes given up, e.g. 0xB8 with 72 pairs.
                stream.Seek(0x1915, SeekOrigin.Begin);
                stream.Write((byte)(0xB6 + (74 - totalNumMappable)));

                // Converts the file offset to a 24-bit address by subtracting 512 and adding
                // 0xC00000, e.g. offset 0x100200 becomes 0xD00000, written as 00 00 D0. LoadEvents
                // applies the reverse.
                uint dteTableAddress = dteTableStart + 0xC00000 - 512;
                stream.Seek(DTE_SOURCE, SeekOrigin.Begin);
                stream.Write((byte)dteTableAddress);
                stream.Write((byte)(dteTableAddress >> 8));
                stream.Write((byte)(dteTableAddress >> 16));
                // Moves past the pair table so event data follows it.
                eventEndPointer += (uint)(totalNumMappable * 2);
            }

            int totalBytesWritten = 0;
            for (int i2 = 0; i2 < 0xa00; i2++)
            {
                Events e = editControl.getEvents()[i2];
                // Every event from 0 to 0x9FF is encoded and written, changed or not.
                byte[] data = getRomData(e, dteRomValues);
                eventEndPointer = RomExpansionController.getInstance().getNextWriteOffset(relatedBlocks, eventEndPointer, data.Length);
                // Subtraction binds tighter than shift, so this compares the 64 KiB banks of the
                // two addresses. prevEventEndPointer starts at 0, and 0 - 512 wraps to 0xFFFFFE00,
                // so event 0 always records its bank.
                if (eventEndPointer - 512 >> 16 != prevEventEndPointer - 512 >> 16)
                {
                    bankStarts.Add(i2, (eventEndPointer - 512) >> 16);
                    bankStarts2.Add(i2, (eventEndPointer - 512) >> 16);
                }
                //seeks to the next write location
                stream.Seek(EVENT_LOCATION_DEFINITIONS_START_A + i2 * 2, SeekOrigin.Begin);
                // Stores only the low 16 bits of the address; the bank comes from the routines
                // patched below.
                stream.Write((ushort)(eventEndPointer - 512));
                stream.Seek((int)eventEndPointer, SeekOrigin.Begin);
                stream.Write(data);
                totalBytesWritten += data.Length;
                //move endPointer
                prevEventEndPointer = eventEndPointer;
                eventEndPointer += (uint)data.Length;
            }
            // End marker directly after the 0xA00 entries, so the entry after the last event gives
            // its size.
            stream.Seek(0x91600, SeekOrigin.Begin);
            stream.Write((ushort)(eventEndPointer - 512));

            LoggingServer.log("Wrote events: " + totalBytesWritten + " bytes total.");

            // Room for the 5-byte header plus 22 bytes per bank change: a 3-byte compare, a 2-byte
            // branch and a 17-byte block.
            int expandedEventExecutionSpot = RomExpansionController.getInstance().requestSpace(5 + bankStarts.Count * (2 + 8 + 12));
            {
                int expandedEventExecutionSpotLog = expandedEventExecutionSpot;
                expandedEventExecutionSpot -= 512;
                expandedEventExecutionSpot += 0xc00000;
                // Writes an opcode byte and the 24-bit address of the new routine, then 34 NOP
                // bytes (counter 0 through 33).
                stream.BaseStream.Seek(0x1e994, SeekOrigin.Begin);
                stream.Write((byte)0x22);
                stream.Write((byte)expandedEventExecutionSpot);
                stream.Write((byte)(expandedEventExecutionSpot >> 8));
                stream.Write((byte)(expandedEventExecutionSpot >> 16));
                for (int nopCounter = 0; nopCounter <= 21 + 12; nopCounter++)
                {
                    stream.Write((byte)(0xEA)); //NOP
                }
                stream.Seek(expandedEventExecutionSpotLog, SeekOrigin.Begin);

                // Loads the value at direct-page 0 (the event number), doubles it into X as a word
                // index into the pointer table, and halves A back.
                stream.Write((byte)(0xA5)); //LDA
                stream.Write((byte)(0x00));
                stream.Write((byte)0x0A); //ASL

                stream.Write((byte)(0xAA)); //TAX
                stream.Write((byte)(0x4A)); //LSR

                // Emits one test per bank change, highest event index first. If the event number
                // is below that index, the branch skips the 17-byte block; otherwise the block
                // loads that bank.
                while (bankStarts.Count > 1)
                {
                    int maxKey = 0;
                    foreach (int i2 in bankStarts.Keys)
                    {
                        if (i2 > maxKey)
                        {
                            maxKey = i2;
                        }
                    }
                    uint bank = bankStarts[maxKey];
                    bankStarts.Remove(maxKey);
                    // Two operand bytes, so A is expected to be 16-bit at this point.
                    stream.Write((byte)(0xC9)); //CMP
                    stream.Write((byte)maxKey);
                    stream.Write((byte)(maxKey >> 8));
                    stream.Write((byte)(0x90)); //BCC
                    stream.Write((byte)17);
                    stream.Write((byte)(0xE2)); //SEP
                    stream.Write((byte)0x20);
                    stream.Write((byte)(0xA9)); //LDA
                    stream.Write((byte)(bank + 0xC0));
                    stream.Write((byte)(0x85)); //STA
                    stream.Write((byte)0xD3);
                    stream.Write((byte)(0xC2)); //REP
                    stream.Write((byte)0x20);
                    // The operand bytes 00 00 C9 form 0xC90000, which is offset 0x90200
                    // (EVENT_LOCATION_DEFINITIONS_START_A) through the same subtract 512 and add
                    // 0xC00000 mapping. X then selects the event's pointer.
                    stream.Write((byte)(0xBF)); //LDA long,X
                    stream.Write((byte)0);
                    stream.Write((byte)0);
                    stream.Write((byte)0xC9);
                    // Stores the pointer at D1–D2 next to the bank byte at D3, giving a three-byte
                    // address.
                    stream.Write((byte)(0x85)); //STA
                    stream.Write((byte)0xD1);
                    stream.Write((byte)(0xE2)); //SEP
                    stream.Write((byte)0x20);
                    stream.Write((byte)(0x6B)); //RTL
                }
                // The one entry left is the lowest index, event 0, since higher ones were removed
                // first; it serves as the fallback bank.
                uint firstBank = 0;
                foreach (int key2 in bankStarts.Keys)
                {
                    firstBank = bankStarts[key2];
                }
                stream.Write((byte)(0xE2)); //SEP
                stream.Write((byte)0x20);
                stream.Write((byte)(0xA9)); //LDA
                stream.Write((byte)(firstBank + 0xC0));
                stream.Write((byte)(0x85)); //STA
                stream.Write((byte)0xD3);
                stream.Write((byte)(0xC2)); //REP
                stream.Write((byte)0x20);
                stream.Write((byte)(0xBF)); //LDA long,X
                stream.Write((byte)0);
                stream.Write((byte)0);
                stream.Write((byte)0xC9);
                stream.Write((byte)(0x85)); //STA
                stream.Write((byte)0xD1);
                stream.Write((byte)(0xE2)); //SEP
                stream.Write((byte)0x20);
                stream.Write((byte)(0x6B)); //RTL

                // Second routine: 5-byte header and 10 bytes per bank change.
                int expandedEventExecutionSpot2 = RomExpansionController.getInstance().requestSpace(5 + bankStarts2.Count * 10);
                {
                    int expandedEventExecutionSpotLog2 = expandedEventExecutionSpot2;
                    expandedEventExecutionSpot2 -= 512;
                    expandedEventExecutionSpot2 += 0xc00000;
                    stream.BaseStream.Seek(0x1b2f, SeekOrigin.Begin);
                    stream.Write((byte)0x22);
                    stream.Write((byte)expandedEventExecutionSpot2);
                    stream.Write((byte)(expandedEventExecutionSpot2 >> 8));
                    stream.Write((byte)(expandedEventExecutionSpot2 >> 16));
                    stream.Seek(expandedEventExecutionSpotLog2, SeekOrigin.Begin);
                    // Computes X halved plus 0x400, so the compares below test the event number
                    // offset by 0x400.
                    stream.Write((byte)(0x8a)); //TXA
                    stream.Write((byte)(0x4A));  //LSR A
                    stream.Write((byte)(0x69)); //ADC
                    stream.Write((byte)0x00);
                    stream.Write((byte)0x04);
                    // Same highest-first chain; each branch skips 5 bytes (SEP, LDA immediate and
                    // RTL), so the routine returns with the bank byte in A.
                    while (bankStarts2.Count > 1)
                    {
                        int maxKey = 0;
                        foreach (int i2 in bankStarts2.Keys)
                        {
                            if (i2 > maxKey)
                            {
                                maxKey = i2;
                            }
                        }
                        uint bank = bankStarts2[maxKey];
                        bankStarts2.Remove(maxKey);
                        stream.Write((byte)(0xC9)); //CMP
                        stream.Write((byte)maxKey);
                        stream.Write((byte)(maxKey >> 8));
                        stream.Write((byte)(0x90)); //BCC
                        stream.Write((byte)5);
                        stream.Write((byte)(0xE2)); //SEP
                        stream.Write((byte)0x20);
                        stream.Write((byte)(0xA9)); //LDA
                        stream.Write((byte)(bank + 0xC0));
                        stream.Write((byte)(0x6B)); //RTL
                    }
                    firstBank = 0;
                    foreach (int key2 in bankStarts2.Keys)
                    {
                        firstBank = bankStarts2[key2];
                    }
                    stream.Write((byte)(0xE2)); //SEP
                    stream.Write((byte)0x20);
                    stream.Write((byte)(0xA9)); //LDA
                    stream.Write((byte)(firstBank + 0xC0));
                    stream.Write((byte)(0x6B)); //RTL

                    // Third routine, exactly 18 bytes.
                    int expandedEventExecutionSpot3 = RomExpansionController.getInstance().requestSpace(18);
                    {
                        int expandedEventExecutionSpotLog3 = expandedEventExecutionSpot3;
                        expandedEventExecutionSpot3 -= 512;
                        expandedEventExecutionSpot3 += 0xc00000;
                        stream.BaseStream.Seek(0x1b26, SeekOrigin.Begin);
                        stream.Write((byte)0x22);
                        stream.Write((byte)expandedEventExecutionSpot3);
                        stream.Write((byte)(expandedEventExecutionSpot3 >> 8));
                        stream.Write((byte)(expandedEventExecutionSpot3 >> 16));
                        stream.Seek(expandedEventExecutionSpotLog3, SeekOrigin.Begin);
                        // Adds 0x800 to X, reads the word at 0xC90000 plus X, keeps it in Y,
                        // restores X by subtracting 0x800 and returns the word in A. 0x800 bytes
                        // are 0x400 two-byte entries, the same offset the second routine adds.
                        stream.Write((byte)(0x8a)); //TXA
                        stream.Write((byte)(0x69)); //ADC
                        stream.Write((byte)0x00);
                        stream.Write((byte)0x08);
                        stream.Write((byte)(0xAA)); //TAX
                        stream.Write((byte)(0xBF)); //LDA long,X
                        stream.Write((byte)0);
                        stream.Write((byte)0);
                        stream.Write((byte)0xC9);
                        stream.Write((byte)(0xA8)); //TAY
                        stream.Write((byte)(0x8a)); //TXA
                        stream.Write((byte)(0x38)); //SEC
                        stream.Write((byte)(0xE9)); //SBC
                        stream.Write((byte)0x00);
                        stream.Write((byte)0x08);
                        stream.Write((byte)(0xAA)); //TAX
                        stream.Write((byte)(0x98)); //TYA
                        stream.Write((byte)(0x6B)); //RTL
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads the pointer tables and both pair tables, then fills the control with all 0xA00
        /// events, taking each from a project override when one decodes and from the ROM otherwise.
        /// </summary>
        public void LoadEvents(Ralrator.ProjectFiles.ProjectFile project)
        {
            Ralrator.ProjectFiles.RomContainedFile rom = project.getRom();
            rom.Seek(0x1e99b);
            // Reads the last event index stored at this offset; its count decides how many entries
            // come from the first table.
            int lastEventUsed = rom.ReadInt16() + 1;

            // 0xA00 events plus one extra entry, so every event's size can be taken as the next
            // entry minus its own.
            int[] eventlocationDefinitions = new int[2561];

            rom.Seek(EVENT_LOCATION_DEFINITIONS_START_A); //First locations
            int eventCount = 0;
            while (eventCount < lastEventUsed)
            {
                // Entries in the first table are relative to that table's base.
                eventlocationDefinitions[eventCount] = EVENT_LOCATION_DEFINITIONS_START_A + rom.ReadUInt16();
                eventCount++;
            }
            rom.Seek(EVENT_LOCATION_DEFINITIONS_START_B);//Second locations
            // The remaining entries, up to index 0xA00, come from the second table and are
            // relative to its base.
            for (int ecount = eventCount; ecount < 0xa01; ecount++)
            {
                eventlocationDefinitions[ecount] = EVENT_LOCATION_DEFINITIONS_START_B + rom.ReadUInt16();
            }

            rom.Seek(DTE_SOURCE);
            byte dteLocationByte1 = rom.ReadByte();
            byte dteLocationByte2 = rom.ReadByte();
            byte dteLocationByte3 = rom.ReadByte();
            // Reverses SaveEvents' address mapping: bytes 00 00 D0 give 0xD00000 + 0x200 -
            // 0xC00000 = 0x100200.
            int dteLocation = 0x200 + dteLocationByte1 + (dteLocationByte2 << 8) + (dteLocationByte3 << 16) - 0xc00000;
            
            rom.Seek(DTE_BLOCK2_START_SOURCE);
            byte dteNormalLocationStart = rom.ReadByte();
            
            rom.Seek(dteLocation);//DTE INFO
            
            // The first 31 pairs are keyed 0x60 to 0x7E.
            for (int dcount = 0; dcount < 31; dcount++)
            {
                String line = "";
                byte dte1b = rom.ReadByte();
                byte dte2b = rom.ReadByte();
                line += GlobalOffsetsAndStuff.charTranslate(dte1b);
                line += GlobalOffsetsAndStuff.charTranslate(dte2b);
                dteTable.Add((byte)(96 + dcount), line);
                LoggingServer.logDebug("Mapping " + (96 + dcount).ToString("X") + " to " + line, "event");
            }

            // The upper range starts 0x20 bytes into the table and runs from the start code to
            // 0xFF, 256 minus the start code entries; start 0xD3 gives 45 pairs.
            rom.Seek(dteLocation + 0x20);
            for (int dcount = 0; dcount < 255 - dteNormalLocationStart + 1; dcount++)
            {
                String line = "";
                byte dte1b = rom.ReadByte();
                byte dte2b = rom.ReadByte();
                line += GlobalOffsetsAndStuff.charTranslate(dte1b);
                line += GlobalOffsetsAndStuff.charTranslate(dte2b);
                // Dictionary.Add throws on a repeated key, so the table can be filled only once
                // per loader and the start code must be above 0x7E.
                dteTable.Add((byte)(dteNormalLocationStart + dcount), line);
                LoggingServer.logDebug("Mapping " + (dteNormalLocationStart + dcount).ToString("X") + " to " + line, "event");
            }

            for (int i = 0; i < 0xa00; i++)
            {
                Boolean customEvent = false;
                // A project file with this event's id replaces the ROM bytes, provided it decodes
                // to a non-null Events.
                Ralrator.ProjectFiles.EventContainedFile projEvent = project.getFileById<Ralrator.ProjectFiles.EventContainedFile>(typeof(Ralrator.ProjectFiles.EventContainedFile), i);
                if (projEvent != null)
                {
                    Events e = projEvent.decodeEvent();
                    if (e != null)
                    {
                        editControl.addEvents(e);
                        customEvent = true;
                    }
                }
                if (!customEvent)
                {
                    rom.Seek(eventlocationDefinitions[i]);
                    // The size comes from the next entry, which is why the table holds one entry
                    // more than there are events.
                    int size = eventlocationDefinitions[i + 1] - eventlocationDefinitions[i];
                    byte[] data = rom.ReadBytes(size);
                    Events e = getEvents(data, i);
                    editControl.addEvents(e);
                    // Cleared after the event is added, so a freshly parsed event counts as
                    // unmodified and SaveEvents' change check ignores it.
                    e.modified = false;
                }
            }
        }
    }
}
