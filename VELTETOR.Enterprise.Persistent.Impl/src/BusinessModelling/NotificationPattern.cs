/*
 * Defines the persistent notification pattern: one notification's content for email, SMS, push and
 * in-app channels, with its event, template, target object and triggering user. Recipients are
 * stored as a packed string of short GUIDs in RecipientsString. On first access they are resolved
 * into an in-memory collection of NotificationRecipient objects queried through the same session.
 * A non-persistent flag lets the notification system mark objects it created, so a new, unsaved
 * marked object can be recognised when a commit is repeated. Child application notifications and
 * emails are aggregated under the pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo.ValueConverters;


namespace VELTETOR.Enterprise.BusinessModelling
{
    [DeferredDeletion(true)]
    [ModelDefault("AllowEdit", "False")]
    public sealed partial class NotificationPattern : ElrivioBaseObject,
        IIntIdentifiedObject, IDateInsert
    {
        /// <summary>
        /// Cache for Recipients; it stays null until the getter first runs, and the same collection
        /// is returned for the rest of this instance's life.
        /// </summary>
        XPCollection<NotificationRecipient> parties;
        /// <summary>
        /// Held only in memory and never saved, so it is false on any object loaded from the
        /// database until MarkAsCreatedByNotificationSystem is called.
        /// </summary>
        [NonPersistent] bool CratedByNotificationSystem { get; set; }

        /// <summary>
        /// Converts RecipientsString to a set of GUIDs, queries matching NotificationRecipient
        /// objects by Guid, and adds them to a collection with loading disabled so it never fetches
        /// on its own. For example, a string holding two ids yields at most two recipients, because
        /// ids with no matching object are simply absent. Edits to RecipientsString after the first
        /// read do not rebuild the cached collection.
        /// </summary>
        public XPCollection<NotificationRecipient> Recipients
        {
            get
            {
                if (parties == null)
                {
                    parties = new XPCollection<NotificationRecipient>(Session)
                    {
                        LoadingEnabled = false
                    };
                    // Stays null when there are no ids, so an empty RecipientsString skips the
                    // query and yields an empty collection.
                    var items = (IQueryable<NotificationRecipient>)null;
                    var ids = ShortGuidHashSetValueConverter.ConvertStringToHashSet(RecipientsString).ToArray();
                    if (ids.Length > 0)
                    {
                        items = Session.Query<NotificationRecipient>().Where(x => ids.Contains(x.Guid));
                    }
                    // ToArray runs the query at this point; the null case falls back to an empty
                    // array, so AddRange always receives a value.
                    var references = items?.ToArray() ?? Array.Empty<NotificationRecipient>();
                    parties.AddRange(references);
                }

                return parties;
            }
        }

        public void MarkAsCreatedByNotificationSystem()
        {
            CratedByNotificationSystem = true;
        }

        /// <summary>
        /// True only while the object has never been saved and was marked by the notification
        /// system.
        /// </summary>
        public bool ShouldBeDeletedOnRepeatedCommit()
        {
            return IsNewObject && CratedByNotificationSystem;
        }

        /// <summary>
        /// Read-only: the value comes from the dateInsert field, which is set on the first save.
        /// The property is hidden from all views and excluded from cloning.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert { get { return dateInsert; } }

        /// <summary>
        /// Nullable and indexed without uniqueness, so many patterns may share one processed time.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[Indexed(Unique = false)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		public DateTime? DateProcessed { get => dateProcessed; set => SetPropertyValue(DateProcessedPropertyName, ref dateProcessed, value); }

		/// <summary>
		/// Every string setter in this class passes the value through StringUtils.TrimToEmptyString
		/// before SetPropertyValue stores it and raises change notification.
		/// </summary>
		[Size(SizeAttribute.Unlimited)]
		public string EmailBody { get => emailBody; set => SetPropertyValue(EmailBodyPropertyName, ref emailBody, StringUtils.TrimToEmptyString(value)); }

		[Size(SizeAttribute.Unlimited)]
		public string EmailSubject { get => emailSubject; set => SetPropertyValue(EmailSubjectPropertyName, ref emailSubject, StringUtils.TrimToEmptyString(value)); }

		[Key(true)]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id { get => id; set => id = value; }

		/// <summary>
		/// ImmediatePostData on each channel flag makes the UI post the change at once, before the
		/// object is saved.
		/// </summary>
		[ImmediatePostData]
		public bool IsApplicationNotification { get => isApplicationNotification; set => SetPropertyValue(IsApplicationNotificationPropertyName, ref isApplicationNotification, value); }

		[ImmediatePostData]
		public bool IsEmailInHtml { get => isEmailInHtml; set => SetPropertyValue(IsEmailInHtmlPropertyName, ref isEmailInHtml, value); }

		[ImmediatePostData]
		public bool IsEmailNotification { get => isEmailNotification; set => SetPropertyValue(IsEmailNotificationPropertyName, ref isEmailNotification, value); }

		[ImmediatePostData]
		public bool IsNotificationInHtml { get => isNotificationInHtml; set => SetPropertyValue(IsNotificationInHtmlPropertyName, ref isNotificationInHtml, value); }

		[ImmediatePostData]
		public bool IsPushNotification { get => isPushNotification; set => SetPropertyValue(IsPushNotificationPropertyName, ref isPushNotification, value); }

		[ImmediatePostData]
		public bool IsSmsNotification { get => isSmsNotification; set => SetPropertyValue(IsSmsNotificationPropertyName, ref isSmsNotification, value); }

		[Size(SizeAttribute.Unlimited)]
		public string NotificationAlertBody { get => notificationAlertBody; set => SetPropertyValue(NotificationAlertBodyPropertyName, ref notificationAlertBody, StringUtils.TrimToEmptyString(value)); }

		[Size(SizeAttribute.Unlimited)]
		public string NotificationBody { get => notificationBody; set => SetPropertyValue(NotificationBodyPropertyName, ref notificationBody, StringUtils.TrimToEmptyString(value)); }

		[Size(NotificationEventPropertySize)]
		public string NotificationEvent { get => notificationEvent; set => SetPropertyValue(NotificationEventPropertyName, ref notificationEvent, StringUtils.TrimToEmptyString(value)); }

		[Size(SizeAttribute.Unlimited)]
		public string NotificationSubject { get => notificationSubject; set => SetPropertyValue(NotificationSubjectPropertyName, ref notificationSubject, StringUtils.TrimToEmptyString(value)); }

		/// <summary>
		/// A value of 0 here makes the pattern delete itself during saving.
		/// </summary>
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		public int NotificationTemplateId { get => notificationTemplateId; set => SetPropertyValue(NotificationTemplateIdPropertyName, ref notificationTemplateId, value); }

		[Size(NotificationTemplateNamePropertySize)]
		public string NotificationTemplateName { get => notificationTemplateName; set => SetPropertyValue(NotificationTemplateNamePropertyName, ref notificationTemplateName, StringUtils.TrimToEmptyString(value)); }

		[Size(SizeAttribute.Unlimited)]
		public string PushBody { get => pushBody; set => SetPropertyValue(PushBodyPropertyName, ref pushBody, StringUtils.TrimToEmptyString(value)); }

		/// <summary>
		/// Holds the recipient GUIDs in the packed form read by ShortGuidHashSetValueConverter. It
		/// is hidden at design time, while Recipients exposes the resolved objects.
		/// </summary>
		[MemberDesignTimeVisibility(false)]
		[Size(SizeAttribute.Unlimited)]
		public string RecipientsString { get => recipientsString; set => SetPropertyValue(RecipientsStringPropertyName, ref recipientsString, StringUtils.TrimToEmptyString(value)); }

		[Size(SizeAttribute.Unlimited)]
		public string SmsBody { get => smsBody; set => SetPropertyValue(SmsBodyPropertyName, ref smsBody, StringUtils.TrimToEmptyString(value)); }

		public Guid? TargetObjectId { get => targetObjectId; set => SetPropertyValue(TargetObjectIdPropertyName, ref targetObjectId, value); }

		[Size(TargetObjectNamePropertySize)]
		public string TargetObjectName { get => targetObjectName; set => SetPropertyValue(TargetObjectNamePropertyName, ref targetObjectName, StringUtils.TrimToEmptyString(value)); }

		[ValueConverter(typeof(BusinessModelTypeValueConverter))]
		public BusinessModelType TargetObjectType { get => targetObjectType; set => SetPropertyValue(TargetObjectTypePropertyName, ref targetObjectType, value); }

		public Guid? TriggeredByGuid { get => triggeredByGuid; set => SetPropertyValue(TriggeredByGuidPropertyName, ref triggeredByGuid, value); }

		[Size(TriggeredByUserNamePropertySize)]
		public string TriggeredByUserName { get => triggeredByUserName; set => SetPropertyValue(TriggeredByUserNamePropertyName, ref triggeredByUserName, StringUtils.TrimToEmptyString(value)); }

		/// <summary>
		/// In memory the getter returns null when TargetObjectType is null. In queries, the alias
		/// expression looks up the full name from the matching type record instead.
		/// </summary>
		[Browsable(false)]
		[PersistentAlias(TargetObjectTypeFullNameAliasExpression)]
		public string TargetObjectTypeFullName => TargetObjectType?.GetFullName();

        #region Associations

        /// <summary>
        /// Aggregated, so these application notifications are treated as owned by the pattern.
        /// </summary>
        [Aggregated]
        [Association("ApplicationNotifications-NotificationPattern")]
        public XPCollection<ApplicationNotification> ApplicationNotifications { get { return GetCollection<ApplicationNotification>(ApplicationNotificationsPropertyName); } }

        [Aggregated]
        [Association("NotificationEmails-NotificationPattern")]
        public XPCollection<NotificationEmail> NotificationEmails { get { return GetCollection<NotificationEmail>(NotificationEmailsPropertyName); } }
        #endregion
    }

}
