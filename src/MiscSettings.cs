/*
 * Holds eight game options in private fields and lets the user edit them one at a time.
 * loadMiscSettings fills the fields from the project's "miscSettings" section, or from defaults
 * (the start door from the ROM) when a key is absent. Selecting a list entry copies that field
 * into a shared numeric box or check box. Their change handlers write the value back and set
 * modified. SaveToProject and SaveToRom both write only when modified is true, and
 * loadMiscSettings must run before the list box does anything.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;

namespace Ralrator
{
    /// <summary>
    /// The fields are the real state; the controls only mirror whichever setting is selected.
    /// </summary>
    public class MiscSettings : UserControl
    {
        /// <summary>
        /// Loading any stored key or making any user edit sets this; while it is false, neither
        /// save method writes anything, so an untouched project leaves both the settings file and
        /// the ROM as they were.
        /// </summary>
        bool modified = false;
        /// <summary>
        /// False until loadMiscSettings finishes; the selection and numeric-box handlers return
        /// early before that.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// The hex numeric box allows up to 0x3FF, but only values below 256 are written to the
        /// ROM, and a fallback read from the ROM gives 0 to 255.
        /// </summary>
        ushort startDoor; //0 to 1023
        /// <summary>
        /// True while the selection handler fills the shared controls, so those programmatic
        /// changes, including a Value clamped by a new Maximum, are not taken as user edits.
        /// </summary>
        bool ignoreValueChanges = false;
        
        bool mode7Fix; //turn off improved mode 7 corners
        bool damageFix; //fixed percentage damage that returns 0 with 0% or 100%
        /// <summary>
        /// The numeric box is disabled for this setting, so only a value stored in the project file
        /// changes it.
        /// </summary>
        byte maxItemCount; //maximum available item count (4 by default)
        bool collisionFix;//bugfix for P2 and P3 collision
        bool runningConsumesEnergy; //enable/disable energy usage while running (enabled by default)
        /// <summary>
        /// The numeric box enforces these bounds; keeping it at or below 127 keeps the value plus
        /// 128 written by SaveToRom within one byte.
        /// </summary>
        byte walkPixels; // 1 to 127
        byte runPixels; //2 to 127

        /// <summary>
        /// Used both as project-file keys and in translation keys; the order must match listBox1's
        /// items, because the handlers index this array with SelectedIndex.
        /// </summary>
        string[] settingNames;

        private IContainer components = null;
        private ListBox listBox1;
        private Label label5;
        private Label label1;
        private NumericUpDown numericUpDown1;
        private CheckBox checkBox1;
        private Label label2;

        public MiscSettings()
        {
            InitializeComponent();
            settingNames = new string[]
            {
                "newGameDoor",
                "mode7CornersFix",
                "damagePercentageFix",
                "maxItemCount",
                "collisionFix",
                "runningConsumesEnergy",
                "walkPixels",
                "runPixels",
                
            };
        }

        /// <summary>
        /// Each setting takes the project-file value when its key exists, otherwise a fixed
        /// default.
        /// </summary>
        public void loadMiscSettings(ProjectFiles.ProjectFile project)
        {
            ProjectFiles.ProjectSettingsContainedFile projectSettingsFile = project.getProjectSettings("miscSettings");
            ProjectFiles.RomContainedFile romFile = project.getRom();

            // Numbers are stored as hex text, so "12C" parses to 300.
            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[0]))
            {
                startDoor = (ushort)int.Parse(projectSettingsFile.getProperty(settingNames[0]), NumberStyles.HexNumber);
                // Any stored key marks the state modified, so a project that has been saved once
                // keeps rewriting its values into the ROM.
                modified = true;
            }
            else
            {
                // A single byte is read here, so this fallback gives a door from 0 to 255.
                romFile.Seek(0x753FD);
                startDoor = romFile.ReadByte();
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[1]))
            {
                // Only the exact text "yes" counts as on; any other text is off.
                mode7Fix = (projectSettingsFile.getProperty(settingNames[1]) == "yes");
                modified = true;
            }
            else
            {
                mode7Fix = false;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[2]))
            {
                damageFix = (projectSettingsFile.getProperty(settingNames[2]) == "yes");
                modified = true;
            }
            else
            {
                damageFix = false;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[3]))
            {
                maxItemCount = (byte)int.Parse(projectSettingsFile.getProperty(settingNames[3]), NumberStyles.HexNumber);
                modified = true;
            }
            else
            {
                maxItemCount = 4;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[4]))
            {
                collisionFix = (projectSettingsFile.getProperty(settingNames[4]) == "yes");
                modified = true;
            }
            else
            {
                collisionFix = false;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[5]))
            {
                runningConsumesEnergy = (projectSettingsFile.getProperty(settingNames[5]) == "yes");
                modified = true;
            }
            else
            {
                runningConsumesEnergy = true;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[6]))
            {
                walkPixels = (byte)int.Parse(projectSettingsFile.getProperty(settingNames[6]),NumberStyles.HexNumber);
                modified = true;
            }
            else
            {
                walkPixels = 2;
            }

            if (projectSettingsFile != null && projectSettingsFile.containsKey(settingNames[7]))
            {
                runPixels = (byte)int.Parse(projectSettingsFile.getProperty(settingNames[7]), NumberStyles.HexNumber);
                modified = true;
            }
            else
            {
                runPixels = 3;
            }

            loaded = true;
        }

        /// <summary>
        /// Clears the section and then rewrites all eight keys, so after one save every key is
        /// present and the next load takes every value from the file.
        /// </summary>
        public void SaveToProject(ProjectFiles.ProjectFile project)
        {
            if (modified)
            {
                ProjectFiles.ProjectSettingsContainedFile miscSettingsFile = project.getProjectSettings("miscSettings");
                miscSettingsFile.clear();

                // ToString("X") writes uppercase hex with no prefix, so 300 becomes "12C", which
                // loadMiscSettings reads back with HexNumber.
                miscSettingsFile.setProperty(settingNames[0], startDoor.ToString("X"));
                miscSettingsFile.setProperty(settingNames[1], ((mode7Fix) ? "yes" : "no"));
                miscSettingsFile.setProperty(settingNames[2], ((damageFix) ? "yes" : "no"));
                miscSettingsFile.setProperty(settingNames[3], maxItemCount.ToString("X"));
                miscSettingsFile.setProperty(settingNames[4], ((collisionFix) ? "yes" : "no"));
                miscSettingsFile.setProperty(settingNames[5], ((runningConsumesEnergy) ? "yes" : "no"));
                miscSettingsFile.setProperty(settingNames[6], walkPixels.ToString("X"));
                miscSettingsFile.setProperty(settingNames[7], runPixels.ToString("X"));
            }
        }

        /// <summary>
        /// Writes bytes at fixed offsets. Each bug-fix patch is written only while its flag is on,
        /// but the walk and run speeds are written every time modified is true.
        /// </summary>
        public void SaveToRom(BinaryWriter romFile)
        {
            if (!modified) return;
            // A door from 256 to 0x3FF does not fit the single byte at this offset, so nothing is
            // written for it.
            if (startDoor < 256)
            {
                romFile.Seek(0x753FD, SeekOrigin.Begin);
                romFile.Write((byte)startDoor);
            }
            if (mode7Fix)
            {
                romFile.Seek(0x92B5, SeekOrigin.Begin);
                romFile.Write((byte)0x00);
                romFile.Seek(0x92A4, SeekOrigin.Begin);
                romFile.Write((byte)0x08);
            }
            if (damageFix)
            {
                romFile.Seek(0x5583, SeekOrigin.Begin);
                romFile.Write((byte)0xEA);
                romFile.Write((byte)0xEA);
            }
            if (!runningConsumesEnergy)
            {
                romFile.Seek(0xB98A, SeekOrigin.Begin);
                romFile.Write((byte)0xEA);
                romFile.Write((byte)0xEA);
                romFile.Write((byte)0xEA);
            }
            romFile.Seek(0xB920, SeekOrigin.Begin);
            // Each speed goes to four offsets, twice as is and twice with 128 added; for example,
            // walkPixels 2 writes 0x82 and 0x02.
            romFile.Write((byte)(walkPixels + 128));
            romFile.Seek(0xB91A, SeekOrigin.Begin);
            romFile.Write((byte)walkPixels);
            romFile.Seek(0xB92E, SeekOrigin.Begin);
            romFile.Write((byte)(walkPixels + 128));
            romFile.Seek(0xB928, SeekOrigin.Begin);
            romFile.Write((byte)walkPixels);
            romFile.Seek(0x2B936, SeekOrigin.Begin);
            romFile.Write((byte)(runPixels + 128));
            romFile.Seek(0x2B930, SeekOrigin.Begin);
            romFile.Write((byte)runPixels);
            romFile.Seek(0x2B923, SeekOrigin.Begin);
            romFile.Write((byte)(runPixels + 128));
            romFile.Seek(0x2B92B, SeekOrigin.Begin);
            romFile.Write((byte)runPixels);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the translated description and the one control for the selected setting, and does
        /// nothing when there is no valid selection or loading has not finished.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0 || listBox1.SelectedIndex >= listBox1.Items.Count) return;
            if (!loaded) return;
            String description = Form1.TRANSLATION.getMessage("miscSettings.description." + settingNames[listBox1.SelectedIndex]);
            // The translation text holds literal backslash-n pairs, and these become real line
            // breaks.
            label2.Text = description.Replace("\\n", Environment.NewLine);
            // Both value controls start enabled and hidden; each case below shows one of them and
            // may disable it.
            numericUpDown1.Enabled = true;
            numericUpDown1.Visible = false;
            checkBox1.Enabled = true;
            checkBox1.Visible = false;
            label1.Visible = true;
            // This reset lets a door or item count of 0 be shown after walk or run speed raised
            // the minimum to 1 or 2.
            numericUpDown1.Minimum = new decimal(0);
            ignoreValueChanges = true;
            switch (settingNames[listBox1.SelectedIndex])
            {
            case "newGameDoor":
                numericUpDown1.Hexadecimal = true;
                numericUpDown1.Maximum = new decimal(0x03FF);
                numericUpDown1.Width = 60;
                // Set after Maximum, so a door up to 0x3FF fits and is not clamped.
                numericUpDown1.Value = startDoor;
                numericUpDown1.Visible = true;
                    break;
            case "mode7CornersFix":
                checkBox1.Checked = mode7Fix;
                checkBox1.Visible = true;
                break;
            case "damagePercentageFix":
                checkBox1.Checked = damageFix;
                checkBox1.Visible = true;
                break;
            case "maxItemCount":
                numericUpDown1.Hexadecimal = false;
                numericUpDown1.Maximum = new decimal(0xFF);
                numericUpDown1.Width = 60;
                numericUpDown1.Value = maxItemCount;
                // Shown but not editable.
                numericUpDown1.Enabled = false;
                numericUpDown1.Visible = true;
                break;
            case "collisionFix":
                checkBox1.Checked = collisionFix;
                checkBox1.Visible = true;
                // Shown but not editable.
                checkBox1.Enabled = false;
                break;
            case "runningConsumesEnergy":
                checkBox1.Checked = runningConsumesEnergy;
                checkBox1.Visible = true;
                break;
            case "walkPixels":
                numericUpDown1.Hexadecimal = false;
                numericUpDown1.Maximum = new decimal(0x7F);
                numericUpDown1.Minimum = new decimal(0x1);
                numericUpDown1.Width = 60;
                numericUpDown1.Value = walkPixels;
                numericUpDown1.Visible = true;
                break;
            case "runPixels":
                numericUpDown1.Hexadecimal = false;
                numericUpDown1.Maximum = new decimal(0x7F);
                numericUpDown1.Minimum = new decimal(0x2);
                numericUpDown1.Width = 60;
                numericUpDown1.Value = runPixels;
                numericUpDown1.Visible = true;
                break;
            }
            label2.Visible = true;
            ignoreValueChanges = false;
        }

        /// <summary>
        /// Copies the check box state into the field of the selected setting. It needs no loaded
        /// check, because the box only becomes visible through a selection made after loading.
        /// </summary>
        private void checkBox1_CheckedChanged_1(object sender, EventArgs e)
        {
            if (ignoreValueChanges) return;
            switch (settingNames[listBox1.SelectedIndex])
            {
                case "mode7CornersFix":
                    mode7Fix = checkBox1.Checked;
                    modified = true;
                    break;
                case "damagePercentageFix":
                    damageFix = checkBox1.Checked;
                    modified = true;
                    break;
                case "collisionFix":
                    collisionFix = checkBox1.Checked;
                    modified = true;
                    break;
                case "runningConsumesEnergy":
                    runningConsumesEnergy = checkBox1.Checked;
                    modified = true;
                    break;
            }
        }

        /// <summary>
        /// The box's Minimum and Maximum already keep the value in range for each cast, for example
        /// a door of at most 0x3FF.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (!loaded) return;
            if (ignoreValueChanges) return;
            switch (settingNames[listBox1.SelectedIndex])
            {
                case "newGameDoor":
                    startDoor = (ushort)numericUpDown1.Value;
                    modified = true;
                    break;
                case "maxItemCount":
                    maxItemCount = (byte)numericUpDown1.Value;
                    modified = true;
                    break;
                case "walkPixels":
                    walkPixels = (byte)numericUpDown1.Value;
                    modified = true;
                    break;
                case "runPixels":
                    runPixels = (byte)numericUpDown1.Value;
                    modified = true;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// checkBox1 and numericUpDown1 share one location, and the selection handler shows only
        /// one of them at a time.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new ListBox();
            this.label5 = new Label();
            this.label1 = new Label();
            this.numericUpDown1 = new NumericUpDown();
            this.checkBox1 = new CheckBox();
            this.label2 = new Label();
            ((ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Items.AddRange(new object[] {
            "\"New Game\" door",
            "Mode 7 corners fix",
            "Damage percentage fix",
            "Max item count",
            "P2 and P3 collision fix",
            "Running consumes energy",
            "Walk pixels per frame",
            "Run pixels per frame"});
            this.listBox1.Location = new Point(18, 47);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new Size(310, 225);
            this.listBox1.TabIndex = 4;
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new Point(14, 9);
            this.label5.Name = "label5";
            this.label5.Size = new Size(122, 20);
            this.label5.TabIndex = 29;
            this.label5.Text = "Misc. Settings";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(345, 47);
            this.label1.Name = "label1";
            this.label1.Size = new Size(37, 13);
            this.label1.TabIndex = 30;
            this.label1.Text = "Value:";
            this.label1.Visible = false;
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new Point(389, 47);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new Size(54, 20);
            this.numericUpDown1.TabIndex = 31;
            this.numericUpDown1.Visible = false;
            this.numericUpDown1.ValueChanged += new EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(389, 47);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(65, 17);
            this.checkBox1.TabIndex = 32;
            this.checkBox1.Text = "Enabled";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Visible = false;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged_1);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 284);
            this.label2.Name = "label2";
            this.label2.Size = new Size(118, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "A description goes here";
            this.label2.Visible = false;
            // 
            // MiscSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.listBox1);
            this.Name = "MiscSettings";
            this.Size = new Size(584, 392);
            ((ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
