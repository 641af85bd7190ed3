using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralrator.Tests
{
    /// <summary>
    /// Runs the main window as Program.Main does, on its own UI thread with the user's settings in
    /// a folder of the test run; tests act on it through UI(...), and reach private members by
    /// name.
    /// </summary>
    public static class TestApp
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "ralrator-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        private static Form1 form;

        static TestApp()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
            // Mono's file dialogs open in the last folder kept in ~/.mono/mwf_config, and stop at a
            // message box when it is gone: they forget it and open in the current folder.
            Type dialogConfig = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig");
            if (dialogConfig != null)
                dialogConfig.GetMethod("RemoveClassValue").Invoke(null, new object[] { "FileDialog", "LastFolder" });
        }

        public static Form1 Form
        {
            get
            {
                if (form == null)
                {
                    ManualResetEvent shown = new ManualResetEvent(false);
                    Thread ui = new Thread(() =>
                    {
                        form = new Form1(new string[0]);
                        form.Shown += (s, e) => shown.Set();
                        Application.Run(form);
                    });
                    ui.IsBackground = true;
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.Start();
                    shown.WaitOne();
                }
                return form;
            }
        }

        public static void UI(Action action)
        {
            Form.Invoke(action);
        }

        public static T UI<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        /// <summary>
        /// Starts the program a second time, as a restart does, and keeps the test window the
        /// running one.
        /// </summary>
        public static Form1 Restart(params string[] args)
        {
            Form1 running = Form;
            Form1 started = null;
            Thread t = new Thread(() => started = new Form1(args));
            t.Start();
            t.Join();
            Form1.instance = running;
            return started;
        }

        /// <summary>
        /// File > New project on a ROM, after its dialogs: writes the .som holding rom.smc and
        /// loads it as the program does. Returns the project's path.
        /// </summary>
        public static string NewProject(byte[] rom, string name)
        {
            string path = Path.Combine(Dir, name + ".som");
            ProjectFiles.ProjectFile project = new ProjectFiles.ProjectFile(path);
            project.addFile(new ProjectFiles.RomContainedFile("rom.smc", rom));
            project.write();
            OpenProject(path);
            return path;
        }

        /// <summary>File > Open project, after its dialog.</summary>
        public static void OpenProject(string path)
        {
            UI(() => Call(Form, "loadProjectFile", path));
        }

        /// <summary>File > Save project.</summary>
        public static void SaveProject()
        {
            UI(() => Form.SaveProject());
        }

        /// <summary>File > Export to ROM, after its dialog: the exported ROM's bytes.</summary>
        public static byte[] ExportRom()
        {
            return UI(() =>
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(ms);
                Call(Form, "saveStuffToRom", writer);
                byte[] data = ms.ToArray();
                writer.Close();
                Call(Form, "postProcessOutputRom", data);
                return data;
            });
        }

        /// <summary>Save project, open it again, export: the exported ROM's bytes.</summary>
        public static byte[] SaveReopenExport(string path)
        {
            Click("saveProjectToolStripMenuItem");
            OpenProject(path);
            return ExportRom();
        }

        /// <summary>A project over ROM bytes, for reading an exported ROM with the parts' loaders.</summary>
        public static Ralrator.ProjectFiles.ProjectFile Rom(byte[] data)
        {
            Ralrator.ProjectFiles.ProjectFile p = new Ralrator.ProjectFiles.ProjectFile(Path.Combine(Dir, "none.som"));
            p.addFile(new Ralrator.ProjectFiles.RomContainedFile("rom.smc", data));
            return p;
        }

        /// <summary>
        /// Leaves the window as a test found it: no node shown (the Audio node empties the panel
        /// and leaves the File, Help and Language menus), no project, the tree off.
        /// </summary>
        public static void Reset()
        {
            UI(() =>
            {
                System.Windows.Forms.TreeView tree = Get<System.Windows.Forms.TreeView>(Form, "categoriesTree");
                tree.SelectedNode = tree.Nodes.Find("audioNode", true)[0];
                tree.SelectedNode = null;
                Form1.currentProject = null;
                Form1.currentRom = null;
                tree.Enabled = false;
                Call(Form, "refreshWindowTitle");
            });
        }

        /// <summary>The messages shown in the main window's message box.</summary>
        public static string Messages()
        {
            Thread.Sleep(100);
            return UI(() => Get<System.Windows.Forms.TextBox>(Form, "textBox1").Text);
        }

        public static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static void Click(string item)
        {
            UI(() => Get<ToolStripMenuItem>(Form, item).PerformClick());
        }

        public static object Call(object o, string method, params object[] args)
        {
            try
            {
                return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
