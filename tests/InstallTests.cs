/*
 * NUnit tests of installing a package on target computers through the Deploy window. They cover
 * the order of runs, the versions and log folders written back into the targets table, failures
 * from an unreachable computer, a missing package or a missing invoker, and how InvokeArgs
 * keywords expand. SetUp lists three computers, writes a package into the share's Cache and opens
 * the log there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace DormeZa.Tests
{
    [TestFixture]
    public class InstallTests
    {
        string _share;
        DataSet _config;
        DataSet _targets;

        [SetUp]
        public void Start()
        {
            _share = App.NewFolder("SHARE");
            string folder = App.Program(_share, "http://127.0.0.1:1", "ACCT01", "EST01", "ACCT02");
            _config = App.Load("loadConfigXML", Path.Combine(folder, "Config.xml"));
            _targets = App.Load("loadTargetsXML", Path.Combine(folder, "Targets.XML"));
            // This is called after the loads, so those read the test folder's files. SIM_EXE_PATH
            // then points at the stubs folder, which {SIMpath/...} expands to.
            App.UseProgramFolder(App.Stubs);
            File.WriteAllText(Path.Combine(_share, "Cache/ACCT951.EXE"), "package");
            App.Call(App.SIM, "InitLog", _share);
        }

        [TearDown]
        public void DropLog()
        {
            App.Call(App.SIM, "DropLog");
        }

        /// <summary>Opens Deploy as the main window does, clicks OK and waits for the summary.</summary>
        string Install(string fileName, params string[] computers)
        {
            Stack<string> targets = new Stack<string>();
            // Pushing from the last name back leaves the first name on top. Deploy therefore takes
            // the computers in the order given: EST01 before ACCT01 in the first test.
            for (int i = computers.Length - 1; i >= 0; i--)
                targets.Push(computers[i]);
            using (Deploy deploy = new Deploy(new Package("Accounting 9.5.1 Update", fileName), _share, ref targets, ref _targets, ref _config))
            {
                deploy.Show();
                App.Click(deploy, "OK_button_Click");
                Button ok = App.Field<Button>(deploy, "OK_button");
                // OK is enabled again only when every install has ended. Pump keeps the message
                // loop running until then, after which the summary is complete.
                App.Pump(() => ok.Enabled);
                return App.Field<TextBox>(deploy, "deployDetails").Text;
            }
        }

        [Test]
        public void InstallRunsOnEachComputerInOrderAndRecordsVersionsAndLogs()
        {
            string report = Install("ACCT951.EXE", "EST01", "ACCT01");

            int est = report.IndexOf("to computer EST01 with command line");
            Assert.Greater(est, 0);
            Assert.Greater(report.IndexOf("to computer ACCT01 with command line"), est);
            // Splitting on the success line and subtracting one counts how often it occurs, which
            // must be exactly two.
            Assert.AreEqual(2, report.Split(new[] { " == Installation reports success." }, StringSplitOptions.None).Length - 1);
            StringAssert.Contains("Sage Timberline versions: Accounting: none; Estimating: 9.5.2", report);
            StringAssert.Contains("   2 installations succeeded.", report);
            DataRow acct = _targets.Tables[0].Rows.Find("ACCT01");
            Assert.AreEqual("9.5.1", acct["AccountingVersion"]);
            Assert.AreEqual("none", acct["EstimatingVersion"]);
            Assert.AreEqual("9.5.2", _targets.Tables[0].Rows.Find("EST01")["EstimatingVersion"]);
            // Backslashes become slashes so the prefix check holds whichever separator the
            // recorded log path uses.
            string logs = acct["Logs"].ToString().Replace('\\', '/');
            StringAssert.StartsWith(_share + "/Logs/ACCT01/ACCT951.EXE_", logs);
            StringAssert.Contains("Installing ACCT951.EXE", File.ReadAllText(Path.Combine(logs, "install.log")));
        }

        [Test]
        public void UnreachableComputerMissingPackageAndMissingInvokerEachFail()
        {
            string report = Install("MISSING.EXE", "ACCT02", "ACCT01");

            StringAssert.Contains("STDERR: TeleXEQ: cannot connect to \\\\ACCT02", report);
            // Each exit code is shown in decimal and as eight hex digits, for example 53 as
            // 0x00000035.
            StringAssert.Contains(" -- Installation reports FAILURE with exit code 53 [0x00000035]", report);
            StringAssert.Contains("STDERR: SIM.vbs: " + _share + "/Cache/MISSING.EXE not found", report);
            StringAssert.Contains(" -- Installation reports FAILURE with exit code 2 [0x00000002]", report);
            StringAssert.Contains("   2 installations FAILED.", report);
            StringAssert.DoesNotContain("succeeded", report);

            // With an invoker that cannot be started, each computer fails before any exit code is
            // produced, and the summary still counts two failures.
            _config.Tables[0].Rows[0]["Invoker"] = "NoSuchInvoker";
            report = Install("ACCT951.EXE", "ACCT01", "EST01");
            StringAssert.Contains("Installation on ACCT01 FAILED: ", report);
            StringAssert.Contains("   2 installations FAILED.", report);
        }

        [Test]
        public void InvokeArgsKeywordsExpandByTheirRules()
        {
            Stack<string> targets = new Stack<string>(new[] { "ACCT01" });
            using (Deploy deploy = new Deploy(new Package("Update", "A.EXE"), "/My Share", ref targets, ref _targets, ref _config))
            {
                // Each case pairs a template with its expansion. {SIMpath/SIM.vbs} takes the
                // program folder, and a group naming Username or Password drops out when Config
                // holds no value for it. A share path containing a space is quoted.
                string[][] cases = {
                    new[] { "run {SIMpath/SIM.vbs} {PackageFile}", "run " + App.Stubs + "/SIM.vbs A.EXE" },
                    new[] { "run{ -user:Username}{ -pwd:Password} now", "run now" },
                    new[] { "run{ -share:?SharePath}{ -user:?Username}", "run -share:" },
                    new[] { "run {SharePath}", "run \"/My Share\"" },
                    new[] { "{PackageFile} run", "{PackageFile} run" },
                };
                foreach (string[] c in cases)
                    Assert.AreEqual(c[1], App.Call(deploy, "ExpandKeywordedString", c[0]), c[0]);
            }
        }
    }
}
