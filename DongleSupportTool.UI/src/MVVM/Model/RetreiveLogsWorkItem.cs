/*
 * Gathers diagnostic log files into one zip in the temp folder and lets the user save a copy.
 * DoWork names the archive with a fresh GUID, records it in _logsTempFile, adds files from the
 * common and per-user application data folders, then compresses. HandleWorkCompleted marks the
 * item Succeeded when DoWork returns true. Finish copies the archive to a path picked in a save
 * dialog, and ResetCore deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DongleSupportTool.UI.Services;
using DongleSupportToolLib;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class RetreiveLogsWorkItem : SupportWorkItem
	{
		private FileInfo _logsTempFile;
		private IFileDialogService _fileDialogService;

		public RetreiveLogsWorkItem(ITextService textService, IFileDialogService fileDialogService) : base(textService)
		{
			_fileDialogService = fileDialogService;
		}

		public override string WorkTitle
		{
			get { return "Retreive log files"; }
		}

		public override string FinishTitle
		{
			get { return "Save logs"; }
		}

		public override bool HasFinishCapabilities
		{
			get { return true; }
		}

		protected override object DoWork()
		{
			// A new GUID per run gives each archive its own name, for example
			// supportPackage_<guid>.supp.zip.
			var tempFileName = "supportPackage_" + Guid.NewGuid().ToString() + ".supp.zip";
			var destinationZip = Path.Combine(Path.GetTempPath(), tempFileName);

			Log4NetLogger.LogInfo(String.Format("Path to zip: {0}", destinationZip));

			Zipper zipper = new Zipper(destinationZip);
			// Recorded before zipping, so ResetCore can remove an archive even if zipping stops
			// partway. ResetCore checks that the file exists first, because it may never have been
			// created.
			_logsTempFile = new FileInfo(destinationZip);

			Log4NetLogger.LogInfo("Created zipper");
	        // DO ZIP

		    // get CommonApplicationData environment variable (all users)
		    var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		    // get ApplicationData environment variable (logged on user)
		    var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

		    zipper.AddFilesFilter(commonAppData, "as.log*");
			// UserMessage (dongle)
		    var userMessageDir = Path.Combine(appData, "UserMessage (dongle)");
		    zipper.AddFolder(userMessageDir);

		    // Talsanix
		    string talsanixLogFolder = Path.Combine(appData, "Talsanix");
		    // Each application folder adds its AppLog* files, searched recursively, and the
		    // folder's name is passed to Zipper with them.
		    zipper.AddFiles(GetAppLogFilesFromFolder(talsanixLogFolder), "Talsanix");

			// Delphi
			string delphiLogFolder = Path.Combine(appData, "Delphi");
			zipper.AddFiles(GetAppLogFilesFromFolder(delphiLogFolder), "Delphi");

			// Eclipse
			string eclipseLogFolder = Path.Combine(appData, "Eclipse");
			zipper.AddFiles(GetAppLogFilesFromFolder(eclipseLogFolder), "Eclipse");

			// Opus
			string opusLogFolder = Path.Combine(appData, "Opus");
			zipper.AddFiles(GetAppLogFilesFromFolder(opusLogFolder), "Opus");

			// DrarevexDiagnostic
			string drarevexDiagLogFolder = Path.Combine(appData, "DrarevexDiagnostic");
			zipper.AddFiles(GetAppLogFilesFromFolder(drarevexDiagLogFolder), "DrarevexDiagnostic");

            Console.WriteLine("Compressing logs");
			zipper.Zip();

	        return true;
		}

		protected override void ResetCore()
		{
			if (_logsTempFile != null)
			{
				if (File.Exists(_logsTempFile.FullName))
				{
					File.Delete(_logsTempFile.FullName);
				}
			}
			_logsTempFile = null;
		}

		protected override void HandleWorkCompleted(object o)
		{
			// Message is set only for a true result.
			bool status = (bool) o;
			if (status)
				Message = "Logs collected";
			Status = status ? WorkItemStatus.Succeeded : WorkItemStatus.Failed;
		}

        public override void Finish()
        {
            if (Status != WorkItemStatus.Succeeded)
				throw new InvalidOperationException("Cannot finish this work item while status is not Succeeded");

		    if (_logsTempFile == null)
		    {
				throw new InvalidOperationException("_logsTempFile is empty");
            }

		    if (!File.Exists(_logsTempFile.FullName))
		    {
				throw new FileNotFoundException(_logsTempFile.FullName);
            }

		    string destinationFile="";
			// Cancelling leaves the temp archive in place. If the chosen file already exists, it
			// is overwritten.
			if (_fileDialogService.TryGetFile("Pick destination", _logsTempFile.Name, ".zip", "Zip archive (.zip)|*.zip", out destinationFile))
			{
				File.Copy(_logsTempFile.FullName, destinationFile, true);
			}
        }

		/// <summary>
		/// A missing folder gives an empty list, because Directory.GetFiles would throw
		/// DirectoryNotFoundException for it.
		/// </summary>
		private IEnumerable<string> GetAppLogFilesFromFolder(string dir)
		{
			if (!Directory.Exists(dir))
				return new string[0];
			else
				return Directory.GetFiles(dir,"AppLog*", SearchOption.AllDirectories);
		}
	}
}
