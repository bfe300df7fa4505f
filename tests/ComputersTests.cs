/*
 * NUnit tests of the target-computer list: editing, deleting and adding rows in the TargetManager
 * window and saving them with OK, the network scan that merges found workstations into the list,
 * how scan patterns become regular expressions, and reading one product's version from a versions
 * line. Each test starts from a fresh program folder whose Targets.XML lists ACCT01 and OLDPC. The
 * log is opened in the share first and dropped in TearDown.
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
    public class ComputersTests
    {
        string _share;
        DataSet _config;
        DataSet _targets;

        [SetUp]
        public void Start()
        {
            _share = App.NewFolder("SHARE");
            string folder = App.Program(_share, "http://127.0.0.1:1", "ACCT01", "OLDPC");
            App.UseProgramFolder(App.Stubs);
            // UseProgramFolder just pointed every SIM file name at the stubs folder. This line
            // points the targets file back at the test's own folder, so that OK saves land there.
            App.SIM.GetField("TARGETS_XML_FILE_NAME").SetValue(null, Path.Combine(folder, "Targets.XML"));
            _config = App.Load("loadConfigXML", Path.Combine(folder, "Config.xml"));
            _targets = App.Load("loadTargetsXML", Path.Combine(folder, "Targets.XML"));
            App.Call(App.SIM, "InitLog", _share);
        }

        [TearDown]
        public void DropLog()
        {
            App.Call(App.SIM, "DropLog");
        }

        string TargetsFile
        {
            get { return App.SIM.GetField("TARGETS_XML_FILE_NAME").GetValue(null).ToString(); }
        }

        /// <summary>
        /// Deleted rows stay in a DataTable until changes are accepted, and reading their fields
        /// throws. They are filtered out before the names are read.
        /// </summary>
        static string[] Names(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => r["ComputerName"].ToString()).ToArray();
        }

        /// <summary>Types a computer name into a row's cell, as a person does.</summary>
        static void Edit(TargetManager tm, int row, string name)
        {
            // This goes through BeginEdit and EndEdit rather than setting the cell's value, so the
            // text takes the grid's editing path as typing would. The test below expects the
            // stored name to come out upper-cased.
            DataGridView grid = App.Field<DataGridView>(tm, "_targetsDataGridView");
            grid.CurrentCell = grid.Rows[row].Cells["ComputerName"];
            grid.BeginEdit(true);
            grid.EditingControl.Text = name;
            grid.EndEdit();
        }

        [Test]
        public void EditDeleteAndOkSaveTheComputers()
        {
            // Cancel must leave both the caller's DataSet and the file untouched. The file text is
            // captured first so it can be compared exactly afterwards.
            string before = File.ReadAllText(TargetsFile);
            using (TargetManager tm = new TargetManager(ref _config, ref _targets))
            {
                tm.Show();
                Edit(tm, 0, "acct09");
                Assert.AreEqual("OK (save changes)", App.Field<Button>(tm, "_okButton").Text);
                App.Click(tm, "_cancelButton_Click");
            }
            CollectionAssert.AreEqual(new[] { "ACCT01", "OLDPC" }, Names(_targets.Tables[0]));
            Assert.AreEqual(before, File.ReadAllText(TargetsFile));

            using (TargetManager tm = new TargetManager(ref _config, ref _targets))
            {
                tm.Show();
                DataGridView grid = App.Field<DataGridView>(tm, "_targetsDataGridView");
                DataTable table = App.Field<DataSet>(tm, "_workingTargetsDataSet").Tables[0];
                Edit(tm, 0, "acct09");
                Assert.AreEqual("ACCT09", table.Rows[0]["ComputerName"]);
                // Rows.Find works here because ComputerName is the table's key. Ticking Selected
                // marks OLDPC for App.Delete, which removes only ticked rows.
                table.Rows.Find("OLDPC")["Selected"] = "true";
                App.Delete(tm, grid);
                // This row is added to the table directly rather than through the grid. The saved
                // file below still shows it upper-cased and with its other columns filled in.
                DataRow added = table.NewRow();
                added["ComputerName"] = "est01";
                table.Rows.Add(added);
                App.Click(tm, "_okButton_Click");
            }
            CollectionAssert.AreEqual(new[] { "ACCT09", "EST01" }, Names(_targets.Tables[0]));
            DataSet saved = new DataSet();
            saved.ReadXml(TargetsFile);
            CollectionAssert.AreEqual(new[] { "ACCT09", "EST01" }, Names(saved.Tables[0]));
            DataRow est = saved.Tables[0].Rows[1];
            // The new row is written with Selected "false" and empty strings in Logs and both
            // version columns.
            Assert.AreEqual(new object[] { "false", "", "EST01", "", "" },
                new[] { "Selected", "Logs", "ComputerName", "AccountingVersion", "EstimatingVersion" }.Select(c => est[c]).ToArray());
        }

        [Test]
        public void ScanRefusesThisMachineThenMergesTheWorkstationsWithAProduct()
        {
            // The steps run in this order. The first scan names this machine and is refused. The
            // refusal box is dismissed. A second scan with an empty pattern covers every computer,
            // and its results box is accepted.
            using (TargetManager tm = new TargetManager(ref _config, ref _targets))
            using (Answers answers = new Answers()
                .On("Scan for Computers", f => Pattern(f, Environment.MachineName))
                .On("Cannot install to self", DialogResult.OK)
                .On("Scan for Computers", f => Pattern(f, ""))
                .On("Computer scan results", DialogResult.OK))
            {
                tm.Show();
                App.Click(tm, "_scanNetworkButton_Click");
                Assert.AreEqual(4, answers.Seen.Count);
                DataTable table = App.Field<DataSet>(tm, "_workingTargetsDataSet").Tables[0];
                // AreEquivalent ignores order. EST01 is added while ACCT01 and OLDPC, already
                // listed, are not duplicated, and ACCT01 gains a version from the scan.
                CollectionAssert.AreEquivalent(new[] { "ACCT01", "OLDPC", "EST01" }, Names(table));
                Assert.AreEqual("9.5.1", table.Rows.Find("ACCT01")["AccountingVersion"]);
                Assert.AreEqual("9.5.2", table.Rows.Find("EST01")["EstimatingVersion"]);
                Assert.AreEqual("none", table.Rows.Find("EST01")["AccountingVersion"]);
            }
            StringAssert.Contains("4 computers seen" + Environment.NewLine + "          2 have Sage", Log());
            StringAssert.Contains(Environment.MachineName + " (skipped", Log());
        }

        static bool Pattern(Form scanNetwork, string pattern)
        {
            App.Field<TextBox>(scanNetwork, "Filter").Text = pattern;
            App.Click(scanNetwork, "OK_Button_Click");
            return true;
        }

        /// <summary>
        /// The log is dropped so the whole file can be read. InitLog then reopens it, so later
        /// steps and TearDown's DropLog still find an open log.
        /// </summary>
        string Log()
        {
            App.Call(App.SIM, "DropLog");
            string log = File.ReadAllText(Path.Combine(_share, "Logs/SIM.log.txt"));
            App.Call(App.SIM, "InitLog", _share);
            return log;
        }

        [Test]
        public void ScanPatternsBecomeAnchoredCaseBlindRegularExpressions()
        {
            // Each case gives a pattern, its expected expression and the names found. Input is
            // upper-cased and a leading \\ is removed. ? becomes one character, * becomes .*, and
            // a dot is bracketed to stay literal. For example acct* becomes ^ACCT.*$ and finds
            // only ACCT01, while \\ alone becomes ^.*$ and finds both.
            string[][] cases = {
                new[] { "ACCT?.*", "^ACCT.[.].*$", "" },
                new[] { "acct*", "^ACCT.*$", "ACCT01" },
                new[] { @"\\EST0?", "^EST0.$", "EST01" },
                new[] { "ACCT0", "^ACCT0$", "" },
                new[] { @"\\", "^.*$", "ACCT01 EST01" },
            };
            DataGridView grid = new DataGridView();
            foreach (string[] c in cases)
            {
                DataSet found;
                // A fresh Answers for each case accepts that case's results box and stops its
                // timer before the next scan.
                using (new Answers().On("Computer scan results", DialogResult.OK))
                    found = WorkstationDiscovery.EnumerateSTOWorkstations(c[0], ref _config, grid);
                Assert.AreEqual(c[2], string.Join(" ", Names(found.Tables[0])), c[0]);
                StringAssert.Contains("( as regular expression: /" + c[1] + "/ )", Log(), c[0]);
            }
        }

        [Test]
        public void SpecificVersionReadsEitherProductFromTheVersionsLine()
        {
            // The product name is matched regardless of case, and spaces around names and values
            // are trimmed. A product missing from the line, or text with no name-value pairs,
            // yields an empty string.
            Assert.AreEqual("9.5.1", App.Call(App.SIM, "SpecificVersion", "Accounting: 9.5.1; Estimating: none", "ACCOUNTING"));
            Assert.AreEqual("none", App.Call(App.SIM, "SpecificVersion", "Accounting: 9.5.1; Estimating: none", "estimating"));
            Assert.AreEqual("9.4", App.Call(App.SIM, "SpecificVersion", " estimating : 9.4 ", "Estimating"));
            Assert.AreEqual("", App.Call(App.SIM, "SpecificVersion", "Payroll: 2; Accounting: 9.5.1", "Accounting"));
            Assert.AreEqual("", App.Call(App.SIM, "SpecificVersion", "(unreachable)", "Accounting"));
        }
    }
}
