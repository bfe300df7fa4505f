namespace DormeZa
{
	partial class DownloadPackages
	{
		private System.Windows.Forms.TextBox _wgetDetails;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadPackages));
			this._wgetDetails = new System.Windows.Forms.TextBox();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.download_BkgWorker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// _wgetDetails
			// 
			this._wgetDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._wgetDetails.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this._wgetDetails.Location = new System.Drawing.Point(12, 12);
			this._wgetDetails.Multiline = true;
			this._wgetDetails.Name = "_wgetDetails";
			this._wgetDetails.ReadOnly = true;
			this._wgetDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._wgetDetails.Size = new System.Drawing.Size(593, 162);
			this._wgetDetails.TabIndex = 6;
			// 
			// _okButton
			// 
			this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._okButton.Location = new System.Drawing.Point(374, 180);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(114, 23);
			this._okButton.TabIndex = 5;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(494, 180);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(111, 23);
			this._cancelButton.TabIndex = 4;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// download_BkgWorker
			// 
			this.download_BkgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.download_BkgWorker_DoWork);
			this.download_BkgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.download_BkgWorker_RunWorkerCompleted);
			// 
			// DownloadPackages
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(617, 215);
			this.Controls.Add(this._wgetDetails);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DownloadPackages";
			this.Text = "Download Files";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
