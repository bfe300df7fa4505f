namespace DormeZa {
    partial class DownloadManager {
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DormeZa.DownloadManager));
            this._packagesDataGridView = new System.Windows.Forms.DataGridView();
            this._readNewDownloadsListButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._downloadButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.downloadManager_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.Selected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UserFriendlyName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.File = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Product = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SizeInKB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._packagesDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // packagesDataGridView
            // 
            this._packagesDataGridView.AllowUserToOrderColumns = true;
            this._packagesDataGridView.AllowUserToResizeRows = false;
            this._packagesDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._packagesDataGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this._packagesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._packagesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Selected,
            this.Status,
            this.UserFriendlyName,
            this.File,
            this.Version,
            this.Product,
            this.SizeInKB});
            this._packagesDataGridView.Location = new System.Drawing.Point(12, 12);
            this._packagesDataGridView.Name = "_packagesDataGridView";
            this._packagesDataGridView.Size = new System.Drawing.Size(835, 255);
            this._packagesDataGridView.TabIndex = 0;
            this._packagesDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this._packagesDataGridView_CurrentCellDirtyStateChanged);
            this._packagesDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._packagesDataGridView_DataError);
            this._packagesDataGridView.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this._packagesDataGridView_RowStateChanged);
            // 
            // readNewPackageListButton
            // 
            this._readNewDownloadsListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._readNewDownloadsListButton.Location = new System.Drawing.Point(23, 273);
            this._readNewDownloadsListButton.Name = "_readNewDownloadsListButton";
            this._readNewDownloadsListButton.Size = new System.Drawing.Size(160, 23);
            this._readNewDownloadsListButton.TabIndex = 6;
            this._readNewDownloadsListButton.Text = "Check for New Downloads";
            this.downloadManager_toolTip.SetToolTip(this._readNewDownloadsListButton, "Click to scan Sage SoftwareAlerts Web site for available download packages");
            this._readNewDownloadsListButton.UseVisualStyleBackColor = true;
            this._readNewDownloadsListButton.Click += new System.EventHandler(this._readNewPackageListButton_Click);
            // 
            // okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(521, 273);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(160, 23);
            this._okButton.TabIndex = 5;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(687, 273);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(160, 23);
            this._cancelButton.TabIndex = 4;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // DownloadButton
            // 
            this._downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._downloadButton.Location = new System.Drawing.Point(189, 273);
            this._downloadButton.Name = "_downloadButton";
            this._downloadButton.Size = new System.Drawing.Size(160, 23);
            this._downloadButton.TabIndex = 7;
            this._downloadButton.Text = "Download";
            this.downloadManager_toolTip.SetToolTip(this._downloadButton, "Download the selected package(s).");
            this._downloadButton.UseVisualStyleBackColor = true;
            this._downloadButton.Click += new System.EventHandler(this._downloadButton_Click);
            // 
            // DeleteButton
            // 
            this._deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._deleteButton.Location = new System.Drawing.Point(355, 273);
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(160, 23);
            this._deleteButton.TabIndex = 8;
            this._deleteButton.Text = "Delete";
            this.downloadManager_toolTip.SetToolTip(this._deleteButton, "Remove the selected download(s) from the list of available download packages.");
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
            this.Selected.ToolTipText = "Click to select or de-select this download package for downloading or deletion.";
            this.Selected.TrueValue = "true";
            this.Selected.Width = 50;
            // 
            // Status
            // 
            this.Status.DataPropertyName = "Cached";
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.ToolTipText = "Is this download already in the cache?";
            // 
            // UserFriendlyName
            // 
            this.UserFriendlyName.DataPropertyName = "UserFriendlyName";
            this.UserFriendlyName.HeaderText = "Name";
            this.UserFriendlyName.Name = "UserFriendlyName";
            this.UserFriendlyName.ToolTipText = "User-friendly name of the download package. (NOT the filename!)";
            this.UserFriendlyName.Width = 167;
            // 
            // File
            // 
            this.File.DataPropertyName = "FileName";
            this.File.HeaderText = "File";
            this.File.Name = "File";
            this.File.ToolTipText = "Name of the file containing the download package.";
            this.File.Width = 150;
            // 
            // Version
            // 
            this.Version.DataPropertyName = "Version";
            this.Version.HeaderText = "Version";
            this.Version.Name = "Version";
            this.Version.ToolTipText = "What version of Sage Timberline Office does this download apply to?";
            // 
            // Product
            // 
            this.Product.DataPropertyName = "Product";
            this.Product.HeaderText = "Product";
            this.Product.Name = "Product";
            this.Product.ToolTipText = "Download applies to Sage Timberline Accounting? Estimating? other?";
            // 
            // SizeInKB
            // 
            this.SizeInKB.DataPropertyName = "SizeInKB";
            this.SizeInKB.HeaderText = "Size in KB";
            this.SizeInKB.Name = "SizeInKB";
            // 
            // DownloadManager
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(859, 308);
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._downloadButton);
            this.Controls.Add(this._readNewDownloadsListButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._packagesDataGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DownloadManager";
            this.Text = "Manage Downloads";
            ((System.ComponentModel.ISupportInitialize)(this._packagesDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
