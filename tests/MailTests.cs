using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DongleSupportToolLib;
using Xunit;

namespace DongleSupportTool.Tests
{
    /// <summary>
    /// The library's two ways of sending a support mail.
    /// </summary>
    public class MailTests
    {
        [Fact]
        public async Task SendDeliversToTheLocalSmtpServer()
        {
            var zip = Path.Combine(TestSupport.NewTempDirectory(), "support.zip");
            File.WriteAllText(zip, "zip");
            // Listening starts before Send, so its connection is accepted rather than refused;
            // binding port 25 needs the port to be free.
            var server = new TcpListener(IPAddress.Loopback, 25);
            server.Start();
            try
            {
                // Accepting on a pool thread lets the synchronous Send call and this server talk
                // to each other.
                var received = Task.Run(() => ReceiveOneMail(server));
                new Mail().Send(new MailAddress("user@example.com"), new SupportContent { DongleId = "3-1234567", ZipFilePath = zip });

                var mail = await received;
                Assert.Contains("Subject: Dongle locked! ID: 3-1234567", mail);
                // The body is compared in Base64, the encoding in which it appears in the received
                // data.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("This dongle is locked")), mail);
                Assert.Contains("filename=support.zip", mail);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("zip")), mail);
            }
            finally
            {
                // Stopping in finally frees port 25 even when an assertion fails.
                server.Stop();
            }
        }

        [Fact]
        public void Send2LeavesTheMailWithTheMailClient()
        {
            var outbox = TestSupport.NewTempDirectory();
            Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            var zip = Path.Combine(outbox, "support.zip");
            File.WriteAllText(zip, "zip");
            var content = new SupportContent { DongleId = "3-1234567", FAC = 0, ZipFilePath = zip };

            Assert.True(new Mail().Send2("support@example.com", content));
            var mail = File.ReadAllText(Directory.GetFiles(outbox, "mail_*")[0]);
            Assert.Contains("support@example.com", mail);
            Assert.Contains("Subject: 3-1234567", mail);
            Assert.Contains("Dongle ID:3-1234567\nFAC: 0", mail);
            Assert.Contains(zip, mail);

            content.ZipFilePath = Path.Combine(outbox, "missing.zip");
            Assert.False(new Mail().Send2("support@example.com", content));
            Assert.Single(Directory.GetFiles(outbox, "mail_*"));
        }

        /// <summary>
        /// Plays just enough of the server side of SMTP: greets with 220, answers each command with
        /// 250 and collects the lines after DATA up to the lone dot. It returns them when QUIT
        /// arrives or the client disconnects.
        /// </summary>
        private static string ReceiveOneMail(TcpListener server)
        {
            using (var client = server.AcceptTcpClient())
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                var data = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                {
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 Go on");
                        while ((line = reader.ReadLine()) != ".")
                        {
                            data.AppendLine(line);
                        }
                    }
                    // After DATA this 250 acknowledges the whole message, which ends at the line
                    // holding only a dot.
                    writer.WriteLine("250 OK");
                }
                writer.WriteLine("221 Bye");
                return data.ToString();
            }
        }
    }
}
