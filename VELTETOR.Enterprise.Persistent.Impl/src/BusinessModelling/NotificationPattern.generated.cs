/*
 * Holds the generated half of NotificationPattern: backing fields, property name and size
 * constants, lifecycle overrides and the entity registration. Most lifecycle overrides only
 * forward to the base class. The save hook is where behaviour lives: it stamps the insert date on
 * a new object and deletes any pattern whose template id is 0. RegisterEntity describes the same
 * members to the model builder, with lambdas and settings mirroring the attributes in the other
 * half, so names, sizes and converters must be kept in step in both places. The name constants are
 * the strings used alike by SetPropertyValue, GetCollection and the builder.
 */
using System;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class NotificationPattern
{
    /// <summary>
    /// The only persisted storage for DateInsert. The column takes the property's name, values pass
    /// through GeneralDateTimeConverter, and the public property reads the field through a
    /// PersistentAlias.
    /// </summary>
    [Persistent(DateInsertPropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateInsert;
    public const string DateInsertPropertyName = "DateInsert";
    DateTime? dateProcessed;
    public const string DateProcessedPropertyName = "DateProcessed";
    public const string EmailBodyPropertyName = "EmailBody";
    /// <summary>
    /// -1 matches SizeAttribute.Unlimited, which the corresponding properties use. Bounded strings
    /// use the character counts shown, such as 200 for NotificationEvent and 50 for
    /// TriggeredByUserName.
    /// </summary>
    public const int EmailBodyPropertySize = -1;
    public const string EmailSubjectPropertyName = "EmailSubject";
    public const int EmailSubjectPropertySize = -1;
    int id;
    public const string IdPropertyName = "Id";
    bool isApplicationNotification;
    public const string IsApplicationNotificationPropertyName = "IsApplicationNotification";
    bool isEmailInHtml;
    public const string IsEmailInHtmlPropertyName = "IsEmailInHtml";
    bool isEmailNotification;
    public const string IsEmailNotificationPropertyName = "IsEmailNotification";
    bool isNotificationInHtml;
    public const string IsNotificationInHtmlPropertyName = "IsNotificationInHtml";
    bool isPushNotification;
    public const string IsPushNotificationPropertyName = "IsPushNotification";
    bool isSmsNotification;
    public const string IsSmsNotificationPropertyName = "IsSmsNotification";
    public const string NotificationAlertBodyPropertyName = "NotificationAlertBody";
    public const int NotificationAlertBodyPropertySize = -1;
    public const string NotificationBodyPropertyName = "NotificationBody";
    public const int NotificationBodyPropertySize = -1;
    public const string NotificationEventPropertyName = "NotificationEvent";
    public const int NotificationEventPropertySize = 200;
    public const string NotificationSubjectPropertyName = "NotificationSubject";
    public const int NotificationSubjectPropertySize = -1;
    int notificationTemplateId;
    public const string NotificationTemplateIdPropertyName = "NotificationTemplateId";
    public const string NotificationTemplateNamePropertyName = "NotificationTemplateName";
    public const int NotificationTemplateNamePropertySize = 255;
    public const string PushBodyPropertyName = "PushBody";
    public const int PushBodyPropertySize = -1;
    public const string RecipientsStringPropertyName = "RecipientsString";
    public const int RecipientsStringPropertySize = -1;
    public const string SmsBodyPropertyName = "SmsBody";
    public const int SmsBodyPropertySize = -1;
    Guid? targetObjectId;
    public const string TargetObjectIdPropertyName = "TargetObjectId";
    public const string TargetObjectNamePropertyName = "TargetObjectName";
    public const int TargetObjectNamePropertySize = 511;
    BusinessModelType targetObjectType;
    public const string TargetObjectTypePropertyName = "TargetObjectType";
    Guid? triggeredByGuid;
    public const string TriggeredByGuidPropertyName = "TriggeredByGuid";
    public const string TriggeredByUserNamePropertyName = "TriggeredByUserName";
    public const int TriggeredByUserNamePropertySize = 50;
    public const string TargetObjectTypeFullNamePropertyName = "TargetObjectTypeFullName";
    /// <summary>
    /// Free-join criteria that find the TypeObject whose Id equals this object's TargetObjectType
    /// and return its FullName. The ^ refers to the outer NotificationPattern, and Single expects
    /// at most one match.
    /// </summary>
    public const string TargetObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";
    /// <summary>
    /// Same text as the database form; the builder receives it as the in-memory variant of the
    /// alias.
    /// </summary>
    public const string TargetObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";
    public const string ApplicationNotificationsPropertyName = "ApplicationNotifications";
    public const string NotificationEmailsPropertyName = "NotificationEmails";

    /// <summary>
    /// Strings start empty rather than null, so every text property of a new object reads as empty
    /// before any setter runs.
    /// </summary>
    string emailBody = string.Empty;
    string emailSubject = string.Empty;
    string notificationAlertBody = string.Empty;
    string notificationBody = string.Empty;
    string notificationEvent = string.Empty;
    string notificationSubject = string.Empty;
    string notificationTemplateName = string.Empty;
    string pushBody = string.Empty;
    string recipientsString = string.Empty;
    string smsBody = string.Empty;
    string targetObjectName = string.Empty;
    string triggeredByUserName = string.Empty;
    
	/// <summary>
	/// Binds the object to the given session, which Recipients also uses for its query.
	/// </summary>
	public NotificationPattern(DevExpress.Xpo.Session session)
		: base(session)
	{	}

	protected override void AfterConstructionInternal()
	{
	    base.AfterConstructionInternal();
	}

	protected override void OnLoading()
	{
		base.OnLoading();
	}
	
	protected override void OnLoaded()
	{
		base.OnLoaded();
	}

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
	}

	/// <summary>
	/// Runs the base logic first, then stamps the insert time, then applies the template check. A
	/// pattern removed by OnSavingCore still gets its DateInsert set.
	/// </summary>
	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
		var utcNow = DateTimeProvider.Now;
		// Only new objects are stamped; saving an existing object leaves its original DateInsert
		// unchanged.
		if (IsNewObject)
		{
		    SetPropertyValue(DateInsertPropertyName, ref dateInsert, utcNow);
		}
		OnSavingCore();
	}
    /// <summary>
    /// Removes patterns that have no template: a NotificationTemplateId of 0 triggers Delete during
    /// the save itself. Because the type uses deferred deletion, Delete marks the object as deleted
    /// instead of removing its row at once.
    /// </summary>
    void OnSavingCore()
    {
        if (NotificationTemplateId==0)
        {
            Delete();
        }
    }
        
	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
	}

	protected override void OnDeletingInternal()
	{
		base.OnDeletingInternal();
	}
	
	protected override void OnDeletedInternal()
	{
		base.OnDeletedInternal();
	}

	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}
	
	protected override void CheckModel()
	{
    	base.CheckModel();
	}

	/// <summary>
	/// Registers NotificationPattern with the model builder. It gets its own table, deferred
	/// deletion, optimistic locking, a fixed TypeId, and auditing and notification turned off for
	/// the type and every scalar member. Each member is given a getter and, where writable, a
	/// setter lambda that goes through the public property, so the trimming and change notification
	/// in the setters still apply.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		EntityBuilder<NotificationPattern> builder = modelBuilder.Entity<NotificationPattern>()
			.MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(false).IsNotifiable(false)
			.TypeId(new Guid("52d5fc73-7051-41a1-aafc-2a302acedf24"));
		// Factory the builder uses to create instances from a unit of work, through the session
		// constructor.
		builder.Constructor(uow => new NotificationPattern(uow.Session));
		builder.ModelSource(XpoModelSource.Default);
		// DateInsert is registered with only a getter and as
		// NonPersistentPropertyAndIgnoreXpoAttributes, because its value is stored through the
		// dateInsert field and not through the property.
		builder.Property<DateTime>(DateInsertPropertyName).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).MemberType(ElrivioMemberType.NonPersistentPropertyAndIgnoreXpoAttributes).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
		builder.Property<DateTime?>(DateProcessedPropertyName).Getter(x => x.DateProcessed).Setter((obj, value) => obj.DateProcessed = value).ValueConverter(typeof(GeneralDateTimeConverter)).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(EmailBodyPropertyName).Getter(x => x.EmailBody).Setter((obj, value) => obj.EmailBody = value).MemberType(ElrivioMemberType.Persistent).Size(EmailBodyPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(EmailSubjectPropertyName).Getter(x => x.EmailSubject).Setter((obj, value) => obj.EmailSubject = value).MemberType(ElrivioMemberType.Persistent).Size(EmailSubjectPropertySize).IsAuditable(false).IsNotifiable(false);
		// Id is the only member flagged as key here, matching Key(true) on the property.
		builder.Property<int>(IdPropertyName).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).MemberType(ElrivioMemberType.Persistent).Key(true).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsApplicationNotificationPropertyName).Getter(x => x.IsApplicationNotification).Setter((obj, value) => obj.IsApplicationNotification = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsEmailInHtmlPropertyName).Getter(x => x.IsEmailInHtml).Setter((obj, value) => obj.IsEmailInHtml = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsEmailNotificationPropertyName).Getter(x => x.IsEmailNotification).Setter((obj, value) => obj.IsEmailNotification = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsNotificationInHtmlPropertyName).Getter(x => x.IsNotificationInHtml).Setter((obj, value) => obj.IsNotificationInHtml = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsPushNotificationPropertyName).Getter(x => x.IsPushNotification).Setter((obj, value) => obj.IsPushNotification = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<bool>(IsSmsNotificationPropertyName).Getter(x => x.IsSmsNotification).Setter((obj, value) => obj.IsSmsNotification = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(NotificationAlertBodyPropertyName).Getter(x => x.NotificationAlertBody).Setter((obj, value) => obj.NotificationAlertBody = value).MemberType(ElrivioMemberType.Persistent).Size(NotificationAlertBodyPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(NotificationBodyPropertyName).Getter(x => x.NotificationBody).Setter((obj, value) => obj.NotificationBody = value).MemberType(ElrivioMemberType.Persistent).Size(NotificationBodyPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(NotificationEventPropertyName).Getter(x => x.NotificationEvent).Setter((obj, value) => obj.NotificationEvent = value).MemberType(ElrivioMemberType.Persistent).Size(NotificationEventPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(NotificationSubjectPropertyName).Getter(x => x.NotificationSubject).Setter((obj, value) => obj.NotificationSubject = value).MemberType(ElrivioMemberType.Persistent).Size(NotificationSubjectPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<int>(NotificationTemplateIdPropertyName).Getter(x => x.NotificationTemplateId).Setter((obj, value) => obj.NotificationTemplateId = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(NotificationTemplateNamePropertyName).Getter(x => x.NotificationTemplateName).Setter((obj, value) => obj.NotificationTemplateName = value).MemberType(ElrivioMemberType.Persistent).Size(NotificationTemplateNamePropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(PushBodyPropertyName).Getter(x => x.PushBody).Setter((obj, value) => obj.PushBody = value).MemberType(ElrivioMemberType.Persistent).Size(PushBodyPropertySize).IsAuditable(false).IsNotifiable(false);
		// Only the packed string is registered. Recipients is not a builder member, so the
		// resolved collection itself is never stored.
		builder.Property<string>(RecipientsStringPropertyName).Getter(x => x.RecipientsString).Setter((obj, value) => obj.RecipientsString = value).MemberType(ElrivioMemberType.Persistent).Size(RecipientsStringPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(SmsBodyPropertyName).Getter(x => x.SmsBody).Setter((obj, value) => obj.SmsBody = value).MemberType(ElrivioMemberType.Persistent).Size(SmsBodyPropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<Guid?>(TargetObjectIdPropertyName).Getter(x => x.TargetObjectId).Setter((obj, value) => obj.TargetObjectId = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(TargetObjectNamePropertyName).Getter(x => x.TargetObjectName).Setter((obj, value) => obj.TargetObjectName = value).MemberType(ElrivioMemberType.Persistent).Size(TargetObjectNamePropertySize).IsAuditable(false).IsNotifiable(false);
		builder.Property<BusinessModelType>(TargetObjectTypePropertyName).Getter(x => x.TargetObjectType).Setter((obj, value) => obj.TargetObjectType = value).ValueConverter(typeof(BusinessModelTypeValueConverter)).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		// Read-only alias member: registered with both the database and in-memory expressions and
		// no setter.
		builder.Property<string>(TargetObjectTypeFullNamePropertyName).Getter(x => x.TargetObjectTypeFullName).PersistentAlias(TargetObjectTypeFullNameAliasExpression, TargetObjectTypeFullNameAliasExpressionInMemory).MemberType(ElrivioMemberType.PersistentAlias).IsAuditable(false).IsNotifiable(false);
		builder.Property<Guid?>(TriggeredByGuidPropertyName).Getter(x => x.TriggeredByGuid).Setter((obj, value) => obj.TriggeredByGuid = value).MemberType(ElrivioMemberType.Persistent).IsAuditable(false).IsNotifiable(false);
		builder.Property<string>(TriggeredByUserNamePropertyName).Getter(x => x.TriggeredByUserName).Setter((obj, value) => obj.TriggeredByUserName = value).MemberType(ElrivioMemberType.Persistent).Size(TriggeredByUserNamePropertySize).IsAuditable(false).IsNotifiable(false);
        // Both associations are one-to-many and aggregated. They use the same names as the
        // Association attributes on the properties, so renaming one side requires renaming the
        // other.
        builder.Property<XPCollection<ApplicationNotification>>(ApplicationNotificationsPropertyName).Getter(x => x.ApplicationNotifications).Association("ApplicationNotifications-NotificationPattern", AssociationType.OneToMany).Aggregated(true);
        builder.Property<XPCollection<NotificationEmail>>(NotificationEmailsPropertyName).Getter(x => x.NotificationEmails).Association("NotificationEmails-NotificationPattern", AssociationType.OneToMany).Aggregated(true);
	}
}
