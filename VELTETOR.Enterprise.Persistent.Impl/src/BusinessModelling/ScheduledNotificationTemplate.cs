/*
 * Defines the scheduled kind of notification template, adding a cron schedule and two delivery
 * flags to the fields inherited from NotificationTemplate. On save, validation checks the cron
 * expression and requires it for enabled templates. Appearance rules disable the
 * application-notification or email fields while their switches are off. String setters normalise
 * input before it is stored. RegisterEntity mirrors the attribute mapping for the custom model
 * builder, with NotificationTemplate as parent.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// SkipNullOrEmptyValues is false and no target criteria is set, so this rule runs on an empty
/// expression and on disabled templates too. Whether an empty value passes is decided by
/// IsValidCronExpression.
/// </summary>
[RuleCriteria("VR_ScheduledNotificationTemplate_CronExpression_Valid", DefaultContexts.Save, "IsValidCronExpression(CronExpression)", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "CronExpression_Valid", CustomMessageTemplate = "Must be valid Cron expression.", UsedProperties = "CronExpression")]
[AppearanceRule("IsApplicationNotification_Is_False", AppearanceItemType.ViewItem, TargetItems = "NotificationAlertBody, NotificationBody, NotificationSubject, IsNotificationInHtml", Context = "Any", Criteria = "IsApplicationNotification = False", Enabled = DevExpress.Utils.DefaultBoolean.False)]
[AppearanceRule("IsEmailNotification_Is_False", AppearanceItemType.ViewItem, TargetItems = "EmailSubject, EmailBody, IsEmailInHtml", Context = "Any", Criteria = "IsEmailNotification = False", Enabled = DevExpress.Utils.DefaultBoolean.False)]
[MapInheritance(MapInheritanceType.OwnTable)]
[DeferredDeletion(true)]
public sealed class ScheduledNotificationTemplate : NotificationTemplate, ICronExpressionOwner {
	/// <summary>
	/// Reports the Scheduled template type to the base class.
	/// </summary>
	protected override NotificationTemplateType GetTemplateType() {
		return NotificationTemplateType.Scheduled;
	}

	public const string CronDescriptionPropertyName = "CronDescription";

	/// <summary>
	/// Column length limit for CronDescription. Both the Size attribute and RegisterEntity use this
	/// constant, so changing it changes both.
	/// </summary>
	public const int CronDescriptionPropertySize = 255;

	private string cronDescription = String.Empty;
	[Size(CronDescriptionPropertySize)]
	public string CronDescription {
		get {
			return this.cronDescription;
		}
		set {
			// Input passes through TrimToEmptyString before SetPropertyValue compares and stores
			// it, so the stored and compared value is the normalised one.
			this.SetPropertyValue(CronDescriptionPropertyName, ref this.cronDescription, value.TrimToEmptyString());
		}
	}

	public const string CronExpressionPropertyName = "CronExpression";

	public const int CronExpressionPropertySize = 100;

	private string cronExpression = String.Empty;
	/// <summary>
	/// Required only when IsEnabled is True. A disabled template passes this rule with an empty
	/// expression, but the class-level validity rule still applies to it.
	/// </summary>
	[RuleRequiredField("VR_ScheduledNotificationTemplate_CronExpression_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled=True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
	[EditorAlias("ELRIVIO CronExpressionTemplatePropertyEditor")]
	[Size(CronExpressionPropertySize)]
	[LocalizableData(false)]
	public string CronExpression {
		get {
			return this.cronExpression;
		}
		set {
			this.SetPropertyValue(CronExpressionPropertyName, ref this.cronExpression, value.TrimToEmptyString());
		}
	}

	public const string EveryObjectInSeparateNotificationPropertyName = "EveryObjectInSeparateNotification";

	private bool everyObjectInSeparateNotification;
	/// <summary>
	/// ImmediatePostData commits each toggle at once, so views that depend on the flag refresh
	/// right away.
	/// </summary>
	[ImmediatePostData]
	[IgnoreSystemObjectValidation]
	public bool EveryObjectInSeparateNotification {
		get {
			return this.everyObjectInSeparateNotification;
		}
		set {
			this.SetPropertyValue(EveryObjectInSeparateNotificationPropertyName, ref this.everyObjectInSeparateNotification, value);
		}
	}

	public const string SendNotificationIfEmptyPropertyName = "SendNotificationIfEmpty";

	private bool sendNotificationIfEmpty;
	[ImmediatePostData]
	[IgnoreSystemObjectValidation]
	public bool SendNotificationIfEmpty {
		get {
			return this.sendNotificationIfEmpty;
		}
		set {
			this.SetPropertyValue(SendNotificationIfEmptyPropertyName, ref this.sendNotificationIfEmpty, value);
		}
	}

	/// <summary>
	/// RegisterEntity's constructor delegate creates instances through this same session overload.
	/// </summary>
	public ScheduledNotificationTemplate(Session session)
		: base(session) {
	}

	/// <summary>
	/// These overrides only forward to NotificationTemplate. Added logic should keep the base call
	/// so inherited behaviour still runs.
	/// </summary>
	protected override void AfterConstructionInternal() {
		base.AfterConstructionInternal();
	}

	protected override void OnLoading() {
		base.OnLoading();
	}

	protected override void OnLoaded() {
		base.OnLoaded();
	}

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
	}

	protected override void OnSavingInternal() {
		base.OnSavingInternal();
	}

	protected override void OnSavedInternal() {
		base.OnSavedInternal();
	}

	protected override void OnDeletingInternal() {
		base.OnDeletingInternal();
	}

	protected override void OnDeletedInternal() {
		base.OnDeletedInternal();
	}

	public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
		base.InitializePersistentPropertyCalculations(property);
	}

	protected override void CheckModel() {
		base.CheckModel();
	}

	/// <summary>
	/// This type is mapped with deferred deletion, optimistic locking, auditing and notifications
	/// all enabled. Parent ties it to NotificationTemplate for OwnTable inheritance. Each of the
	/// four properties is registered with the same size limit as its attribute, where one exists.
	/// </summary>
	public static void RegisterEntity(Xpo.Model.Core.ModelBuilder modelBuilder) {
		var entityBuilder = modelBuilder.Entity<ScheduledNotificationTemplate>()
			.Parent(modelBuilder.Entity<NotificationTemplate>())
			.MapInheritance(MapInheritanceType.OwnTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.IsNotifiable(true)
			.TypeId(new Guid("6c3264a0-81da-4e13-9d2e-fabd07f10ee6"));
		entityBuilder.Constructor((x) => new ScheduledNotificationTemplate(x.Session));
		entityBuilder.ModelSource(Xpo.Model.XpoModelSource.XpoMetadata);
		entityBuilder.Property<string>(CronDescriptionPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Getter((x) => x.CronDescription)
			.Setter((obj, value) => obj.CronDescription = value)
			.Size(CronDescriptionPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);
		entityBuilder.Property<string>(CronExpressionPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Getter((x) => x.CronExpression)
			.Setter((obj, value) => obj.CronExpression = value)
			.Size(CronExpressionPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);
		entityBuilder.Property<bool>(EveryObjectInSeparateNotificationPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Getter((x) => x.EveryObjectInSeparateNotification)
			.Setter((obj, value) => obj.EveryObjectInSeparateNotification = value)
			.IsAuditable(true)
			.IsNotifiable(true);
		entityBuilder.Property<bool>(SendNotificationIfEmptyPropertyName)
			.MemberType(Xpo.Model.ElrivioMemberType.Xpo)
			.Getter((x) => x.SendNotificationIfEmpty)
			.Setter((obj, value) => obj.SendNotificationIfEmpty = value)
			.IsAuditable(true)
			.IsNotifiable(true);
	}

}
