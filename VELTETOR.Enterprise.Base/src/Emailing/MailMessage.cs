using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace VELTETOR.Enterprise.Emailing
{
    /// <summary>
    /// Represents email message (body, sender, recipients, attachments and so on).
    /// </summary>
    public class MailMessage
    {
        /// <summary>
        /// Sending address of the message.
        /// </summary>
        public MailAddress From { get; set; }

        /// <summary>
        /// Destination addressed of the message.
        /// </summary>
        public HashSet<MailAddress> To { get; } = new HashSet<MailAddress>();

        /// <summary>
        /// Copy addressed of the message.
        /// </summary>
        public HashSet<MailAddress> Cc { get; } = new HashSet<MailAddress>();

        /// <summary>
        /// Blind copy recipients of the message.
        /// </summary>
        public HashSet<MailAddress> Bcc { get; } = new HashSet<MailAddress>();

        /// <summary>
        /// List of reply destinations of email.
        /// </summary>
        public HashSet<MailAddress> ReplyTo { get; } = new HashSet<MailAddress>();

        /// <summary>
        /// Subject of the message.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// The message body.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Message body format.
        /// </summary>
        [DefaultValue(MailBodyFormat.Text)]
        public MailBodyFormat BodyFormat { get; set; } = MailBodyFormat.Text;

        /// <summary>
        /// Message importance.
        /// </summary>
        [DefaultValue(MailImportance.Normal)]
        public MailImportance Importance { get; set; } = MailImportance.Normal;

        /// <summary>
        /// Message priority.
        /// </summary>
        [DefaultValue(MailPriority.Normal)]
        public MailPriority Priority { get; set; } = MailPriority.Normal;

        /// <summary>
        /// All attachments of the message.
        /// </summary>
        public List<MailAttachment> Attachments { get; } = new List<MailAttachment>();

        #region Methods

        /// <summary>
        /// Sets sender address.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name of sender.</param>
        public void SetFromAddress(string address, string displayName = null)
        {
            // Each address is wrapped in a MailAddress as given, with no validation. An address
            // that cannot be parsed only fails when the message is converted for sending or
            // saving.
            From = new MailAddress(address, displayName);
        }

        /// <summary>
        /// Add destination recipient.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name of recipient.</param>
        public void AddToRecipient(string address, string displayName = null)
        {
            To.Add(new MailAddress(address, displayName));
        }

        /// <summary>
        /// Add copy recipient.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name of recipient.</param>
        public void AddCopyRecipient(string address, string displayName = null)
        {
            Cc.Add(new MailAddress(address, displayName));
        }

        /// <summary>
        /// Add hidden copy recipient.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name of recipient.</param>
        public void AddHidenCopyRecipient(string address, string displayName = null)
        {
            Bcc.Add(new MailAddress(address, displayName));
        }

        /// <summary>
        /// Add reply destination address.
        /// </summary>
        /// <param name="address">Email address.</param>
        /// <param name="displayName">The displayed name of recipient.</param>
        public void AddReplyToAddress(string address, string displayName = null)
        {
            ReplyTo.Add(new MailAddress(address, displayName));
        }

        /// <summary>
        /// Add attachment from file.
        /// </summary>
        /// <param name="filePath">Attachment file path.</param>
        public void AddAttachment(string filePath)
        {
            Attachments.Add(MailAttachment.FromFile(filePath));
        }

        /// <summary>
        /// Add attachment from bytes.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="bytes"></param>
        public void AddAttachment(string displayName, byte[] bytes)
        {
            Attachments.Add(MailAttachment.FromBytes(displayName, bytes));
        }

        /// <summary>
        /// Add attachment from stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="displayName"></param>
        public void AddAttachment(string displayName, Stream stream)
        {
            Attachments.Add(MailAttachment.FromStream(displayName, stream));
        }

        /// <summary>
        /// Returns subject of mail. If subject is empty string returns base.ToString().
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A blank or whitespace-only subject falls back to the type name returned by
            // base.ToString().
            if(String.IsNullOrWhiteSpace(Subject))
            {
                return base.ToString();
            }
            else
            {
                return Subject;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates new instance of mail message with given subject.
        /// </summary>
        /// <param name="subject">Mail subject.</param>
        /// <param name="body">Mail body.</param>
        /// <returns>Returns new instnace of mail message with given subject.</returns>
        public static MailMessage Create(string subject, string body = null)
        {
            // The body format is Text, the same as in CreatePlainText, except that the body is
            // optional here.
            return new MailMessage() { Subject = subject, Body = body, BodyFormat = MailBodyFormat.Text };
        }

        /// <summary>
        /// Creates new instance of mail message with given subject and plain text body format.
        /// </summary>
        /// <param name="subject">Mail subject.</param>
        /// <param name="body">Mail body.</param>
        /// <returns>Returns new instnace of mail message with given subject and plain text body format.</returns>
        public static MailMessage CreatePlainText(string subject, string body)
        {
            return new MailMessage() { Subject = subject, Body = body, BodyFormat = MailBodyFormat.Text };
        }

        /// <summary>
        /// Creates new instance of mail message with given subject and HTML body format.
        /// </summary>
        /// <param name="subject">Mail subject.</param>
        /// <param name="body">Mail body.</param>
        /// <returns>Returns new instnace of mail message with given subject and HTML body format.</returns>
        public static MailMessage CreateHtml(string subject, string body)
        {
            return new MailMessage() { Subject = subject, Body = body, BodyFormat = MailBodyFormat.Html };
        }

        /// <summary>
        /// Saves email to file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void Save(string filePath)
        {
            // Empty options are enough for saving, because Save only converts and writes the
            // message and never connects.
            using (var smtpClient = SmtpClientFactory.CreateSmtpClient(SmtpOptions.Empty))
            {
                smtpClient.Save(this, filePath);
            }
        }

        /// <summary>
        /// Opens e-mail in default e-mail client.
        /// </summary>
        public void OpenMailInDefaultClient()
        {
            // The variable is declared outside the try, so the finally block can remove the
            // temporary file even when saving or starting the process fails.
            string emailFilePath = null;
            try
            {
                // GetTempFileName creates a zero-length file, and appending ".eml" gives a second
                // path. Only the ".eml" file is deleted in the finally block, so the base
                // temporary file remains.
                emailFilePath = Path.GetTempFileName() + ".eml";
                Save(emailFilePath);
                var process = ProcessUtils.StartWithShell(emailFilePath);
                // This blocks until the process started by the shell exits, and only then deletes
                // the file the mail client was reading.
                process.WaitForExit();
            }
            finally
            {
                if (!String.IsNullOrWhiteSpace(emailFilePath) && File.Exists(emailFilePath))
                {
                    File.Delete(emailFilePath);
                }
            }
        }

        #endregion
    }
}
