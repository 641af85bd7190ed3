/*
 * Edits play song or play sound effect with three byte fields. setData keeps the command's type
 * and shows a hint that depends on the type, and getEvent rebuilds the same type from the fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator.events
{
    /// <summary>
    /// Play song {64,1} or play sound effect {64,2}: the number and two more bytes; the command
    /// keeps its type.
    /// </summary>
    public class PlayAudioEventControl : UserControl, EditorControlInterface
    {
        private NumericUpDown[] fields;
        private Label hint = new Label();
        private EventType type;
        private MusicEditorControl musicEditor;

        public PlayAudioEventControl()
        {
            fields = EventEditorControl.addNumbers(this, "Number", "Byte 2", "Byte 3");
            hint.AutoSize = true;
            hint.Location = new Point(3, 135);
            this.Controls.Add(hint);
        }

        public void setData(Event e)
        {
            type = e.getType();
            EventEditorControl.setNumbers(e, fields);
            // The second code byte picks the hint. A 1 means a song, and the hint gives the song
            // count in hexadecimal from the music editor, so setMusicEditor must be called before
            // setData for song commands.
            hint.Text = type.getType()[1] == 1 ? "Song number; the project has 0x" + musicEditor.songs.Count.ToString("X") + " songs." : "Sound effect number.";
        }

        public Event getEvent()
        {
            return new Event(type, EventEditorControl.getBytes(fields));
        }

        public void setMusicEditor(MusicEditorControl m)
        {
            musicEditor = m;
        }
    }
}
