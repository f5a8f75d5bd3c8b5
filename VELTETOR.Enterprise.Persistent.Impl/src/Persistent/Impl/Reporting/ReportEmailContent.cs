/*
 * Holds a rendered mail body and its report attachment; the attachment may stay null.
 */
using VELTETOR.Enterprise.Emailing;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ReportEmailContent
    {
        public string Body { get; set; }
        public MailAttachment Attachment { get; set; }
    }
}
