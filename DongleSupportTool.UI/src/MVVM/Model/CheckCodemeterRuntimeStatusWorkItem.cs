/*
 * Checks the Windows service whose display name is CodeMeter Runtime Server and reports its state
 * as a work item. DoWork returns a bool and sets Message and FailedMessage along the way.
 * HandleWorkCompleted turns that bool into Succeeded or Failed. Only a Running service passes. A
 * missing service, a pending stop and every other state each set their own failure text.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using DongleSupportTool.UI.Services;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class CheckCodemeterRuntimeStatusWorkItem : SupportWorkItem
	{
		private const string CODEMETER_SERVICE = "CodeMeter Runtime Server";

		public override string WorkTitle
		{
			get { return "Check CodeMeter Status"; }
		}

		public override bool HasFinishCapabilities
		{
			get { return false; }
		}

		public CheckCodemeterRuntimeStatusWorkItem(ITextService textService) : base(textService)
		{
		}

		protected override object DoWork()
		{
			var services = ServiceController.GetServices();
			// The match is exact and case-sensitive on the display name, not on the service name,
			// and the first match wins.
			var codeMeterService =
				services.FirstOrDefault(s => s.DisplayName == CODEMETER_SERVICE);

			if (codeMeterService == null)
			{
				HandleCodeMeterCannotBeFound();
				return false;
			}

			// Example: "CodeMeter Runtime Server Status: Stopped". This is set before the status
			// checks, so it also shows when the check fails.
			Message = String.Format("{0} Status: {1}", CODEMETER_SERVICE,
				Enum.GetName(typeof (ServiceControllerStatus), codeMeterService.Status));

			if (codeMeterService.Status == ServiceControllerStatus.StopPending)
			{
				HandleCodeMeterServiceStopping();
				return false;
			}
			else if (codeMeterService.Status != ServiceControllerStatus.Running)
			{
				HandleCodeMeterServiceNotRunning();
				return false;
			}

			return true;
		}

		protected override void HandleWorkCompleted(object o)
		{
			bool status = (bool) o;
			Status = status ? WorkItemStatus.Succeeded : WorkItemStatus.Failed;
		}

		private void HandleCodeMeterCannotBeFound()
		{
			Message = String.Format("{0} cannot be found", CODEMETER_SERVICE);
			FailedMessage = _textService.GetText(2);
		}

		private void HandleCodeMeterServiceStopping()
		{
			FailedMessage = _textService.GetText(4);
		}

		private void HandleCodeMeterServiceNotRunning()
		{
			FailedMessage = _textService.GetText(3);
		}
	}
}
