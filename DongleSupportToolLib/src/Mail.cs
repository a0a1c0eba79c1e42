/*
 * Sends a dongle support package in one of two ways: through MAPI, with the zip attached and the
 * dongle ID and FAC in the text, or as an SMTP message from a given sender to a fixed support
 * address through a server on the local machine.
 */
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;

namespace DongleSupportToolLib
{
    public class Mail
    {
        private System.Net.Mail.SmtpClient _smtpClient;

        public Mail()
        {
            _smtpClient = new System.Net.Mail.SmtpClient("127.0.0.1");
        }

        /// <summary>
        /// Send a mail using MAPI
        /// </summary>
        public bool Send2(string mailTo, SupportContent content)
        {
            var mapi = new MAPI();

            mapi.AddRecipientTo(mailTo);
            mapi.AddAttachment(content.ZipFilePath);

            // The dongle ID is the subject, and a null FAC prints as empty text.
            var result = mapi.SendMailPopup(content.DongleId, string.Format("Dongle ID:{0}\nFAC: {1}", content.DongleId, content.FAC));
            // Only a return value of 0 counts as sent.
            return result == 0;
        }

        /// <summary>
        /// Send a mail using the SmthpClient located at 127.0.0.1
        /// </summary>
        public void Send(System.Net.Mail.MailAddress from, SupportContent content)
        {
            System.Net.Mail.MailAddress to = new System.Net.Mail.MailAddress("dongle.support@talsanix.example");


            // Both are disposed, sent or not, so the zip file is closed again.
            using (System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to))
            using (System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(content.ZipFilePath))
            {
                message.Subject = string.Format("Dongle locked! ID: {0}", content.DongleId);
                message.Body = "This dongle is locked";
                message.SubjectEncoding = Encoding.UTF8;
                message.BodyEncoding = Encoding.UTF8;

                message.Attachments.Add(attachment);
                // SMTP failures are thrown from here rather than returned, and the using blocks
                // still dispose the message and the attachment.
                _smtpClient.Send(message);
            }
        }


    }
}
