/*
 * Runs InternetConnection.HasInternetConnection on the base class's background worker and turns
 * the boolean it returns into Message and a Succeeded or Failed status.
 */
using DongleSupportTool.UI.Services;
using DongleSupportToolLib;

namespace DongleSupportTool.UI.MVVM.Model
{
	/// <summary>
	/// Passes when a web page can be downloaded.
	/// </summary>
	public class BrowseToInternetWorkItem : SupportWorkItem
	{
		public BrowseToInternetWorkItem(ITextService textService) : base(textService)
		{
			FailedMessage = _textService.GetText(5);
		}

		public override string WorkTitle
		{
			get { return "Check Internet"; }
		}

		/// <summary>
		/// False keeps the row's FinishCommand disabled, so the base Finish, which throws, is not
		/// reached from the window.
		/// </summary>
		public override bool HasFinishCapabilities
		{
			get { return false; }
		}

		protected override object DoWork()
		{
			return InternetConnection.HasInternetConnection();
		}

		protected override void HandleWorkCompleted(object o)
		{
			// Runs on the thread that called Execute; the cast relies on DoWork returning a bool.
			bool status = (bool) o;
			Message = status ? "The internet can be reached" : "The internet cannot be reached";
			Status = status ? WorkItemStatus.Succeeded : WorkItemStatus.Failed;
		}
	}
}
