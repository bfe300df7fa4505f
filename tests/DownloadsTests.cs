/*
 * NUnit tests of the package list and downloads. They cover checking the site's list with OK
 * saving it and Cancel dropping it, the wget fallback when a direct read fails, downloading ticked
 * packages into the share's Cache, the failure count when wget cannot be found, deleting ticked
 * rows, and accepting only file names that stay inside Cache. Start lays out a program folder from
 * Packages.xml's blank template. For the tests that need rows already present, it also runs and
 * saves one check.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using NUnit.Framework;

namespace DormeZa.Tests
{
    [TestFixture]
    public class DownloadsTests
    {
        string _share;
        DataSet _packages;
        DataSet _config;

        /// <summary>
        /// A program folder with a share and Packages.xml's blank template, as on a first start;
        /// with checked, the site's list is then fetched and saved (Mono's grid shows the rows
        /// that the first check adds only in a window opened after it).
        /// </summary>
        void Start(string packageUrl, bool checkedOnce = false)
        {
            _share = App.NewFolder("SHARE");
            string folder = App.Program(_share, packageUrl);
            _config = App.Load("loadConfigXML", Path.Combine(folder, "Config.xml"));
            _packages = App.Load("loadPackagesXML", Path.Combine(folder, "Packages.xml"));
            if (!checkedOnce)
                return;
            using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
            {
                App.Click(dlm, "_readNewPackageListButton_Click");
                App.Click(dlm, "_okButton_Click");
            }
        }

        /// <summary>
        /// DownloadManager edits a working copy of the caller's DataSet. OK writes that copy back
        /// and Cancel discards it, as the first test shows.
        /// </summary>
        static DataTable WorkingCopy(DownloadManager dlm)
        {
            return App.Field<DataSet>(dlm, "_workingPackagesDataSet").Tables[0];
        }

        static string[] Names(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => r["UserFriendlyName"].ToString()).ToArray();
        }

        /// <summary>
        /// Order matters: AreEqual compares this list element by element with both the working copy
        /// and the saved file.
        /// </summary>
        static readonly string[] SitePackages = { "Accounting 9.5.1 Update", "Estimating 9.5.2 Update", "Accounting 9.5.1 Hotfix" };

        [TearDown]
        public void DropLog()
        {
            App.Call(App.SIM, "DropLog");
        }

        [Test]
        public void CheckForNewDownloadsMergesTheSiteListAndOkSavesIt()
        {
            Start(Path.Combine(App.Stubs, "updates"));
            string packagesFile = App.SIM.GetField("PACKAGES_XML_FILE_NAME").GetValue(null).ToString();
            // The file text before the check, used to prove that Cancel leaves Packages.xml byte
            // for byte as it was.
            string before = File.ReadAllText(packagesFile);

            using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
            using (Answers answers = new Answers())
            {
                App.Click(dlm, "_readNewPackageListButton_Click");
                CollectionAssert.AreEqual(SitePackages, Names(WorkingCopy(dlm)));
                Assert.IsTrue(App.Field<bool>(dlm, "_isPackageListSaveable"));
                App.Click(dlm, "_cancelButton_Click");
            }
            // Select() with no arguments skips deleted rows. Zero rows means the caller's blank
            // table received nothing from the cancelled window.
            Assert.AreEqual(0, _packages.Tables[0].Select().Length);
            Assert.AreEqual(before, File.ReadAllText(packagesFile));

            using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
            using (Answers answers = new Answers().On("Downloads Status", DialogResult.OK))
            {
                App.Click(dlm, "_readNewPackageListButton_Click");
                Assert.IsEmpty(answers.Seen);
                App.Click(dlm, "_readNewPackageListButton_Click");
                CollectionAssert.AreEqual(new[] { "Downloads Status" }, answers.Seen);
                App.Click(dlm, "_okButton_Click");
            }
            CollectionAssert.AreEqual(SitePackages, Names(_packages.Tables[0]));
            DataSet saved = new DataSet();
            saved.ReadXml(packagesFile);
            CollectionAssert.AreEqual(SitePackages, Names(saved.Tables[0]));
        }

        /// <summary>A proxy that refuses every request, so the direct read of the list fails.</summary>
        class RefusingProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            /// <summary>
            /// Every request made through WebRequest is routed to a local port that refuses it, so
            /// the direct read fails. wget runs as a separate process and is not routed through
            /// this setting, so it can still fetch the list.
            /// </summary>
            public Uri GetProxy(Uri destination) { return new Uri("http://127.0.0.1:1"); }
            public bool IsBypassed(Uri host) { return false; }
        }

        [Test]
        public void CheckForNewDownloadsFallsBackToWgetOverAnEarlierCopy()
        {
            Start("http://127.0.0.1:8765");
            // An earlier copy with a single Stale entry sits where a fetched list would go. Seeing
            // the site's three packages afterwards shows that the fetch replaced this copy rather
            // than reading it.
            string earlier = Path.Combine(Path.GetTempPath(), "packages.xml");
            File.WriteAllText(earlier, "<Packages><Package><UserFriendlyName>Stale</UserFriendlyName></Package></Packages>");
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new RefusingProxy();
            try
            {
                using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
                using (new Answers().On("New Downloads List Unavailable", DialogResult.OK))
                {
                    App.Click(dlm, "_readNewPackageListButton_Click");
                    CollectionAssert.AreEqual(SitePackages, Names(WorkingCopy(dlm)));
                }
            }
            finally
            {
                // DefaultWebProxy is process-wide, so it is restored even when the test fails, to
                // keep other tests reading directly.
                WebRequest.DefaultWebProxy = proxy;
                File.Delete(earlier);
            }
        }

        [Test]
        public void DownloadFetchesTickedPackagesIntoCacheAndDropsShortOnes()
        {
            DataSet site = new DataSet();
            site.ReadXml(Path.Combine(App.Stubs, "Config.xml"));
            // The package URL comes from the stubs folder's Config.xml. Start checks once, so the
            // rows exist before this window opens.
            Start(site.Tables[0].Rows[0]["PackageURL"].ToString(), true);
            App.Call(App.SIM, "InitLog", _share);
            string cached = Path.Combine(_share, "Cache/ACCT951.EXE");
            // A cached file with different content. Afterwards its length matches the site's copy
            // and no .1 file sits beside it, which shows the old file was overwritten instead of
            // kept next to a numbered copy.
            File.WriteAllText(cached, "an older copy");
            string report = null;

            using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
            using (Answers answers = new Answers()
                .On("Download Files", f => { App.Click(f, "_okButton_Click"); return true; })
                .On("Download Files", f => {
                    // While the download runs, OK is disabled and this step returns false, so
                    // Answers retries it each tick. Once OK is enabled again, the step reads the
                    // report and closes the window.
                    if (!App.Field<Button>(f, "_okButton").Enabled) return false;
                    report = App.Field<TextBox>(f, "_wgetDetails").Text;
                    App.Click(f, "_okButton_Click");
                    return true;
                }))
            {
                dlm.Show();
                DataTable table = WorkingCopy(dlm);
                table.Rows.Find("Accounting 9.5.1 Update")["Selected"] = "true";
                // The hotfix is the package that fails. The report counts it, no file is left in
                // Cache, and its Cached cell stays empty while the update's reads Downloaded.
                table.Rows.Find("Accounting 9.5.1 Hotfix")["Selected"] = "true";
                App.Click(dlm, "_downloadButton_Click");

                CollectionAssert.AreEqual(new[] { "Download Files", "Download Files" }, answers.Seen);
                StringAssert.Contains("1 file downloaded successfully.", report);
                StringAssert.Contains("1 file FAILED TO DOWNLOAD!", report);
                Assert.AreEqual(new FileInfo(Path.Combine(App.Stubs, "updates/ACCT951.EXE")).Length, new FileInfo(cached).Length);
                Assert.IsFalse(File.Exists(cached + ".1"));
                Assert.IsFalse(File.Exists(Path.Combine(_share, "Cache/ACCTFIX.EXE")));
                Assert.AreEqual("Downloaded", table.Rows.Find("Accounting 9.5.1 Update")["Cached"]);
                Assert.AreEqual("", table.Rows.Find("Accounting 9.5.1 Hotfix")["Cached"]);
            }
        }

        [Test]
        public void DownloadWithoutWgetCountsEveryPackageFailed()
        {
            Start(Path.Combine(App.Stubs, "updates"));
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is cut down to two system folders, and SIM_EXE_PATH is Start's new program
            // folder, which holds no wget. With wget found nowhere, both packages are counted as
            // failed.
            Environment.SetEnvironmentVariable("PATH", "/usr/bin:/bin");
            try
            {
                using (DownloadPackages download = new DownloadPackages("http://127.0.0.1:8765", _share, new StringCollection { "ACCT951.EXE", "EST952.EXE" }))
                {
                    download.Show();
                    App.Click(download, "_okButton_Click");
                    Button ok = App.Field<Button>(download, "_okButton");
                    // OK disables itself while it works. Pump runs the message loop until OK is
                    // enabled again or the time limit passes.
                    App.Pump(() => ok.Enabled);
                    StringAssert.Contains("2 files FAILED TO DOWNLOAD!", App.Field<TextBox>(download, "_wgetDetails").Text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Test]
        public void DeleteRemovesTickedRowsFromTheListAndPackagesXml()
        {
            Start(Path.Combine(App.Stubs, "updates"), true);
            using (DownloadManager dlm = new DownloadManager(ref _packages, ref _config))
            {
                dlm.Show();
                WorkingCopy(dlm).Rows.Find("Estimating 9.5.2 Update")["Selected"] = "true";
                // App.Delete also asserts that the grid lost exactly the ticked rows before the
                // remaining names are checked.
                App.Delete(dlm, App.Field<DataGridView>(dlm, "_packagesDataGridView"));
                CollectionAssert.AreEqual(new[] { "Accounting 9.5.1 Update", "Accounting 9.5.1 Hotfix" }, Names(WorkingCopy(dlm)));
                App.Click(dlm, "_okButton_Click");
            }
            DataSet saved = new DataSet();
            // Reading the file back shows that OK wrote the deletion to Packages.xml, not only to
            // the in-memory list.
            saved.ReadXml(App.SIM.GetField("PACKAGES_XML_FILE_NAME").GetValue(null).ToString());
            CollectionAssert.AreEqual(new[] { "Accounting 9.5.1 Update", "Accounting 9.5.1 Hotfix" }, Names(saved.Tables[0]));
        }

        [Test]
        public void OnlyFileNamesInsideCacheAreAccepted()
        {
            string cache = Path.Combine(App.NewFolder("SHARE"), "Cache");
            // A bare name resolves inside Cache. A ../ step into the sibling Cache2 falls outside
            // even though that name starts with Cache, and an absolute path falls outside too.
            Assert.IsTrue((bool)App.Call(typeof(DownloadManager), "_isInsideFolder", cache, "ACCT951.EXE"));
            Assert.IsFalse((bool)App.Call(typeof(DownloadManager), "_isInsideFolder", cache, "../Cache2/ACCT951.EXE"));
            Assert.IsFalse((bool)App.Call(typeof(DownloadManager), "_isInsideFolder", cache, "/etc/passwd"));
        }
    }
}
