/*
 * Turns a cached notification template into a NotificationPattern for one event, with subclasses
 * doing the DotLiquid rendering through the abstract hooks. CreateNotificationPattern gathers
 * recipient Guids with GetRecipients, drops the triggering user if that user opted out, and
 * renders only the channels the template enables through private Render methods that find each
 * DotLiquid template and call the matching hook. Test mode, fixed in the constructor, changes
 * which user is recorded, limits recipients to AdditionalRecipients and appends a localized info
 * paragraph to each body.
 */
#nullable enable
using DevExpress.ExpressApp.Security;

using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

using DotLiquid;

using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Parsing;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

using System.Text;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering
{
    public abstract class TemplateRenderer
    {
        /// <summary>
        /// Subject hooks are only called with a template that was found, so their argument is never
        /// null.
        /// </summary>
        protected abstract string RenderEmailSubjectInternal(Template dotLiquidTemplate);

        /// <summary>
        /// Body hooks may receive a null template: they are also called when the cached template
        /// reports the body as generated and no DotLiquid template exists.
        /// </summary>
        protected abstract string RenderEmailBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate);


        protected abstract string RenderNotificationSubjectInternal(Template dotLiquidTemplate);

        protected abstract string RenderNotificationAlertBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate);

        protected abstract string RenderNotificationBodyInternal(CachedNotificationTemplate notificationTemplate, Template dotLiquidTemplate);

        public IElrivioSession Session { get; }

        /// <summary>
        /// Triggered when the template renderer is created only to test notification template
        /// </summary>
        public bool IsInSendTestNotificationMode { get; }

        public IElrivioSecurityUser? TriggeredBy { get; }

        public INotificationSupported? TargetObject { get; protected set; } // Could be null when send test notification

        public string TargetObjectName { get; protected set; } = null!; // Could be null when send test notification

        /// <summary>
        /// When true, the triggering user stays among the recipients even if they turned off
        /// notifications about their own changes.
        /// </summary>
        public bool ExplicitlyAllowNotificationForCurrentUser { get; set; }

        /// <summary>
        /// Additional recipients added from the code, not configured in NotificationTemplate Setup
        /// </summary>
        public List<Guid> AdditionalRecipients { get; } = new List<Guid>(5);

        /// <summary>
        /// Test mode records the plain current user, while normal mode uses the auditable current
        /// user, so TriggeredBy may differ between the two.
        /// </summary>
        public TemplateRenderer(IElrivioSession session, bool testSendMode = false)
        {
            this.Session = session;

            this.IsInSendTestNotificationMode = testSendMode;

            if (!testSendMode)
            {
                this.TriggeredBy = session.GetAuditableCurrentUserFromSecurity();
            }
            else
            {
                this.TriggeredBy = session.GetCurrentUserFromSecurity();
            }
        }

        private static XPMemberInfo PersonMemberInfo { get; set; } = null!;



        private string? RenderEmailSubejct(CachedNotificationTemplate template)
        {
            var dotLiquidTemplate = template.FindEmailSubjectTemplate();
            // A missing subject template leaves the pattern's subject null rather than empty.
            return dotLiquidTemplate != null ? RenderEmailSubjectInternal(dotLiquidTemplate) : null;
        }

        private string? RenderNotificationSubejct(CachedNotificationTemplate template)
        {
            Template? dotLiquidTemplate = template.FindNotificationSubjectTemplate();
            return dotLiquidTemplate != null ? RenderNotificationSubjectInternal(dotLiquidTemplate) : null;
        }


        private string? RenderNotificationAlertBody(CachedNotificationTemplate template)
        {
            Template? dotLiquidTemplate = template.FindNotificationAlertBodyTemplate();
            // Renders when a template exists or the body is marked as generated; otherwise the
            // alert body is null.
            return dotLiquidTemplate != null || template.IsNotificationGenerated ? RenderNotificationAlertBodyInternal(template, dotLiquidTemplate!) : null;
        }

        private string? RenderEmailBody(CachedNotificationTemplate template)
        {
            var dotLiquidTemplate = template.FindEmailBodyTemplate();

            string? emailBody = null;

            if (dotLiquidTemplate != null || template.IsEmailGenerated)
            {
                // Header and Footer wrap the rendered text; a null Header or Footer concatenates
                // as an empty string.
                emailBody = template.Header + RenderEmailBodyInternal(template, dotLiquidTemplate!) + template.Footer;
            }

            // Triggered when the template renderer is created only to test notification template
            if (this.IsInSendTestNotificationMode)
            {
                // The info text is appended even when no body was rendered, so a test email body
                // is never null.
                var sb = new StringBuilder();
                sb.Append(emailBody ?? string.Empty);

                string description = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Metadata_NotificationMetadata_CreateNotificationPattern_Info;

                if (template.IsEmailInHtml)
                {
                    // In HTML the description sits in one paragraph between two line breaks on
                    // each side; in plain text it gets three newlines before and two after.
                    sb.AppendFormat("<p>{0}<br>{0}<br>{1}<br>{0}<br>{0}</p>", Environment.NewLine, description);
                }
                else
                {
                    sb.AppendFormat("{0}{0}{0}{1}{0}{0}", Environment.NewLine, description);
                }

                emailBody = sb.ToString();
            }

            return emailBody;
        }

        private string? RenderNotificationBody(CachedNotificationTemplate template)
        {
            var dotLiquidTemplate = template.FindNotificationBodyTemplate();

            string? notificationBody = null;

            // Same rules as the email body, but checks IsNotificationGenerated and
            // IsNotificationInHtml instead.
            if (dotLiquidTemplate != null || template.IsNotificationGenerated)
            {
                notificationBody = template.Header + RenderNotificationBodyInternal(template, dotLiquidTemplate!) + template.Footer;
            }

            // Triggered when the template renderer is created only to test notification template
            if (this.IsInSendTestNotificationMode)
            {
                var sb = new StringBuilder();
                sb.Append(notificationBody ?? string.Empty);

                string description = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_Metadata_NotificationMetadata_CreateNotificationPattern_Info;

                if (template.IsNotificationInHtml)
                {
                    sb.AppendFormat("<p>{0}<br>{0}<br>{1}<br>{0}<br>{0}</p>", Environment.NewLine, description);
                }
                else
                {
                    sb.AppendFormat("{0}{0}{0}{1}{0}{0}", Environment.NewLine, description);
                }

                notificationBody = sb.ToString();
            }

            return notificationBody;
        }

        /// <summary>
        /// Returns null when no recipients remain and createPatternWithoutRecipients is false;
        /// otherwise builds and fills a new pattern in the renderer's session.
        /// </summary>
        public virtual NotificationPattern? CreateNotificationPattern(CachedNotificationTemplate template
            , string notificationEvent, bool createPatternWithoutRecipients = false)
        {
            NotificationPattern? pattern = null;

            var recipients = this.GetRecipients(template);

            // The triggering user is removed only when all of these hold: there is one, no
            // explicit allowance, they have a recipient Guid, they disabled notifications about
            // their own changes, and this is not a test send. For example, user G with that
            // setting off is removed, and if G was the only recipient the method returns null.
            if (this.TriggeredBy != null && !this.ExplicitlyAllowNotificationForCurrentUser)
            {
                var recipientGuid = this.TriggeredBy.NotificationRecipientGuid;

                if (recipientGuid != null && !this.TriggeredBy.NotificationAboutMyChangesEnabled && !this.IsInSendTestNotificationMode)
                {
                    recipients.Remove(recipientGuid.Value);
                }
            }

            if (recipients.Count > 0 || createPatternWithoutRecipients)
            {
                pattern = new NotificationPattern(Session.Session);

                // Type and id are set only when there is a target object, which a test
                // notification may lack.
                if (this.TargetObject != null)
                {
                    pattern.TargetObjectType = this.TargetObject.ClassInfo.ClassType.ToBusinessModelType();
                    pattern.TargetObjectId = this.TargetObject.Guid;
                }

                pattern.TriggeredByGuid = this.TriggeredBy?.Guid;
                pattern.TriggeredByUserName = this.TriggeredBy?.UserName;

                pattern.IsApplicationNotification = template.IsApplicationNotification;
                pattern.IsEmailNotification = template.IsEmailNotification;

                // Each channel is rendered only when the template enables it, so the other
                // channel's fields stay unset.
                if (pattern.IsEmailNotification)
                {
                    pattern.EmailSubject = RenderEmailSubejct(template);
                    pattern.EmailBody = RenderEmailBody(template);
                }

                if (pattern.IsApplicationNotification)
                {
                    pattern.NotificationSubject = RenderNotificationSubejct(template);
                    pattern.NotificationAlertBody = RenderNotificationAlertBody(template);
                    pattern.NotificationBody = RenderNotificationBody(template);
                }

                pattern.NotificationEvent = notificationEvent;

                pattern.IsEmailInHtml = template.IsEmailInHtml;
                pattern.IsNotificationInHtml = template.IsNotificationInHtml;
                pattern.TargetObjectName = this.TargetObjectName;
                pattern.NotificationTemplateName = template.Name;
                pattern.NotificationTemplateId = template.Id;
                // The deduplicated recipient set is stored as one string through the value
                // converter.
                pattern.RecipientsString = ShortGuidHashSetValueConverter.ConvertHashSetToString(recipients);

                // Called after every field is assigned, so it sees the complete pattern.
                pattern.ExecuteOnSavingManually();

                return pattern;
            }
            return null;
        }

        /// <summary>
        /// Gathers recipients in this order: AdditionalRecipients, then (outside test mode) the
        /// template's recipient string, extra subscribers and finally watchers. The HashSet drops
        /// duplicates, so a Guid listed by several sources appears once.
        /// </summary>
        protected HashSet<Guid> GetRecipients(CachedNotificationTemplate template)
        {
            var collection = new HashSet<Guid>(10);

            if (this.AdditionalRecipients != null && this.AdditionalRecipients.Count > 0)
            {
                foreach (var recipient in this.AdditionalRecipients)
                {
                    collection.Add(recipient);
                }
            }

            // The early return also skips extra subscribers and watchers.
            if (IsInSendTestNotificationMode)
            {
                // Just ignore all the rest of subscribers, leave them for themselves
                return collection;
            }

            if (!string.IsNullOrWhiteSpace(template.Recipients))
            {
                foreach (var recipient in ShortGuidHashSetValueConverter.ConvertStringToEnumerable(template.Recipients))
                {
                    collection.Add(recipient);
                }
            }

            var extraSubscribers = template.GetExtraSubscribers();

            if (extraSubscribers != null && extraSubscribers.Count > 0)
            {
                // A "Watchers" entry is not resolved as a path; it only sets the flag, and
                // watchers are added after all other subscriber paths.
                AddExtraSubscribers(collection, extraSubscribers, out var containsWatchers);
                if (containsWatchers)
                {
                    AddWatchers(collection);
                }
            }

            return collection;
        }

        protected virtual void AddExtraSubscribers(HashSet<Guid> collection,
                                                          IReadOnlyList<string> extraSubscribers,
                                                          out bool containsWatchers)
        {
            containsWatchers = false;

            // If the target object does not implement IExtraSubscribers, nothing is added and
            // containsWatchers stays false, so watchers are skipped too.
            if (this.TargetObject is IExtraSubscribers extraSubscribersObj)
            {
                foreach (var subscriberPath in extraSubscribers)
                {
                    if (subscriberPath != "Watchers")
                    {
                        extraSubscribersObj.FillExtraSubscribers(collection, subscriberPath);
                    }
                    else
                    {
                        containsWatchers = true;
                    }
                }
            }
        }

        protected virtual void AddWatchers(HashSet<Guid> recipients)
        {
            if (this.TargetObject is IWatchersSupported watchersObj)
            {
                HashSet<Guid>? watchers = watchersObj.GetWatchers();

                // A null watcher set compares as false here, so nothing is added.
                if (watchers?.Count > 0)
                {
                    ((ICollection<Guid>)recipients).AddRange(watchers);
                }
            }
        }

        /// <summary>
        /// Name precedence: the auditable name first, then INamedObject.Name, then null for a null
        /// object, else ToString.
        /// </summary>
        protected string GetTargetObjectName(object obj)
        {
            if (obj is IAuditingSupported auditingSupported)
            {
                return auditingSupported.GetAuditableName();
            }
            else if (obj is INamedObject namedObject)
            {
                return namedObject.Name;
            }
            else if (obj == null)
            {
                return null!;
            }
            else
            {
                return obj.ToString()!;
            }
        }

        /// <summary>
        /// Rebuilds the body by copying the text between parsed links and replacing each link with
        /// its tag value or its display text. The links must be in ascending order and must not
        /// overlap; otherwise Substring gets a negative length.
        /// </summary>
        protected string PostProcessBody(string body, bool isNotificationLinkAllowed)
        {
            string processedBody = body;

            var notificationLinks = NotificationContentParser.ParseNotificationAttributes(body);

            // With no links, the original string is returned without building a new one.
            if (notificationLinks.Count > 0)
            {
                var sb = new StringBuilder();
                var lastEndIndex = 0;

                foreach (var notificationLink in notificationLinks)
                {
                    // Example: a link from index 3 to 9 in a 13-character body first copies
                    // characters 0 to 2, then the replacement, and the tail from 9 is copied after
                    // the loop.
                    var preAnchorText = body.Substring(lastEndIndex, notificationLink.StartIndex - lastEndIndex);
                    sb.Append(preAnchorText);

                    NotificationTag notificationTag = notificationLink.BuildTag(Session);

                    // Falls back to the display text when links are disallowed or the tag resolved
                    // to a blank value.
                    if (!isNotificationLinkAllowed
                        || string.IsNullOrWhiteSpace(notificationTag.Value))
                    {
                        sb.Append(notificationLink.DisplayText);
                    }
                    else
                    {
                        sb.Append(notificationTag.Value);
                    }

                    lastEndIndex = notificationLink.EndIndex;
                }

                // Append the text after the last match
                sb.Append(body.AsSpan(lastEndIndex));

                processedBody = sb.ToString();
            }

            return processedBody;
        }
    }
}
