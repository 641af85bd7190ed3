/*
 * Exercises the main form's File menu: New project, Open project, Open recent, Open ROM and Export
 * to ROM. Menu clicks are queued on the UI thread while the test thread answers the file dialogs
 * and message boxes they open. Results are read from the log text box, the form's fields, the
 * statics on Form1 and the files written to the test directory. Two tests work below the menus:
 * one sends misc settings through save, reopen and export, and one checks how
 * RomExpansionController hands out write offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralrator.ProjectFiles;
using Ralrator.menufont;
using Ralrator.tile;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// The File flows, and the misc settings from ROM to project to ROM.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        private static Form1 Form
        {
            get { return TestApp.Form; }
        }

        /// <summary>
        /// Reads a named field of the main form through TestApp.Get.
        /// </summary>
        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(Form, name);
        }

        /// <summary>Leaves the window as the other tests expect it: no project, the tree off.</summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>The message box once it shows text (the log thread writes it late).</summary>
        private static string WaitForMessage(string text)
        {
            // Polls up to 100 times 50 ms apart, about five seconds, and returns the messages
            // either way so the failing assertion shows what was logged.
            for (int i = 0; i < 100 && !TestApp.Messages().Contains(text); i++)
                Thread.Sleep(50);
            return TestApp.Messages();
        }

        private static IEnumerable<Control> All(Control c)
        {
            // Depth-first: each child comes before all its descendants, so controls nested inside
            // dialog panels are reached.
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        }

        /// <summary>
        /// Clicks a menu item and answers the dialogs it opens, in turn, as a user does: a file
        /// dialog gets the path typed as its file name, a message box the button of that text.
        /// </summary>
        internal static void Menu(string item, params string[] answers)
        {
            // BeginInvoke queues the click, leaving this thread free to answer the modal dialogs
            // the click opens.
            IAsyncResult done = Form.BeginInvoke(new Action(() => TestApp.Get<ToolStripMenuItem>(Form, item).PerformClick()));
            // Answered dialogs are skipped so the next answer goes to the next dialog and not to
            // one that is still closing.
            List<Form> answered = new List<Form>();
            foreach (string answer in answers)
            {
                Form dialog = null;
                // Up to 200 tries 50 ms apart, about ten seconds per dialog; if none shows, dialog
                // stays null and the next step fails.
                for (int i = 0; i < 200 && dialog == null; i++)
                {
                    Thread.Sleep(50);
                    dialog = TestApp.UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && !answered.Contains(f)));
                }
                answered.Add(dialog);
                TestApp.UI(() =>
                {
                    // A file dialog is recognised by its editable combo box for the file name; a
                    // message box has none.
                    ComboBox name = All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (name != null)
                        name.Text = answer;
                    // With a file name typed, Open or Save confirms it; otherwise the button whose
                    // text equals the answer, such as Yes or No, is pressed.
                    All(dialog).OfType<Button>().First(b => name != null ? b.Text == "Open" || b.Text == "Save" : b.Text == answer).PerformClick();
                });
            }
            // Waits until the click's handler has returned, after all its dialogs are answered.
            Form.EndInvoke(done);
        }

        private static string Path(string name)
        {
            // Fully qualified because this class's own Path method hides System.IO.Path.
            return System.IO.Path.Combine(TestApp.Dir, name);
        }

        [Fact]
        public void NewProjectWritesTheSomHoldingTheRomLoadsItAndEnablesTheTree()
        {
            byte[] rom = TestRom.Build();
            string romPath = TestRom.Write(rom, "menu.smc");
            string som = Path("menu-new.som");
            // Answered in order: the ROM to read, then the .som to write.
            Menu("newProjectToolStripMenuItem", romPath, som);

            Assert.Contains("menu.smc loaded", WaitForMessage("menu.smc loaded"));
            Assert.DoesNotContain("Exception", TestApp.Messages());
            // The written .som is read back by a separate ProjectFile, independent of the form.
            ProjectFile written = new ProjectFile(som);
            Assert.True(written.load());
            Assert.Equal(rom, written.getRom().data);
            TestApp.UI(() =>
            {
                Assert.True(Field<TreeView>("categoriesTree").Enabled);
                Assert.Contains(som, Form.Text);
                Assert.Equal(som, Field<ToolStripMenuItem>("openRecentToolStripMenuItem").DropDownItems[0].Text);
            });
            // Form1.currentRom is the same object the project holds, so the byte written through
            // RomWrite appears in its data.
            Assert.Same(Form1.currentRom, Form1.currentProject.getRom());
            Form1.RomWrite.Seek(0x300200, SeekOrigin.Begin);
            Form1.RomWrite.Write((byte)7);
            Assert.Equal(7, Form1.currentRom.data[0x300200]);
            Assert.Equal(0x12, Field<TileManager>("tileManager").collisionTableEntries[0].b1);
        }

        [Fact]
        public void NewProjectRefusesAnotherGameAndAnUnsupportedRegionAndFreesTheFile()
        {
            byte[] other = TestRom.Build();
            other[512] = 0;
            byte[] region = TestRom.Build();
            region[66009] = 0x30;
            // Two single-byte changes and a ROM one byte too large, each paired with the message
            // at the same index.
            byte[][] roms = { other, region, new byte[TestRom.Size + 1] };
            string[] expected = { "is not a ROM of the game", "Unsupported ROM: Region: Unknown", "is not a ROM of the game" };
            string path = Path("refused.smc");
            for (int i = 0; i < 3; i++)
            {
                // The log is cleared each round so WaitForMessage cannot match an earlier round's
                // text.
                TestApp.UI(() => Field<TextBox>("textBox1").Clear());
                File.WriteAllBytes(path, roms[i]);
                Menu("newProjectToolStripMenuItem", path);
                Assert.Contains(expected[i], WaitForMessage(expected[i]));
                Assert.Null(Form1.currentProject);
            }
            File.WriteAllBytes(path, TestRom.Build());
            // Another program reading the ROM does not keep it from being read.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Menu("newProjectToolStripMenuItem", path, Path("refused.som"));
            Assert.Equal(Path("refused.som"), Form1.currentProject.sourceFileName);
            Menu("newProjectToolStripMenuItem", path, Path("refused2.som"));
            Assert.Equal(Path("refused2.som"), Form1.currentProject.sourceFileName);
            // FileShare.None opens only if no handle on the ROM remains, which shows the file was
            // released after both projects.
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            Assert.DoesNotContain("Exception", TestApp.Messages());
        }

        [Fact]
        public void OpenProjectFromTheMenuAndFromTheCommandLine()
        {
            string path = TestApp.NewProject(TestRom.Build(), "open");
            // Closes the project so the menu opens it into an empty form.
            Dispose();
            Menu("openProjectToolStripMenuItem", path);
            Assert.Equal(path, Form1.currentProject.sourceFileName);
            Assert.True(TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled));

            // The path is given as the command-line argument of a new form.
            Form1 started = TestApp.Restart(path);
            Assert.Contains(path, started.Text);
            Assert.True(TestApp.Get<TreeView>(started, "categoriesTree").Enabled);
        }

        [Fact]
        public void OpenRecentListsTheLastProjectsFirstAcrossARestartAndOpensThem()
        {
            string first = TestApp.NewProject(TestRom.Build(), "recent1");
            string second = TestApp.NewProject(TestRom.Build(), "recent2");
            // The recent list is read after a restart, newest first.
            Form1 started = TestApp.Restart();
            ToolStripItemCollection items = TestApp.Get<ToolStripMenuItem>(started, "openRecentToolStripMenuItem").DropDownItems;
            Assert.Equal(second, items[0].Text);
            Assert.Equal(first, items[1].Text);

            Dispose();
            // Item 1 is the older project.
            TestApp.UI(() => Field<ToolStripMenuItem>("openRecentToolStripMenuItem").DropDownItems[1].PerformClick());
            Assert.Equal(first, Form1.currentProject.sourceFileName);
        }

        [Fact]
        public void ExportAddsAMissingHeaderPadsToTheNextSizeAndMakesExHiRomPast32Mbit()
        {
            byte[] rom = TestRom.Build();
            TestApp.NewProject(rom, "export");
            string file = Path("export.smc");
            Menu("exportToROMToolStripMenuItem", file);
            byte[] exported = File.ReadAllBytes(file);
            Assert.Equal(0x601000, exported.Length);
            Assert.Equal(0x0F, exported[66011]);
            Assert.Equal(0x25, exported[0x101D5]);
            Assert.Equal(0x0D, exported[0x101D7]);
            // The 0x8000 bytes after 0x8200 are repeated at 0x408200, 0x400000 bytes further on.
            Assert.Equal(exported.Skip(0x8200).Take(0x8000), exported.Skip(0x408200).Take(0x8000));
            Assert.Equal(rom.Take(0x8200), exported.Take(0x8200));

            // A save step that fails writes no ROM and reports no success.
            Somfont font = MenuFontEditor.font;
            // With the font null and the editor marked modified, its save step fails; finally
            // restores both for the tests that follow.
            TestApp.UI(() => { MenuFontEditor.font = null; Field<MenuFontEditor>("menufont").modified = true; });
            try
            {
                Menu("exportToROMToolStripMenuItem", Path("export-failed.smc"));
            }
            finally
            {
                TestApp.UI(() => { MenuFontEditor.font = font; Field<MenuFontEditor>("menufont").modified = false; });
            }
            // The failed export leaves no file at all.
            Assert.False(File.Exists(Path("export-failed.smc")));
            Assert.Contains("Could not write to file", WaitForMessage("Could not write to file"));
            Assert.DoesNotContain("export-failed.smc successfully", TestApp.Messages());
            TestApp.UI(() => Field<TextBox>("textBox1").Clear());

            // Skips the first 512 bytes and keeps 0x200000 bytes of the rest, giving a ROM with no
            // header.
            byte[] headerless = rom.Skip(512).Take(0x200000).ToArray();
            TestApp.UI(() => Form1.currentRom = new RomContainedFile("rom.smc", headerless));
            exported = TestApp.ExportRom();
            Assert.Equal(0x300100, exported.Length);
            Assert.Equal(new byte[] { 0, 1, 0, 0x80, 0xCC, 0x80, 0 }, exported.Take(7));
            // The data follows a 512-byte header at the start of the export.
            Assert.Equal(headerless.Take(0x1000), exported.Skip(512).Take(0x1000));
            Menu("newProjectToolStripMenuItem", TestRom.Write(exported, "exported16.smc"));
            Assert.Contains("Unsupported ROM: Region: USA Version: 15", WaitForMessage("Version: 15"));
        }

        [Fact]
        public void OpenRomChecksSizeAndJumpExpandsA16MbitRomOnYesAndSavesTheProjectBesideIt()
        {
            // 2097664 = 0x200000 + 512: two megabytes plus a 512-byte header.
            byte[] small = TestRom.Build().Take(2097664).ToArray();
            string rom = TestRom.Write(small, "legacy.smc");
            string odd = TestRom.Write(new byte[1000], "odd.smc");
            byte[] other = TestRom.Build();
            other[513] = 0;
            string notGame = TestRom.Write(other, "legacy-other.smc");

            Menu("openROMToolStripMenuItem", odd);
            Assert.Contains("did not match a known size", WaitForMessage("known size"));
            Menu("openROMToolStripMenuItem", notGame);
            Assert.Contains("was not", WaitForMessage("was not"));
            // Answering No leaves the file at its size and opens no project.
            Menu("openROMToolStripMenuItem", rom, "No");
            Assert.Equal(2097664, new FileInfo(rom).Length);
            Assert.Null(Form1.currentProject);

            // Answering Yes expands the file on disk to TestRom.Size and loads it.
            Menu("openROMToolStripMenuItem", rom, "Yes");
            Assert.Equal(TestRom.Size, new FileInfo(rom).Length);
            Assert.True(TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled));
            Assert.Equal(5, Field<ArmorEditor>("armorEditor").armors[0].def);
            // The project is saved beside the ROM under the same base name.
            string som = Path("legacy.som");
            Assert.Equal(som, Form1.currentProject.sourceFileName);
            TestApp.Click("saveProjectToolStripMenuItem");
            ProjectFile saved = new ProjectFile(som);
            Assert.True(saved.load());
            // The saved project holds the expanded ROM as it is on disk.
            Assert.Equal(File.ReadAllBytes(rom), saved.getRom().data);
        }

        [Fact]
        public void MiscSettingsRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "misc");
            MiscSettings misc = Field<MiscSettings>("miscSettingsEditor");
            TestApp.UI(() =>
            {
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 0;
                Assert.Equal(0x12, TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value);
                TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value = 0x34;
                // Item 6 is selected after item 0 so both values are changed before saving.
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 6;
                TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value = 5;
            });
            byte[] exported = TestApp.SaveReopenExport(path);

            TestApp.UI(() =>
            {
                TestApp.Get<ListBox>(misc, "listBox1").SelectedIndex = 0;
                Assert.Equal(0x34, TestApp.Get<NumericUpDown>(misc, "numericUpDown1").Value);
            });
            // Item 0's value is exported at TestRom.StartDoor.
            Assert.Equal(0x34, exported[TestRom.StartDoor]);
            Assert.Equal(new byte[] { 5, 133, 5, 133 }, new[] { exported[0xB91A], exported[0xB920], exported[0xB928], exported[0xB92E] });
        }

        [Fact]
        public void WriteOffsetsFillTheBlocksInListOrderThenTheSpacePastTheRom()
        {
            RomExpansionController c = RomExpansionController.getInstance();
            // The controller is a shared instance, so it is reset to drop space handed out by
            // earlier tests.
            c.reset();
            // The blocks are tried in list order, 0x1000 before 0x800, not in address order.
            List<ContiguousDataBlock> blocks = new List<ContiguousDataBlock> { new ContiguousDataBlock(0x1000, 0x1100), new ContiguousDataBlock(0x800, 0x900) };
            Assert.Equal(0x1000u, c.getNextWriteOffset(blocks, 0x1000, 0x100));
            Assert.Equal(0x1080u, c.getNextWriteOffset(blocks, 0x1080, 0x10));
            // 0x10F8 + 0x10 = 0x1108 passes the block's end at 0x1100, so the next block in the
            // list, at 0x800, is used.
            Assert.Equal(0x800u, c.getNextWriteOffset(blocks, 0x10F8, 0x10));
            Assert.Equal(0x800u, c.getNextWriteOffset(blocks, 0x1100, 0x100));
            // An offset before any block moves to the first block in the list.
            Assert.Equal(0x1000u, c.getNextWriteOffset(blocks, 0x10, 0x20));
            // 0x880 + 0x100 = 0x980 passes 0x900 and no block follows, so space past the ROM is
            // used, from 0x200100.
            Assert.Equal(0x200100u, c.getNextWriteOffset(blocks, 0x880, 0x100));
            // The 0x100 bytes given out at 0x200100 are still held, so the next request starts at
            // 0x200200.
            Assert.Equal(0x200200, c.requestSpace(8));
            // 0x200208 = 0x200200 + 8, the end of that request; an offset already past the ROM is
            // returned as it is.
            Assert.Equal(0x200208u, c.getNextWriteOffset(blocks, 0x200208, 4));
            c.reset();
            // After reset, space past the ROM starts again at 0x200100.
            Assert.Equal(0x200100, c.requestSpace(1));
        }
    }
}
