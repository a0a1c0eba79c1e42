using System;
using System.ComponentModel;
using Talsanix.WPF.Controls.MVVM;
using Talsanix.WPF.Controls.Utils;
using DongleSupportTool.UI.Services;

namespace DongleSupportTool.UI.MVVM.Model
{
	/// <summary>
	/// A check of the support tool: Execute runs DoWork in the background and hands its result to
	/// HandleWorkCompleted, which sets Status, Message and, on failure, FailedMessage.
	/// </summary>
	public abstract class SupportWorkItem : ViewModelBase
	{
		protected ITextService _textService;
		private WorkItemStatus _status;
		private string _message;
		private string _failedMessage;

		protected SupportWorkItem(ITextService textService)
		{
			_textService = textService;
			Log4NetLogger = new Log4NetLogger(GetType());
		}

		public abstract string WorkTitle { get; }

		public abstract bool HasFinishCapabilities { get; }

		public virtual string FinishTitle
		{
			get { return "Finish"; }
		}

		public WorkItemStatus Status
		{
			get { return _status; }
			protected set
			{
				_status = value;
				OnPropertyChanged("Status");
			}
		}

		public string Message
		{
			get { return _message; }
			protected set
			{
				_message = value;
				OnPropertyChanged("Message");
			}
		}

		public string FailedMessage
		{
			get { return _failedMessage; }
			protected set
			{
				_failedMessage = value;
				OnPropertyChanged("FailedMessage");
			}
		}

		protected Log4NetLogger Log4NetLogger { get; private set; }

		/// <summary>
		/// Resets the item and runs DoWork on a background worker; the completion is handled on the
		/// thread that called Execute.
		/// </summary>
		public void Execute()
		{
			Status = WorkItemStatus.Pending;
			Message = String.Empty;
			ResetCore();

			Status = WorkItemStatus.IsBusy;
			var worker = new BackgroundWorker();
			worker.DoWork += (sender, e) => e.Result = DoWork();
			worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			worker.RunWorkerAsync();
		}

		public virtual void Finish()
		{
			throw new NotSupportedException(String.Format("{0} has no finish step", WorkTitle));
		}

		protected abstract object DoWork();

		protected abstract void HandleWorkCompleted(object o);

		protected virtual void ResetCore()
		{
		}

		private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Log4NetLogger.LogError(String.Format("{0} failed", WorkTitle), e.Error);
				Message = e.Error.Message;
				Status = WorkItemStatus.UnexpectedError;
			}
			else
			{
				HandleWorkCompleted(e.Result);
			}
		}
	}
}
