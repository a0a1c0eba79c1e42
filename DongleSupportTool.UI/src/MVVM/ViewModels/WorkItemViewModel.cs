/*
 * Wraps one SupportWorkItem as a row of the window and derives whether each of its three commands
 * is enabled from the item's Status, so running, finishing and showing the failure reason follow
 * the item's state.
 */
using System.Windows.Input;
using Talsanix.WPF.Controls.MVVM;
using Talsanix.WPF.Controls.MVVM.Commands;
using DongleSupportTool.UI.MVVM.Model;
using DongleSupportTool.UI.Services;

namespace DongleSupportTool.UI.MVVM.ViewModels
{
	/// <summary>
	/// One row of the main window: a work item with the commands that run it, finish it and show
	/// why it failed.
	/// </summary>
	public class WorkItemViewModel : ViewModelBase
	{
		private IMessageService _messageService;

		public WorkItemViewModel(SupportWorkItem workItem, IMessageService messageService)
		{
			WorkItem = workItem;
			_messageService = messageService;
			// Disabled while busy so a running item is not started twice; DelegateCommand asks
			// this again whenever the CommandManager suggests a requery.
			ExecuteCommand = new DelegateCommand(WorkItem.Execute, () => WorkItem.Status != WorkItemStatus.IsBusy);
			FinishCommand = new DelegateCommand(WorkItem.Finish,
				() => WorkItem.HasFinishCapabilities && WorkItem.Status == WorkItemStatus.Succeeded);
			// Both Failed and UnexpectedError enable it; on UnexpectedError the base only sets
			// Message, so the dialog shows the FailedMessage set in the item's constructor.
			ShowFailedMessageCommand = new DelegateCommand(ShowFailedMessage,
				() => WorkItem.Status == WorkItemStatus.Failed || WorkItem.Status == WorkItemStatus.UnexpectedError);
		}

		public SupportWorkItem WorkItem { get; private set; }

		public ICommand ExecuteCommand { get; private set; }

		public ICommand FinishCommand { get; private set; }

		public ICommand ShowFailedMessageCommand { get; private set; }

		private void ShowFailedMessage()
		{
			_messageService.DisplayMessage(WorkItem.WorkTitle, WorkItem.FailedMessage);
		}
	}
}
