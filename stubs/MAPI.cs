// Stand-in for the mail client behind Simple MAPI, which these machines lack. Instead of opening
// the client's compose window it writes the composed mail as one text file into the folder named by
// MAPI_OUTBOX (the temp folder when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Composes a mail in the mail client.
/// </summary>
public class MAPI
{
    // Simple MAPI's code for an attachment that cannot be found.
    private const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;

    private readonly List<string> _recipients = new List<string>();
    private readonly List<string> _attachments = new List<string>();

    public void AddRecipientTo(string email)
    {
        _recipients.Add(email);
    }

    public void AddAttachment(string fileName)
    {
        _attachments.Add(fileName);
    }

    /// <summary>
    /// Returns 0 once the mail is handed to the client; nothing is written when an attachment is missing.
    /// </summary>
    public int SendMailPopup(string subject, string body)
    {
        if (_attachments.Any(a => !File.Exists(a)))
        {
            return MAPI_E_ATTACHMENT_NOT_FOUND;
        }
        var outbox = Environment.GetEnvironmentVariable("MAPI_OUTBOX") ?? Path.GetTempPath();
        File.WriteAllText(Path.Combine(outbox, "mail_" + Guid.NewGuid() + ".txt"),
            String.Format("To: {0}\r\nSubject: {1}\r\nAttachments: {2}\r\n\r\n{3}",
                String.Join(", ", _recipients), subject, String.Join(", ", _attachments), body));
        return 0;
    }
}
