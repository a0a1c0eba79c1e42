/*
 * Reports whether Windows Firewall is on for the current profile and, if it is, whether TCP ports
 * 22350 and 443 are allowed. DoWork queries the firewall manager over COM and returns a
 * WindowsFirewallTest. HandleWorkCompleted turns that into one Message line and always marks the
 * item Succeeded.
 */
using NetFwTypeLib;
using DongleSupportTool.UI.Services;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class CheckWindowsFirewallStatus : SupportWorkItem
	{
		private struct WindowsFirewallTest
		{
			public bool FirewallEnabled { get; set; }
			/// <summary>
			/// Null when the firewall is off, because the ports are only tested while it is on.
			/// </summary>
			public TcpPortTestResult? Port22350 { get; set; }
			public TcpPortTestResult? Port443 { get; set; }
		}

		private struct TcpPortTestResult
		{
			public int Port { get; set; }
			public bool Restricted { get; set; }
			public bool Allowed { get; set; }

			public override string ToString()
			{
                return string.Format("Port: {0}, Allowed={1}, Restricted={2}", Port, Allowed, Restricted);
			}
		}


		private INetFwMgr _manager;
		
		public CheckWindowsFirewallStatus(ITextService textService) : base(textService)
		{
			FailedMessage = _textService.GetText(12);

			// Passing false makes an unregistered ProgID give null instead of throwing, so any
			// failure shows up in CreateInstance.
			var managerType = System.Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
			_manager = (INetFwMgr)System.Activator.CreateInstance(managerType);
		}

		public override string WorkTitle
		{
			get { return "Windows Firewall"; }
		}

		public override bool HasFinishCapabilities
		{
			get { return false; }
		}

		protected override object DoWork()
		{
			WindowsFirewallTest firewallState = new WindowsFirewallTest();
			
			firewallState.FirewallEnabled = _manager.LocalPolicy.CurrentProfile.FirewallEnabled;

            // if firewall enabled, check communication ports
			if (firewallState.FirewallEnabled)
			{
				firewallState.Port22350 = TestTcpPort(22350);
				firewallState.Port443 = TestTcpPort(443);
			}
			return firewallState;
		}

		protected override void HandleWorkCompleted(object o)
		{
			var result = (WindowsFirewallTest) o;
			// Example: with the firewall on, Message reads "ON, Port: 443, Allowed=True,
			// Restricted=False, Port: 22350, ...". With it off, Message is just "OFF".
			Message = result.FirewallEnabled ? "ON" : "OFF";
			if (result.Port443.HasValue)
			{
				Message += ", " + result.Port443.Value.ToString();
			}
			if (result.Port22350.HasValue)
			{
				Message += ", " + result.Port22350.Value.ToString();
			}
					
			Status = WorkItemStatus.Succeeded;
		}

		private TcpPortTestResult TestTcpPort(int port)
		{
			var managerType = System.Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
			INetFwMgr manager = (INetFwMgr)System.Activator.CreateInstance(managerType);
			
			object allowed, restricted;

			// Asks about TCP on any IP version, with no application path and no local address. The
			// out values come back as objects and are unboxed to bool.
			manager.IsPortAllowed(null, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY, port, null,
			                      NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, out allowed, out restricted);
			return new TcpPortTestResult()
				{
					Port = port,
					Allowed = (bool) allowed,
					Restricted = (bool) restricted,
				};
		}
	}
}
