/*
 * Handles startup and shared helpers for a Windows Forms tool. Main allows a single instance
 * through a named mutex, runs InitialChecks and then shows MainForm. InitialChecks sets the static
 * path fields from the executable's folder, loads Config.xml, vets the cache path and checks each
 * required program. The config, packages and targets loaders share one pattern: read the XML into
 * a DataSet, and on failure parse a built-in template and save it; the packages and targets
 * loaders then set a primary key and drop a blank template row. Logging goes through one shared
 * StreamWriter that InitLog opens, LogEntry writes to and DropLog closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;


namespace DormeZa {
    static class SIM {
        /// <summary>
        /// These three paths and SIM_EXE_PATH are set by InitialChecks and stay null until it runs.
        /// </summary>
        public static string TARGETS_XML_FILE_NAME;
        public static string PACKAGES_XML_FILE_NAME;
        public static string CONFIG_XML_FILE_NAME;
        public static string SIM_EXE_PATH;
        /// <summary>
        /// Shared log writer, null when logging has not started or the log file could not be
        /// opened; LogEntry and DropLog both check for this.
        /// </summary>
        static StreamWriter _logStream;
        
        [STAThread]
        static void Main() {
            bool createdNew;
            // The mutex is requested with initial ownership, and createdNew is false when another
            // process already holds this name.
            using (Mutex mutex = new Mutex(true, "DormeZa_SingleInstance", out createdNew)) {
                /// prohibit opening more than one copy of this program
                if (!createdNew) {
                    MessageBox.Show("You can only use one copy of DormeZa at a time.", "Already running!");
                    return;
                }

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                if (!InitialChecks())
                    return;


            	// Run blocks until the main form closes.
            	System.Windows.Forms.Application.Run(new MainForm());


                // Keeps the mutex reachable until the form closes, so the single-instance lock
                // lasts for the whole session.
                GC.KeepAlive(mutex);
            }
        }


        static bool InitialChecks() {
            // Keeps everything before the last separator, so C:\Tools\DormeZa.exe gives C:\Tools
            // with no trailing separator.
            SIM_EXE_PATH =
                Application.ExecutablePath.Substring(
                    0,
                    Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar)
                );


            TARGETS_XML_FILE_NAME = Path.Combine(SIM_EXE_PATH, "Targets.XML");
            PACKAGES_XML_FILE_NAME = Path.Combine(SIM_EXE_PATH, "Packages.xml");
            CONFIG_XML_FILE_NAME = Path.Combine(SIM_EXE_PATH, "Config.xml");


            
            DataSet configDS = new DataSet();
            // loadConfigXML assigns a new DataSet through the ref parameter and writes a default
            // Config.xml when the file cannot be read.
            loadConfigXML(ref configDS, CONFIG_XML_FILE_NAME);



            string cachePath = getConfigItem(configDS, "CachePath");
            string versionStr = "";

            // When the configured path fails vetting, the CachePath dialog is shown with the
            // config DataSet, and Cancel stops startup.
            if (!CachePath.vetCachePath(cachePath, ref versionStr)) {
                CachePath cachepath = new CachePath(ref configDS);
                cachepath.ShowDialog();
                if (DialogResult.Cancel == cachepath.DialogResult)
                    return false;
            }


            PathVetter cmdPromptVetter = new PathVetter();
            try {
                // The setting is a semicolon list, so "wget.exe;TeleXEQ.exe;SIM.vbs" gives three
                // names checked in order. The first name that fails stops startup with a message.
                // Any exception in this block is caught and startup continues.
                string[] reqPrograms = getConfigItem(configDS, "RequiredPrograms").Split(new char[1] { ';' });

                foreach (string program in reqPrograms) {
                    if (!(cmdPromptVetter.Vet(program))) {
                        MessageBox.Show(
                            String.Format(
                                "Cannot locate required program {0}, DormeZa cannot start",
                                program
                            ),
                            "Required program is missing"
                        );
                        return false;
                    }
                }
            }
            catch {
            }

            return true;
        }


        /// <summary>
        /// Reads the named column from the first row of the first table. A missing table, row or
        /// column throws inside the try, so the caller gets "" instead of an error.
        /// </summary>
        public static string getConfigItem(DataSet ds, string keyword) {
            try { return ds.Tables[0].Rows[0][keyword].ToString(); }
            catch { return ""; }
        }

        /// <summary>
        /// Returns defaultValue when the stored value is missing or empty.
        /// </summary>
        public static string getConfigItem(DataSet ds, string keyword, string defaultValue) {
            string value = getConfigItem(ds, keyword);
            if (value.Length == 0)
                value = defaultValue;
            return value;
        }

        /// <summary>
        /// With defaultIfEmpty false, an empty value stays empty; with true this behaves like the
        /// three-argument overload.
        /// </summary>
        public static string getConfigItem(DataSet ds, string keyword, string defaultValue, bool defaultIfEmpty) {
            string value = getConfigItem(ds, keyword);
            if (value.Length == 0) {
                if (defaultIfEmpty)
                    value = defaultValue;
            }
            return value;
        }




        /// <summary>
        /// Any read failure, such as a missing or malformed file, leads to the built-in
        /// configuration being parsed and written back over path.
        /// </summary>
        public static void loadConfigXML(ref DataSet configDS, string path) {
            configDS = new DataSet();
            try {
                configDS.ReadXml(path);
            }
            catch {
                configDS.ReadXml(
                    new StringReader(
                        "<?xml version='1.0' standalone='yes'?>\r\n" +
                        "<Configuration>\r\n" +
                        "  <Setting>\r\n" +
                        "    <CachePath />\r\n" +
                        "    <PackageFile>packages.xml</PackageFile>\r\n" +
                        "    <PackageURL>http://cdn.updates.example/SoftwareAlerts</PackageURL>\r\n" +
                        "    <RequiredPrograms>wget.exe;TeleXEQ.exe;SIM.vbs</RequiredPrograms>\r\n" +
                        "    <Invoker>TeleXEQ</Invoker>\r\n" +
                        "    <InvokeArgs>-echo -cc{ -user:Username}{ -pwd:Password} \\\\{TargetPC} {SIMpath\\SIM.vbs} INSTALL_DOWNLOAD {PackageFile} {SharePath} {TimeHack}</InvokeArgs>\r\n" +
                        "  </Setting>\r\n" +
                        "</Configuration>\r\n"
                    )
                );
                configDS.WriteXml(path);
            }
        }


        /// <summary>
        /// The fallback also runs when the file parses but its first table has no rows.
        /// </summary>
        public static void loadPackagesXML(ref DataSet packagesDataSet, string path) {
            packagesDataSet = new DataSet();
            try {
                packagesDataSet.ReadXml(path);
                if (packagesDataSet.Tables[0].Rows.Count < 1)
                    throw new Exception();
            }
            catch {
                packagesDataSet.ReadXml(
                    new StringReader(
                        "<?xml version='1.0' standalone='yes'?>\r\n" +
                        "<Packages>\r\n" +
                        "  <Package>\r\n" +
                        "    <Selected />\r\n" +
                        "    <UserFriendlyName />\r\n" +
                        "    <FileName />\r\n" +
                        "    <Cached />\r\n" +
                        "  </Package>\r\n" +
                        "</Packages>\r\n"
                        )
                    );
                packagesDataSet.WriteXml(path);
            }
            finally {
                // The finally block runs on both the read and the fallback paths. UserFriendlyName
                // becomes the primary key, and setting it throws if rows share a name.
                DataColumn[] pk = new DataColumn[1];
                pk[0] = packagesDataSet.Tables[0].Columns["UserFriendlyName"];

                packagesDataSet.Tables[0].PrimaryKey = pk;

                // A single row with an empty name is the template row. Deleting it leaves callers
                // with an empty table, while the saved file still holds the template.
                if (packagesDataSet.Tables[0].Rows.Count == 1) {
                    DataRow dr = packagesDataSet.Tables[0].Rows[0];

                    if (String.IsNullOrEmpty(dr["UserFriendlyName"].ToString()))
                        packagesDataSet.Tables[0].Rows[0].Delete();
                }

            }

        }


        public static void loadTargetsXML(ref DataSet targetsDataSet, string path) {
            targetsDataSet = new DataSet();
            try {
                targetsDataSet.ReadXml(path);
                // Unlike the packages loader, this check is on the table count, not the row count.
                if (targetsDataSet.Tables.Count < 1)
                    throw new Exception();
            }
            catch {
                targetsDataSet.ReadXml(
                    new StringReader(
                        "<?xml version='1.0' standalone='yes'?>\r\n" +
                        "<Targets>\r\n" +
                        "  <Target>\r\n" +
                        "    <Selected />\r\n" +
                        "    <Logs />\r\n" +
                        "    <ComputerName />\r\n" +
                        "    <AccountingVersion />\r\n" +
                        "    <EstimatingVersion />\r\n" +
                        "  </Target>\r\n" +
                        "</Targets>"
                        )
                    );
                targetsDataSet.WriteXml(path);
            }
            finally {
                // Setting the key throws if two rows hold the same computer name.
                DataColumn[] pk = new DataColumn[1];
                // specify the computer name (of the target) as th primary key
                pk[0] = targetsDataSet.Tables[0].Columns["ComputerName"];

                targetsDataSet.Tables[0].PrimaryKey = pk;

                // Removes the blank template row, as in loadPackagesXML.
                if (targetsDataSet.Tables[0].Rows.Count == 1) {
                    DataRow dr = targetsDataSet.Tables[0].Rows[0];

                    if (String.IsNullOrEmpty(dr["ComputerName"].ToString()))
                        targetsDataSet.Tables[0].Rows[0].Delete();
                }
            }
        }









        /// <summary>
        /// Creates any missing parent directories first by recursion, then the directory itself.
        /// For \\srv\share\Cache where only \\srv\share exists, the recursion stops at share and
        /// then creates Cache.
        /// </summary>
        static void _createDir(string path) {
            if (Directory.Exists(path))
                return;

            FileInfo fi = new FileInfo(path);
            if (fi.Directory == null)
                return; // cannot occur, since recursive calls finish with valid directory path

            _createDir(fi.Directory.ToString());
            Directory.CreateDirectory(path);
        }


        /// <summary>
        /// Must run before LogEntry has any effect. It creates Cache and Logs under sharePath,
        /// opens Logs\SIM.log.txt for appending as UTF-8 and writes a dated session banner. If
        /// opening fails, logging stays off without any message.
        /// </summary>
        public static void InitLog(string sharePath) {
            // GENERATE SIM.log.txt file if not present
            _createDir(Path.Combine(sharePath, "Cache"));
            _createDir(Path.Combine(sharePath, "Logs"));

            try {
                _logStream = new StreamWriter(
                    Path.Combine(
                    sharePath,
                    @"Logs\SIM.log.txt"
                    ),
                    true,
                    Encoding.UTF8
                );
            }
            catch {
                _logStream = null;
                return;
            }
            _logStream.WriteLine(
                String.Format("\r\n\r\n====================================================================\r\n   DormeZa session   {0:ddd dd MMM yyyy  h:mm tt}\r\n====================================================================\r\n\r\n", DateTime.Now)
            );
            _logStream.Flush();
        }

        /// <summary>
        /// Closes and clears the writer, and a second call does nothing.
        /// </summary>
        public static void DropLog() {
            if (_logStream == null)
                return;
            _logStream.Close();
            _logStream = null;
        }

        /// <summary>
        /// Splits the message on Environment.NewLine. The first line gets an "HH:mm:ss" stamp plus
        /// two spaces, ten characters in all, and later lines get ten spaces so they align. For
        /// example, "a\r\nb" writes "14:05:09  a" and then "          b". Flushing after each entry
        /// keeps the file current.
        /// </summary>
        public static void LogEntry(string msg) {
            if (_logStream == null)
                return;
            int i = 0;
            foreach (string line in msg.Split(new string[1] { Environment.NewLine }, StringSplitOptions.None))
                _logStream.WriteLine(
                    (++i == 1 ? DateTime.Now.ToString("HH:mm:ss  ") : "          ") + line
                );
            _logStream.Flush();
        }



        /// <summary>
        /// Sends one echo with a 32-byte payload, a 2500 ms timeout and DontFragment set. It
        /// returns true only for IPStatus.Success.
        /// </summary>
        public static bool isPingable(string servername) {
            PingOptions po = new PingOptions();
            po.DontFragment = true;

            Ping ping = new Ping();

            byte[] buffer = Encoding.ASCII.GetBytes("....v....1....v....2....v....3..");

            try {
                return (
                    IPStatus.Success == ping.Send(servername, 2500, buffer, po).Status
                );
            }
            catch { // "abcd" was not accepted (..already), as a machine name
                return false;
            }
            finally {
                ping.Dispose();
            }
        }


        /// <summary>
        /// Returns true for null, an empty string, or "false" in any casing. Strings such as "0" or
        /// "no" give false.
        /// </summary>
        public static bool isNull_EmptyString_or_False(object o) {
            if (o == null)
                return true;
            string s = o.ToString();
            return string.IsNullOrEmpty(s) || s.Equals("false", StringComparison.InvariantCultureIgnoreCase);
        }





        /// <summary>
        /// Names must be letters, digits, dots, underscores or hyphens before they go into the
        /// command line; anything else returns the "none" string without starting a process.
        /// TeleXEQ from the program folder runs SIM.vbs STO_VERSION on the target. All output is
        /// read before WaitForExit so a full pipe cannot stall the child.
        /// </summary>
        public static string getSTOversionsOnTarget(string servername) {
            if (servername == null || !Regex.IsMatch(servername, @"^[A-Za-z0-9._-]+$"))
                return "Accounting: none; Estimating: none";

            Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.FileName = SIM.SIM_EXE_PATH + @"\TeleXEQ";
            p.StartInfo.Arguments = String.Format("-cc \\\\{0} \"{1}\\SIM.vbs\" STO_VERSION", servername, SIM_EXE_PATH);
            p.StartInfo.CreateNoWindow = true;

            p.Start();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            int exitCode = p.ExitCode;
            p.Close();

            // A nonzero exit code gives the same "none" string as an invalid name.
            if (exitCode != 0 || output == null)
                return "Accounting: none; Estimating: none";

            // Keeps only the first line, so "Accounting: 5.1; Estimating: none\r\n" gives
            // "Accounting: 5.1; Estimating: none".
            int crlf = output.IndexOfAny(new char[2] { '\r', '\n' });
            if (-1 < crlf)
                output = output.Substring(0, crlf);

            return output;
        }





        /// <summary>
        /// Splits on the first ';' into at most two parts, then each part on its first ':' into key
        /// and value. SpecificVersion("Accounting: 5.1; Estimating: 4.0", "Estimating") skips the
        /// ACCOUNTING part, matches ESTIMATING and returns "4.0".
        /// </summary>
        public static string SpecificVersion(string STOver, string ProductName) {
            string[] raw = STOver.Split(new char[1] { ';' }, 2);

            foreach (string r in raw) {
                string[] p = r.Split(new char[1] { ':' }, 2);

                switch (p[0].Trim().ToUpper()) {
                    case "ACCOUNTING":
                        if (ProductName.Equals("ACCOUNTING", StringComparison.InvariantCultureIgnoreCase))
                            return p[1].Trim();
                        else
                            continue;
                    case "ESTIMATING":
                        if (ProductName.Equals("ESTIMATING", StringComparison.InvariantCultureIgnoreCase))
                            return p[1].Trim();
                        else
                            continue;
                    // A part with an unrecognised key returns "" at once, even when a later part
                    // would match.
                    default:
                        return "";
                }
            }
            return "";
        }
    }
}
