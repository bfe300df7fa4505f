/*
 * Runs a dialog for editing the list of target computers. The constructor copies the caller's
 * targets DataSet into a working copy and binds the grid to that copy. Cell edits, user row
 * deletions, selection-driven ticking and merged scan results all go to the working copy, and each
 * of them marks the form saveable. OK then replaces the caller's DataSet contents and writes them
 * to the XML file, but only if something changed. Cancel closes and leaves the caller's data
 * untouched. The Delete button is enabled only while at least one row has Selected ticked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DormeZa
{
    public class TargetManager : Form
    {
        /// <summary>
        /// Set by any change and never reset while the form is open. OK reads it to decide whether
        /// to write anything.
        /// </summary>
        private bool _isSaveable;
        private DataGridView _targetsDataGridView;
        private Button _cancelButton;
        private Button _okButton;
        private IContainer components;
        private Button _scanNetworkButton;
        /// <summary>
        /// The grid edits this copy, so the caller's DataSet only changes when OK is pressed.
        /// </summary>
        private readonly DataSet _workingTargetsDataSet;
        /// <summary>
        /// The caller's own DataSet instance, which OK changes in place.
        /// </summary>
        private readonly DataSet _targetsDataSet;
        /// <summary>
        /// Passed by ref to workstation discovery during a scan, so that call can reassign this
        /// field.
        /// </summary>
        private DataSet _configDataSet;
        private Button _deleteButton;
        private DataGridViewCheckBoxColumn Selected;
        private DataGridViewButtonColumn Logs;
        private DataGridViewTextBoxColumn ComputerName;
        private DataGridViewTextBoxColumn AccountingVersion;
        private DataGridViewTextBoxColumn EstimatingVersion;
        private ToolTip targetManager_toolTip;

        /// <summary>
        /// The parameters are only read here. Because the references are kept, OK updates the very
        /// DataSet object the caller passed in.
        /// </summary>
        public TargetManager(ref DataSet configDataSet, ref DataSet targetsDataSet)
        {
            InitializeComponent();

            _isSaveable = false;

            this._targetsDataSet = targetsDataSet;

            this._configDataSet = configDataSet;

            this._workingTargetsDataSet = targetsDataSet.Copy();

            // Tables[0] must hold the Selected, Logs, ComputerName, AccountingVersion and
            // EstimatingVersion columns that the OK cleanup reads by name.
            this._targetsDataGridView.DataSource = this._workingTargetsDataSet.Tables[0];

            this._targetsDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this._targetsDataGridView_CellValueChanged);

            this._targetsDataGridView.UserDeletingRow += new DataGridViewRowCancelEventHandler(this._targetsDataGridView_UserDeletingRow);

            // A row loaded with Selected already true enables Delete from the start.
            this._RefreshButtonsState();
        }

        private void _targetsDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Any cell change counts, including ticking a checkbox, so ticking a row alone makes
            // OK save.
            this._markSaveable();

            // Index is the column's position in the Columns collection. Reordering the columns on
            // screen changes DisplayIndex, not Index.
            if (this.ComputerName.Index == e.ColumnIndex) //if ComputerName cell is modified...
            {
                // convert user data to uppercase
                this._targetsDataGridView.Rows[e.RowIndex].Cells[this.ComputerName.Name].Value = this._targetsDataGridView.Rows[e.RowIndex].Cells[this.ComputerName.Name].Value.ToString().ToUpper();
            }

            // Ticking a checkbox reaches this handler at once only because
            // CurrentCellDirtyStateChanged commits the edit.
            this._RefreshButtonsState();
        }

        private void _targetsDataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // The Delete button removes rows with Rows.Remove, which does not raise this user
            // event.
            this._markSaveable();
            this._RefreshButtonsState();
        }

        /// <summary>
        /// The captions tell the user that OK will now write to disk and Cancel will discard edits.
        /// </summary>
        private void _markSaveable()
        {
            this._isSaveable = true;

            this._okButton.Text = "OK (save changes)";
            this._cancelButton.Text = "Cancel (drop changes)";
        }

        private void _scanNetworkButton_Click(object sender, EventArgs e)
        {
            ScanNetwork sn = new ScanNetwork();

            this._scanNetworkButton.Text = "Scan in progress";

            // Kept so the button's colour can be restored after the scan.
            Color backColor = this._scanNetworkButton.BackColor;

            this._scanNetworkButton.BackColor = Color.LightPink;

            // The scan buttons, OK and Cancel stay disabled until the scan finishes.
            this._scanNetworkButton.Enabled = false;

            this._okButton.Enabled = false;

            this._cancelButton.Enabled = false;

            // Shows the dialog again whenever the user confirms with this machine's own name. For
            // example, on machine PC01 a filter of "pc01" matches ignoring case, so a message
            // appears and the dialog reopens. Cancel or any other name leaves the loop.
            while (true)
            {
                sn.ShowDialog(this);

                if (DialogResult.OK == sn.DialogResult
                    && Environment.MachineName.Equals(sn.FilterText, StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBox.Show("DormeZa cannot install downloads to the machine on which it is itself running.", "Cannot install to self");
                }
                else
                {
                    break;
                }
            }

            if (DialogResult.OK == sn.DialogResult)
            {

                Cursor.Current = Cursors.WaitCursor;

                _targetsDataGridView.Invalidate();

                DataSet workstationsDataSet = WorkstationDiscovery.EnumerateSTOWorkstations(sn.FilterText, ref this._configDataSet, this._targetsDataGridView);

                // A null result leaves the working data as it was and does not mark the form
                // saveable.
                if (null != workstationsDataSet)
                {
                    // The merged rows reach the grid through its binding to the working table.
                    this._workingTargetsDataSet.Merge(workstationsDataSet);

                    _markSaveable();
                }

                Cursor.Current = Cursors.Default;
            }
            // Disposed only after its DialogResult and FilterText have been read.
            sn.Dispose();

            this._scanNetworkButton.Text = "Scan for Computers";
            this._scanNetworkButton.UseVisualStyleBackColor = true;
            this._scanNetworkButton.BackColor = backColor;
            this._scanNetworkButton.Enabled = true;
            this._okButton.Enabled = true;
            this._cancelButton.Enabled = true;
            this._RefreshButtonsState();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // With no changes, OK only closes and nothing is written.
            if (true == this._isSaveable)
            {
                // Clean up data before merging:

                for (int i = 0; i < this._workingTargetsDataSet.Tables[0].Rows.Count; i++)
                {
                    // Each DBNull is replaced with a default. Selected gets "false", matching the
                    // column's FalseValue string, and the other columns get "". ComputerName is
                    // uppercased, for example "pc01" becomes "PC01".
                    if (System.DBNull.Value == this._workingTargetsDataSet.Tables[0].Rows[i]["Selected"])
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["Selected"] = "false";
                    }

                    if (System.DBNull.Value == this._workingTargetsDataSet.Tables[0].Rows[i]["Logs"])
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["Logs"] = "";
                    }

                    if (System.DBNull.Value == this._workingTargetsDataSet.Tables[0].Rows[i]["ComputerName"])
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["ComputerName"] = "";
                    }
                    else
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["ComputerName"] = this._workingTargetsDataSet.Tables[0].Rows[i]["ComputerName"].ToString().ToUpper();
                    }

                    if (System.DBNull.Value == this._workingTargetsDataSet.Tables[0].Rows[i]["AccountingVersion"])
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["AccountingVersion"] = "";
                    }

                    if (System.DBNull.Value == this._workingTargetsDataSet.Tables[0].Rows[i]["EstimatingVersion"])
                    {
                        this._workingTargetsDataSet.Tables[0].Rows[i]["EstimatingVersion"] = "";
                    }
                }

                // Clear followed by Merge replaces the contents while keeping the same DataSet
                // object, so the caller's reference sees the result.
                this._targetsDataSet.Clear();

                this._targetsDataSet.Merge(this._workingTargetsDataSet);

                this._targetsDataSet.WriteXml(SIM.TARGETS_XML_FILE_NAME);
            }

            Close();
        }

        /// <summary>
        /// The working copy is simply dropped, so the caller's DataSet keeps its original contents.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            // Rows are collected first and removed afterwards, because removing them inside the
            // foreach would change the collection while it is being enumerated.
            LinkedList<DataGridViewRow> toBeDeleted = new LinkedList<DataGridViewRow>();

            foreach (DataGridViewRow dgr in this._targetsDataGridView.Rows)
            {
                // A row counts as ticked when this helper returns false for its Selected value.
                if (false == SIM.isNull_EmptyString_or_False(dgr.Cells["Selected"].Value))
                {
                    toBeDeleted.AddLast(dgr);
                }
            }

            foreach (DataGridViewRow dgr in toBeDeleted)
            {
                this._targetsDataGridView.Rows.Remove(dgr);
            }

            this._RefreshButtonsState();
        }

        private void _RefreshButtonsState()
        {
            // Starts disabled and turns on at the first ticked row found.
            this._deleteButton.Enabled = false;

            foreach (DataGridViewRow dgr in this._targetsDataGridView.Rows)
            {
                if (false == SIM.isNull_EmptyString_or_False(dgr.Cells["Selected"].Value))
                {
                    this._deleteButton.Enabled = true;

                    break;
                }
            }
        }

        /// <summary>
        /// A checkbox edit stays pending until the cell leaves edit mode. Committing it here raises
        /// CellValueChanged at once, so the Delete button state updates on the click itself.
        /// </summary>
        private void _targetsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if ("Selected" == this._targetsDataGridView.CurrentCell.OwningColumn.Name
                && true == this._targetsDataGridView.IsCurrentCellDirty)
            {
                // This commits the current cell value so that the new value is immediately available:
                this._targetsDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Every row currently selected in the grid gets Selected ticked. Setting the value raises
        /// CellValueChanged, which also marks the form saveable.
        /// </summary>
        private void _targetsDataGridView_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            DataGridViewSelectedRowCollection dgsr = this._targetsDataGridView.SelectedRows;

            foreach (DataGridViewRow dgr in dgsr)
            {
                dgr.Cells["Selected"].Value = true;
                this._targetsDataGridView.RefreshEdit();
            }
        }

        private void _targetsDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The error is recognised by its exact message text. Other data errors get no message,
            // because handling the event replaces the grid's default error dialog.
            if ("Column 'ComputerName' does not allow nulls." == e.Exception.Message)
            {
                MessageBox.Show("Please enter the name of this computer.", "Computer Name cannot be empty");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each column binds to a table column through DataPropertyName. Selected stores the
        /// strings "true" and "false" rather than booleans, matching what OK writes, and a null
        /// value shows as unticked. Logs is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetManager));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this._targetsDataGridView = new System.Windows.Forms.DataGridView();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._scanNetworkButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.targetManager_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.Selected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Logs = new System.Windows.Forms.DataGridViewButtonColumn();
            this.ComputerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AccountingVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EstimatingVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._targetsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _targetsDataGridView
            // 
            this._targetsDataGridView.AllowUserToOrderColumns = true;
            this._targetsDataGridView.AllowUserToResizeRows = false;
            this._targetsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._targetsDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this._targetsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._targetsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Selected,
            this.Logs,
            this.ComputerName,
            this.AccountingVersion,
            this.EstimatingVersion});
            this._targetsDataGridView.Location = new System.Drawing.Point(12, 12);
            this._targetsDataGridView.Name = "_targetsDataGridView";
            this._targetsDataGridView.Size = new System.Drawing.Size(725, 234);
            this._targetsDataGridView.TabIndex = 0;
            this._targetsDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this._targetsDataGridView_CurrentCellDirtyStateChanged);
            this._targetsDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._targetsDataGridView_DataError);
            this._targetsDataGridView.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this._targetsDataGridView_RowStateChanged);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(568, 252);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(160, 23);
            this._cancelButton.TabIndex = 1;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(402, 252);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(160, 23);
            this._okButton.TabIndex = 2;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _scanNetworkButton
            // 
            this._scanNetworkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._scanNetworkButton.Location = new System.Drawing.Point(70, 252);
            this._scanNetworkButton.Name = "_scanNetworkButton";
            this._scanNetworkButton.Size = new System.Drawing.Size(160, 23);
            this._scanNetworkButton.TabIndex = 3;
            this._scanNetworkButton.Text = "Scan for Computers";
            this.targetManager_toolTip.SetToolTip(this._scanNetworkButton, "Click to enter a search pattern for computers on your network and scan them for S" +
                    "age Timberline Office software.");
            this._scanNetworkButton.UseVisualStyleBackColor = true;
            this._scanNetworkButton.Click += new System.EventHandler(this._scanNetworkButton_Click);
            // 
            // _deleteButton
            // 
            this._deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._deleteButton.Location = new System.Drawing.Point(236, 252);
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(160, 23);
            this._deleteButton.TabIndex = 4;
            this._deleteButton.Text = "Delete";
            this.targetManager_toolTip.SetToolTip(this._deleteButton, "Remove selected computers from the list.");
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // Selected
            // 
            this.Selected.DataPropertyName = "Selected";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = "false";
            this.Selected.DefaultCellStyle = dataGridViewCellStyle1;
            this.Selected.FalseValue = "false";
            this.Selected.HeaderText = "Select";
            this.Selected.IndeterminateValue = "false";
            this.Selected.Name = "Selected";
            this.Selected.ToolTipText = "Select or de-select for deletion.";
            this.Selected.TrueValue = "true";
            this.Selected.Width = 56;
            // 
            // Logs
            // 
            this.Logs.DataPropertyName = "Logs";
            this.Logs.HeaderText = "Logs";
            this.Logs.Name = "Logs";
            this.Logs.Text = "Logs";
            this.Logs.Visible = false;
            this.Logs.Width = 5;
            // 
            // ComputerName
            // 
            this.ComputerName.DataPropertyName = "ComputerName";
            this.ComputerName.HeaderText = "Computer Name";
            this.ComputerName.Name = "ComputerName";
            this.ComputerName.Width = 150;
            // 
            // AccountingVersion
            // 
            this.AccountingVersion.DataPropertyName = "AccountingVersion";
            this.AccountingVersion.HeaderText = "Accounting Version";
            this.AccountingVersion.Name = "AccountingVersion";
            this.AccountingVersion.ToolTipText = "Version of Sage Timberline Accounting (if installed)";
            this.AccountingVersion.Width = 225;
            // 
            // EstimatingVersion
            // 
            this.EstimatingVersion.DataPropertyName = "EstimatingVersion";
            this.EstimatingVersion.HeaderText = "Estimating Version";
            this.EstimatingVersion.Name = "EstimatingVersion";
            this.EstimatingVersion.ToolTipText = "Version of Sage Timberline Estimating (if installed)";
            this.EstimatingVersion.Width = 225;
            // 
            // TargetManager
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(749, 283);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._scanNetworkButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._targetsDataGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TargetManager";
            this.Text = "Manage Computers";
            ((System.ComponentModel.ISupportInitialize)(this._targetsDataGridView)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
