// Stand-in for the Windows service manager, which these machines lack (Mono's own ServiceController
// throws NotImplementedException). The services are read at each call from WINDOWS_SERVICES:
// entries "Display Name=Status" separated by ";", for example "CodeMeter Runtime Server=Running".
using System;
using System.Linq;

namespace System.ServiceProcess
{
    /// <summary>
    /// The state of a Windows service.
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// A Windows service, read from WINDOWS_SERVICES.
    /// </summary>
    public class ServiceController
    {
        public string DisplayName { get; private set; }
        public ServiceControllerStatus Status { get; private set; }

        public static ServiceController[] GetServices()
        {
            return (Environment.GetEnvironmentVariable("WINDOWS_SERVICES") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Split('='))
                .Select(p => new ServiceController
                {
                    DisplayName = p[0],
                    Status = (ServiceControllerStatus) Enum.Parse(typeof(ServiceControllerStatus), p[1])
                })
                .ToArray();
        }
    }
}
