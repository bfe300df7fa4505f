/*
 * Runs an installation package on a list of computers one at a time and shows a running log in a
 * read-only text box. The constructor builds a keyword table and lists the targets. The first OK
 * click starts a BackgroundWorker whose DoWork pops each computer from the shared stack and calls
 * DeployPackage. DeployPackage fills in the per-target keywords, expands the configured argument
 * template and launches the invoker process, counting exit code 0 as success, while its stdout
 * handler copies reported versions into the targets DataSet. Report moves each log line onto the
 * UI thread, and RunWorkerCompleted prints totals and turns OK into a close button.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DormeZa
{
	public class Deploy : System.Windows.Forms.Form
	{
		[DllImport("User32")]
		private static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);

		[DllImport("User32")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("User32")]
		private static extern int GetMenuItemCount(IntPtr hWnd);
		
		/// <summary>
		/// Tells RemoveMenu that its second argument is an item position, not a command identifier.
		/// </summary>
		private const int MF_BYPOSITION = 0x400;
		private System.Windows.Forms.Button OK_button;
		private System.Windows.Forms.Button Cancel_button;
		private System.Windows.Forms.TextBox deployDetails;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.IContainer components;

		// Delegate for thread-safe call to Report
		private delegate void dlgReport(string txt);
		private System.ComponentModel.BackgroundWorker deploy_BackWorker;
		//
		// _targets is a .Net Stack containing names of computers to deploy.
		// Popping it returns the last-pushed item.
		//
		private readonly Package _package;
		private string _sCachePath;
		/// <summary>
		/// Shared with the caller by reference; a deployment run pops or clears every name, so
		/// afterwards it is empty.
		/// </summary>
		private readonly Stack<string>  _targets;
		private readonly DataSet _targetsDataSet;
		private readonly DataSet _configDataSet;
		/// <summary>
		/// DoWork updates the success and failure counts and sets the cancelled count;
		/// RunWorkerCompleted prints only the nonzero ones.
		/// </summary>
		private int _nSuccessfulInstallations;
		private int _nFailedInstallations;
		private int _nCancelledInstallations;
		private bool _deploymentHasRun;
		private ListDictionary _keywords;
		private readonly string _invoker;
		private readonly string _invokeArgs;
		/// <summary>
		/// Set by DeployPackage before each process starts, and read by the stdout handler and
		/// RunWorkerCompleted to tie output or an exception to a computer.
		/// </summary>
		private string _currentTargetName;

		public Deploy( Package package, string sCachePath, ref Stack<string>  targets,
						ref DataSet targetsDataSet, ref DataSet configDataSet)
		{
			InitializeComponent();
			// Removes the last item of the window's system menu by position, leaving the buttons
			// to close the window.
			IntPtr hMenu = GetSystemMenu(this.Handle, false);
			RemoveMenu(hMenu, GetMenuItemCount(hMenu) - 1, MF_BYPOSITION);	//remove close button

			_package = package;
			_sCachePath = sCachePath;
			_targets = targets;
			_targetsDataSet = targetsDataSet;
			_configDataSet = configDataSet;
			_nSuccessfulInstallations = 0;
			_nFailedInstallations = 0;
			_nCancelledInstallations = 0;
			_deploymentHasRun = false;
			//
			//  Load configuration information
			//
			_invoker = SIM.getConfigItem(_configDataSet,"Invoker","TeleXEQ"); // OK if missing
			_invokeArgs = SIM.getConfigItem( _configDataSet, "InvokeArgs",
				"-echo -cc{ -user:Username}{ -pwd:Password} \\\\{TargetPC} {SIMpath\\SIM.vbs} INSTALL_DOWNLOAD {PackageFile} {SharePath} {TimeHack}" );
			//
			// Populate keyword-value pairs
			//
			_keywords = new ListDictionary();
			// Keys are lowercase because valKeyword lowercases each lookup; targetpc and timehack
			// are added per computer in DeployPackage.
			_keywords["simpath"] = SIM.SIM_EXE_PATH;
			_keywords["packagefile"] = package.FileName;
			_keywords["sharepath"] = sCachePath;
			
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat( "Installing download \"{1}\" [{2}] to {3}:{0}", Environment.NewLine
							, package.FriendlyName, package.FileName
							, targets.Count == 1 ? "this computer" : "these computers");
			//
			// Present list of computer names in installation order
			//
			Stack<string>  tempStack = new Stack<string>(targets);
			string tgt = "";
			while (0 < tempStack.Count) {
				tgt = "  " + tempStack.Pop() + tgt;
			}
			sb.AppendLine(tgt);
			Report(sb.ToString());
			
			deployDetails.AppendText("Click [OK] to proceed with installation, or [CANCEL]." + Environment.NewLine);
		}

		/// <summary>
		/// Lookup is case-insensitive only because kwd is lowercased and every key is stored
		/// lowercase; an absent key gives null, a present one its ToString().
		/// </summary>
		private string valKeyword(string kwd)
		{
			//
			// Caller tests string.IsNullOrEmpty this result
			kwd = kwd.ToLower();
			if (! _keywords.Contains(kwd)) {
				return null;
			} else {
				return _keywords[kwd].ToString();
			}
		}

		/// <summary>
		/// Traced examples: "SIMpath\SIM.vbs" splits into no flags, keyword SIMpath and tail
		/// \SIM.vbs, giving SIM_EXE_PATH followed by \SIM.vbs; " -user:Username" puts " -user:" in
		/// flags and Username as keyword, which is not in _keywords, so the whole block becomes
		/// empty.
		/// </summary>
		private string ExpandKeyword(string block)
		{
			//
			//  block parses into up to three parts:  [flags][keyword][tail]
			//  if [flags] ends with '?', and [keyword] is defined in _keywords,
			//   only [flags] without the "?" is returned.
			//  otherwise the result is quoted if a space appears in it.
			//  [keyword] consists of letters and digits.
			//  [tail] is anything that does not contain = or :  For example, "/x" is the tail of {TimeHack10/x}
			//
			Regex rxBlk = new Regex("^(?<flags>.*?)(?<kwd>[a-z0-9]+)(?<tail>[^=:]*)$",
                                RegexOptions.IgnoreCase);
			Match m = rxBlk.Match(block);
			// A match needs a run of letters or digits with no = or : after it; without one the
			// block is dropped.
			if (! m.Success) {
				return "";	// unknown block
			}

			GroupCollection pieces = m.Groups;
			string expanded = valKeyword(pieces["kwd"].ToString());
			if (string.IsNullOrEmpty(expanded)) {
				return "";	// undefined keyword
			}
			string flags = pieces["flags"].ToString();
			// The flags are returned alone when the keyword is defined, e.g. "-x?TimeHack" becomes
			// -x; undefined keywords were already turned into empty strings above.
			if (0 < flags.Length && "?" == flags.Substring(flags.Length-1)) {  // include if defined
				return flags.Substring(0,flags.Length-1);
			}
			string rtn = flags + expanded + pieces["tail"];
			// Flags and tail are quoted together with the value, so a path containing a space
			// stays one argument.
			if (-1 != rtn.IndexOf(' ')) {	// quote if contains whitespace
				rtn = "\"" + rtn + "\"";
			}
			return rtn;
		}
		private string ExpandKeywordedString(string kStr)
		{
			// Each pass replaces the first {…} block and rescans the whole string until none is
			// left; head must begin with a character other than '{', so a string that starts with
			// a block is returned unchanged.
			Regex rxKwd = new Regex("^(?<head>[^{].*?)[{](?<block>[^}]*?)[}](?<tail>.*)$");
			Match m = rxKwd.Match(kStr);
			while (m.Success) {
				GroupCollection pieces = m.Groups;
				kStr =  pieces["head"] + ExpandKeyword(pieces["block"].ToString()) + pieces["tail"];
				m = rxKwd.Match(kStr);
			}
			return kStr;
		}
		private void Report(string txt)
		{
			// Thread-safe log reporting
			if (deployDetails.InvokeRequired) {
				deployDetails.Invoke(new dlgReport(Report), new object[]{txt});
			} else {
				deployDetails.AppendText(txt + Environment.NewLine);
				deployDetails.ScrollToCaret();	// ensures last line is displayed
				SIM.LogEntry(txt);
			}
		}

		#region ButtonAndBackWorkerEvents
		
		private void OK_button_Click(object sender, System.EventArgs e)
		{
			// After a run has started, OK is disabled until RunWorkerCompleted enables it again,
			// and the next click closes the form.
			if (_deploymentHasRun) {
				Close(); // exit explicitly
				return;
			}
			//
			// if not yet run, run after button is disabled
			//
			if (! deploy_BackWorker.IsBusy) {
				this.OK_button.Enabled = false;
				_deploymentHasRun = true;
				deploy_BackWorker.RunWorkerAsync();
			}
			//
			// else wait for background worker to finish
			//
		}

		private void Cancel_button_Click(object sender, System.EventArgs e)
		{
			if (deploy_BackWorker.IsBusy) {
				//
				// request cancellation
				//
				int n = _targets.Count;
				// DoWork pops a computer before installing it, so an empty stack while busy means
				// the last one is already installing.
				if (n < 1) {
					MessageBox.Show("Last installation is already in progress.","Too late to cancel");
					Cancel_button.Enabled = false;
					return;
				}
				if (DialogResult.Yes == MessageBox.Show(
						string.Format("{1} computer{2} not yet installed.{0}Click [YES] to cancel those installations.{0}Click [NO]  to continue installations."
							,Environment.NewLine, n, n==1 ? " has" : "s have")
						, "Please confirm cancellation"
						, MessageBoxButtons.YesNo) )
				{
					Cancel_button.Enabled = false;
					Report("Cancellation pending, after the current installation completes.");
					// CancelAsync only sets CancellationPending, which DoWork checks between
					// computers, so the current installation runs to its end.
					deploy_BackWorker.CancelAsync();
				}
			} else {
				this.Close(); // exit explicitly
			}
		}
		/// <summary>
		/// Runs on a thread-pool thread for each output line. Only a line matching the versions
		/// pattern updates the DataSet, where SIM.SpecificVersion splits it into the two version
		/// columns of the first row whose ComputerName matches _currentTargetName.
		/// </summary>
		private void deploy_BackWorker_STDOUT_handler(object sender, System.Diagnostics.DataReceivedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Data)) {
				return;
			}
			Report(e.Data);

			//
			//  Look for the versions line reported by the installation script
			//
			Regex rxOK = new Regex(@"^Sage Timberline versions: (?<STOver>.*)$",
                                RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.ExplicitCapture);
			Match m = rxOK.Match(e.Data);
			if (! m.Success) {
				return;
			}
			string ver = m.Groups["STOver"].ToString();
			//
			// find matching computer row, and save versions for later check by PackageSelector
			//
			for (int tblrow = 0 ; tblrow < _targetsDataSet.Tables[0].Rows.Count ; tblrow++) {
				if (_targetsDataSet.Tables[0].Rows[tblrow]["ComputerName"].ToString().Equals(_currentTargetName, StringComparison.InvariantCultureIgnoreCase)) {
					_targetsDataSet.Tables[0].Rows[tblrow]["AccountingVersion"] = SIM.SpecificVersion(ver,"ACCOUNTING");
					_targetsDataSet.Tables[0].Rows[tblrow]["EstimatingVersion"] = SIM.SpecificVersion(ver,"ESTIMATING");
					break;
				}
			}
		}

		private void deploy_BackWorker_STDERR_handler(object sender, System.Diagnostics.DataReceivedEventArgs e)
		{
			if (! string.IsNullOrEmpty(e.Data)) {
				Report("STDERR: " + e.Data);
			}
		}
		private bool DeployPackage(string targetName)
		{
			bool rtn;
			_currentTargetName = targetName;	// used during processing of stdout, which comes in asynchronously
			_keywords["targetpc"] = targetName;
			// One timestamp feeds both {TimeHack} and the recorded log folder name, keeping them
			// equal. For example, the Logs column becomes CachePath\Logs\PC1\file.exe_Mar06@2300.
			string time = DateTime.Now.ToString("MMMdd@HHmm"); // e.g. Mar06@2300
			_keywords["timehack"] = time;
			string expandedArgs = ExpandKeywordedString(_invokeArgs);
			string expandedLogPath = _package.FileName + '_' + time; 
			for (int tblrow = 0 ; tblrow < _targetsDataSet.Tables[0].Rows.Count ; tblrow++) {
				if (_targetsDataSet.Tables[0].Rows[tblrow]["ComputerName"].ToString().Equals(targetName, StringComparison.InvariantCultureIgnoreCase)) {
					// Only the first case-insensitive match is updated; the folder root comes from
					// the stored CachePath config item, not from _sCachePath.
					_targetsDataSet.Tables[0].Rows[tblrow]["Logs"] = string.Format( @"{0}\Logs\{1}\{2}",
							SIM.getConfigItem(_configDataSet, "CachePath"),	targetName, expandedLogPath);
					break;
				}
			}

			StringBuilder sb1 = new StringBuilder();
			sb1.AppendFormat("Installing download \"{1}\" to computer {2} with command line{0}  {3} {4}{0}"
				, Environment.NewLine, _package.FriendlyName, targetName, _invoker, expandedArgs);
			Report(sb1.ToString());
			Process p = new Process();
			// Output redirection requires UseShellExecute to be false, so _invoker is started
			// directly as an executable.
			p.StartInfo.UseShellExecute = false;
			// Redirect standard output and error; lines are reported as they arrive.
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.FileName = _invoker;
			p.StartInfo.Arguments = expandedArgs;
			p.OutputDataReceived += new DataReceivedEventHandler(deploy_BackWorker_STDOUT_handler);
			p.ErrorDataReceived += new DataReceivedEventHandler(deploy_BackWorker_STDERR_handler);
			// Handlers are attached before Start and reading begins right after it; WaitForExit
			// blocks this worker thread until the process ends.
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			p.WaitForExit();
			rtn = (0 == p.ExitCode);
			sb1 = new StringBuilder();
			if (rtn) {
				sb1.AppendLine(" == Installation reports success." + Environment.NewLine);
			} else {
				// Shows the code in decimal and as eight hex digits, e.g. exit code 1603 prints as
				// 1603 [0x00000643].
				sb1.AppendFormat(" -- Installation reports FAILURE with exit code {1} [0x{1:X8}]{0}", Environment.NewLine, p.ExitCode);
			}
			Report(sb1.ToString());
			p.Close();
			return rtn;
		}
		#endregion ButtonAndBackWorkerEvents


		private void deploy_BackWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Run on a background thread
			while (0 < _targets.Count && ! deploy_BackWorker.CancellationPending) {
				if (DeployPackage(_targets.Pop())) {
					_nSuccessfulInstallations++;
				} else {
					_nFailedInstallations++;
				}
			}
			if (0 < _targets.Count) {
				// We arrive here if cancellation was requested.
				_nCancelledInstallations = _targets.Count;
				//List unattempted installations, too.
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Installation CANCELLED for the following computer{1}:{0}"
						,Environment.NewLine
						,_nCancelledInstallations == 1 ? "" : "s");
				while (0 < _targets.Count) {
					// Remaining names are popped in install order, each prefixed by two spaces,
					// all on one line.
					sb.Append("  " + _targets.Pop());
				}
				Report(sb.ToString());
			}
		}



		private void deploy_BackWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Runs on calling thread
			StringBuilder sb = new StringBuilder();
			// e.Error is set when DoWork threw; with two computers still stacked, the failed count
			// rises by three, one for the current computer and one for each left.
			if (null != e.Error) {
				// DoWork stopped at this exception: the computer being installed and those still
				// stacked are counted as failed.
				sb.AppendFormat("Installation on {1} FAILED: {2}{0}", Environment.NewLine, _currentTargetName, e.Error.Message);
				_nFailedInstallations += 1 + _targets.Count;
				_targets.Clear();
			}
			sb.AppendLine();
			sb.AppendLine(" =========== ");
			if (0 < _nSuccessfulInstallations) {
				// {1,4} right-aligns the count in four characters, e.g. 3 gives "   3
				// installations succeeded.".
				sb.AppendFormat("{1,4} installation{2} succeeded.{0}"
					, Environment.NewLine
					, _nSuccessfulInstallations
					, _nSuccessfulInstallations == 1 ? "" : "s");
			}
			if (0 < _nFailedInstallations) {
				sb.AppendFormat("{1,4} installation{2} FAILED.{0}"
					, Environment.NewLine
					, _nFailedInstallations
					, _nFailedInstallations == 1 ? "" : "s");
			}
			if (0 < _nCancelledInstallations) {
				sb.AppendFormat("{1,4} installation{2} CANCELLED.{0}"
					, Environment.NewLine
					, _nCancelledInstallations
					, _nCancelledInstallations == 1 ? " was" : "s were");
			}
			sb.AppendLine();
			Report(sb.ToString());

			// Written directly because this handler runs on the UI thread; unlike Report, this
			// line does not go to the log.
			deployDetails.AppendText("Click [OK] to return to main screen." + Environment.NewLine);
			OK_button.Enabled = true;
			Cancel_button.Enabled = false;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Deploy));
			this.OK_button = new System.Windows.Forms.Button();
			this.Cancel_button = new System.Windows.Forms.Button();
			this.deployDetails = new System.Windows.Forms.TextBox();
			this.deploy_BackWorker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// OK_button
			// 
			this.OK_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OK_button.Location = new System.Drawing.Point(449, 329);
			this.OK_button.Name = "OK_button";
			this.OK_button.Size = new System.Drawing.Size(75, 23);
			this.OK_button.TabIndex = 0;
			this.OK_button.Text = "OK";
			this.OK_button.UseVisualStyleBackColor = true;
			this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
			// 
			// Cancel_button
			// 
			this.Cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_button.Location = new System.Drawing.Point(530, 329);
			this.Cancel_button.Name = "Cancel_button";
			this.Cancel_button.Size = new System.Drawing.Size(75, 23);
			this.Cancel_button.TabIndex = 1;
			this.Cancel_button.Text = "Cancel";
			this.Cancel_button.UseVisualStyleBackColor = true;
			this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
			// 
			// deployDetails
			// 
			this.deployDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.deployDetails.Location = new System.Drawing.Point(12, 12);
			this.deployDetails.Multiline = true;
			this.deployDetails.Name = "deployDetails";
			this.deployDetails.ReadOnly = true;
			this.deployDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.deployDetails.Size = new System.Drawing.Size(593, 311);
			this.deployDetails.TabIndex = 2;
			// 
			// deploy_BackWorker
			// 
			this.deploy_BackWorker.WorkerSupportsCancellation = true;
			this.deploy_BackWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.deploy_BackWorker_DoWork);
			this.deploy_BackWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.deploy_BackWorker_RunWorkerCompleted);
			// 
			// Deploy
			// 
			this.AcceptButton = this.OK_button;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel_button;
			this.ClientSize = new System.Drawing.Size(617, 364);
			this.Controls.Add(this.deployDetails);
			this.Controls.Add(this.Cancel_button);
			this.Controls.Add(this.OK_button);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Deploy";
			this.Text = "Install Download on Computers";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
