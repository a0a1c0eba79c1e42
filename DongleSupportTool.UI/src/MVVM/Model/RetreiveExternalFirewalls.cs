/*
 * Lists the firewall products registered with Windows Security Center, using WMI.
 * GetExternalFirewalls picks the WMI namespace from the OS major version, queries FirewallProduct
 * and builds one ExternalFirewall per instance. HandleWorkCompleted joins the entries into Message
 * with semicolons, or writes "None" for an empty list, and marks the item Succeeded in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using DongleSupportTool.UI.Services;
using DongleSupportToolLib.Types;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class RetreiveExternalFirewalls : SupportWorkItem
	{
		private struct ExternalFirewall
		{
			/// <summary>
			/// Null when the enabled state could not be read; it prints as N/A.
			/// </summary>
			public bool? Enabled { get; set; }
			public string Name { get; set; }

			public override string ToString()
			{
				return String.Format("{0}: Enabled={1}", Name, Enabled.HasValue ? Enabled.Value.ToString():"N/A");
			}
		}

		public RetreiveExternalFirewalls(ITextService textService) : base(textService)
		{
			FailedMessage = textService.GetText(11);
		}

		public override string WorkTitle
		{
			get { return "List External Firewalls"; }
		}

	    protected override object DoWork()
		{
			return GetExternalFirewalls();
		}

		protected override void HandleWorkCompleted(object o)
		{
		    var firewalls = (IList<ExternalFirewall>) o;
			if (firewalls == null || firewalls.Count == 0)
			{
				Status = WorkItemStatus.Succeeded;
				Message = "None";
			}
			else
			{
				Status = WorkItemStatus.Succeeded;
				Message = string.Join(";", firewalls.Select(e => e.ToString()).ToArray());
			}
		}

		public override bool HasFinishCapabilities
		{
			get { return false; }
		}

		private IList<ExternalFirewall> GetExternalFirewalls()
		{
		    var windowsVer = Environment.OSVersion.Version.Major;
		    // Major version 6 and above use SecurityCenter2, and earlier versions use
		    // SecurityCenter. The namespace also decides how Enabled is read below.
		    var wmiNamespace = windowsVer > 5 ? "SecurityCenter2" : "SecurityCenter";

			ManagementScope scope = new ManagementScope(String.Format("\\\\{0}\\root\\{1}", "localhost", wmiNamespace), null);
			scope.Connect();
			ObjectQuery query = new ObjectQuery("SELECT * FROM FirewallProduct");
			// The searcher, its results and each instance hold WMI resources until disposed.
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
			using (ManagementObjectCollection instances = searcher.Get())
			{
				List<ExternalFirewall> firewalls = new List<ExternalFirewall>();
				foreach (ManagementObject instance in instances)
				{
					using (instance)
					{
						ExternalFirewall fw = new ExternalFirewall();
						var displayName= instance.GetPropertyValue("displayName");
						// If the displayName read fails, the enabled read is skipped too, but the
						// entry is still added and prints as ": Enabled=N/A".
						try
						{
							fw.Name = (string)instance["displayName"];
							// Example: productState 0x1000 shifted right by 12 and masked gives 1,
							// so enabled. 0x0000 gives 0, so disabled. A null productState
							// converts to 0, so it also reads as disabled.
							try
							{
								// SecurityCenter2 has no enabled property; bits 12 to 15 of its
								// productState are 1 while the product is on.
								fw.Enabled = windowsVer > 5
									? ((Convert.ToUInt32(instance["productState"]) >> 12) & 0xF) == 1
									: (bool) instance["enabled"];
							}
							catch (ManagementException ex)
							{
								Log4NetLogger.LogError(String.Format("Failed to get enabled for FirewallProduct. {0}", ex.Message));
							}
						}
						catch (ManagementException ex)
						{
							Log4NetLogger.LogError(String.Format("Failed to get displayName for FirewallProduct. {0}", ex.Message));
						}

						firewalls.Add(fw);
					}
				}
				return firewalls;
			}
		}
	}
}
