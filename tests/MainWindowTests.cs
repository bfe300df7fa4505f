/*
 * Drives the main window by calling its event handlers by name, then checks the targets grid, a
 * trace file and the saved Targets.XML. Each test gets a fresh share and program folder listing
 * ACCT01 and ACCT02, a trace path handed over through DORMEZA_TRACE, and a shown form whose grid
 * is fetched by field name. Rows are ticked by writing the string "true" into the "Selected" cell,
 * and cells are read back as text. Teardown disposes the form and drops the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;

namespace DormeZa.Tests
{
    [TestFixture]
    public class MainWindowTests
    {
        string _share;
        string _trace;
        MainForm _form;
        DataGridView _grid;

        [SetUp]
        public void Start()
        {
            _share = App.NewFolder("SHARE");
            string folder = App.Program(_share, "http://127.0.0.1:1", "ACCT01", "ACCT02");
            _trace = Path.Combine(folder, "trace.txt");
            // The variable is set before the form is constructed. The trace file is the only place
            // the tests read shutdown and explorer commands from.
            Environment.SetEnvironmentVariable("DORMEZA_TRACE", _trace);
            _form = new MainForm();
            App.UseProgramFolder(App.Stubs);
            // SetValue with a null target writes a static field, so the targets file path is
            // changed after the constructor has run and applies to later handler calls.
            App.SIM.GetField("TARGETS_XML_FILE_NAME").SetValue(null, Path.Combine(folder, "Targets.XML"));
            _grid = App.Field<DataGridView>(_form, "_targetsDataGridView");
            _form.Show();
        }

        [TearDown]
        public void Close()
        {
            _form.Dispose();
            App.Call(App.SIM, "DropLog");
        }

        /// <summary>
        /// Returns null for an empty cell and ToString otherwise, so a bool written by the form
        /// reads "True" while a ticked string reads "true".
        /// </summary>
        string Cell(int row, string column)
        {
            object value = _grid.Rows[row].Cells[column].Value;
            return value == null ? null : value.ToString();
        }

        void TickAll()
        {
            foreach (DataGridViewRow row in _grid.Rows)
                row.Cells["Selected"].Value = "true";
        }

        [Test]
        public void CheckAvailabilityReadsVersionsOrUnreachableAndUnticks()
        {
            TickAll();
            App.Click(_form, "CheckAvailability_button_Click");
            // With both rows ticked, row 0 reports 9.5.1 and none while row 1 reports unreachable
            // in both columns. The check also unticks every row it visited.
            Assert.AreEqual(new[] { "9.5.1", "none", "(unreachable)", "(unreachable)" },
                new[] { Cell(0, "AccountingVersion"), Cell(0, "EstimatingVersion"), Cell(1, "AccountingVersion"), Cell(1, "EstimatingVersion") });
            Assert.AreEqual(new[] { "false", "false" }, new[] { Cell(0, "Selected"), Cell(1, "Selected") });
        }

        [Test]
        public void RestartAsksThenRestartsReachableComputers()
        {
            TickAll();
            // Exactly one prompt is expected, and it is answered Yes.
            using (Answers answers = new Answers().On("Confirm restart of computers", DialogResult.Yes))
            {
                App.Click(_form, "RestartComputers_button_Click");
                Assert.AreEqual(1, answers.Seen.Count);
            }
            // The leading space is part of the expected text. Only ACCT01 gets a shutdown line,
            // and the trace is compared whole, so a command for ACCT02 would fail the test.
            Assert.AreEqual(" (restarting)", Cell(0, "AccountingVersion"));
            Assert.AreEqual(" (unreachable)", Cell(1, "EstimatingVersion"));
            Assert.AreEqual("shutdown ACCT01 -f -r in 120 s: DormeZa shutting system down for restart\n", File.ReadAllText(_trace));
        }

        [Test]
        public void LogsOpensTheComputersLogFolderOrSaysThereIsNone()
        {
            // Only ACCT01 gets a log folder, so row 0 has logs and row 1 has none.
            Directory.CreateDirectory(Path.Combine(_share, "Logs/ACCT01/A.EXE_Dec14@0100"));
            int logs = _grid.Columns["Logs"].Index;
            App.Call(_form, "_targetsDataGridView_CellClick", _grid, new DataGridViewCellEventArgs(logs, 0));
            // The trace may be written after the handler returns, so the test waits until the
            // package folder name appears in it.
            App.Pump(() => File.Exists(_trace) && File.ReadAllText(_trace).Contains("A.EXE"));
            Assert.AreEqual("explorer " + _share + "/Logs/ACCT01\n  A.EXE_Dec14@0100\n", File.ReadAllText(_trace));

            using (Answers answers = new Answers().On("No logs available", DialogResult.OK))
            {
                App.Call(_form, "_targetsDataGridView_CellClick", _grid, new DataGridViewCellEventArgs(logs, 1));
                Assert.AreEqual(1, answers.Seen.Count);
            }
        }

        [Test]
        public void SelectAllTogglesAndSpaceSetsSelectedRowsFromTheFirst()
        {
            Button all = App.Field<Button>(_form, "ALLbutton");
            App.Click(_form, "ALLbutton_Click");
            Assert.AreEqual("Clear All", all.Text);
            Assert.AreEqual(new[] { "true", "true" }, new[] { Cell(0, "Selected"), Cell(1, "Selected") });
            App.Click(_form, "ALLbutton_Click");
            Assert.AreEqual("Select All", all.Text);
            Assert.AreEqual(new[] { "false", "false" }, new[] { Cell(0, "Selected"), Cell(1, "Selected") });

            // Row 0 stays unticked and row 1 is ticked before both are selected. A single space
            // press is expected to leave both ticked and mark the key as handled.
            _grid.Rows[1].Cells["Selected"].Value = "true";
            _grid.Rows[0].Selected = _grid.Rows[1].Selected = true;
            KeyPressEventArgs space = new KeyPressEventArgs(' ');
            App.Call(_form, "_targetsDataGridView_KeyPress", _grid, space);
            Assert.IsTrue(space.Handled);
            Assert.AreEqual(new[] { "True", "True" }, new[] { Cell(0, "Selected"), Cell(1, "Selected") });
        }

        [Test]
        public void CloseSavesTheGridsChangesToTargetsXml()
        {
            _grid.Rows[1].Cells["AccountingVersion"].Value = "9.4";
            // The close handler is expected to write the edited grid to the path held in the
            // static field, not to a fixed file name.
            App.Click(_form, "closeButton_Click");
            StringAssert.Contains("<AccountingVersion>9.4</AccountingVersion>",
                File.ReadAllText(App.SIM.GetField("TARGETS_XML_FILE_NAME").GetValue(null).ToString()));
        }
    }
}
