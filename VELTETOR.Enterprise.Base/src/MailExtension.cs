/*
 * Builds a mail message from plain string addresses and file paths and hands it to the default
 * mail client. The three shorter overloads wrap a single recipient in a list or supply an empty
 * attachment list. All of them end in the last overload, which sets the sender, HTML format,
 * recipients and attachments before opening the message.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Emailing;

namespace VELTETOR.Enterprise;

public static class MailExtension
{
    public static void OpenMailInDefaultClient(
        string from, string subject, bool isBodyHtml, string body, string to)
    {
        OpenMailInDefaultClient(from, subject, isBodyHtml, body, new List<string>() { to });
    }

    public static void OpenMailInDefaultClient(
        string from, string subject, bool isBodyHtml, string body, string to, 
        IEnumerable<string> attachmentCollection)
    {
        OpenMailInDefaultClient(from: from, subject: subject, isBodyHtml: isBodyHtml, 
            body: body, toCollection: new List<string>() { to }, attachmentCollection: attachmentCollection);
    }

    public static void OpenMailInDefaultClient(
        string from, string subject, bool isBodyHtml, string body, 
        IEnumerable<string> toCollection)
    {
        OpenMailInDefaultClient(
            from: from, subject: subject, isBodyHtml: isBodyHtml, 
            body: body, toCollection: toCollection, 
            attachmentCollection: new List<string>());
    }

    public static void OpenMailInDefaultClient(
        string from, string subject, bool isBodyHtml, string body, 
        IEnumerable<string> toCollection, IEnumerable<string> attachmentCollection)
    {
        VELTETOR.Enterprise.Emailing.MailMessage mailMessage = VELTETOR.Enterprise.Emailing.MailMessage.Create(subject, body);
        mailMessage.From = MailAddress.Create(from);
        // When isBodyHtml is false, BodyFormat keeps whatever MailMessage.Create set.
        if (isBodyHtml)
        {
            mailMessage.BodyFormat = MailBodyFormat.Html;
        }
        // Null recipient or attachment collections are skipped rather than rejected, so a message
        // can open with no recipients.
        if (toCollection != null)
        {
            foreach (string to in toCollection)
            {
                mailMessage.To.Add(new MailAddress(to));
            }
        }
        if (attachmentCollection != null)
        {
            foreach (string attachment in attachmentCollection)
            {
                mailMessage.Attachments.Add(MailAttachment.FromFile(attachment));
            }
        }
        mailMessage.OpenMailInDefaultClient();
    }
}
