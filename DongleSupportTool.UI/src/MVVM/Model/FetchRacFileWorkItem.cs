/*
 * Produces a CodeMeter license update request file for the attached dongle. DoWork reads the
 * dongle id, writes the file into the temp folder as <id>_.WibuCmRAC and keeps it in _tempRACFile.
 * HandleWorkCompleted maps the returned bool to Succeeded or Failed. Finish is allowed only after
 * success: it asks for a destination and writes a fresh request file there through the same
 * SaveRACFile call. ResetCore deletes the temp file and clears the field.
 */
using System;
using System.IO;
using DongleSupportTool.UI.Services;
using DongleSupportToolLib;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class FetchRacFileWorkItem : SupportWorkItem
	{
		private IFileDialogService _fileDialogService;
		/// <summary>
		/// Set only after a successful save. Finish throws while it is null, and ResetCore skips
		/// the delete in that case.
		/// </summary>
		private FileInfo _tempRACFile;

		public FetchRacFileWorkItem(ITextService textService, IFileDialogService fileDialogService) : base(textService)
		{
			_fileDialogService = fileDialogService;
			FailedMessage = _textService.GetText(7);
		}

		public override string WorkTitle
		{
			get { return "Retreive RAC file (Dongle license update request file)"; }
		}

		protected override void ResetCore()
		{
			if (_tempRACFile != null)
			{
				if (File.Exists(_tempRACFile.FullName))
				{
					File.Delete(_tempRACFile.FullName);
				}
			}
			_tempRACFile = null;
			
		}

		protected override object DoWork()
		{
			string dongleId;
			if (!DongleIntegrator.GetDongleId(out dongleId))
			{
				Message = "Failed to get dongle id from dongle";
				return false;
			}

			// Example: dongle id 3-1234567 gives %TEMP%\3-1234567_.WibuCmRAC.
			string fileName = dongleId + "_.WibuCmRAC";
			string fullFilePath = Path.Combine(Path.GetTempPath(), fileName);

			if (SaveRACFile(fullFilePath))
			{
				_tempRACFile = new FileInfo(fullFilePath);
				Message = String.Format("RAC file retreived: {0}", fullFilePath);
				return true;
			}
			else
			{
				Message = "Failed to save RAC file";
				return false;
			}
		}

		public override bool HasFinishCapabilities
		{
			get { return true; }
		}

		public override string FinishTitle
		{
			get { return "Save to file"; }
		}

		public override void Finish()
		{
			if (Status != WorkItemStatus.Succeeded)
				throw new InvalidOperationException("Cannot finish work item while status is not Succeeded");

			if (_tempRACFile == null)
			{
				throw new InvalidOperationException("_tempRACFile is empty");
			}

			if (!File.Exists(_tempRACFile.FullName))
			{
				throw new FileNotFoundException(_tempRACFile.FullName);
			}

			string destinationFile="";
			// The dialog proposes the temp file's name. If the user cancels, nothing is written.
			if (_fileDialogService.TryGetFile("Pick destination", _tempRACFile.Name, ".WibuCmRac", "Rac file (.WibuCmRac)|*.WibuCmRac", out destinationFile))
			{
				SaveRACFile(destinationFile);
			}

		}

		protected override void HandleWorkCompleted(object o)
		{
			bool status = (bool) o;
			Status = status ? WorkItemStatus.Succeeded : WorkItemStatus.Failed;
		}

		/// <summary>
		/// Opens the local license container for the fixed firm code with station share access,
		/// then asks CodeMeter to write a remote context for that firm code to racFile. It returns
		/// false after logging when the container cannot be opened or the context cannot be
		/// written. On success it releases the handle before returning true.
		/// </summary>
		private bool SaveRACFile(string racFile)
		{
			// Create API instance and local variables
			CodeMeter.Api api = new CodeMeter.Api();
			CodeMeter.CmAccess2 cmAccess = new CodeMeter.CmAccess2();

			// Request access to the local license container with a fixed license identified by Firm Code and fixed Product Code
			// Request station share access
			cmAccess.Ctrl |= CodeMeter.CmAccess.Option.StationShare;

			// Set Firm code of your license
			cmAccess.FirmCode = 102329;

			// Set Product code of your license. 0 = default
			cmAccess.ProductCode = 0;

			// Open the license. Don't care about block code.
			CodeMeter.HCMSysEntry hCMSysEntry = api.CmAccess2(CodeMeter.CmAccessOption.DefaultAccess, cmAccess);

			if (hCMSysEntry != null)
			{
				uint[] ctx_array = new uint[1];
				ctx_array[0] = 102329;	// write the wanted Firmcode(s) here

				// Call function CmGetRemoteContext
				bool succes = api.CmGetRemoteContext(hCMSysEntry, racFile, CodeMeter.CmGetContextFileOption.DefaultContext, ctx_array);

				if (!succes)
				{
					this.Log4NetLogger.LogError(String.Format("Failed to save RAC file: {0}", api.CmGetLastErrorText()));
					return false;
				}
				else
				{
					api.CmRelease(hCMSysEntry);
					return true;
				}
			}
			else
			{
				this.Log4NetLogger.LogError("Failed to retreive dongle handle");
				return false;
			}
		}
	}
}
