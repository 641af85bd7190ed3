using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// The characters' stats by level: one table a character of numStatLevels records of the fields
    /// below (offsets1_0.properties), kept as raw bytes. The grid shows one character, a row a level;
    /// an edited value goes into the table at once and its cell turns red.
    /// </summary>
    public class CharStatEditor : UserControl
    {
        public static readonly string[] fieldNames = { "HP", "MP", "Str", "Agi", "Con", "Int", "Wis", "Exp" };
        public static readonly int[] fieldSizes = { 2, 1, 1, 1, 1, 1, 1, 3 };

        public bool modified;
        public byte[][] tables = new byte[0][];

        private ComboBox characterBox = new ComboBox();
        private DataGridView grid;

        public CharStatEditor()
        {
            this.Dock = DockStyle.Fill;
            characterBox.DropDownStyle = ComboBoxStyle.DropDownList;
            characterBox.Location = new Point(8, 8);
            characterBox.SelectedIndexChanged += delegate { UpdateStatsView(); };
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 36;
            top.Controls.Add(characterBox);
            grid = MakeGrid(fieldNames);
            grid.CellValueChanged += delegate(object s, DataGridViewCellEventArgs e)
            {
                if (StoreCell(grid, tables[characterBox.SelectedIndex], fieldSizes, e))
                    modified = true;
            };
            this.Controls.Add(grid);
            this.Controls.Add(top);
        }

        private static int recordSize(int[] sizes)
        {
            int n = 0;
            foreach (int s in sizes)
                n += s;
            return n;
        }

        /// <summary>A grid of records, a column a field.</summary>
        public static DataGridView MakeGrid(string[] names)
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersWidth = 160;
            foreach (string name in names)
            {
                DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
                c.HeaderText = name;
                c.ValueType = typeof(int);
                c.Width = 64;
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
                grid.Columns.Add(c);
            }
            // text that is no number is refused without a message box
            grid.DataError += delegate { };
            return grid;
        }

        /// <summary>Shows the records of data (fields of the given sizes, little-endian), a row each.</summary>
        public static void ShowRecords(DataGridView grid, byte[] data, int[] sizes, string[] headers)
        {
            grid.Tag = "loading";
            grid.Rows.Clear();
            int offset = 0;
            for (int r = 0; r < headers.Length; r++)
            {
                object[] values = new object[sizes.Length];
                for (int f = 0; f < sizes.Length; f++)
                {
                    int v = 0;
                    for (int b = 0; b < sizes[f]; b++)
                        v |= data[offset++] << (8 * b);
                    values[f] = v;
                }
                grid.Rows.Add(values);
                grid.Rows[r].HeaderCell.Value = headers[r];
            }
            grid.Tag = null;
        }

        /// <summary>
        /// Writes an edited cell into its record, within the field's range, and marks it; false while
        /// the grid is being filled.
        /// </summary>
        public static bool StoreCell(DataGridView grid, byte[] data, int[] sizes, DataGridViewCellEventArgs e)
        {
            if (grid.Tag != null || e.RowIndex < 0)
                return false;
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            long typed = cell.Value is int ? (int)cell.Value : 0;
            long v = Math.Max(0, Math.Min((1L << (8 * sizes[e.ColumnIndex])) - 1, typed));
            int offset = e.RowIndex * recordSize(sizes);
            for (int f = 0; f < e.ColumnIndex; f++)
                offset += sizes[f];
            for (int b = 0; b < sizes[e.ColumnIndex]; b++)
                data[offset + b] = (byte)(v >> (8 * b));
            if (typed != v || !(cell.Value is int))
            {
                grid.Tag = "clamping";
                cell.Value = (int)v;
                grid.Tag = null;
            }
            cell.Style.ForeColor = Color.Red;
            return true;
        }

        public void UpdateStatsView()
        {
            if (characterBox.SelectedIndex < 0)
                return;
            string[] levels = new string[tables[characterBox.SelectedIndex].Length / recordSize(fieldSizes)];
            for (int i = 0; i < levels.Length; i++)
                levels[i] = "Level " + (i + 1);
            ShowRecords(grid, tables[characterBox.SelectedIndex], fieldSizes, levels);
        }

        /// <summary>From the project's "charstats" section (a table a character, in hex) when there is one, else from the ROM.</summary>
        public void loadStats(ProjectFile p)
        {
            int size = RegionSettings.getValue("numStatLevels") * recordSize(fieldSizes);
            tables = new byte[RegionSettings.getValue("numStatCharacters")][];
            modified = p.hasProjectSettings("charstats");
            RomContainedFile rom = p.getRom();
            for (int c = 0; c < tables.Length; c++)
            {
                if (modified)
                {
                    tables[c] = ProjectSettingsContainedFile.decodeByteArray(p.getProjectSettings("charstats").getProperty("character" + c));
                }
                else
                {
                    rom.Seek(RegionSettings.getValue("characterStatsStart") + c * size);
                    tables[c] = rom.ReadBytes(size);
                }
            }
            characterBox.Items.Clear();
            for (int c = 0; c < tables.Length; c++)
                characterBox.Items.Add("Character " + (c + 1));
            characterBox.SelectedIndex = 0;
        }

        /// <summary>Character > Save stats: keeps the value being typed, as the other edits are.</summary>
        public void SaveStats()
        {
            grid.EndEdit();
        }

        public void SaveToProject(ProjectFile p)
        {
            if (!modified)
                return;
            ProjectSettingsContainedFile settings = p.getProjectSettings("charstats");
            settings.clear();
            for (int c = 0; c < tables.Length; c++)
                settings.setProperty("character" + c, ProjectSettingsContainedFile.encodeByteArray(tables[c]));
        }

        public void SaveToRom(BinaryWriter w)
        {
            if (!modified)
                return;
            for (int c = 0; c < tables.Length; c++)
            {
                w.Seek(RegionSettings.getValue("characterStatsStart") + c * tables[c].Length, SeekOrigin.Begin);
                w.Write(tables[c]);
            }
        }
    }
}
