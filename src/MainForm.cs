/*
 * Runs the main window of a tool that lists target computers in a grid and acts on the ticked
 * ones. It can install a cached download package on them, check whether they answer and which
 * versions they report, restart them remotely, or open their log folders. The constructor loads
 * three XML-backed DataSets (config, targets and packages) through SIM and binds the targets table
 * to the grid. Tick state lives in the grid's Selected column and is read back as text, compared
 * case-insensitively with "true" or "false". The DataSets are handed by ref to the child dialogs,
 * and the targets set is written back to XML when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace DormeZa
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Order matters here. Controls must exist before binding, and config must load before the
        /// log and package combo read CachePath from it.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();

            // Replaces the designer's plain title, because this runs after InitializeComponent.
            Text = String.Format("DormeZa v{0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            SIM.loadConfigXML(ref _configDataSet, SIM.CONFIG_XML_FILE_NAME);
            SIM.loadTargetsXML(ref _targetsDataSet, SIM.TARGETS_XML_FILE_NAME);
            SIM.loadPackagesXML(ref _packagesDataSet, SIM.PACKAGES_XML_FILE_NAME);

            // The grid columns bind by DataPropertyName, so each one shows the table column of the
            // same name.
            _targetsDataGridView.DataSource = _targetsDataSet.Tables[0];

            SIM.InitLog(SIM.getConfigItem(_configDataSet, "CachePath"));

            _refreshSelectedPackage_control();
        }


        #region control event handlers

        /// <summary>
        /// Rebuilds the package combo from the packages table, listing only entries whose file
        /// exists under CachePath\Cache. A row that throws, for example one missing a column, is
        /// skipped. When no file is found the combo stays empty, and the Install handler checks for
        /// that.
        /// </summary>
        private void _refreshSelectedPackage_control()
        {
            string cachePath = Path.Combine(SIM.getConfigItem(_configDataSet, "CachePath"), "Cache");
            _selectedPackage.Items.Clear();

            foreach (DataRow row in _packagesDataSet.Tables[0].Rows)
            {
                try
                {
                    string name = row["UserFriendlyName"].ToString();
                    string fileName = row["FileName"].ToString();
                    string fullFileName = Path.Combine(cachePath, fileName);
                    if (File.Exists(fullFileName))
                    {
                        _selectedPackage.Items.Add(new Package(name, fileName));
                    }
                }
                catch { }
            }

            if (_selectedPackage.Items.Count > 0)
            {
                _selectedPackage.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The space key sets every highlighted row to one value, taken as the inverse of the first
        /// highlighted row. For example, if A is false and B is true, both become true. Setting
        /// Handled stops the grid's own toggle of the current cell from flipping it back.
        /// </summary>
        private void _targetsDataGridView_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == ' ')
            {
                bool fSet = false;
                bool newValue = true;

                for (int i = 0; i < _targetsDataGridView.Rows.Count; i++)
                {
                    if (_targetsDataGridView.Rows[i].Selected)
                    {
                        if (!fSet)
                        {
                            newValue = (0 == String.Compare(_targetsDataGridView.Rows[i].Cells[Selected.Name].Value.ToString(), "false", true));
                            fSet = true;
                        }
                        _targetsDataGridView.Rows[i].Cells[Selected.Name].Value = newValue;
                    }
                }
                e.Handled = true;
            }
        }

        private void managePackagesButton_Click(object sender, EventArgs e)
        {
            // DownloadManager may change the packages list or the cache path, so the combo is
            // rebuilt after the modal dialog returns.
            DownloadManager dlm = new DownloadManager(ref _packagesDataSet, ref _configDataSet);
            dlm.ShowDialog(this);

            _refreshSelectedPackage_control();
        }

        private void targetManagerButton_Click(object sender, EventArgs e)
        {
            TargetManager tm = new TargetManager(ref _configDataSet, ref _targetsDataSet);
            tm.ShowDialog(this);
        }

        /// <summary>
        /// Collects the ticked computers, then checks four things in order: a computer is ticked,
        /// packages exist, one is chosen, and a cache path is set. Only after that does it clear
        /// the ticks and open the Deploy window.
        /// </summary>
        private void deployPackageButton_Click(object sender, EventArgs e)
        {
            Stack<String> selectedTargets = new Stack<String>();

            // Stack the rows backwards so we don't have to worry about
            // reloading form as we process the deployments in separate threads
            for (int i = _targetsDataGridView.Rows.Count - 1; i >= 0; i--)
            {
                // Pushing from the last row up means pops come out top to bottom. If rows 0 and 2
                // are ticked, row 2 is pushed first, so row 0 pops first.
                if (0 == String.Compare(_targetsDataGridView.Rows[i].Cells[Selected.Name].Value.ToString(), "true", true))
                {
                    selectedTargets.Push(_targetsDataGridView.Rows[i].Cells[ComputerName.Name].Value.ToString());
                }
            }

            if (selectedTargets.Count < 1)
            {
                MessageBox.Show("Please select at least one computer.", "No computer selected");
                return;
            }

            if (_selectedPackage.Items.Count < 1)
            {
                MessageBox.Show(@"There are no downloads available.  Please click ""Manage Downloads..."" to retrieve or define the list of downloads.", "No downloads available", MessageBoxButtons.OK);
                return;
            }

            if (_selectedPackage.SelectedItem.ToString().Length < 1)
            {
                MessageBox.Show("Please select a download", "Insufficient Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The row count is tested first, so getConfigItem is not reached on an empty config
            // table.
            if ((_configDataSet.Tables[0].Rows.Count < 1) || SIM.getConfigItem(_configDataSet, "CachePath").Length < 1)
            {
                MessageBox.Show("Please set the UNC share path where downloads are to be stored locally.\nPlease click \"Manage Downloads...\" to set the path.", "Download share path not set", MessageBoxButtons.OK);
                return;
            }


            // Selections are cleared only once the install goes ahead, so a refused Install keeps
            // them; the toggle button is then reset to offer "Select All" again.
            foreach (DataGridViewRow row in _targetsDataGridView.Rows)
            {
                if (0 == String.Compare(row.Cells[Selected.Name].Value.ToString(), "true", true))
                {
                    row.Cells[Selected.Name].Value = "false";
                }
            }
            ALLbutton.Text = "Select All";
            // Deploy is shown modelessly, so this window stays usable while the install runs.
            Deploy deploy = new Deploy((Package)_selectedPackage.SelectedItem, SIM.getConfigItem(_configDataSet, "CachePath"), ref selectedTargets, ref _targetsDataSet, ref _configDataSet);
            deploy.Show();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            _targetsDataSet.WriteXml(SIM.TARGETS_XML_FILE_NAME);    // file may have been changed while it was "in use".  Save any changes.
            Application.Exit();
        }

        /// <summary>
        /// Opens the log folder for the clicked row. Header clicks have RowIndex -1 and are
        /// ignored, as are clicks outside the Logs column.
        /// </summary>
        private void _targetsDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            //Is this clicking in the Logs column?
            if (e.RowIndex < 0 || null == _targetsDataGridView.Columns[Logs.Name] || e.ColumnIndex != _targetsDataGridView.Columns[Logs.Name].Index)
            {
                return;
            }

            string computerName = _targetsDataGridView.Rows[e.RowIndex].Cells[ComputerName.Name].Value.ToString();

            //find this row in the _targetDataSet table
            int tableRowIndex = 0;
            // Matches by name, ignoring case, instead of by grid index, because the grid can be
            // sorted and its row order can then differ from the table's.
            for (; tableRowIndex < _targetsDataSet.Tables[0].Rows.Count; tableRowIndex++)
            {
                if (computerName.Equals(_targetsDataSet.Tables[0].Rows[tableRowIndex]["ComputerName"].ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }
            }

            if (tableRowIndex >= _targetsDataSet.Tables[0].Rows.Count)
            {
                //didn't find this row
                return;
            }

            string logPath = _targetsDataSet.Tables[0].Rows[tableRowIndex]["Logs"].ToString();
            if (string.IsNullOrEmpty(logPath))
            {
                // With no stored Logs path, this falls back to CachePath\Logs\<ComputerName>. For
                // example, C:\Dz and PC1 give C:\Dz\Logs\PC1. The path is saved into the row only
                // if that folder exists.
                logPath = Path.Combine(Path.Combine(SIM.getConfigItem(_configDataSet, "CachePath"), "Logs"), _targetsDataSet.Tables[0].Rows[tableRowIndex]["ComputerName"].ToString());
                if (System.IO.Directory.Exists(logPath))
                {
                    _targetsDataSet.Tables[0].Rows[tableRowIndex]["Logs"] = logPath;
                }
                else
                {
                    logPath = "";
                }
            }

            if (string.IsNullOrEmpty(logPath))
            {
                MessageBox.Show(String.Format("No logs currently available for {0}", computerName), "No logs available");
            }
            else
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = "explorer";
                    // The path is quoted so that spaces in it still reach Explorer as one
                    // argument.
                    process.StartInfo.Arguments = string.Format("\"{0}\"", logPath);
                    process.Start();
                }
            }
        }

        /// <summary>
        /// Returns true at the first row whose Selected value SIM treats as set. Otherwise it can
        /// show the same warning the Install handler uses.
        /// </summary>
        private bool someComputersSelected(bool showMsgBox)
        {

            foreach (DataGridViewRow row in _targetsDataGridView.Rows)
            {
                if (!SIM.isNull_EmptyString_or_False(row.Cells["Selected"].Value))
                {
                    return true;
                }
            }

            if (showMsgBox)
            {
                MessageBox.Show("Please select at least one computer.", "No computer selected");
            }

            return false;
        }

        /// <summary>
        /// Drops whitespace and double quotes so the name stays a single token after "-m \\" in the
        /// shutdown arguments. For example, 'PC 1"' becomes PC1.
        /// </summary>
        private static string sanitizeComputerName(string computerName)
        {
            StringBuilder safeName = new StringBuilder();
            foreach (char c in computerName)
            {
                if (!Char.IsWhiteSpace(c) && c != '"')
                {
                    safeName.Append(c);
                }
            }
            return safeName.ToString();
        }

        /// <summary>
        /// After the YES confirmation, each ticked row is unticked, pinged and marked in both
        /// version columns. Only reachable machines are sent a restart.
        /// </summary>
        private void RestartComputers_button_Click(object sender, EventArgs e)
        {
            if (!someComputersSelected(true))
            {
                return;  //no computers found
            }

            DialogResult confirmation = MessageBox.Show(@"Confirm that you wish to restart the selected computers.

Restarting computers by remote command carries a risk of loss of 
data for work in progress, and may be an unpleasant surprise for 
users logged onto those computers.

Users on those computers will receive a two-minute warning that 
their computer is about to shut down, so that they can stop and 
save their work. However, we still recommend that you warn them 
ahead of time to allow them to save their work more gracefully.

Allow 3-5 minutes for the selected workstations to reboot.

             Click [YES] to restart the selected computers,
          or click [NO]  to cancel the restart.", "Confirm restart of computers", MessageBoxButtons.YesNo);

            if (DialogResult.Yes != confirmation)
            {
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            foreach (DataGridViewRow row in _targetsDataGridView.Rows)
            {
                if (!SIM.isNull_EmptyString_or_False(row.Cells[Selected.Name].Value))
                {
                    row.Cells[Selected.Name].Value = "false";

                    string computerName = row.Cells[ComputerName.Name].Value.ToString();

                    if (!SIM.isPingable(computerName))
                    {
                        // The chained assignment writes the same status text into both version
                        // columns.
                        row.Cells[AccountingVersion.Name].Value = row.Cells[EstimatingVersion.Name].Value = " (unreachable)";
                    }
                    else
                    {
                        row.Cells[AccountingVersion.Name].Value = row.Cells[EstimatingVersion.Name].Value = " (restarting)";
                        var process = new System.Diagnostics.Process();
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = "shutdown";
                        // Uses the Windows shutdown switches: -f forces apps closed, -r restarts,
                        // -t 120 gives the two-minute warning, -c sets the message and -m names
                        // the remote machine.
                        process.StartInfo.Arguments = String.Format(@"-f -r -t 120 -c ""DormeZa shutting system down for restart"" -m \\{0}", sanitizeComputerName(computerName));
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        // Each shutdown runs to completion on the UI thread, one machine at a
                        // time, which is why the wait cursor is shown.
                        process.WaitForExit();
                        process.Close();
                    }
                }
            }
            ALLbutton.Text = "Select All";
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// For each ticked row this unticks it and pings the upper-cased name. It then either marks
        /// the row unreachable or fills both version columns from one query to the target.
        /// </summary>
        private void CheckAvailability_button_Click(object sender, EventArgs e)
        {
            if (!someComputersSelected(true))
            {
                return;  //no computers found
            }

            this.Cursor = Cursors.WaitCursor;

            foreach (DataGridViewRow row in _targetsDataGridView.Rows)
            {
                if (!SIM.isNull_EmptyString_or_False(row.Cells[Selected.Name].Value))
                {
                    row.Cells[Selected.Name].Value = "false";

                    string targetName = row.Cells[ComputerName.Name].Value.ToString().ToUpper();
                    if (!SIM.isPingable(targetName))
                    {
                        row.Cells[AccountingVersion.Name].Value = row.Cells[EstimatingVersion.Name].Value = "(unreachable)";
                        continue;
                    }

                    string stosVersions = SIM.getSTOversionsOnTarget(targetName);
                    // SpecificVersion picks the entry for each product out of the single string
                    // returned for the target.
                    row.Cells[AccountingVersion.Name].Value = SIM.SpecificVersion(stosVersions, "ACCOUNTING");
                    row.Cells[EstimatingVersion.Name].Value = SIM.SpecificVersion(stosVersions, "ESTIMATING");
                }
            }
            ALLbutton.Text = "Select All";
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The button caption is the toggle state. Other handlers reset it to "Select All" after
        /// they clear ticks, so the next click selects all again.
        /// </summary>
        private void ALLbutton_Click(object sender, EventArgs e)
        {
            string status;

            if (ALLbutton.Text.Equals("Select All", StringComparison.InvariantCultureIgnoreCase))
            {
                status = "true";
                ALLbutton.Text = "Clear All";
            }
            else
            {
                status = "false";
                ALLbutton.Text = "Select All";
            }

            foreach (DataGridViewRow row in _targetsDataGridView.Rows)
            {
                // Writes the strings "true" or "false", which matches the string comparisons the
                // other handlers use.
                row.Cells[Selected.Name].Value = status;
            }
        }


        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each column's Name matches its DataPropertyName, and the handlers index cells through
        /// Selected.Name, ComputerName.Name and the other column names.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._targetManagerButton = new System.Windows.Forms.Button();
            this._managePackagesButton = new System.Windows.Forms.Button();
            this._selectedPackage = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._targetsDataGridView = new System.Windows.Forms.DataGridView();
            this._closeButton = new System.Windows.Forms.Button();
            this._deployPackageButton = new System.Windows.Forms.Button();
            this.CheckAvailability_button = new System.Windows.Forms.Button();
            this.RestartComputers_button = new System.Windows.Forms.Button();
            this.ALLbutton = new System.Windows.Forms.Button();
            this.mainForm_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.Selected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Logs = new System.Windows.Forms.DataGridViewButtonColumn();
            this.ComputerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AccountingVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EstimatingVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._targetsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._targetManagerButton);
            this.groupBox1.Controls.Add(this._managePackagesButton);
            this.groupBox1.Controls.Add(this._selectedPackage);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(739, 50);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Selected Downloads";
            // 
            // _targetManagerButton
            // 
            this._targetManagerButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._targetManagerButton.Location = new System.Drawing.Point(613, 17);
            this._targetManagerButton.Name = "_targetManagerButton";
            this._targetManagerButton.Size = new System.Drawing.Size(120, 23);
            this._targetManagerButton.TabIndex = 3;
            this._targetManagerButton.Text = "Manage Computers...";
            this.mainForm_toolTip.SetToolTip(this._targetManagerButton, "Opens a form to specify or scan for computers on your network with Sage Timberlin" +
                    "e Office software installed.");
            this._targetManagerButton.UseVisualStyleBackColor = true;
            this._targetManagerButton.Click += new System.EventHandler(this.targetManagerButton_Click);
            // 
            // _managePackagesButton
            // 
            this._managePackagesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._managePackagesButton.Location = new System.Drawing.Point(487, 17);
            this._managePackagesButton.Name = "_managePackagesButton";
            this._managePackagesButton.Size = new System.Drawing.Size(120, 23);
            this._managePackagesButton.TabIndex = 1;
            this._managePackagesButton.Text = "Manage Downloads...";
            this.mainForm_toolTip.SetToolTip(this._managePackagesButton, "Opens a form to specify download packages or refresh list of available downloads" +
                    ".");
            this._managePackagesButton.UseVisualStyleBackColor = true;
            this._managePackagesButton.Click += new System.EventHandler(this.managePackagesButton_Click);
            // 
            // _selectedPackage
            // 
            this._selectedPackage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._selectedPackage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._selectedPackage.FormattingEnabled = true;
            this._selectedPackage.Location = new System.Drawing.Point(8, 19);
            this._selectedPackage.Name = "_selectedPackage";
            this._selectedPackage.Size = new System.Drawing.Size(473, 21);
            this._selectedPackage.TabIndex = 0;
            this.mainForm_toolTip.SetToolTip(this._selectedPackage, "The download package to install to selected computers.");
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this._targetsDataGridView);
            this.groupBox2.Location = new System.Drawing.Point(12, 68);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(739, 359);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Selected Computers";
            // 
            // _targetsDataGridView
            // 
            this._targetsDataGridView.AllowUserToAddRows = false;
            this._targetsDataGridView.AllowUserToDeleteRows = false;
            this._targetsDataGridView.AllowUserToOrderColumns = true;
            this._targetsDataGridView.AllowUserToResizeRows = false;
            this._targetsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._targetsDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this._targetsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._targetsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Selected,
            this.Logs,
            this.ComputerName,
            this.AccountingVersion,
            this.EstimatingVersion});
            this._targetsDataGridView.Location = new System.Drawing.Point(6, 19);
            this._targetsDataGridView.Name = "_targetsDataGridView";
            this._targetsDataGridView.RowHeadersVisible = false;
            this._targetsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._targetsDataGridView.Size = new System.Drawing.Size(727, 334);
            this._targetsDataGridView.TabIndex = 0;
            this._targetsDataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._targetsDataGridView_CellClick);
            this._targetsDataGridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._targetsDataGridView_KeyPress);
            // 
            // _closeButton
            // 
            this._closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Location = new System.Drawing.Point(625, 433);
            this._closeButton.Name = "_closeButton";
            this._closeButton.Size = new System.Drawing.Size(120, 23);
            this._closeButton.TabIndex = 0;
            this._closeButton.Text = "Close";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // _deployPackageButton
            // 
            this._deployPackageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._deployPackageButton.Location = new System.Drawing.Point(499, 433);
            this._deployPackageButton.Name = "_deployPackageButton";
            this._deployPackageButton.Size = new System.Drawing.Size(120, 23);
            this._deployPackageButton.TabIndex = 4;
            this._deployPackageButton.Text = "Install";
            this.mainForm_toolTip.SetToolTip(this._deployPackageButton, "Install the selected download to selected computers.");
            this._deployPackageButton.UseVisualStyleBackColor = true;
            this._deployPackageButton.Click += new System.EventHandler(this.deployPackageButton_Click);
            // 
            // CheckAvailability_button
            // 
            this.CheckAvailability_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CheckAvailability_button.Location = new System.Drawing.Point(373, 433);
            this.CheckAvailability_button.Name = "CheckAvailability_button";
            this.CheckAvailability_button.Size = new System.Drawing.Size(120, 23);
            this.CheckAvailability_button.TabIndex = 5;
            this.CheckAvailability_button.Text = "Check Availability";
            this.mainForm_toolTip.SetToolTip(this.CheckAvailability_button, "Refreshes version information for selected computers. Also indicates \"unavailable" +
                    "\" if the computer is off-line or has not finished rebooting.");
            this.CheckAvailability_button.UseVisualStyleBackColor = true;
            this.CheckAvailability_button.Click += new System.EventHandler(this.CheckAvailability_button_Click);
            // 
            // RestartComputers_button
            // 
            this.RestartComputers_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RestartComputers_button.Location = new System.Drawing.Point(247, 433);
            this.RestartComputers_button.Name = "RestartComputers_button";
            this.RestartComputers_button.Size = new System.Drawing.Size(120, 23);
            this.RestartComputers_button.TabIndex = 6;
            this.RestartComputers_button.Text = "Restart Computers";
            this.mainForm_toolTip.SetToolTip(this.RestartComputers_button, "Sends a reboot signal to selected computers. Logged-on users are given a 2 minute" +
                    " warning before reboot.");
            this.RestartComputers_button.UseVisualStyleBackColor = true;
            this.RestartComputers_button.Click += new System.EventHandler(this.RestartComputers_button_Click);
            // 
            // ALLbutton
            // 
            this.ALLbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ALLbutton.Location = new System.Drawing.Point(18, 432);
            this.ALLbutton.Name = "ALLbutton";
            this.ALLbutton.Size = new System.Drawing.Size(60, 23);
            this.ALLbutton.TabIndex = 7;
            this.ALLbutton.Text = "Select All";
            this.mainForm_toolTip.SetToolTip(this.ALLbutton, "Click to toggle \"all computers selected\" or \"NO computers selected\"");
            this.ALLbutton.UseVisualStyleBackColor = true;
            this.ALLbutton.Click += new System.EventHandler(this.ALLbutton_Click);
            // 
            // Selected
            // 
            this.Selected.DataPropertyName = "Selected";
            this.Selected.FillWeight = 43.47826F;
            this.Selected.HeaderText = "Select";
            this.Selected.Name = "Selected";
            this.Selected.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Selected.ToolTipText = "Select a computer for install, availability check, or restart.";
            this.Selected.Width = 50;
            // 
            // Logs
            // 
            this.Logs.DataPropertyName = "Logs";
            this.Logs.HeaderText = "Logs";
            this.Logs.Name = "Logs";
            this.Logs.ReadOnly = true;
            this.Logs.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Logs.Text = "Logs";
            this.Logs.ToolTipText = "Click a button to explore latest logs (if any) for that computer";
            this.Logs.UseColumnTextForButtonValue = true;
            this.Logs.Width = 60;
            // 
            // ComputerName
            // 
            this.ComputerName.DataPropertyName = "ComputerName";
            this.ComputerName.FillWeight = 291.5976F;
            this.ComputerName.HeaderText = "Computer Name";
            this.ComputerName.Name = "ComputerName";
            this.ComputerName.ReadOnly = true;
            this.ComputerName.Width = 150;
            // 
            // AccountingVersion
            // 
            this.AccountingVersion.DataPropertyName = "AccountingVersion";
            this.AccountingVersion.HeaderText = "Accounting Version";
            this.AccountingVersion.Name = "AccountingVersion";
            this.AccountingVersion.ToolTipText = "Version of Sage Timberline Accounting (if installed)";
            this.AccountingVersion.Width = 220;
            // 
            // EstimatingVersion
            // 
            this.EstimatingVersion.DataPropertyName = "EstimatingVersion";
            this.EstimatingVersion.HeaderText = "Estimating Version";
            this.EstimatingVersion.Name = "EstimatingVersion";
            this.EstimatingVersion.ToolTipText = "Version of Sage Timberline Estimating (if installed)";
            this.EstimatingVersion.Width = 220;
            // 
            // MainForm
            // 
            this.AcceptButton = this._closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(763, 468);
            this.Controls.Add(this.ALLbutton);
            this.Controls.Add(this.RestartComputers_button);
            this.Controls.Add(this.CheckAvailability_button);
            this.Controls.Add(this._deployPackageButton);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "DormeZa";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._targetsDataGridView)).EndInit();
            this.ResumeLayout(false);

        }


        #endregion
        

        private GroupBox groupBox1;
        private Button _managePackagesButton;
        private ComboBox _selectedPackage;

        private GroupBox groupBox2;
        private Button _closeButton;
        private DataGridView _targetsDataGridView;
        private Button _targetManagerButton;
        private Button _deployPackageButton;
        /// <summary>
        /// These three sets are shared by ref with DownloadManager, TargetManager and Deploy, so
        /// edits made in those windows show up here.
        /// </summary>
        private DataSet _targetsDataSet;
        private DataSet _packagesDataSet;
        private DataSet _configDataSet;
        private Button CheckAvailability_button;
        private Button RestartComputers_button;
        private Button ALLbutton;
        private ToolTip mainForm_toolTip;
        /// <summary>
        /// Column fields are used only through their Name to index row cells in the handlers.
        /// </summary>
        private DataGridViewCheckBoxColumn Selected;
        private DataGridViewButtonColumn Logs;
        private DataGridViewTextBoxColumn ComputerName;
        private DataGridViewTextBoxColumn AccountingVersion;
        private DataGridViewTextBoxColumn EstimatingVersion;
    }
}
