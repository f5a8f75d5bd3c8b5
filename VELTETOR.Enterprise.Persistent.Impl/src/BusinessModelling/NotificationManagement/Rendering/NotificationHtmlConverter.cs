/*
 * Produces the text of notifications that have no template, reading everything from one
 * PersistentTemplateRenderer: the record name, the triggering user, the comment and the added and
 * deleted document links. BuildDefaultSimpleBody makes a plain one-line summary. BuildDefaultBody
 * wraps that same summary in a paragraph and appends the comment and the document lists as HTML.
 * All values are read at call time, so the renderer must be filled before either method runs.
 */
using System.Net;
using System.Text;
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering
{
    /// <summary>
    /// Builds the generated (template-less) notification bodies of a <see cref="PersistentTemplateRenderer"/>:
    /// what happened to which record, by whom, with the comment or the documents involved.
    /// </summary>
    public class NotificationHtmlConverter
    {
        /// <summary>
        /// Shared with the renderer that owns the data; this class only reads from it.
        /// </summary>
        private readonly PersistentTemplateRenderer renderer;

        public NotificationHtmlConverter(PersistentTemplateRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Appends the HTML body: the one-line summary, then the comment text or the added and
        /// removed documents.
        /// </summary>
        public void BuildDefaultBody(StringBuilder sb, NotificationRecordType notificationType)
        {
            // The summary is HTML-encoded only here, so BuildDefaultSimpleBody keeps returning raw
            // text that plain-text callers can use as it is.
            sb.Append("<p>").Append(Encode(BuildDefaultSimpleBody(notificationType))).Append("</p>");

            // The message is printed only for the three comment types; a comment left set on the
            // renderer is ignored for any other type.
            if (renderer.Comment != null && notificationType is NotificationRecordType.AddComment or NotificationRecordType.ChangeComment or NotificationRecordType.DeleteComment)
            {
                sb.Append("<p>").Append(Encode(renderer.Comment.Message)).Append("</p>");
            }

            // Added documents come first, then removed ones, each as a separate list with no
            // heading; a null or empty list writes nothing at all.
            AppendDocuments(sb, renderer.NewDocumentLinks);
            AppendDocuments(sb, renderer.DeletedDocumentLinks);
        }

        /// <summary>
        /// Plain one-line text: record name, what happened and, when known, who did it.
        /// </summary>
        public string BuildDefaultSimpleBody(NotificationRecordType notificationType)
        {
            // Example: record "Order 7" and Create give "Order 7: " followed by the localized text
            // for created.
            var text = $"{renderer.TargetObjectName}: {GetActionText(notificationType)}";
            // With a triggering user, the line ends with that user's Name in parentheses.
            return renderer.TriggeredBy == null ? text : $"{text} ({renderer.TriggeredBy.Name})";
        }

        private static void AppendDocuments(StringBuilder sb, List<DocumentLink>? links)
        {
            if (links == null || links.Count == 0)
            {
                return;
            }

            sb.Append("<ul>");
            foreach (var link in links)
            {
                // A link without a document still writes an empty item, since Encode turns a null
                // name into empty text.
                sb.Append("<li>").Append(Encode(link.Document?.Name)).Append("</li>");
            }
            sb.Append("</ul>");
        }

        /// <summary>
        /// Known types map to localized resource strings; any other value falls back to the enum
        /// member name, so it still renders, though not localized.
        /// </summary>
        private static string GetActionText(NotificationRecordType notificationType) => notificationType switch
        {
            NotificationRecordType.Create => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Created,
            NotificationRecordType.Change => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Changed,
            NotificationRecordType.Delete => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Deleted,
            NotificationRecordType.AddComment => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Added,
            NotificationRecordType.ChangeComment => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Changed,
            NotificationRecordType.DeleteComment => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Comment_Deleted,
            NotificationRecordType.AddDocument => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Document_Added,
            NotificationRecordType.DeleteDocument => LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_Codes_Document_Removed,
            _ => notificationType.ToString()
        };

        /// <summary>
        /// Null input becomes empty text before encoding, so every caller may pass missing names or
        /// messages.
        /// </summary>
        private static string Encode(string? text) => WebUtility.HtmlEncode(text ?? string.Empty);
    }
}
