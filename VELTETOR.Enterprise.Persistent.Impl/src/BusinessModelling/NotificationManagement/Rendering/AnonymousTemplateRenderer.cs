/*
 * Renders every notification part (email body and subject, notification body and subject, and
 * alert body) from one arbitrary object. The same DotLiquid call is used for all five parts, with
 * the object's public properties as the template variables. Call SetTargetObject before rendering,
 * because every render reads AnonymousObject.
 */
using DotLiquid;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering
{
    public class AnonymousTemplateRenderer : TemplateRenderer
    {
        public object AnonymousObject { get; private set; }

        /// <summary>
        /// Passes false where PersistentTemplateRenderer passes its testSendMode argument.
        /// </summary>
        public AnonymousTemplateRenderer(IElrivioSession session)
           : base(session, false)
        {
        }

        public void SetTargetObject(object anonymousObject)
        {
            AnonymousObject = anonymousObject;
            // The as cast yields null for objects that do not implement INotificationSupported, so
            // TargetObject can be null while AnonymousObject still holds the value.
            TargetObject = anonymousObject as INotificationSupported;
            TargetObjectName = GetTargetObjectName(anonymousObject);
        }

        protected override string RenderEmailBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            // Hash.FromAnonymousObject exposes each property as a top-level variable; for example,
            // new { name = "X" } makes {{ name }} render X.
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(AnonymousObject));
        }

        protected override string RenderNotificationBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(AnonymousObject));
        }

        protected override string RenderNotificationSubjectInternal(Template dotLiquidTemplate)
        {
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(AnonymousObject));
        }

        protected override string RenderEmailSubjectInternal(Template dotLiquidTemplate)
        {
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(AnonymousObject));
        }

        protected override string RenderNotificationAlertBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate)
        {
            return dotLiquidTemplate.Render(Hash.FromAnonymousObject(AnonymousObject));
        }
    }
}
