/*
 * Tests start-up: launching the built program under mono, the main window's first contents, cache
 * path vetting and its dialog, finding required programs, version lookup, and the XML loaders'
 * defaults and keys. Tests build throwaway folders through App helpers and reach non-public
 * members by name. The dialog and program-folder tests also change the working directory, the
 * program folder or PATH for the process. The log is dropped after every test.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;

namespace DormeZa.Tests
{
    [TestFixture]
    public class StartTests
    {
        [TearDown]
        public void DropLog()
        {
            App.Call(App.SIM, "DropLog");
        }

        [Test]
        public void ProgramStartsFromItsOwnFolderIntoTheMainWindow()
        {
            string share = App.NewFolder("SHARE");
            string folder = App.Program(share, "http://127.0.0.1:1");
            // The assembly that holds MainForm is copied in as the program. The required-programs
            // list is rewritten to names that exist in the folder or on PATH. Replace does nothing
            // if the config text differs from the expected default, and the test would then fail
            // silently later.
            File.Copy(typeof(MainForm).Assembly.Location, Path.Combine(folder, "DormeZa.exe"));
            string config = File.ReadAllText(Path.Combine(folder, "Config.xml"));
            File.WriteAllText(Path.Combine(folder, "Config.xml"), config.Replace("wget.exe;TeleXEQ.exe;SIM.vbs", "DormeZa.exe;sh"));
            string log = Path.Combine(share, "Logs/SIM.log.txt");
            using (System.Diagnostics.Process program = System.Diagnostics.Process.Start("mono", Path.Combine(folder, "DormeZa.exe")))
            {
                try
                {
                    // Start-up counts as reached once the share's log mentions a session. The
                    // finally block kills the process whether the wait succeeded or threw.
                    App.Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("DormeZa session"));
                }
                finally
                {
                    program.Kill();
                }
            }
        }

        [Test]
        public void MainWindowListsComputersAndCachedPackagesAndOpensTheSessionLog()
        {
            string share = App.NewFolder("SHARE");
            string folder = App.Program(share, "http://127.0.0.1:1", "ACCT01", "EST01");
            // Both packages carry a Cached element, but only A.EXE is placed in the cache. The
            // combo box should therefore hold just "Cached one" and select it.
            File.WriteAllText(Path.Combine(folder, "Packages.xml"),
                "<Packages><Package><UserFriendlyName>Cached one</UserFriendlyName><FileName>A.EXE</FileName><Cached /></Package>" +
                "<Package><UserFriendlyName>Not yet</UserFriendlyName><FileName>B.EXE</FileName><Cached /></Package></Packages>");
            File.WriteAllText(Path.Combine(share, "Cache/A.EXE"), "x");

            using (MainForm form = new MainForm())
            {
                StringAssert.StartsWith("DormeZa v", form.Text);
                DataGridView grid = App.Field<DataGridView>(form, "_targetsDataGridView");
                CollectionAssert.AreEqual(new[] { "ACCT01", "EST01" },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ComputerName"].Value.ToString()).ToArray());
                ComboBox packages = App.Field<ComboBox>(form, "_selectedPackage");
                Assert.AreEqual(1, packages.Items.Count);
                Assert.AreEqual("Cached one", packages.SelectedItem.ToString());
            }
            // Building the form is expected to create the share's Logs folder. The session log is
            // read only after DropLog has run.
            Assert.IsTrue(Directory.Exists(Path.Combine(share, "Logs")));
            App.Call(App.SIM, "DropLog");
            StringAssert.Contains("DormeZa session", File.ReadAllText(Path.Combine(share, "Logs/SIM.log.txt")));
        }

        [Test]
        public void CachePathIsVettedForBeingSetExistingAndWritable()
        {
            string whyNot = "";
            // Checks run in order: an empty path is reported as not set, a missing path as
            // nonexistent, and /proc, which exists but refuses new files, as not writable. whyNot
            // is overwritten on each failing call.
            Assert.IsFalse(CachePath.vetCachePath("", ref whyNot));
            Assert.AreEqual("Downloads path not set", whyNot);
            Assert.IsFalse(CachePath.vetCachePath("/no/such/share", ref whyNot));
            Assert.AreEqual("Share or path does not exist", whyNot);
            Assert.IsFalse(CachePath.vetCachePath("/proc", ref whyNot));
            Assert.AreEqual("Path is not writable", whyNot);
            Assert.IsTrue(CachePath.vetCachePath(App.NewFolder("SHARE"), ref whyNot));
        }

        [Test]
        public void CachePathDialogSavesTheTrimmedUpperCasedPathOnOkAndEmptyOnCancel()
        {
            string folder = App.NewFolder("bin");
            App.UseProgramFolder(folder);
            string config = Path.Combine(folder, "Config.xml");
            Directory.CreateDirectory(Path.Combine(folder, "SHARE"));
            // The working directory is the program folder, so the relative name SHARE resolves to
            // the folder created just above.
            Environment.CurrentDirectory = folder;
            DataSet configDS = App.Load("loadConfigXML", config);

            using (CachePath dialog = new CachePath(ref configDS))
            using (Answers answers = new Answers().On("Please re-enter share path", DialogResult.OK))
            {
                // The invalid path raises one prompt and leaves the saved CachePath empty.
                App.Field<TextBox>(dialog, "SharePath").Text = "no such share";
                App.Click(dialog, "OK_Button_Click");
                CollectionAssert.AreEqual(new[] { "Please re-enter share path" }, answers.Seen);
                Assert.AreEqual("", ReadCachePath(config));

                // The input "  share " is trimmed and upper-cased to SHARE, which exists under the
                // working directory. The dialog closes with OK and the value is saved.
                App.Field<TextBox>(dialog, "SharePath").Text = "  share ";
                App.Click(dialog, "OK_Button_Click");
                Assert.AreEqual(DialogResult.OK, dialog.DialogResult);
                Assert.AreEqual("SHARE", ReadCachePath(config));
            }

            configDS.Tables[0].Rows[0]["CachePath"] = "";
            using (CachePath dialog = new CachePath(ref configDS))
            {
                // The dataset is changed after the dialog is built. Cancel must still leave the
                // file's CachePath empty.
                configDS.Tables[0].Rows[0]["CachePath"] = "SHARE";
                App.Click(dialog, "Cancel_Button_Click");
                Assert.AreEqual(DialogResult.Cancel, dialog.DialogResult);
                Assert.AreEqual("", ReadCachePath(config));
            }
        }

        /// <summary>
        /// Reads the first row of the saved file rather than the in-memory DataSet, so only what
        /// was actually written is checked.
        /// </summary>
        static string ReadCachePath(string config)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(config);
            return ds.Tables[0].Rows[0]["CachePath"].ToString();
        }

        [Test]
        public void RequiredProgramsAreFoundInTheProgramFolderThenOnPath()
        {
            string folder = App.NewFolder("bin");
            string onPath = App.NewFolder("tools");
            App.UseProgramFolder(folder);
            File.WriteAllText(Path.Combine(folder, "SIM.vbs"), "");
            File.WriteAllText(Path.Combine(onPath, "wget.exe"), "");
            string path = Environment.GetEnvironmentVariable("PATH");
            // The bogus entry comes first, so lookup has to move past a missing folder. PATH is
            // restored in finally even if an assertion fails.
            Environment.SetEnvironmentVariable("PATH", "/no/such/folder" + Path.PathSeparator + onPath);
            try
            {
                PathVetter vetter = new PathVetter();
                // SIM.vbs is found in the program folder and wget.exe on PATH. TeleXEQ.exe is in
                // neither, and an empty name is rejected.
                Assert.IsTrue(vetter.Vet("SIM.vbs"));
                Assert.IsTrue(vetter.Vet("wget.exe"));
                Assert.IsFalse(vetter.Vet("TeleXEQ.exe"));
                Assert.IsFalse(vetter.Vet(""));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Test]
        public void VersionsComeFromTheWorkstationThroughTeleXEQ()
        {
            App.UseProgramFolder(App.Stubs);
            Assert.AreEqual("Accounting: 9.5.1; Estimating: none", App.Call(App.SIM, "getSTOversionsOnTarget", "ACCT01"));
            Assert.AreEqual("Accounting: none; Estimating: none", App.Call(App.SIM, "getSTOversionsOnTarget", "ACCT02"));
            // With an empty program folder, and for a name with extra arguments, both versions are
            // expected to come back as "none".
            App.UseProgramFolder(App.NewFolder("bin"));
            Assert.AreEqual("Accounting: none; Estimating: none", App.Call(App.SIM, "getSTOversionsOnTarget", "ACCT01 -x"));
        }

        [Test]
        public void LoadersWriteDefaultsAndDropTheBlankTemplateRow()
        {
            string folder = App.NewFolder("bin");
            string config = Path.Combine(folder, "Config.xml");
            // Unparsable config is expected to be replaced on disk by defaults, including the
            // required-programs list and TeleXEQ as the invoker.
            File.WriteAllText(config, "<Configuration><broken>");
            DataSet loaded = App.Load("loadConfigXML", config);
            DataSet written = new DataSet();
            written.ReadXml(config);
            Assert.AreEqual("wget.exe;TeleXEQ.exe;SIM.vbs", written.Tables[0].Rows[0]["RequiredPrograms"]);
            Assert.AreEqual("TeleXEQ", App.Call(App.SIM, "getConfigItem", loaded, "Invoker"));

            foreach (string[] loader in new[] { new[] { "loadPackagesXML", "Packages.xml", "UserFriendlyName" },
                                                new[] { "loadTargetsXML", "Targets.XML", "ComputerName" } })
            {
                // For a missing file each loader is expected to create it, return no rows, and key
                // the table on one column. The duplicate-key check proves that key is enforced.
                DataTable table = App.Load(loader[0], Path.Combine(folder, loader[1])).Tables[0];
                Assert.IsTrue(File.Exists(Path.Combine(folder, loader[1])), loader[1]);
                Assert.AreEqual(0, table.Select().Length, loader[1]);
                Assert.AreEqual(loader[2], table.PrimaryKey.Single().ColumnName);
                DataRow row = table.NewRow();
                row[loader[2]] = "ONE";
                table.Rows.Add(row);
                DataRow twin = table.NewRow();
                twin[loader[2]] = "ONE";
                Assert.Throws<ConstraintException>(() => table.Rows.Add(twin));
            }
        }
    }
}
