/*
 * A modal dialog that collects the computer-name pattern for a network scan. The caller shows it,
 * checks the returned DialogResult, and on OK reads FilterText. Both buttons close the form, and
 * Enter and Escape map to them through AcceptButton and CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DormeZa
{
	/// <summary>
	/// Asks for the computer-name pattern of a network scan: * and ? wildcards, an optional
	/// leading \\, empty for every computer.
	/// </summary>
	public class ScanNetwork : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.TextBox Filter;
		private System.Windows.Forms.Label FilterExplanation;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.IContainer components;

		public ScanNetwork()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The pattern as typed.
		/// </summary>
		public string FilterText
		{
			get { return Filter.Text; }
		}

		/// <summary>
		/// Setting DialogResult before Close makes ShowDialog return OK. The caller reads
		/// FilterText only in that case, and Enter lands here because OK_Button is the
		/// AcceptButton.
		/// </summary>
		private void OK_Button_Click(object sender, System.EventArgs e)
		{
			DialogResult=DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Escape reaches this path too, because Cancel_Button is the form's CancelButton. The
		/// caller then sees Cancel and ignores whatever was typed.
		/// </summary>
		private void Cancel_Button_Click(object sender, System.EventArgs e)
		{
			DialogResult=DialogResult.Cancel;
			this.Close();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanNetwork));
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.Filter = new System.Windows.Forms.TextBox();
			this.FilterExplanation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// OK_Button
			// 
			this.OK_Button.Location = new System.Drawing.Point(247, 90);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.Size = new System.Drawing.Size(75, 23);
			this.OK_Button.TabIndex = 1;
			this.OK_Button.Text = "OK";
			this.OK_Button.UseVisualStyleBackColor = true;
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(328, 90);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Size = new System.Drawing.Size(75, 23);
			this.Cancel_Button.TabIndex = 2;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// Filter
			// 
			this.Filter.Location = new System.Drawing.Point(12, 58);
			this.Filter.Name = "Filter";
			this.Filter.Size = new System.Drawing.Size(391, 20);
			this.Filter.TabIndex = 0;
			// 
			// FilterExplanation
			// 
			this.FilterExplanation.AutoSize = true;
			this.FilterExplanation.Location = new System.Drawing.Point(9, 9);
			this.FilterExplanation.Name = "FilterExplanation";
			this.FilterExplanation.Size = new System.Drawing.Size(302, 39);
			this.FilterExplanation.TabIndex = 3;
			this.FilterExplanation.Text = "Computer names to scan, with * and ? as wildcards (e.g. ACCT*).\r\n" +
				"Leave empty to scan every computer on the network.\r\n";
			// 
			// ScanNetwork
			// 
			this.AcceptButton = this.OK_Button;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(417, 125);
			this.Controls.Add(this.FilterExplanation);
			this.Controls.Add(this.Filter);
			this.Controls.Add(this.Cancel_Button);
			this.Controls.Add(this.OK_Button);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ScanNetwork";
			this.Text = "Scan for Computers";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
