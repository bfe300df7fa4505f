using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace DormeZa
{
    /// <summary>
    /// Provide user with list of download packages from Sage.
    /// Provides user with option of downloading one or more packages.
    /// </summary>
    public partial class DownloadManager : Form
    {
        private Boolean _isPackageListSaveable;

        private DataGridView _packagesDataGridView;
        private System.Windows.Forms.Button _readNewDownloadsListButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _downloadButton;
        private System.Windows.Forms.Button _deleteButton;

        private readonly DataSet _workingConfigDataSet;
        private readonly DataSet _configDataSet;
        private readonly DataSet _workingPackagesDataSet;
        private readonly DataSet _packagesDataSet;

        private ToolTip downloadManager_toolTip;
        private DataGridViewCheckBoxColumn Selected;
        private DataGridViewTextBoxColumn Status;
        private DataGridViewTextBoxColumn UserFriendlyName;
        private DataGridViewTextBoxColumn File;
        private DataGridViewTextBoxColumn Version;
        private DataGridViewTextBoxColumn Product;
        private DataGridViewTextBoxColumn SizeInKB;

        /// <summary>
        /// Constructor, which does things not supported by the Designer layout.
        /// </summary>
        public DownloadManager(ref DataSet packagesDataSet, ref DataSet configDataSet)
        {
            InitializeComponent();

            // Only edits, merges that add rows, downloads and deletions set this.
            _isPackageListSaveable = false;

            _packagesDataSet = packagesDataSet;
            // The grid edits these copies, never the caller's DataSets, so Cancel drops every
            // change just by closing the dialog.
            _workingPackagesDataSet = packagesDataSet.Copy();
            _configDataSet = configDataSet;
            _workingConfigDataSet = configDataSet.Copy();

            _packagesDataGridView.DataSource = _workingPackagesDataSet.Tables[0];

            _packagesDataGridView.CellValueChanged += new DataGridViewCellEventHandler(_packagesDataGridView_CellValueChanged);
            _packagesDataGridView.UserDeletingRow += new DataGridViewRowCancelEventHandler(_packagesDataGridView_UserDeletingRow);

            RefreshCacheStatus();

            _RefreshDeleteDownloadButtonsState();
        }

        #region Event Handling

        private void _packagesDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // If a new download was added by the user, copy the UserFriendlyName
            // to the File field so the file name will be automatically filled
            // in.

            DataGridView dgv = (DataGridView)sender;

            // Runs only for edits to File while the name is empty; the file name is then copied
            // into UserFriendlyName, not the other way round.
            if ("File" == dgv.Columns[e.ColumnIndex].Name &&
                "" == dgv.Rows[e.RowIndex].Cells["UserFriendlyName"].Value.ToString())
            {
                dgv.Rows[e.RowIndex].Cells["UserFriendlyName"].Value = dgv.Rows[e.RowIndex].Cells["File"].Value;
            }

            // user changed the "Selected" flag, so don't mark list as saveable 
            // since selected flag doesn't get saved anyway
            if (!dgv.Columns[e.ColumnIndex].Name.Equals("Selected", StringComparison.InvariantCultureIgnoreCase))
            {
                this._markPackageListSaveable();
            }

            _RefreshDeleteDownloadButtonsState();
        }

        
        private void _packagesDataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            this._markPackageListSaveable();
        }

        
        private void _markButtonsSaveable()
        {
            // These labels show the user that OK now saves and Cancel discards.
            _okButton.Text = "OK (save changes)";
            _cancelButton.Text = "Cancel (drop changes)";
        }

        private void _markPackageListSaveable()
        {
            this._isPackageListSaveable = true; 
            _markButtonsSaveable();
        }

        
        private void _cancelButton_Click(object sender, EventArgs e)
        {
            // Returns Cancel without touching the caller's DataSets.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        
        private void _okButton_Click(object sender, EventArgs e)
        {
            if (this._isPackageListSaveable)
            {
                // Clear then Merge refills the caller's own DataSet object instead of swapping the
                // reference, so the caller sees the saved list; the file is only written when an
                // edit marked the list saveable.
                _packagesDataSet.Clear();
                _packagesDataSet.Merge(_workingPackagesDataSet);
                _packagesDataSet.WriteXml(SIM.PACKAGES_XML_FILE_NAME);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        
        private void RefreshCacheStatus()
        {
            String cachePath
                = Path.Combine(SIM.getConfigItem(_workingConfigDataSet, "CachePath"), "Cache");
            for (int i = 0; i < _workingPackagesDataSet.Tables[0].Rows.Count; i++)
            {
                String sourceFile
                    = Path.Combine(cachePath, _workingPackagesDataSet.Tables[0].Rows[i]["FileName"].ToString());
                // Status shows Downloaded only for files inside the cache folder that exist;
                // otherwise it is empty.
                _workingPackagesDataSet.Tables[0].Rows[i]["Cached"]
                    = (_isInsideFolder(cachePath, sourceFile) && System.IO.File.Exists(sourceFile)) ? Properties.Resources.Downloaded : "";
            }
        }

        /// <summary>
        /// True when the file name, taken relative to the folder, resolves to a path inside that folder.
        /// </summary>
        private static bool _isInsideFolder(String folder, String fileName)
        {
            try
            {
                // The trailing separator stops a sibling folder that shares the prefix from
                // matching, e.g. folder C:\d\Cache with file "..\Cache2\a.exe" gives
                // C:\d\Cache2\a.exe, which does not start with C:\d\Cache\.
                String baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments, and a rooted fileName replaces the folder in
                // Path.Combine, so both are caught by the prefix test.
                String fullPath = Path.GetFullPath(Path.Combine(folder, fileName));
                return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Invalid path characters, null or overlong paths count as outside the folder.
                return false;
            }
        }

        private void _readNewPackageListButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // Taken before the merge for the count comparison below.
            int originalPackageCount = _workingPackagesDataSet.Tables[0].Rows.Count;
            // Get latest download packages list
            String updateServerURL
                 = SIM.getConfigItem(_configDataSet, "PackageURL", "http://updates.example/SoftwareAlerts");
            String packagesFile
                = SIM.getConfigItem(_configDataSet, "PackageFile", "Packages.xml");
            String fileToDownload = updateServerURL + "/" + packagesFile;

            DataSet dsPackages = new DataSet();
            XmlTextReader xmlReader;
            try
            {
                xmlReader = new XmlTextReader(fileToDownload);
                // DTDs in the downloaded file are skipped rather than processed.
                xmlReader.DtdProcessing = DtdProcessing.Ignore;
                // Read the packages file
                dsPackages.ReadXml(xmlReader);
                xmlReader.Close();
            }
            catch
            {
                // failed via xmlreader, so try wget
                try
                {
                    String tempPath = Path.GetTempPath();
                    // Path.Combine below puts the separator back before the file name.
                    if (tempPath.Substring(tempPath.Length - 1).Equals("\\"))
                    {
                        // remove the trailing backslash
                        tempPath = tempPath.Substring(0, tempPath.Length - 1);
                    }
                    // -O writes the list under its own name, over any earlier copy, so the file
                    // read below is the one just downloaded.
                    String tempFile = Path.Combine(tempPath, Path.GetFileName(packagesFile));
                    Process wgetDownloader = new Process();
                    wgetDownloader.StartInfo.UseShellExecute = false;
                    wgetDownloader.StartInfo.RedirectStandardOutput = true;
                    wgetDownloader.StartInfo.RedirectStandardError = true;
                    wgetDownloader.StartInfo.CreateNoWindow = true;
                    wgetDownloader.StartInfo.FileName = "wget.exe";
                    // Quotes in the URL become %22 so they cannot end the quoted argument early.
                    wgetDownloader.StartInfo.Arguments = "-v --no-proxy \"" + fileToDownload.Replace("\"", "%22") + "\" -O \"" + tempFile + "\"";
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(
                        ">>>>> Could not retrieve " + fileToDownload + " using XmlTextReader(URL), \r\n      attempting wget " + wgetDownloader.StartInfo.Arguments
                        );
                    wgetDownloader.Start();
                    // Both pipes are drained while wget runs, stderr on another thread, so wget
                    // never blocks on a full pipe.
                    Task<String> wgetErrors = wgetDownloader.StandardError.ReadToEndAsync();
                    sb.Append(wgetDownloader.StandardOutput.ReadToEnd());
                    sb.Append(wgetErrors.Result);
                    wgetDownloader.WaitForExit();
                    // The log is written before the exit code throws, so failed attempts are
                    // logged too.
                    if (wgetDownloader.ExitCode != 0)
                        sb.AppendLine(" >>>>> wget attempt failed");
                    SIM.LogEntry(sb.ToString());
                    if (wgetDownloader.ExitCode != 0)
                    {
                        // Caught by the catch below, which shows the unavailable message and
                        // restores the cursor.
                        throw new Exception("Cannot get Packages.XML");
                    }
                    xmlReader = new XmlTextReader(tempFile);
                    xmlReader.DtdProcessing = DtdProcessing.Ignore;
                    dsPackages.ReadXml(xmlReader);
                    xmlReader.Close();
                }
                catch
                {
                    MessageBox.Show("New downloads list currently unavailable. Try back later.",
                        "New Downloads List Unavailable");
                    Cursor.Current = Cursors.Default;
                    return;
                }
            }

            // Keying on UserFriendlyName lets Merge match incoming rows to existing rows of the
            // same name.
            DataColumn[] dcPrimaryKey = new DataColumn[1];
            dcPrimaryKey[0] = dsPackages.Tables[0].Columns["UserFriendlyName"];
            dsPackages.Tables[0].PrimaryKey = dcPrimaryKey;

            _workingPackagesDataSet.Merge(dsPackages);

            // If number of rows in data table hasn't changed, no merged rows were added.
            // Let the user know there aren't any new ones available.
            if (_workingPackagesDataSet.Tables[0].Rows.Count == originalPackageCount)
            {
                MessageBox.Show("No new downloads found.", "Downloads Status",
                    MessageBoxButtons.OK);
            }
            else
            {
                this._markPackageListSaveable();
            }
            
            RefreshCacheStatus();

            Cursor.Current = Cursors.Default;
        }

        
        private void _downloadButton_Click(object sender, EventArgs e)
        {
            String updateServerURL
                = SIM.getConfigItem(_configDataSet, "PackageURL", "http://updates.example/SoftwareAlerts");
            String cachePath
                = SIM.getConfigItem(_workingConfigDataSet, "CachePath");
            String cacheFolder = Path.Combine(cachePath, "Cache");

            StringCollection downloadThese = new StringCollection();
            
            int toBeDownloaded = 0;
            for (int i = 0; i < _packagesDataGridView.Rows.Count; i++)
            {
                // For rows that are "Selected", the user wants them downloaded, 
                // or trying to download them again.
                if (!SIM.isNull_EmptyString_or_False(_packagesDataGridView.Rows[i].Cells["Selected"].Value))
                {
                    // Cleared as the string "false", the column's FalseValue; the change handler
                    // does not mark the list saveable for Selected.
                    _packagesDataGridView.Rows[i].Cells["Selected"].Value = "false";
                    // add download
                    if (!SIM.isNull_EmptyString_or_False(_packagesDataGridView.Rows[i].Cells["File"].Value)
                        && _isInsideFolder(cacheFolder, _packagesDataGridView.Rows[i].Cells["File"].Value.ToString()))
                    {
                        downloadThese.Add(_packagesDataGridView.Rows[i].Cells["File"].Value.ToString());
                        toBeDownloaded++;
                    }
                }
            }

            // With nothing to download no dialog opens and the list stays unmarked.
            if (toBeDownloaded > 0)
            {
                DownloadPackages downloadPackages = new DownloadPackages(updateServerURL, cachePath,
                    downloadThese);
                downloadPackages.ShowDialog(this);

                _refreshLocalStatusColumn();
                // Any completed download dialog marks the list saveable, even if no row changed.
                this._markPackageListSaveable();
            }

            _RefreshDeleteDownloadButtonsState();
        }

        private void _refreshLocalStatusColumn()
        {
            String cachePath = Path.Combine(SIM.getConfigItem(_workingConfigDataSet,
                "CachePath"), "Cache");

            for (int i = 0; i < _workingPackagesDataSet.Tables[0].Rows.Count; i++)
            {
                String sourceFile = _workingPackagesDataSet.Tables[0].Rows[i]["FileName"].ToString();
                // Same rule as RefreshCacheStatus, with the path checked before File.Exists.
                _workingPackagesDataSet.Tables[0].Rows[i]["Cached"]
                    = (_isInsideFolder(cachePath, sourceFile) && System.IO.File.Exists(Path.Combine(cachePath, sourceFile))) ? Properties.Resources.Downloaded : "";
            }
        }

        /// <summary>
        /// "Delete" and "Download" should be disabled when there is no selected row
        /// </summary>
        private void _RefreshDeleteDownloadButtonsState()
        {
            // Both start disabled and are enabled by the first selected row; an empty grid leaves
            // both disabled.
            this._deleteButton.Enabled = this._downloadButton.Enabled = false;
            foreach (DataGridViewRow row in this._packagesDataGridView.Rows)
            {
                if (!SIM.isNull_EmptyString_or_False(row.Cells["Selected"].Value))
                {
                    this._deleteButton.Enabled = this._downloadButton.Enabled = true;
                    break;
                }
            }
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            // First, get a bunch of rows from the datasource
            LinkedList<DataGridViewRow> toBeDeleted = new LinkedList<DataGridViewRow>();
            foreach (DataGridViewRow row in this._packagesDataGridView.Rows)
            {
                if (!SIM.isNull_EmptyString_or_False(row.Cells["Selected"].Value))
                {
                    toBeDeleted.AddLast(row);
                }
            }
            // then delete them all
            foreach (DataGridViewRow todel in toBeDeleted)
            {
                    this._packagesDataGridView.Rows.Remove(todel);
            }
            _RefreshDeleteDownloadButtonsState();
            // Removing rows from code does not raise UserDeletingRow, so the list is marked here.
            this._markPackageListSaveable();
        }

        private void _packagesDataGridView_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // if user adds multiple rows to the collection of selected rows, re-check the selected flag
            DataGridViewSelectedRowCollection selectedRows = this._packagesDataGridView.SelectedRows;
            foreach (DataGridViewRow row in selectedRows)
            {
                // Every row selected in the grid gets its checkbox set, each time any row's state
                // changes.
                row.Cells["Selected"].Value = true;
                this._packagesDataGridView.RefreshEdit();
            }
        }

        private void _packagesDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Manual cell-editing workaround required for checkbox column, since it is not a
            // proper impelementation and therefore not fully supported.  The "proper" way of
            // doing this is to use a DataGridViewComboBoxColumn, which is too fussy for us to
            // bother with. This also works around a problem where DataGridViewCheckBoxes don't
            // seem to get bound properly through CellValueChanged -- the event is not handled,
            // forcing us to do this work here.
            if ("Selected" == _packagesDataGridView.CurrentCell.OwningColumn.Name
                && this._packagesDataGridView.IsCurrentCellDirty)
            {
                // Committing right away pushes the checkbox value through, so CellValueChanged
                // fires and the button state updates without leaving the cell.
                this._packagesDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void _packagesDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Only this exact message text gets a dialog; other data errors are not reported here.
            if ("Column 'UserFriendlyName' does not allow nulls." == e.Exception.Message)
            {
                MessageBox.Show("Please enter a name to refer to this download by.", "Download Name cannot be empty");
            }
        }

        #endregion        
    } // end class DownloadManager
} // end namespace DormeZa
