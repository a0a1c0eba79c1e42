/*
 * Declares one operation that shows a message under a title, so callers depend only on this
 * interface.
 */
namespace DongleSupportTool.UI.Services
{
	public interface IMessageService
	{
		void DisplayMessage(string title, string message);
	}
}
