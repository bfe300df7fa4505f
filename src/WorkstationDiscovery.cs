/*
 * Builds a table of network computers that have Sage Timberline products installed. It runs "net
 * view", keeps the host names that match a wildcard filter, and leaves out the local machine. If
 * more than 50 names match, it asks the user before going on. It then pings each name and reads
 * its product versions. Computers with versions become rows of a new DataSet. Computers with no
 * products only update their existing row in the targets grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DormeZa {
    public class WorkstationDiscovery {
        /// <summary>
        /// Holds the configuration passed to the last scan; it is read later in that scan to find
        /// CachePath.
        /// </summary>
        static private DataSet _configDS;

        /// <summary>
        /// Returns null when the user declines a large scan; otherwise returns a DataSet holding
        /// one "Target" table, keyed on ComputerName.
        /// </summary>
        public static DataSet EnumerateSTOWorkstations(string filter, ref DataSet configDS, DataGridView targetsDGV) {
			int iSeen = 0;
			int iSTOfound = 0;
			_configDS = configDS;

			DataTable dtWorkstations = new DataTable("Target");
			dtWorkstations.Columns.Add("Selected", typeof(string));
			dtWorkstations.Columns.Add("Logs", typeof(string));
			dtWorkstations.Columns.Add("ComputerName", typeof(string));
			dtWorkstations.Columns.Add("AccountingVersion", typeof(string));
			dtWorkstations.Columns.Add("EstimatingVersion", typeof(string));
			List<string> lsComputers = new List<string>();

		// Start Net.exe and redirect the std output stream
			Process p = new Process();
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.FileName = @"Net.exe";
			p.StartInfo.Arguments = "view";
			p.StartInfo.CreateNoWindow = true;
			p.Start();

		// Read the standard output of Net.exe 
			string strOutput = p.StandardOutput.ReadToEnd();
			// The output is read to the end before waiting, so a full output pipe cannot block
			// Net.exe from exiting.
			p.WaitForExit();
			p.Close();

			string strRegex = @"*";
			// A filter written as a UNC name such as "\\PC01" is treated as "PC01".
			if (filter.Length >= 2 && @"\\" == filter.Substring(0, 2)) {
				filter = filter.Substring(2);  //ignore leading "\\" 
			}
			if (0 == filter.Length) {
				filter = "*";
			}
			if (filter.Length > 0) {
				// Literal dots are first parked as "¿" so the dots added for "?" and "*" are not
				// turned into "[.]". For example, "PC?.*" becomes "PC.¿.*" and then "^PC.[.].*$".
				strRegex = '^' + filter.ToUpper().Replace(".", "¿").Replace("?", ".").Replace("*", ".*").Replace("¿", "[.]") + '$';
			}
			SIM.LogEntry(String.Format("Computer scan search pattern: {0} ( as regular expression: /{1}/ )", filter, strRegex));
			Regex r = new Regex(strRegex, RegexOptions.IgnoreCase);
			SIM.LogEntry("Enumerating visible target computers");
			foreach (string lspCN in Regex.Split(strOutput, "\r\n")) {
				// Only lines starting with "\\" are host entries; the name ends at the first
				// space, which drops the remark column.
				if (lspCN.Length >= 2 && @"\\" == lspCN.Substring(0, 2)) {
					string strChopCN1 = lspCN.Substring(2);			//1st chopped hostname
					int iSpace = strChopCN1.IndexOf(' ');
					string strChopCN2 = iSpace < 0 ? strChopCN1 : strChopCN1.Substring(0, iSpace);	//2nd chopped hostname
					if (r.IsMatch(strChopCN2)) {
						// The local machine is skipped before it is counted, so it never adds to
						// iSeen.
						if (strChopCN2 == Environment.MachineName) {
							SIM.LogEntry(String.Format("{0} (skipped, cannot self-install on DormeZa host)", Environment.MachineName));
							continue;
						}
						lsComputers.Add(strChopCN2);
						SIM.LogEntry(strChopCN1);
						iSeen++;
					}
				}
			}
            // Above 50 matches the user can stop the scan; No returns null so a new pattern can be
            // entered.
            if (50 < iSeen) {
                DialogResult result = MessageBox.Show(String.Format(
                                      "{0} computers matched your search pattern. It may take several minutes " +
                                      "\r\nto scan your computers for Sage Timberline Office installations." +
                                      "\r\n\r\nClick [Yes] to start the scan" +
                                      "\r\nClick [No] to enter a different search pattern", iSeen),
                                      "Target scan may take a long time", MessageBoxButtons.YesNo);
                if (DialogResult.No == result) {
                    return null;
                }
            }
			SIM.LogEntry("Enumerating Sage Timberline product versions found");
			foreach (string strCN in lsComputers) {
				if (SIM.isPingable(strCN)) {
					string strVersions = SIM.getSTOversionsOnTarget(strCN);
					// A computer with neither product gets no new row; a grid row already showing
					// it has its version cells refreshed instead, matched by name without regard
					// to case.
					if (strVersions.Equals("Accounting: none; Estimating: none", StringComparison.InvariantCultureIgnoreCase)) {
						for (int targetCount = 0; targetCount < targetsDGV.RowCount; targetCount++) {
							if (targetsDGV.Rows[targetCount].Cells["ComputerName"].Value != null &&
								targetsDGV.Rows[targetCount].Cells["ComputerName"].Value.ToString().Equals(strCN, StringComparison.InvariantCultureIgnoreCase)) {
								targetsDGV.Rows[targetCount].Cells["AccountingVersion"].Value = SIM.SpecificVersion(strVersions, "ACCOUNTING");
								targetsDGV.Rows[targetCount].Cells["EstimatingVersion"].Value = SIM.SpecificVersion(strVersions, "ESTIMATING");
								break;
							}
						}
					}
					else {
						iSTOfound++;
						DataRow dr = dtWorkstations.NewRow();
						dr ["Selected"] = "false"; 
						dr["ComputerName"] = strCN;
						dr["AccountingVersion"] = SIM.SpecificVersion(strVersions, "ACCOUNTING");
						dr["EstimatingVersion"] = SIM.SpecificVersion(strVersions, "ESTIMATING");
						// The log folder is CachePath\Logs\<NAME IN UPPERCASE>; the cell stays
						// empty when that folder does not exist.
						string strLogsPath = Path.Combine(SIM.getConfigItem(_configDS, "CachePath"), "Logs");
							   strLogsPath = Path.Combine(strLogsPath, strCN.ToUpper());
						dr["Logs"] = Directory.Exists(strLogsPath) ? strLogsPath : "";
						dtWorkstations.Rows.Add(dr);
						SIM.LogEntry(String.Format("{0}: {1}", strCN, strVersions));
					}
				}
			}
            dtWorkstations.PrimaryKey  = new DataColumn[] { dtWorkstations.Columns["ComputerName"] };
			DataSet myDataSet = new DataSet();
			{
				myDataSet.DataSetName = "STO_Workstations";
				myDataSet.Tables.Add(dtWorkstations);		
				// For example, iSeen 1 and iSTOfound 2 give "1 computer seen" and, on the next
				// line, "2 have Sage Timberline products installed".
				string result = String.Format("{0} computer{1} seen{2}{3} {4} Sage Timberline products installed", iSeen, (1 == iSeen ? "" : "s"), Environment.NewLine, iSTOfound, (1 == iSTOfound ? "has" : "have"));
				MessageBox.Show(result, "Computer scan results");
				SIM.LogEntry(result);
				return myDataSet;
			}
		}
	}
}
