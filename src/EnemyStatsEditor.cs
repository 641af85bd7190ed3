/*
 * Reads the enemies' stat records from the open ROM into one byte array. CharStatEditor's shared
 * helpers build the grid, fill it and write each edit back into that same array. Row headers take
 * their text from the event editor's event lists.
 */
using System;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The enemies' stats (offsets1_0.properties), a row an enemy headed by its name from the event
    /// text; an edited value goes into the records and its cell turns red. Nothing saves them.
    /// </summary>
    public class EnemyStatsEditor : UserControl
    {
        public static readonly string[] fieldNames = { "Level", "HP", "MP", "Attack", "Defense", "Evade", "MDefense", "MEvade", "Exp", "Money" };
        /// <summary>
        /// These are the byte widths of the fields, kept parallel to fieldNames, and a record is
        /// their sum of 13 bytes. StoreCell clamps each value to its width, so HP, for example,
        /// stays within 0 to 65535.
        /// </summary>
        public static readonly int[] fieldSizes = { 1, 2, 1, 1, 1, 1, 1, 1, 2, 2 };

        public bool modified;
        public byte[] records = new byte[0];

        private EventEditorControl eventEditor;
        private DataGridView grid;

        public EnemyStatsEditor(EventEditorControl eventEditor)
        {
            this.eventEditor = eventEditor;
            this.Dock = DockStyle.Fill;
            grid = CharStatEditor.MakeGrid(fieldNames);
            grid.CellValueChanged += delegate(object s, DataGridViewCellEventArgs e)
            {
                if (CharStatEditor.StoreCell(grid, records, fieldSizes, e))
                    modified = true;
            };
            this.Controls.Add(grid);
        }

        public void LoadEnemies()
        {
            int size = 0;
            foreach (int s in fieldSizes)
                size += s;
            string[] names = new string[RegionSettings.getValue("numEnemies")];
            Form1.currentRom.Seek(RegionSettings.getValue("enemyStatsStart"));
            records = Form1.currentRom.ReadBytes(names.Length * size);
            for (int i = 0; i < names.Length; i++)
                names[i] = i + " " + Util.EventText(eventEditor.getEvents(), 2255 + i);
            // This is cleared before filling. ShowRecords sets grid.Tag during the fill, so
            // StoreCell refuses those changes and the editor starts unmodified.
            modified = false;
            CharStatEditor.ShowRecords(grid, records, fieldSizes, names);
        }
    }
}
