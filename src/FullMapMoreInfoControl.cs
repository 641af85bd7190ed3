/*
 * Builds a read-only text listing of one map from the composite map editor, with a link that
 * returns to the map view. UpdateInfo picks the map at mapcontrol.fullmapnumber in
 * mapcontrol.allmaps, collects one string per output line and replaces the whole text box content
 * at the end. The static helpers format flags, triggers and piece lists for it. mapcontrol must be
 * assigned before UpdateInfo runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Ralrator.fullmap;

namespace Ralrator
{
    /// <summary>
    /// A text view of the map shown in the composite map editor: its header values, pieces,
    /// objects and triggers, with a link back to the map.
    /// </summary>
    public class FullMapMoreInfoControl : UserControl
    {
        /// <summary>
        /// Supplies both the map list and the index of the map to list.
        /// </summary>
        public FullMapEditorControl mapcontrol;

        private TextBox infoText = new TextBox();

        public FullMapMoreInfoControl()
        {
            this.infoText.Multiline = true;
            this.infoText.ReadOnly = true;
            this.infoText.ScrollBars = ScrollBars.Both;
            // With wrapping off and both scroll bars on, each object's long line stays on one row
            // so the columns line up.
            this.infoText.WordWrap = false;
            this.infoText.Font = new Font(FontFamily.GenericMonospace, 9f);
            this.infoText.Dock = DockStyle.Fill;
            LinkLabel back = new LinkLabel();
            back.Text = "Back to the map";
            back.Dock = DockStyle.Top;
            back.LinkClicked += delegate { Form1.instance.ShowFullMap(); };
            // The Fill box is added before the Top link because WinForms docks the last-added
            // control first. The link therefore takes its strip at the top and the text fills the
            // remaining space instead of lying under it.
            this.Controls.Add(this.infoText);
            this.Controls.Add(back);
            this.Dock = DockStyle.Fill;
        }

        public void UpdateInfo()
        {
            Map m = mapcontrol.allmaps[mapcontrol.fullmapnumber];
            List<string> lines = new List<string>();
            lines.Add("Map " + mapcontrol.fullmapnumber);
            // BitConverter gives bytes as "01-A2"; swapping the dashes yields "01 A2".
            lines.Add("Header bytes: " + BitConverter.ToString(m.headerData).Replace('-', ' '));
            lines.Add("8x8 tileset " + m.tileset8 + ", 16x16 tileset " + m.tileset16 + ", palette set " + m.paletteSet + ", display settings " + m.displaySettingsIndex);
            lines.Add("Layer 1 tiles from " + m.layer1offset + ", layer 2 tiles from " + m.layer2offset + ", collisions on layer " + (m.useLayer2Collision ? 2 : 1));
            // The NPC palette is printed only for peaceful maps.
            lines.Add((m.hostile ? "Hostile" : "Peaceful, NPC palette " + m.npcpal) + ", flammie " + YesNo(m.flammieAvailable) + ", magic rope " + YesNo(m.magicRopeAvailable));
            lines.Add("Walk-on trigger: " + (m.hasWalkonEvent ? Trigger(m.walkOnEvent) : "none") + "; special event: " + m.specialEventType);
            foreach (Trigger t in m.specialEvents)
            {
                lines.Add("  special trigger " + Trigger(t));
            }
            lines.Add("");
            Pieces(lines, "Layer 1 pieces", m.bgpieces);
            Pieces(lines, "Layer 2 pieces", m.fgpieces);
            lines.Add("Objects: " + m.objects.Count);
            // Numbering starts at 1, and the counter is reset before the trigger list.
            int i = 1;
            foreach (ObjectPlacement o in m.objects)
            {
                // The event is printed in hex and the visibility flag as two hex digits, followed
                // by its minimum-maximum range.
                lines.Add("  " + i++ + ": " + o.objectType.typeName + " " + o.graphicSet + " at " + o.x + "," + o.y + ", event " + o.ev.ToString("X") + ", " + o.direction.description
                    + (o.mobile ? ", mobile" : "") + ", flag " + o.visibilityFlag.ToString("X2") + " " + o.visMinimum + "-" + o.visMaximum);
            }
            lines.Add("Triggers: " + m.triggers.Count);
            i = 1;
            foreach (Trigger t in m.triggers)
            {
                lines.Add("  " + i++ + ": at " + t.sourcex + "," + t.sourcey + ": " + Trigger(t));
            }
            infoText.Lines = lines.ToArray();
        }

        private static string YesNo(bool b)
        {
            return b ? "yes" : "no";
        }

        private static string Trigger(Trigger t)
        {
            // getByValue chooses the trigger type from the raw value. The number printed is the
            // offset from that type's lower bound, in hex. For example, a lower bound of 0x100 and
            // data of 0x105 print the type name followed by "5".
            TriggerTypeEnum type = TriggerTypeEnum.getByValue(t.data);
            return type + " " + (t.data - type.lowerBoundValue).ToString("X");
        }

        /// <summary>
        /// pieces is an untyped ArrayList, so foreach casts each element to PiecePlacement and
        /// throws InvalidCastException on any other type.
        /// </summary>
        private static void Pieces(List<string> lines, string title, System.Collections.ArrayList pieces)
        {
            lines.Add(title + ": " + pieces.Count);
            int i = 1;
            foreach (PiecePlacement p in pieces)
            {
                // The piece number shown is the stored piecenum plus two.
                lines.Add("  " + i++ + ": piece " + (p.piecenum + 2) + " at " + p.x + "," + p.y + ", flag " + p.visibilityFlag.ToString("X2") + " " + p.visMinimum + "-" + p.visMaximum);
            }
        }
    }
}
