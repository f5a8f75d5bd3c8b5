/*
 * Renders notifications about one INotificationSupported target, optionally with a comment, lists
 * of added and removed document links, and a notification type. For each body, a flag on the
 * cached template chooses the path. One path is a default body built by NotificationHtmlConverter;
 * the other is a DotLiquid render followed by PostProcessBody. Subjects always use DotLiquid.
 * SetTargetObject must run before rendering, because the DotLiquid path reads
 * TargetObject.ClassInfo.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DotLiquid;
using System.Collections.Generic;
using System.Text;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering
{
    public class PersistentTemplateRenderer : TemplateRenderer
    {
        private NotificationHtmlConverter htmlRenderer;

        public List<DocumentLink> NewDocumentLinks { get; set; }
        public List<DocumentLink> DeletedDocumentLinks { get; set; }
        public Comment Comment { get; set; }
        public NotificationRecordType NotificationType { get; set; }
        /// <summary>
        /// Created on first use and then reused for the life of this renderer. It receives this
        /// renderer as its argument.
        /// </summary>
        public NotificationHtmlConverter HtmlRenderer => htmlRenderer = htmlRenderer ?? new NotificationHtmlConverter(this);

        public PersistentTemplateRenderer(IElrivioSession session, bool testSendMode = false)
            : base(session, testSendMode)
        {
        }

        public void SetTargetObject(INotificationSupported targetObject)
        {
            // Passes a null comment, so a comment set by an earlier call is cleared.
            SetTargetObject(targetObject, null);
        }

        public void SetTargetObject(INotificationSupported targetObject, Comment comment)
        {
            TargetObject = targetObject;
            TargetObjectName = GetTargetObjectName(targetObject);
            Comment = comment;
        }

        private string RenderByDotLiquidTemplate(Template dotLiquidTemplate)
        {
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(new
            {
                targetObject = TargetObject,
                triggeredById = TriggeredBy?.Guid,
                triggeredByUserName = TriggeredBy?.UserName,
                comment = Comment,
                targetObjectClassType = TargetObject.ClassInfo.ClassType,
                newDocumentLinks = NewDocumentLinks,
                deletedDocumentLinks = DeletedDocumentLinks
            }));
        }

        protected override string RenderEmailBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            string body = null;
            
            // Email bodies read IsEmailGenerated, while notification and alert bodies read
            // IsNotificationGenerated.
            if (notificationTemplate.IsEmailGenerated)
            {
                var sb = new StringBuilder();
                HtmlRenderer.BuildDefaultBody(sb, NotificationType);
                body = sb.ToString();
            }
            else
            {
                var unprocessedBody = RenderByDotLiquidTemplate(dotLiquidTemplate);
                // Both generated paths skip PostProcessBody; only the template output is
                // post-processed, here with true.
                body = PostProcessBody(unprocessedBody, true);
            }
            return body;
        }

        protected override string RenderNotificationAlertBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            string body = null;
   
            // Shares its flag with the notification body, so one setting switches both to
            // generated output. The alert uses the simple default body and passes false to
            // PostProcessBody.
            if (notificationTemplate.IsNotificationGenerated)
            {
                body = HtmlRenderer.BuildDefaultSimpleBody(NotificationType);
            }
            else
            {
                var unprocessedBody = RenderByDotLiquidTemplate(dotLiquidTemplate);
                body = PostProcessBody(unprocessedBody, false);
            }
            return body;
        }

        protected override string RenderNotificationBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            string body = null;
            if (notificationTemplate.IsNotificationGenerated)
            {
                var sb = new StringBuilder();
                HtmlRenderer.BuildDefaultBody(sb, NotificationType);
                body = sb.ToString();
            }
            else
            {
                var unprocessedBody = RenderByDotLiquidTemplate(dotLiquidTemplate);
                body = PostProcessBody(unprocessedBody, true);
            }
            
            return body;
        }

        protected override string RenderNotificationSubjectInternal(Template dotLiquidTemplate)
        {
            // Subjects ignore the generated flags and are always rendered from the template
            // without post-processing.
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }

        protected override string RenderEmailSubjectInternal(Template dotLiquidTemplate)
        {
            return RenderByDotLiquidTemplate(dotLiquidTemplate);
        }
    }
}
