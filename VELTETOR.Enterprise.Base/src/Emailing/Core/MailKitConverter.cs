/*
 * Converts the application's mail models into MimeKit and MailKit types for sending. GetMessage
 * builds a MimeMessage: it runs every address through GetAddress, maps importance and priority
 * through the enum switches, and assembles the body and attachments with a BodyBuilder.
 * GetSocketOptions maps the connection security setting on its own. The class keeps no state, so
 * its methods can be called in any order. Each enum mapping throws the exception built by
 * ElrivioNotSupportedException.Create for a value outside its listed cases.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using MailKit.Security;
using MimeKit;
using System.Threading;
using MailPriority = VELTETOR.Enterprise.BusinessModelling.MailPriority;
using ElrivioSecureSocketOptions = VELTETOR.Enterprise.BusinessModelling.ElrivioSecureSocketOptions;
using MailImportance = VELTETOR.Enterprise.BusinessModelling.MailImportance;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Emailing.Core
{
    /// <summary>
    /// The class is internal and hidden from editor completion, so it is not meant to be part of
    /// the public API.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class MailKitConverter
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MailboxAddress GetAddress(MailAddress elrivioAddress)
        {
            // Parse throws on an invalid address. A null DisplayName keeps any name that was
            // parsed from the address string.
            MailboxAddress mailkitAddress = MailboxAddress.Parse(elrivioAddress.Address);
            if (elrivioAddress.DisplayName != null)
            {
                mailkitAddress.Name = elrivioAddress.DisplayName;
            }

            return mailkitAddress;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MimeMessage GetMessage(MailMessage elrivioMail, CancellationToken cancellationToken)
        {
            MimeMessage message = new MimeMessage();

            // From is optional. A null From leaves the message's From list empty instead of
            // failing.
            if (elrivioMail.From != null)
            {
                message.From.Add(GetAddress(elrivioMail.From));
            }

            message.Subject = elrivioMail.Subject;
            // Importance and priority are converted before any address or body work, so an
            // undefined enum value fails the conversion early.
            message.Importance = GetImportance(elrivioMail.Importance);
            message.Priority = GetPriority(elrivioMail.Priority);

            // The To, Cc, Bcc and ReplyTo collections are enumerated without null checks, so each
            // must be non-null. One unparsable address aborts the whole conversion.
            foreach (MailAddress recipient in elrivioMail.To)
            {
                message.To.Add(GetAddress(recipient));
            }

            foreach (MailAddress recipient in elrivioMail.Cc)
            {
                message.Cc.Add(GetAddress(recipient));
            }

            foreach (MailAddress recipient in elrivioMail.Bcc)
            {
                message.Bcc.Add(GetAddress(recipient));
            }

            foreach (MailAddress recipient in elrivioMail.ReplyTo)
            {
                message.ReplyTo.Add(GetAddress(recipient));
            }

            // Only one body part is set, HTML or plain text, depending on the format. All other
            // formats are treated as plain text.
            BodyBuilder builder = new BodyBuilder();
            if (elrivioMail.BodyFormat == MailBodyFormat.Html)
            {
                builder.HtmlBody = elrivioMail.Body;
            }
            else
            {
                builder.TextBody = elrivioMail.Body;
            }

            // Attachments are added in collection order, and that order carries through to the
            // parts of the built body.
            foreach (MailAttachment attachment in elrivioMail.Attachments)
            {
                // A file path takes precedence over bytes, and that attachment's FileName is
                // ignored. An attachment with neither set is skipped.
                if (attachment.FilePath != null)
                {
                    // The file is opened here. A path that is missing or cannot be read makes the
                    // conversion throw.
                    builder.Attachments.Add(attachment.FilePath, cancellationToken);
                }
                else if (attachment.Bytes != null)
                {
                    // The FileName given for a byte attachment names the MIME part, and MimeKit
                    // infers its content type from the name's extension.
                    builder.Attachments.Add(attachment.FileName, attachment.Bytes);
                }
            }

            // ToMessageBody combines the chosen body part with any attachments. For example, an
            // HTML body with two attachments becomes a multipart/mixed body holding the HTML part
            // followed by both attachment parts.
            message.Body = builder.ToMessageBody();

            return message;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MessagePriority GetPriority(MailPriority priority)
        {
            switch (priority)
            {
                case MailPriority.NonUrgent:
                    // Each case maps to the MailKit value of the same name. For example, Urgent
                    // becomes MessagePriority.Urgent.
                    return MessagePriority.NonUrgent;
                case MailPriority.Normal:
                    return MessagePriority.Normal;
                case MailPriority.Urgent:
                    return MessagePriority.Urgent;
                default:
                    // An undefined enum value throws instead of being mapped to a default.
                    throw ElrivioNotSupportedException.Create(priority);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static MessageImportance GetImportance(MailImportance importance)
        {
            // Mapping is one to one. A value cast from an integer outside Low, Normal and High
            // reaches the default case and throws.
            switch (importance)
            {
                case MailImportance.Low:
                    return MessageImportance.Low;
                case MailImportance.Normal:
                    return MessageImportance.Normal;
                case MailImportance.High:
                    return MessageImportance.High;
                default:
                    throw ElrivioNotSupportedException.Create(importance);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SecureSocketOptions GetSocketOptions(ElrivioSecureSocketOptions options)
        {
            // The four supported options correspond by name. For example, StartTlsWhenAvailable
            // becomes SecureSocketOptions.StartTlsWhenAvailable, and any other value throws.
            switch (options)
            {
                case ElrivioSecureSocketOptions.None:
                    return SecureSocketOptions.None;
                case ElrivioSecureSocketOptions.SslOnConnect:
                    return SecureSocketOptions.SslOnConnect;
                case ElrivioSecureSocketOptions.StartTls:
                    return SecureSocketOptions.StartTls;
                case ElrivioSecureSocketOptions.StartTlsWhenAvailable:
                    return SecureSocketOptions.StartTlsWhenAvailable;
                default:
                    throw ElrivioNotSupportedException.Create(options);
            }
        }
    }
}
