/*
 * Checks that exactly one CodeMeter dongle is attached and that it is not locked. DoWork fills a
 * CheckDongleResult with the dongle count, an id built from the first box's mask and serial
 * number, and that box's firm access counter when it can be read. HandleWorkCompleted then picks
 * one of four outcomes and sets Status, Message and FailedMessage.
 */
using System;
using DongleSupportTool.UI.Services;
using DongleSupportToolLib;
using DongleSupportToolLib.Types;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class GetDongleInfoWorkItem : SupportWorkItem
	{
		public GetDongleInfoWorkItem(ITextService textService) : base(textService)
		{
		}

		public override bool HasFinishCapabilities
		{
			get { return false; }
		}

		public override string WorkTitle
		{
			get { return "Check Dongle Information"; }
		}

		protected override object DoWork()
		{
			CheckDongleResult result = new CheckDongleResult();
			CodeMeter.CmBoxInfo[] listing;
			ushort fac;
			if (DongleIntegrator.TryGetBoxListing(CodeMeter.CmAccessOption.DefaultAccess, out listing))
			{
				result.DongleCount = listing.Length;
				// Example: box mask 3 and serial number 1234567 give the id "3-1234567".
				result.DongleId = listing[0].BoxMask + "-" + listing[0].SerialNumber;
				if (DongleIntegrator.TryGetDongleFAC(listing[0], out fac))
					result.FAC = fac;
			}
			else
			{
				result.DongleCount = 0;
			}

			return result;
		}

		protected override void HandleWorkCompleted(object result)
		{
			CheckDongleResult checkDongleResult = (CheckDongleResult) result;
			// A failed box listing is reported here as zero dongles.
			if (checkDongleResult.DongleCount == 0)
			{
				HandleNoDongleConnected();
			}
			else if (checkDongleResult.DongleCount > 1)
			{
				HandleMultipleDonglesConnected();
			}
			else
			{
				HandleOneDongleConnected(checkDongleResult);
			}

		}

		private void HandleOneDongleConnected(CheckDongleResult checkDongleResult)
		{
			// dongle is found and only one
			if (checkDongleResult.FAC.HasValue && checkDongleResult.FAC.Value == 0)
			{
				// dongle is locked
				HandleDongleIsLocked(checkDongleResult.DongleId);
			}
			else
			{
				// ok, dongle is found
				Status = WorkItemStatus.Succeeded;
				Message = String.Format("Dongle ID: {0}", checkDongleResult.DongleId);
			}
		}

		private void HandleDongleIsLocked(string dongleId)
		{
			Status = WorkItemStatus.Failed;
			Message = String.Format("Dongle with id {0} is LOCKED. Firm Access Counter = 0", dongleId);
			FailedMessage = _textService.GetText(8);
		}

		private void HandleMultipleDonglesConnected()
		{
			Status = WorkItemStatus.Failed;
			Message = "More than one security dongle is connected";
			FailedMessage = _textService.GetText(9);
		}

		private void HandleNoDongleConnected()
		{
			Message = "No dongle detected";
			Status = WorkItemStatus.Failed;
			FailedMessage = _textService.GetText(10);
		}
	}
}
