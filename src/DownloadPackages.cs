using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

namespace DormeZa
{
	public partial class DownloadPackages : Form
	{
		// we need this in order to detect download failures...
		// (wget's exit code is NOT reliable!)
		const int MINIMUM_DOWNLOAD_SIZE = 256000;
		const string URL_UNAVAILABLE = "Web site or download not found or unavailable -- did you spell it correctly?\r\n";
		
		private readonly string _CachePath;

		private readonly IContainer components;
		private readonly string _PackageWebsite;
		private readonly StringCollection _PackageNames;
		private bool _downloadHasAlreadyBeenDone;

		private BackgroundWorker download_BkgWorker;
		private Color oldOK_bgcolor;
		private uint nSuccessfulDownloads;
		private uint nFailedDownloads;

		private delegate void dlgReport(string txt);

		// caller gives us what's needed to do our job, we become the modal dialog
		// setting it in motion upon user clicking OK, reporting on what's happening
		// and returning DialogResult.OK so if there was a list of packages that
		// were required but not found, they can be treated now, just as though the
		// user manually downloaded them into Cache before running AddPackages
		//
		public DownloadPackages(/* in */ string PackageWebsite,
								/* in */ string CachePath,
								/* in */ StringCollection PackageNames)
		{
			// With no packages, the constructor returns before InitializeComponent, so no controls
			// or regex exist.
			if (PackageNames.Count <= 0)
				return;

			wgetProgress = new Regex(@"^(?<chunksize>.*) [.].*?(?<percentage>\d+)% .*$");

			_downloadHasAlreadyBeenDone = false;

			_PackageWebsite = PackageWebsite;
			_CachePath      = CachePath;
			_PackageNames   = PackageNames;

			InitializeComponent();

			_wgetDetails.AppendText("Ready to download \r\n");

			foreach (string pkg in _PackageNames)
				_wgetDetails.AppendText(string.Format("      {0}\r\n", pkg));

			_wgetDetails.AppendText(string.Format("from {0} to {1}\r\n\r\nClick [OK] to begin download.\r\n", _PackageWebsite, _CachePath));
		}

		private void ReportNoLog(string txt)
		{
			if (_wgetDetails.InvokeRequired)
			{
				// Output handlers and DoWork call this from worker threads, so the text box is
				// reached through Invoke.
				_wgetDetails.Invoke(new dlgReport(ReportNoLog), new object[] { txt });
				return;
			}

			_wgetDetails.AppendText(txt);		// txt is always one line (possibly empty)
			_wgetDetails.ScrollToCaret();
		}

		private void Report(string txt)
		{
			ReportNoLog(txt + Environment.NewLine);
			SIM.LogEntry(txt);
		}

		//--------------------------------------------------------//

		private readonly Regex		wgetProgress;
		private int					percent_downloaded;

		private void _STDOUT_Handler(object sender, DataReceivedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Data))
				return;

			var matched = wgetProgress.Match(e.Data);

			if (!matched.Success)
			{
				Report(e.Data);
				return;
			}

			// { chunk } { % }%
			int percent = Convert.ToInt32(matched.Groups["percentage"].ToString());

			// 100% ends the line of dots and step marks.
			if (percent == 100)
			{
				ReportNoLog("100%" + Environment.NewLine);
				return;
			}

			if (percent >= (percent_downloaded + 10))
			{
				// Example: at 20%, a line with 37% reports "30%"; a following 42% only prints a
				// dot.
				percent_downloaded = (percent/10) * 10;		// only report in 10% steps
				ReportNoLog(percent_downloaded + "%");
				return;
			}

			ReportNoLog(".");		// show progress immediately
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			if (_downloadHasAlreadyBeenDone)
			{
				DialogResult = DialogResult.OK;

				Close();
			}
			else
			{
				// Cancel is disabled so the dialog cannot close while the worker runs.
				Cursor.Current       = Cursors.WaitCursor;
				_cancelButton.Enabled = false;
				oldOK_bgcolor        = _okButton.BackColor;
				_okButton.BackColor  = Color.LightPink;
				_okButton.Text       = @"Downloading...";
				_okButton.Enabled    = false;

				// From here, the next OK click closes the dialog with DialogResult.OK.
				_downloadHasAlreadyBeenDone = true;

				download_BkgWorker.RunWorkerAsync();
			}
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;

			Close();
		}

		private bool download_NamedPackage(string pkgName)
		{
			Report(string.Format("downloading {0}", pkgName));

			// Quotes are stripped so a value cannot close its quoted argument early.
			var wgetArgs = string.Format("\"{0}/{1}\" -P \"{2}\\Cache\"",
				(_PackageWebsite ?? "").Replace("\"", ""),
				(pkgName ?? "").Replace("\"", ""),
				(_CachePath ?? "").Replace("\"", ""));
			Report(string.Format("{0} ====== wget {1}{0}", Environment.NewLine, wgetArgs));

			// Reset for each package so the 10% steps start again.
			percent_downloaded = 0;

		    var pr = new Process
		    {
		        StartInfo =
		        {
		            UseShellExecute = false,
		            RedirectStandardOutput = true,
		            RedirectStandardError = true,
		            CreateNoWindow = true,
		            FileName = "wget.exe",
		            Arguments = wgetArgs
		        }
		    };

		    pr.OutputDataReceived += _STDOUT_Handler;
			// wget writes its progress to stderr, so both streams share one handler.
			pr.ErrorDataReceived  += _STDOUT_Handler;

			pr.Start();

			pr.BeginOutputReadLine();
			pr.BeginErrorReadLine();

			// The no-timeout overload also waits for the redirected output handlers to drain
			// before ExitCode is read.
			pr.WaitForExit();

			int exitValue = pr.ExitCode;
			pr.Close();

			var workingFile    = string.Format("{0}\\Cache\\{1}", _CachePath, pkgName);
			// When Cache already holds the package, wget saves the new copy with a ".1" suffix;
			// without one, the download went straight to workingFile.
			var downloadedFile = workingFile + ".1";

			//---

			if (0 == exitValue)
			{
				if (File.Exists(downloadedFile))
				{
					var fi = new FileInfo(downloadedFile);

					// A short file counts as a failed download; the new copy is dropped and any
					// older copy stays.
					if (fi.Length < MINIMUM_DOWNLOAD_SIZE)
					{
						Report(URL_UNAVAILABLE);

						File.Delete(downloadedFile);

						// A nonzero value makes the summary and the return value count this
						// package as failed.
						exitValue = -1;

						Report(string.Format("download failed or corrupt, existing {0} preserved", workingFile));
					}
					else
					{
						Report(string.Format("download succeeded, existing {0} replaced with fresh copy", workingFile));

						// File.Move throws if the target exists, so the old copy is deleted first.
						File.Delete(workingFile);
						File.Move(downloadedFile, workingFile);
					}
				}
				else
				{
					var fi = new FileInfo(workingFile);

					if (fi.Length < MINIMUM_DOWNLOAD_SIZE)
					{
						Report(URL_UNAVAILABLE);

						File.Delete(workingFile);

						Report(string.Format("{0}, download failed or corrupt", workingFile));

						exitValue = -1;
					}
				}
			}

			//---

			Report(string.Format(" ====== Download {0}\r\n", 0 == exitValue ? "successful." : "FAILED!"));

			return (0 == exitValue);
		}

		private void download_BkgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			Report("Downloading");

			nSuccessfulDownloads = 0;
			nFailedDownloads     = 0;

			foreach (var pkg in _PackageNames)
			{
				if (download_NamedPackage(pkg))
					nSuccessfulDownloads++;
				else
					nFailedDownloads++;
			}
		}

		//
		// Now updated after the background worker has exited
		//
		private void download_BkgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// This runs on the UI thread, so controls are used directly.
			_wgetDetails.AppendText(Environment.NewLine);

			// DoWork stopped at this exception: the package being downloaded and those after it
			// are counted as failed.
			if (null != e.Error)
			{
				Report(e.Error.Message);
				nFailedDownloads = (uint)_PackageNames.Count - nSuccessfulDownloads;
			}

			if (0 < nSuccessfulDownloads)
				Report(string.Format("{0} file{1} downloaded successfully.\r\n", nSuccessfulDownloads, (1 == nSuccessfulDownloads) ? "" : "s"));

			if (0 < nFailedDownloads)
				Report(string.Format("{0} file{1} FAILED TO DOWNLOAD!\r\n", nFailedDownloads, (1 == nFailedDownloads) ? "" : "s"));

			//---

			_okButton.Text   = "OK";
			_okButton.BackColor = oldOK_bgcolor;
			_okButton.UseVisualStyleBackColor = true;
			_okButton.Enabled = true;
			_downloadHasAlreadyBeenDone = true;

			Cursor.Current = Cursors.Default;

			_wgetDetails.AppendText("\r\nClick [OK] to continue.");
		}
	}
}
