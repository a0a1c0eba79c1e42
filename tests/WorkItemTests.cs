/*
 * Drives each work item once through PumpContext.Execute and checks its Status, Message and
 * FailedMessage. Dongle, service and firewall state are fed in through environment variables.
 * Network checks run against loopback listeners that the test stops between runs. Several tests
 * execute the same item a second time after changing that state, to check that a rerun replaces
 * the earlier outcome. Items that save output are first executed and then given Finish, which
 * writes to the path answered by AnsweringFileDialog.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DongleSupportTool.UI.MVVM.Model;
using DongleSupportTool.UI.Services;
using Ionic.Zip;
using Xunit;

namespace DongleSupportTool.Tests
{
    /// <summary>
    /// Runs each work item through Execute against the stand-ins and loopback servers.
    /// </summary>
    public class WorkItemTests
    {
        /// <summary>
        /// The expected failure texts are looked up by id through this same service, so the
        /// assertions follow whatever text each id maps to.
        /// </summary>
        private readonly ITextService _texts = TestSupport.Texts();

        [Theory]
        [InlineData("3-1234567:5", WorkItemStatus.Succeeded, "Dongle ID: 3-1234567", 0)]
        [InlineData("", WorkItemStatus.Failed, "No dongle detected", 10)]
        [InlineData("3-1234567:5;3-7654321:5", WorkItemStatus.Failed, "More than one security dongle is connected", 9)]
        [InlineData("3-1234567:0", WorkItemStatus.Failed, "Dongle with id 3-1234567 is LOCKED. Firm Access Counter = 0", 8)]
        public void DongleInformation(string boxes, WorkItemStatus status, string message, int textId)
        {
            // The cases show ";" separating dongles and the number after ":" acting as the firm
            // access counter: two entries fail as more than one dongle, and a counter of 0 fails
            // as locked.
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", boxes);

            var item = PumpContext.Execute(new GetDongleInfoWorkItem(_texts));

            Assert.Equal(status, item.Status);
            Assert.Equal(message, item.Message);
            // An id of 0 marks a success case, where FailedMessage is expected to stay null.
            Assert.Equal(textId == 0 ? null : _texts.GetText(textId), item.FailedMessage);
        }

        [Theory]
        [InlineData("Other=Stopped;CodeMeter Runtime Server=Running", WorkItemStatus.Succeeded, 0)]
        [InlineData("Other=Running", WorkItemStatus.Failed, 2)]
        [InlineData("CodeMeter Runtime Server=StopPending", WorkItemStatus.Failed, 4)]
        [InlineData("CodeMeter Runtime Server=Stopped", WorkItemStatus.Failed, 3)]
        public void CodeMeterStatus(string services, WorkItemStatus status, int textId)
        {
            // Only the entry named "CodeMeter Runtime Server" decides the outcome: Running passes,
            // StopPending and Stopped give different texts, and its absence gives a third.
            Environment.SetEnvironmentVariable("WINDOWS_SERVICES", services);

            var item = PumpContext.Execute(new CheckCodemeterRuntimeStatusWorkItem(_texts));

            Assert.Equal(status, item.Status);
            Assert.Equal(textId == 0 ? null : _texts.GetText(textId), item.FailedMessage);
        }

        [Fact]
        public void InternetIsReachedThroughTheProxy()
        {
            // Port 0 lets the OS choose a free loopback port, which is read back from
            // LocalEndpoint.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // DefaultWebProxy is process-wide, so the earlier value is kept and put back in
            // finally.
            var previousProxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint) proxy.LocalEndpoint).Port);
            try
            {
                // The server answers a single connection only, so the second Execute must fail
                // even apart from the Stop below.
                Task.Run(() => ServeOnePage(proxy));
                var item = PumpContext.Execute(new BrowseToInternetWorkItem(_texts));
                Assert.Equal(WorkItemStatus.Succeeded, item.Status);

                // With the listener stopped, the proxy connection is refused and the item reports
                // failure text 5.
                proxy.Stop();
                PumpContext.Execute(item);
                Assert.Equal(WorkItemStatus.Failed, item.Status);
                Assert.Equal(_texts.GetText(5), item.FailedMessage);
            }
            finally
            {
                WebRequest.DefaultWebProxy = previousProxy;
                proxy.Stop();
            }
        }

        [Fact]
        public void TcpPortOpenThenBlocked()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            var item = new CheckTcpPortStatusWorkItem(port, "127.0.0.1", _texts);

            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.Succeeded, item.Status);

            // Closing the listener makes the next connect attempt fail, which the item reports as
            // a blocked port.
            listener.Stop();
            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.Failed, item.Status);
            Assert.Equal(String.Format("Port {0} is blocked", port), item.Message);
            Assert.Equal(_texts.GetText(6), item.FailedMessage);
        }

        [Fact]
        public void RacFileIsRetreivedThenSaved()
        {
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", "3-1234567:5");
            // The item is expected to write the RAC file into the temp folder under a name built
            // from the dongle serial.
            var tempRacFile = Path.Combine(Path.GetTempPath(), "3-1234567_.WibuCmRAC");
            var destination = Path.Combine(TestSupport.NewTempDirectory(), "saved.WibuCmRAC");
            var item = new FetchRacFileWorkItem(_texts, new AnsweringFileDialog(destination));

            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.Succeeded, item.Status);
            Assert.Equal("RAC file retreived: " + tempRacFile, item.Message);
            Assert.Contains("3-1234567", File.ReadAllText(tempRacFile));

            // Finish copies the retrieved file to the path answered by the dialog.
            item.Finish();
            Assert.Contains("3-1234567", File.ReadAllText(destination));

            // Without a licence of the firm code there is nothing to request.
            Environment.SetEnvironmentVariable("CODEMETER_BOXES", "3-1234567");
            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.Failed, item.Status);
            Assert.Equal(_texts.GetText(7), item.FailedMessage);
            // A failed rerun also removes the temp file left by the successful run.
            Assert.False(File.Exists(tempRacFile));
        }

        [Fact]
        public void LogsAreZippedThenSaved()
        {
            var appData = TestSupport.NewTempDirectory();
            // The item is expected to read logs under this folder, so pointing it at a fresh temp
            // directory keeps the test apart from real user data.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Directory.CreateDirectory(Path.Combine(appData, "Talsanix", "Product"));
            File.WriteAllText(Path.Combine(appData, "Talsanix", "Product", "AppLog.txt"), "log");
            var userMessages = Path.Combine(appData, "UserMessage (dongle)");
            Directory.CreateDirectory(userMessages);
            File.WriteAllText(Path.Combine(userMessages, "message.txt"), "message");
            var destination = Path.Combine(TestSupport.NewTempDirectory(), "logs.zip");
            var item = new RetreiveLogsWorkItem(_texts, new AnsweringFileDialog(destination));

            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.Succeeded, item.Status);
            item.Finish();
            using (var zip = ZipFile.Read(destination))
            {
                // The application log is expected under its company folder, and the user messages
                // at the root of the archive.
                Assert.Contains("Talsanix/AppLog.txt", zip.EntryFileNames);
                Assert.Contains("message.txt", zip.EntryFileNames);
            }

            // Without the user message folder, the rerun ends in UnexpectedError rather than
            // Failed, and its message names that folder.
            Directory.Delete(userMessages, true);
            PumpContext.Execute(item);
            Assert.Equal(WorkItemStatus.UnexpectedError, item.Status);
            Assert.Contains("UserMessage (dongle)", item.Message);
        }

        [Theory]
        [InlineData("Name=true;Other", "Name: Enabled=True;Other: Enabled=N/A")]
        [InlineData("", "None")]
        public void ExternalFirewalls(string products, string message)
        {
            Environment.SetEnvironmentVariable("FIREWALL_PRODUCTS", products);

            var item = PumpContext.Execute(new RetreiveExternalFirewalls(_texts));

            Assert.Equal(WorkItemStatus.Succeeded, item.Status);
            Assert.Equal(message, item.Message);
        }

        /// <summary>
        /// Reads only the request line and then replies with a minimal HTTP/1.0 response whose
        /// Content-Length of 4 matches the body "page". Disposing the client then closes the
        /// connection.
        /// </summary>
        private static void ServeOnePage(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            {
                var stream = client.GetStream();
                new StreamReader(stream).ReadLine();
                var response = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 4\r\n\r\npage");
                stream.Write(response, 0, response.Length);
            }
        }
    }
}
