/*
 * Shows a message in a standard WPF message box with the given title.
 */
using System.Windows;

namespace DongleSupportTool.UI.Services.Impl
{
    public class MessageBoxMessageService : IMessageService
    {
        public void DisplayMessage(string title, string message)
        {
            MessageBox.Show(message, title);
        }
    }
}
