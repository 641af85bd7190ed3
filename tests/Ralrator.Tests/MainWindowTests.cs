/*
 * Drives the main window through TestApp: its menus and disabled tree at start-up, the start-up
 * messages and the language menu with its stored choice. It also covers the debug-logging
 * argument, the category tree's node names, colour flavours, the tree-collapse button and the
 * About box. Several tests restart the window with TestApp.Restart, which returns a new form.
 * These tests keep the reference taken before the restart where they read messages and switch the
 * language back. The class has no Dispose, so tests that change shared settings set them back
 * themselves.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Ralrator.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Menu items are looked up by member name on whichever form instance is passed.
        /// </summary>
        private static ToolStripMenuItem Item(Form1 form, string name)
        {
            return TestApp.Get<ToolStripMenuItem>(form, name);
        }

        [Fact]
        public void StartShowsFileHelpLanguageMenusTheDisabledTreeAndTheStartupMessages()
        {
            Form1 form = TestApp.Form;
            // Restart returns a new window. Menus and tree are checked on it, while messages are
            // still read from form.
            Form1 started = TestApp.Restart();
            string[] menus = TestApp.Get<MenuStrip>(started, "menuStrip1").Items.Cast<ToolStripItem>().Select(i => i.Name).ToArray();
            Assert.Equal(new[] { "fileToolStripMenuItem", "helpToolStripMenuItem", "languageMenuItemBase" }, menus);
            Assert.False(TestApp.Get<TreeView>(started, "categoriesTree").Enabled);
            // Polls the message box for up to 100 × 50 ms, about 5 seconds, until the start-up
            // text with PRELIMINARY appears. The messages are written after start-up returns.
            for (int i = 0; i < 100 && !TestApp.UI(() => TestApp.Get<TextBox>(form, "textBox1").Text).Contains("PRELIMINARY"); i++)
                Thread.Sleep(50);
            string messages = TestApp.UI(() => TestApp.Get<TextBox>(form, "textBox1").Text);
            Assert.Contains("build " + Form1.VERSION, messages);
            Assert.DoesNotContain("Exception", messages);
        }

        [Fact]
        public void LanguageChoiceRetitlesMenusTreeAndWindowAndSurvivesARestart()
        {
            Form1 form = TestApp.Form;
            TestApp.Click("frenchLanguageMenuItem");
            TestApp.UI(() =>
            {
                Assert.Equal("Fichier", Item(form, "fileToolStripMenuItem").Text);
                Assert.Equal("Cartes composées", TestApp.Get<TreeView>(form, "categoriesTree").Nodes.Find("fullMapsNode", true)[0].Text);
                Assert.Contains("aucun projet chargé", form.Text);
                // Choosing a language also copies that language's flag image onto the top language
                // menu.
                Assert.Same(Item(form, "frenchLanguageMenuItem").Image, Item(form, "languageMenuItemBase").Image);
            });

            TestApp.Click("germanLanguageMenuItem");
            // The German choice is stored, so the restarted window comes up in German without
            // another click.
            Form1 restarted = TestApp.Restart();
            Assert.Equal("Datei", Item(restarted, "fileToolStripMenuItem").Text);
            Assert.Equal("Hilfe", TestApp.Get<TreeView>(restarted, "categoriesTree").Nodes.Find("helpRootNode", true)[0].Text);

            // Switching back to English also writes "english" to the config file read below. This
            // leaves later tests and restarts in English.
            TestApp.Click("englishLanguageMenuItem");
            Assert.Equal("File", TestApp.UI(() => Item(form, "fileToolStripMenuItem").Text));
            Assert.Equal("english", new RalratorConfig().getStringProperty("language"));
        }

        [Fact]
        public void DebugLoggingArgumentWritesTheLogFileByCategory()
        {
            // An empty UI call, made before the current directory changes.
            TestApp.UI(() => { });
            string old = Directory.GetCurrentDirectory();
            string dir = Path.Combine(TestApp.Dir, "logging");
            Directory.CreateDirectory(dir);
            // The log file is written relative to the current directory, so this sends it into the
            // test folder. The finally block restores the directory even when the restart throws.
            Directory.SetCurrentDirectory(dir);
            try
            {
                TestApp.Restart("debuglogging");
                LoggingServer.logDebug("a music detail", "music");
                LoggingServer.logDebug("a general detail", "general");
                LoggingServer.log("a plain message");
            }
            finally
            {
                // Debug logging is switched off again so that later tests do not keep writing the
                // log.
                LoggingServer.debugEnabled = false;
                Directory.SetCurrentDirectory(old);
            }
            string log = File.ReadAllText(Path.Combine(dir, "somedit.log"));
            Assert.Contains("Setting up UI components", log);
            Assert.Contains("a general detail", log);
            Assert.Contains("a plain message", log);
            // With the debuglogging argument, a plain message and the "general" category are
            // logged, but the "music" category is not.
            Assert.DoesNotContain("a music detail", log);
        }

        [Fact]
        public void CategoryTreeHoldsEveryNodeTheCodeUsesOnce()
        {
            TreeView tree = TestApp.Get<TreeView>(TestApp.Form, "categoriesTree");
            string[] names = { "helpRootNode", "fullMapsNode", "mapPiecesNode", "eventsNode", "weaponNode", "doorsNode", "collisionNode",
                "8x8Node", "16x16Node", "rawTilesNode", "landableNode", "displaySettingsNode", "tilesetPalettesNode", "menuNode",
                "sampleNode", "musicNode", "soundEffectsNode", "spritesNode", "worldMapMapNode", "worldMapTilesNode", "worldMapPalettesNode",
                "titleNode", "armorNode", "spellsNode", "characterStatsNode", "enemyStatsNode", "otherOptionsNode", "Hex Editor",
                "Pre-defined changes", "8x8TileHelpNode", "16x16TileHelpNode", "doorsHelpNode", "displaySettingsHelpNode",
                "eventsHelpNode", "mapsHelpNode", "paletteSetHelpNode" };
            TestApp.UI(() =>
            {
                // Find searches all levels, and the count must be exactly one. A missing name or a
                // name used twice both fail, and the message names the node.
                foreach (string name in names)
                    Assert.True(tree.Nodes.Find(name, true).Length == 1, name);
                Assert.Equal("helpRootNode", tree.Nodes.Find("eventsHelpNode", true)[0].Parent.Name);
            });
        }

        [Fact]
        public void FlavourRecoloursAndCollapseButtonHidesTheTreePane()
        {
            Form1 form = TestApp.Form;
            // The mint flavour sets the tree, the message box and the form to the colours checked
            // below.
            TestApp.Click("mintToolStripMenuItem");
            TestApp.UI(() =>
            {
                Assert.Equal(Color.FromArgb(240, 245, 245), TestApp.Get<TreeView>(form, "categoriesTree").BackColor);
                Assert.Equal(Color.FromArgb(225, 245, 245), TestApp.Get<TextBox>(form, "textBox1").BackColor);
                Assert.Equal(Color.FromArgb(225, 245, 245), form.BackColor);

                Button collapse = TestApp.Get<Button>(form, "button2");
                TableLayoutPanel layout = TestApp.Get<TableLayoutPanel>(form, "tableLayoutPanel1");
                // A first click hides the tree, narrows the first column to 35 and shows ">". A
                // second click shows the tree and sets the width back to 200.
                collapse.PerformClick();
                Assert.False(TestApp.Get<TreeView>(form, "categoriesTree").Visible);
                Assert.Equal(35, layout.ColumnStyles[0].Width);
                Assert.Equal(">", collapse.Text);
                collapse.PerformClick();
                Assert.True(TestApp.Get<TreeView>(form, "categoriesTree").Visible);
                Assert.Equal(200, layout.ColumnStyles[0].Width);
            });
            // Sets the shared window back to the plain flavour for the other tests.
            TestApp.Click("plainToolStripMenuItem");
        }

        [Fact]
        public void AboutOpensTheAboutBox()
        {
            TestApp.Click("aboutSecretOfManaEditorToolStripMenuItem");
            TestApp.UI(() =>
            {
                // The About box opens as a separate form, so it is found among
                // Application.OpenForms and closed here.
                AboutBox about = Application.OpenForms.OfType<AboutBox>().First();
                Assert.Contains(Form1.VERSION, TestApp.Get<Label>(about, "buildLabel").Text);
                about.Close();
            });
        }
    }
}
