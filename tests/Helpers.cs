using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace DormeZa.Tests
{
    /// <summary>
    /// Reaches the program's own members the way its event wiring does, and lays out the
    /// program folder (Config.xml, Targets.XML, Packages.xml) and the share that it reads.
    /// </summary>
    static class App
    {
        public static readonly Type SIM = typeof(MainForm).Assembly.GetType("DormeZa.SIM");
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public static string Stubs
        {
            get
            {
                string dir = Path.GetDirectoryName(typeof(App).Assembly.Location);
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs");
            }
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo method = type.GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length);
            try { return method.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// Clicks a window's Delete, which takes the ticked rows out of its grid. Mono's grid
        /// then leaves their rows in the bound table (and shows the table's last rows gone),
        /// where .NET's deletes them: so does this.
        /// </summary>
        public static void Delete(Form form, DataGridView grid)
        {
            DataRowView[] ticked = grid.Rows.Cast<DataGridViewRow>()
                .Where(r => !r.IsNewRow && !(bool)Call(SIM, "isNull_EmptyString_or_False", r.Cells["Selected"].Value))
                .Select(r => (DataRowView)r.DataBoundItem).ToArray();
            int rows = grid.Rows.Count;
            Assert.IsNotEmpty(ticked);
            Click(form, "_deleteButton_Click");
            Assert.AreEqual(rows - ticked.Length, grid.Rows.Count);
            foreach (DataRowView row in ticked)
                row.Delete();
        }

        public static T Field<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            return (T)type.GetField(name, All).GetValue(target is Type ? null : target);
        }

        /// <summary>A DataSet read by one of SIM's loaders (loadConfigXML, loadTargetsXML, loadPackagesXML).</summary>
        public static DataSet Load(string loader, string path)
        {
            object[] args = { null, path };
            Call(SIM, loader, args);
            return (DataSet)args[0];
        }

        /// <summary>Sets SIM's file names as InitialChecks does for a program in folder.</summary>
        public static void UseProgramFolder(string folder)
        {
            SIM.GetField("SIM_EXE_PATH").SetValue(null, folder);
            SIM.GetField("TARGETS_XML_FILE_NAME").SetValue(null, Path.Combine(folder, "Targets.XML"));
            SIM.GetField("PACKAGES_XML_FILE_NAME").SetValue(null, Path.Combine(folder, "Packages.xml"));
            SIM.GetField("CONFIG_XML_FILE_NAME").SetValue(null, Path.Combine(folder, "Config.xml"));
        }

        public static string NewFolder(string name)
        {
            string dir = Path.Combine(Path.Combine(Path.GetTempPath(), "dormeza-tests"), Guid.NewGuid().ToString("N"));
            dir = Path.Combine(dir, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A program folder whose Config.xml names share (made with Cache) as CachePath.</summary>
        public static string Program(string share, string packageUrl, params string[] computers)
        {
            string folder = NewFolder("bin");
            UseProgramFolder(folder);
            Directory.CreateDirectory(Path.Combine(share, "Cache"));
            File.WriteAllText(Path.Combine(folder, "Config.xml"),
                "<Configuration><Setting><CachePath>" + share + "</CachePath><PackageFile>packages.xml</PackageFile>" +
                "<PackageURL>" + packageUrl + "</PackageURL><RequiredPrograms>wget.exe;TeleXEQ.exe;SIM.vbs</RequiredPrograms>" +
                "<Invoker>TeleXEQ</Invoker><InvokeArgs>-echo -cc{ -user:Username}{ -pwd:Password} \\\\{TargetPC} {SIMpath/SIM.vbs} " +
                "INSTALL_DOWNLOAD {PackageFile} {SharePath} {TimeHack}</InvokeArgs></Setting></Configuration>");
            string targets = "<Targets>";
            foreach (string computer in computers)
                targets += "<Target><Selected>false</Selected><Logs /><ComputerName>" + computer +
                    "</ComputerName><AccountingVersion /><EstimatingVersion /></Target>";
            File.WriteAllText(Path.Combine(folder, "Targets.XML"), targets + "</Targets>");
            return folder;
        }

        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.Less(DateTime.Now, end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// Answers the modal windows that a handler opens, in order: each step waits for an open
    /// window with its caption and is retried until it returns true.
    /// </summary>
    class Answers : IDisposable
    {
        readonly Timer _timer = new Timer { Interval = 100 };
        readonly Queue<KeyValuePair<string, Func<Form, bool>>> _steps = new Queue<KeyValuePair<string, Func<Form, bool>>>();
        public readonly List<string> Seen = new List<string>();

        public Answers()
        {
            _timer.Tick += delegate {
                if (_steps.Count == 0)
                    return;
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == _steps.Peek().Key);
                if (form != null && _steps.Peek().Value(form))
                    Seen.Add(_steps.Dequeue().Key);
            };
            _timer.Start();
        }

        public Answers On(string caption, Func<Form, bool> step)
        {
            _steps.Enqueue(new KeyValuePair<string, Func<Form, bool>>(caption, step));
            return this;
        }

        public Answers On(string caption, DialogResult result)
        {
            return On(caption, f => { f.DialogResult = result; return true; });
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
