/*
 * Tries to open a TCP connection to a host and port and reports the outcome as a work item Status
 * and Message. DoWork makes a blocking connect attempt and returns a boolean, true meaning
 * blocked. HandleWorkCompleted expects that same boolean as its argument and turns it into
 * Succeeded or Failed with a message naming the port.
 */
using System.Net.Sockets;

namespace DongleSupportTool.UI.MVVM.Model
{
	public class CheckTcpPortStatusWorkItem : SupportWorkItem
	{
		#region Constructors

		public CheckTcpPortStatusWorkItem(int tcpPort,  string host, Services.ITextService textService)
			: base(textService)
		{
			_tcpPort = tcpPort;
		    _host = host;
			// FailedMessage is filled once here from text id 6; the blocked path sets Message, not
			// FailedMessage.
			FailedMessage = _textService.GetText(6);
		}

		/// <summary>
		/// Uses "localhost" as the host, so only the local machine is checked.
		/// </summary>
		public CheckTcpPortStatusWorkItem(int tcpPort,  Services.ITextService textService)
			: this(tcpPort, "localhost", textService)
		{
		}

		#endregion

		#region Overloaded MVVM.Model.WorkItem Properties

        public override string WorkTitle { get { return string.Format("Check TCP Port {0}", _tcpPort); } }

		#endregion

		#region Overloaded MVVM.Model.WorkItem Methods

		protected override object DoWork()
		{
		    return IsPortBlocked();
		}

		protected override void HandleWorkCompleted(object o)
		{
		    // The argument must be the boolean DoWork returned; any other type makes this cast
		    // throw InvalidCastException.
		    var isPortBlocked = (bool) o;
		    if (isPortBlocked)
		    {
                HandlePortIsBlocked();		        
		    }
		    else
		    {
                HandlePortIsOpen();
		    }
		}

        public override bool HasFinishCapabilities
        {
            get { return false; }
        }

		#endregion

        private void HandlePortIsOpen()
        {
            Message = string.Format("Port {0} is available for communication", _tcpPort);
            Status = WorkItemStatus.Succeeded;
        }

        private void HandlePortIsBlocked()
        {
            Status = WorkItemStatus.Failed;
            Message = string.Format("Port {0} is blocked", _tcpPort);
        }

        readonly int _tcpPort;
        string _host;

        private bool IsPortBlocked()
        {
            // The socket is IPv4, so only IPv4 connections are attempted.
            var socket = new Socket(AddressFamily.InterNetwork,
                              SocketType.Stream,
                              ProtocolType.Tcp);
            socket.Blocking = true;
            try
            {
                // A refused or unreachable connection throws here; it is logged and reported as
                // blocked.
                socket.Connect(_host, _tcpPort);
            }
            catch (SocketException e)
            {
                Log4NetLogger.LogError(string.Format("Failed to connect to tcp port: {0}", _tcpPort), e);
                // Closing here, before returning, keeps the failed socket from staying open.
                socket.Close();
                return true;
            }

            // Reaching here means Connect returned without throwing; the Connected flag still
            // decides the result.
            bool isBlocked = !socket.Connected;
            socket.Close();
            return isBlocked;
        }
	}
}
