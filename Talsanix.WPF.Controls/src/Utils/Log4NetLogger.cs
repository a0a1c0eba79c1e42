using System;
using log4net;

namespace Talsanix.WPF.Controls.Utils
{
    /// <summary>
    /// Writes to the log4net logger of the given type; log4net's configuration decides where.
    /// </summary>
    public class Log4NetLogger
    {
        private readonly ILog _log;

        public Log4NetLogger(Type type)
        {
            _log = LogManager.GetLogger(type);
        }

        public void LogInfo(string message)
        {
            _log.Info(message);
        }

        public void LogError(string message)
        {
            _log.Error(message);
        }

        public void LogError(string message, Exception exception)
        {
            _log.Error(message, exception);
        }
    }
}
