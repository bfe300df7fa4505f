/*
 * Makes sure the configuration holds a usable shared download folder, and asks the user for one
 * only when the stored value fails the check. vetCachePath checks a path in three steps (set,
 * existing, writable) and reports the first failing reason through whyNot. The OK and Cancel
 * handlers both write the shared configuration DataSet back to its XML file, with either the
 * accepted path or an empty one.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DormeZa
{
	public class CachePath : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.TextBox SharePath;
		private System.Windows.Forms.Label SharePathExample;
		private System.Windows.Forms.Label SharePathExplanation;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.IContainer components;
		private readonly DataSet _configDataSet;
		
		public CachePath(ref DataSet configDataSet)
		{
			// The stored value is checked first; when it already passes vetCachePath, no controls
			// are built and DialogResult is set to OK.
			string testPath = SIM.getConfigItem(configDataSet, "CachePath");
			_configDataSet = configDataSet;
			string whyNot = "";
			if (!vetCachePath(testPath, ref whyNot)) {
				InitializeComponent();
				return;
			}
			this.Close();
			this.DialogResult = DialogResult.OK;
		}
		/// <summary>
		/// Returns true only when all three checks pass; on false, whyNot holds one of three
		/// messages, and on true it is left as passed in.
		/// </summary>
		public static bool vetCachePath(string sCachePath, ref string whyNot)
		{
			if (string.IsNullOrEmpty( sCachePath ) ) {
				whyNot="Downloads path not set";
				return false;
			}
			if (!Directory.Exists(sCachePath)) {
				whyNot="Share or path does not exist";
				return false;
			}
			// test writibility
			try {
				// The path counts as writable only if a probe file can be both created and
				// deleted; an exception from either step gives "Path is not writable". Its name is
				// new each time, so no file of the user's is overwritten.
				string t = Path.Combine(sCachePath,"Test" + Guid.NewGuid().ToString("N") + ".txt");
				FileStream OFile=File.Create(t);
				OFile.Close();
				File.Delete(t);
			} catch {
				whyNot="Path is not writable";
				return false;
			}
			return true;
		}

		private void OK_Button_Click(object sender, System.EventArgs e)
		{
			string whyNot = "";
			//
			// trim text, make uppercase
			//
			SharePath.Text=SharePath.Text.Trim().ToUpper();
			// The uppercased text is what gets checked and saved, so the stored path can differ in
			// case from what was typed.
			if (vetCachePath(SharePath.Text, ref whyNot)) {
				// Writes into the first row of the first table, so the config DataSet must already
				// hold a row with a CachePath column.
				this._configDataSet.Tables[0].Rows[0]["CachePath"] = SharePath.Text;
				this._configDataSet.WriteXml(SIM.CONFIG_XML_FILE_NAME);
				this.Close();
				DialogResult=DialogResult.OK;
				return;
			}
			MessageBox.Show(whyNot,"Please re-enter share path");
			// fall through, retry form
		}

		private void Cancel_Button_Click(object sender, System.EventArgs e)
		{
			// An empty stored path makes a later vetCachePath on it fail with "Downloads path not
			// set".
			this._configDataSet.Tables[0].Rows[0]["CachePath"] = "";
			this._configDataSet.WriteXml(SIM.CONFIG_XML_FILE_NAME);
			this.Close();
			DialogResult=DialogResult.Cancel;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CachePath));
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.SharePath = new System.Windows.Forms.TextBox();
			this.SharePathExample = new System.Windows.Forms.Label();
			this.SharePathExplanation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// OK_Button
			// 
			this.OK_Button.Location = new System.Drawing.Point(247, 114);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.Size = new System.Drawing.Size(75, 23);
			this.OK_Button.TabIndex = 1;
			this.OK_Button.Text = "OK";
			this.OK_Button.UseVisualStyleBackColor = true;
			this.OK_Button.UseWaitCursor = true;
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(328, 114);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Size = new System.Drawing.Size(75, 23);
			this.Cancel_Button.TabIndex = 2;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			this.Cancel_Button.UseWaitCursor = true;
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// SharePath
			// 
			this.SharePath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.SharePath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllSystemSources;
			this.SharePath.Location = new System.Drawing.Point(12, 29);
			this.SharePath.Name = "SharePath";
			this.SharePath.Size = new System.Drawing.Size(391, 20);
			this.SharePath.TabIndex = 0;
			this.SharePath.UseWaitCursor = true;
			// 
			// SharePathExample
			// 
			this.SharePathExample.AutoSize = true;
			this.SharePathExample.Location = new System.Drawing.Point(9, 9);
			this.SharePathExample.Name = "SharePathExample";
			this.SharePathExample.Size = new System.Drawing.Size(285, 13);
			this.SharePathExample.TabIndex = 3;
			this.SharePathExample.Text = "Example:  \\\\Servername\\Timberline Office\\9.5\\Downloads";
			this.SharePathExample.UseWaitCursor = true;
			// 
			// SharePathExplanation
			// 
			this.SharePathExplanation.AutoSize = true;
			this.SharePathExplanation.Location = new System.Drawing.Point(55, 59);
			this.SharePathExplanation.Name = "SharePathExplanation";
			this.SharePathExplanation.Size = new System.Drawing.Size(302, 52);
			this.SharePathExplanation.TabIndex = 4;
			this.SharePathExplanation.Text = "The path must be shared to Everyone with Full Control. The \r\nSage Installation Ma" +
				"nager will create subfolders CACHE (for \r\ndownloads) and LOGS (for collecting lo" +
				"g files) under this folder.\r\n\r\n";
			this.SharePathExplanation.UseWaitCursor = true;
			// 
			// CachePath
			// 
			this.AcceptButton = this.OK_Button;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(417, 149);
			this.Controls.Add(this.SharePathExplanation);
			this.Controls.Add(this.SharePathExample);
			this.Controls.Add(this.SharePath);
			this.Controls.Add(this.Cancel_Button);
			this.Controls.Add(this.OK_Button);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CachePath";
			this.Text = "Enter shared path to download location";
			this.UseWaitCursor = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
