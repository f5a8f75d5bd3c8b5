/*
 * Defines the persisted settings of one scheduled report delivery: which report to render, on what
 * cron schedule, in which export format, and whether it is written to a file or mailed to
 * recipients using a body-template report. Validation attributes switch required fields on the
 * IsEnabled and IsFileExportOnly flags. AfterConstructionInternal fills identity, owner and
 * defaults from the system configuration when a new instance is created. OnSavingInternal stamps
 * audit dates and the last author on every save. RegisterEntity repeats the attribute metadata for
 * the ModelBuilder, so both descriptions have to be edited together.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Data.Common;


/// <summary>
/// Exports report to the file or e-mail message with attachment.
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
[RuleCriteria("VR_ReportDelivery_XtraReport_DataTypeName_Zvolena_sablona_reportu_musi_mit_nastaven_typ_objektu_ke_kteremu_se_vztahuje_tj__XtraReport_DataTypeName_nesmi_byt_null", DefaultContexts.Save, "XtraReport.ReportObjectType IS NOT NULL", CustomMessageTemplate = "Zvolená šablona reportu musí mít nastaven typ objektu, ke kterému se vztahuje tj. XtraReport.ReportObjectType nesmi byt null.", TargetCriteria = nameof(IsEnabled) + " = True", UsedProperties = nameof(XtraReport))]
[RuleCriteria("VR_ReportDelivery_CronExpression_Valid", DefaultContexts.Save, "IsValidCronExpression(CronExpression)", CustomMessageTemplate = "Must be valid Cron expression.", UsedProperties = nameof(CronExpression))]
public class ReportDelivery
    : ElrivioBaseObject
    , ICronExpressionOwner
    , IEnableDisable
    , IInt32ApplicationObject
    , IElrivioApplicationObject
    , IElrivioRootObject
    , IAuditingSupported
    , IGuidIdentifiedObject
    , IDateInsertUpdate
    , IDateInsert
    , IDateUpdate
    , IGuidIdentifiedEditableObject
    , IIdOriginalSupported
    , INotificationSupported
    , IObjectOwnerAndLastAuthor
    , IObjectLastUpdateAuthor
    , IObjectOwner
    , INamingSupported
    , INamedObject
    , IInt32IdentifiedObject
    , IIntIdentifiedObject
    , ITaggingSupported
{
    /// <summary>
    /// The *PropertyName constants are the keys passed to SetPropertyValue and to builder.Property
    /// in RegisterEntity. Renaming a property means changing its constant too, or the change
    /// notifications and the registered metadata will name a different member.
    /// </summary>
    public const string CronDescriptionPropertyName = "CronDescription";

    /// <summary>
    /// The *PropertySize constants are used both by the [Size] attributes and by builder.Size,
    /// which keeps the column length and the registered metadata equal.
    /// </summary>
    public const int CronDescriptionPropertySize = 255;

    public const string CronExpressionPropertyName = "CronExpression";

    public const int CronExpressionPropertySize = 100;

    /// <summary>
    /// Stored under the column name DateInsert through GeneralDateTimeConverter. It has no setter,
    /// and OnSavingInternal writes it only on the first save of a new object.
    /// </summary>
    [Persistent("DateInsert")]
    [ValueConverter(typeof(ValueConverters.GeneralDateTimeConverter))]
    private System.DateTime dateInsert;

    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// Written on every save by OnSavingInternal, and exposed only through the read-only DateUpdate
    /// alias.
    /// </summary>
    [Persistent("DateUpdate")]
    [ValueConverter(typeof(ValueConverters.GeneralDateTimeConverter))]
    private System.DateTime dateUpdate;

    public const string DateUpdatePropertyName = "DateUpdate";

    public const string DescriptionPropertyName = "Description";

    public const int DescriptionPropertySize = 2000;

    public const string ExportDirectoryPathMaskedPropertyName = "ExportDirectoryPathMasked";

    public const int ExportDirectoryPathMaskedPropertySize = 2048;

    public const string ExportFileNameMaskedPropertyName = "ExportFileNameMasked";

    public const int ExportFileNameMaskedPropertySize = 1024;

    private ExportFormat exportFormat;

    public const string ExportFormatPropertyName = "ExportFormat";

    private System.Guid guid;

    public const string GuidPropertyName = "Guid";

    /// <summary>
    /// Key field for the object; its Id property is marked [Key(true)].
    /// </summary>
    private int id;

    public const string IdPropertyName = "Id";

    public const string IdOriginalPropertyName = "IdOriginal";

    public const int IdOriginalPropertySize = 255;

    private bool isEmptyReportDeliveryEnabled;

    public const string IsEmptyReportDeliveryEnabledPropertyName = "IsEmptyReportDeliveryEnabled";

    private bool isEnabled;

    public const string IsEnabledPropertyName = "IsEnabled";

    private bool isFileExportOnly;

    public const string IsFileExportOnlyPropertyName = "IsFileExportOnly";

    public const string MailSubjectPropertyName = "MailSubject";

    public const int MailSubjectPropertySize = 255;

    public const string NamePropertyName = "Name";

    public const int NamePropertySize = 255;

    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    private int? objectOwnerId;

    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

    public const int ObjectOwnerNamePropertySize = 100;

    private MailBodyFormat preferedMailBodyFormat;

    public const string PreferedMailBodyFormatPropertyName = "PreferedMailBodyFormat";

    /// <summary>
    /// Optional reference to the report that renders the e-mail body. It is required only when
    /// IsFileExportOnly is false.
    /// </summary>
    private BaseReport mailBodyTemplate;

    public const string MailBodyTemplatePropertyName = "MailBodyTemplate";

    public const string RecipientsPropertyName = "Recipients";

    public const string ReportDeliveryEmailMessagesPropertyName = "ReportDeliveryEmailMessages";

    private ReportDeliveryGroup reportDeliveryGroup;

    public const string ReportDeliveryGroupPropertyName = "ReportDeliveryGroup";

    public const string ReportDeliveryToRecipientLinksPropertyName = "ReportDeliveryToRecipientLinks";

    private BaseReport xtraReport;

    public const string XtraReportPropertyName = "XtraReport";

    /// <summary>
    /// Cache for the TagCollection wrapper. It stays null until the TagCollection getter first
    /// runs.
    /// </summary>
    private TagCollection tagCollection;

    /// <summary>
    /// All string fields start as empty rather than null. The trimming setters also pass every
    /// assigned value through StringUtils.TrimToEmptyString.
    /// </summary>
    private string cronDescription = string.Empty;

    private string cronExpression = string.Empty;

    private string description = string.Empty;

    private string exportDirectoryPathMasked = string.Empty;

    private string exportFileNameMasked = string.Empty;

    private string idOriginal = string.Empty;

    private string mailSubject = string.Empty;

    private string name = string.Empty;

    private string objectLastUpdateAuthorName = string.Empty;

    private string objectOwnerName = string.Empty;

    private string tags = string.Empty;

    /// <summary>
    /// Only hands the session to the base class. Defaults are applied in AfterConstructionInternal,
    /// so the object initialization path runs them, not this constructor.
    /// </summary>
    public ReportDelivery(Session session)
        : base(session)
    {
    }

    /// <summary>
    /// Gets or sets the description for human interpretation of the value of <see cref="CronExpression"/> property.
    /// </summary>
    [Size(CronDescriptionPropertySize)]
    public string CronDescription
    {
        get
        {
            return this.cronDescription;
        }
        set
        {
            // The value is trimmed before SetPropertyValue compares it, so assigning " x " and
            // then "x" counts as a single change.
            SetPropertyValue(CronDescriptionPropertyName, ref this.cronDescription, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the CRON expression which represents the scheduler periodicity.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_CronExpression_RequiredField", DefaultContexts.Save, TargetCriteria=nameof(IsEnabled) + "=True")]
    [EditorAlias("ELRIVIO CronExpressionTemplatePropertyEditor")]
    [Size(CronExpressionPropertySize)]
    [LocalizableData(false)]
    public string CronExpression
    {
        get
        {
            return this.cronExpression;
        }
        set
        {
            SetPropertyValue(CronExpressionPropertyName, ref this.cronExpression, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Read-only alias of the dateInsert field. UI and clone code cannot set it; only the save path
    /// writes it.
    /// </summary>
    [PersistentAlias(nameof(dateInsert))]
    [ReadOnlyPersistentProperty]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [NonCloneable()]
    public System.DateTime DateInsert
    {
        get
        {
            return this.dateInsert;
        }
    }

    /// <summary>
    /// Alias of dateUpdate. Locking is disabled and system validation is ignored here, because the
    /// value changes on every save.
    /// </summary>
    [PersistentAlias(nameof(dateUpdate))]
    [ReadOnlyPersistentProperty()]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation()]
    [LockingDisabled()]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [NonCloneable()]
    public System.DateTime DateUpdate
    {
        get
        {
            return this.dateUpdate;
        }
    }

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get
        {
            return this.description;
        }
        set
        {
            SetPropertyValue(DescriptionPropertyName, ref this.description, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the directory path of the file when the report will be exported. 
    /// Directory path can contain masked parameters.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_ExportDirectoryPathMasked_RequiredField", DefaultContexts.Save, TargetCriteria = nameof(IsFileExportOnly) + " = True")]
    [Size(ExportDirectoryPathMaskedPropertySize)]
    public string ExportDirectoryPathMasked
    {
        get
        {
            return this.exportDirectoryPathMasked;
        }
        set
        {
            SetPropertyValue(ExportDirectoryPathMaskedPropertyName, ref this.exportDirectoryPathMasked, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the name of the file when the report will be exported. File name can contain masked parameters. 
    /// Extension is specified by <see cref="ExportFormat"/> enumeration.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_ExportFileNameMasked_RequiredField", DefaultContexts.Save, TargetCriteria = nameof(IsFileExportOnly) + " = True")]
    [Size(ExportFileNameMaskedPropertySize)]
    public string ExportFileNameMasked
    {
        get
        {
            return this.exportFileNameMasked;
        }
        set
        {
            SetPropertyValue(ExportFileNameMaskedPropertyName, ref this.exportFileNameMasked, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the file format when the report will be exported. 
    /// </summary>
    [ImmediatePostData()]
    public ExportFormat ExportFormat
    {
        get
        {
            return this.exportFormat;
        }
        set
        {
            // Not trimmed or converted; the enum value is stored as given. A new instance starts
            // at ExportFormat.Pdf, set in AfterConstructionCore.
            SetPropertyValue(ExportFormatPropertyName, ref this.exportFormat, value);
        }
    }

    /// <summary>
    /// Indexed together with GCRecord as unique. Two live rows cannot share a Guid, while a
    /// deferred-deleted row, which has a non-null GCRecord, does not clash with a live one.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable()]
    public System.Guid Guid
    {
        get
        {
            return this.guid;
        }
        set
        {
            SetPropertyValue(GuidPropertyName, ref this.guid, value);
        }
    }

    /// <summary>
    /// Key property marked [Key(true)], generated by the data layer on insert.
    /// </summary>
    [Key(true)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int Id
    {
        get
        {
            return this.id;
        }
        set
        {
            // Writes the field directly instead of calling SetPropertyValue, so the assignment
            // does not go through the change-notification path the other setters use.
            this.id = value;
        }
    }

    /// <summary>
    /// Text identifier that AfterConstructionInternal initialises from Guid. It uses the same
    /// Guid+GCRecord unique index pattern.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [LocalizableData(false)]
    [Indexed("GCRecord", Unique = true)]
    [Size(IdOriginalPropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable()]
    public string IdOriginal
    {
        get
        {
            return this.idOriginal;
        }
        set
        {
            // The value is trimmed to empty. OnSavingInternal uses whitespace-only as the sign to
            // refill it from Guid.
            SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the value indicating whether empty report is sent if there are no objects which satisfy <see cref="XtraReport"/> configured filter criteria.
    /// </summary>
    [ImmediatePostData()]
    public bool IsEmptyReportDeliveryEnabled
    {
        get
        {
            return this.isEmptyReportDeliveryEnabled;
        }
        set
        {
            SetPropertyValue(IsEmptyReportDeliveryEnabledPropertyName, ref this.isEmptyReportDeliveryEnabled, value);
        }
    }

    [ImmediatePostData()]
    [IgnoreSystemObjectValidation()]
    public bool IsEnabled
    {
        get
        {
            return this.isEnabled;
        }
        set
        {
            SetPropertyValue(IsEnabledPropertyName, ref this.isEnabled, value);
        }
    }

    /// <summary>
    /// Gets or sets the value indicating whether file is only exported (report is not sent via e-mail message).
    /// </summary>
    [ImmediatePostData()]
    public bool IsFileExportOnly
    {
        get
        {
            return this.isFileExportOnly;
        }
        set
        {
            SetPropertyValue(IsFileExportOnlyPropertyName, ref this.isFileExportOnly, value);
        }
    }

    [Size(MailSubjectPropertySize)]
    public string MailSubject
    {
        get
        {
            return this.mailSubject;
        }
        set
        {
            SetPropertyValue(MailSubjectPropertyName, ref this.mailSubject, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// The only field on this class that is required on every save. It is NonCloneable, so a copy
    /// starts without a name.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_Name_RequiredField", DefaultContexts.Save)]
    [Size(NamePropertySize)]
    [NonCloneable()]
    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            SetPropertyValue(NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Filled on each save from the current auditable user. It is hidden in every view and cannot
    /// be edited.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation()]
    [LockingDisabled()]
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable()]
    public string ObjectLastUpdateAuthorName
    {
        get
        {
            return this.objectLastUpdateAuthorName;
        }
        set
        {
            SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Set once in AfterConstructionInternal from the current user, or left null when no user is
    /// resolved.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [NonCloneable()]
    public int? ObjectOwnerId
    {
        get
        {
            return this.objectOwnerId;
        }
        set
        {
            SetPropertyValue(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
        }
    }

    /// <summary>
    /// Paired with ObjectOwnerId; it holds an empty string when no user was found at construction.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Size(ObjectOwnerNamePropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable()]
    public string ObjectOwnerName
    {
        get
        {
            return this.objectOwnerName;
        }
        set
        {
            SetPropertyValue(ObjectOwnerNamePropertyName, ref this.objectOwnerName, StringUtils.TrimToEmptyString(value));
        }
    }

    /// <summary>
    /// Gets or sets the prefered format of the mail body.
    /// </summary>
    [ImmediatePostData()]
    public MailBodyFormat PreferedMailBodyFormat
    {
        get
        {
            return this.preferedMailBodyFormat;
        }
        set
        {
            SetPropertyValue(PreferedMailBodyFormatPropertyName, ref this.preferedMailBodyFormat, value);
        }
    }

    /// <summary>
    /// Gets or sets the report used as the body template for the e-mail message.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_MailBodyTemplate_RequiredField", DefaultContexts.Save, TargetCriteria = nameof(IsFileExportOnly) + " = False")]
    [ImmediatePostData()]
    [DataSourceCriteria("IsSubReport = False And IsInplaceReport = False And [ReportObjectType] ="
                        + " ##VELTETOR_ModelType#VELTETOR.Enterprise.BusinessModelling.ReportDelivery#")]
    [Association("EmailBodyTemplateReportDeliveries-MailBodyTemplate")]
    public BaseReport MailBodyTemplate
    {
        get
        {
            return this.mailBodyTemplate;
        }
        set
        {
            SetPropertyValue(MailBodyTemplatePropertyName, ref this.mailBodyTemplate, value);
        }
    }

    /// <summary>
    /// Integer view of the MailBodyTemplate reference. The getter gives the referenced report's Id,
    /// or null when no template is set.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(nameof(MailBodyTemplate) + "." + nameof(Id))]
    [RefId()]
    [NonCloneable()]
    public int? MailBodyTemplateRefId
    {
        get
        {
            return this.MailBodyTemplate?.Id;
        }
        set
        {
            // While the object loads from storage, the reference is restored by the association
            // itself. Ignoring the assignment here keeps the aliased value from triggering a
            // second lookup.
            if (IsLoading)
            {
                return;
            }
            else if (value == null)
            {
                // A null key clears the reference instead of looking anything up.
                MailBodyTemplate = null;
                return;
            }

            // Resolves the key in the current session. An unknown key throws instead of leaving
            // the old value, so setting 42 when no BaseReport 42 exists fails with "key '42' was
            // not found".
            MailBodyTemplate = this.ElrivioSession.GetObjectByKey<BaseReport>(value.Value)
                               ?? throw new InvalidOperationException($"The record of type 'BaseReport' with the key '{value.ToString()}' was not found!");
        }
    }

    /// <summary>
    /// Many-to-many view over the ReportDeliveryToRecipientLinks collection, read through each
    /// link's NotificationRecipient. GetList builds it from the link collection instead of a
    /// separate table.
    /// </summary>
    [Aggregated()]
    [ManyToManyAlias(nameof(ReportDeliveryToRecipientLinks), nameof(NotificationRecipient))]
    public IList<NotificationRecipient> Recipients
    {
        get
        {
            return GetList<NotificationRecipient>(RecipientsPropertyName);
        }
    }

    /// <summary>
    /// One-to-many collection of e-mail messages tied to this delivery; RegisterEntity declares it
    /// as an aggregated association.
    /// </summary>
    [Association("ReportDeliveryEmailMessages-ReportDelivery")]
    public XPCollection<ReportDeliveryEmailMessage> ReportDeliveryEmailMessages
    {
        get
        {
            return GetCollection<ReportDeliveryEmailMessage>(ReportDeliveryEmailMessagesPropertyName);
        }
    }

    [ImmediatePostData()]
    [Association("ReportDeliveries-ReportDeliveryGroup")]
    public ReportDeliveryGroup ReportDeliveryGroup
    {
        get
        {
            return this.reportDeliveryGroup;
        }
        set
        {
            SetPropertyValue(ReportDeliveryGroupPropertyName, ref this.reportDeliveryGroup, value);
        }
    }

    /// <summary>
    /// Works like MailBodyTemplateRefId but for ReportDeliveryGroup: ignored while loading, null
    /// clears, an unknown key throws InvalidOperationException.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(nameof(ReportDeliveryGroup) + "." + nameof(Id))]
    [RefId()]
    [NonCloneable()]
    public int? ReportDeliveryGroupRefId
    {
        get
        {
            return this.ReportDeliveryGroup?.Id;
        }
        set
        {
            if (IsLoading)
            {
                return;
            }
            else if (value == null)
            {
                this.ReportDeliveryGroup = null;
                return;
            }

            this.ReportDeliveryGroup = this.ElrivioSession.GetObjectByKey<ReportDeliveryGroup>(value.Value)
                                       ?? throw new InvalidOperationException($"The record of type 'ReportDeliveryGroup' with the key '{value.ToString()}' was not found!");
        }
    }

    /// <summary>
    /// Link objects behind Recipients. Because it is aggregated in RegisterEntity, the links belong
    /// to this delivery.
    /// </summary>
    [Association("ReportDeliveryToRecipientLinks-ReportDelivery")]
    public XPCollection<ReportDeliveryToRecipientLink> ReportDeliveryToRecipientLinks
    {
        get
        {
            return GetCollection<ReportDeliveryToRecipientLink>(ReportDeliveryToRecipientLinksPropertyName);
        }
    }

    /// <summary>
    /// Gets or sets the report which is sent via email message.
    /// </summary>
    [RuleRequiredField("VR_ReportDelivery_XtraReport_RequiredField", DefaultContexts.Save)]
    [ImmediatePostData()]
    [DataSourceCriteria("IsSubReport = False And IsInplaceReport = False")]
    [Association("ReportDeliveries-XtraReport")]
    public BaseReport XtraReport
    {
        get
        {
            return this.xtraReport;
        }
        set
        {
            SetPropertyValue(XtraReportPropertyName, ref this.xtraReport, value);
        }
    }

    /// <summary>
    /// Same pattern as the other RefId properties, resolving BaseReport keys against the XtraReport
    /// reference.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(nameof(XtraReport) + "." + nameof(Id))]
    [RefId()]
    [NonCloneable()]
    public int? XtraReportRefId
    {
        get
        {
            return this.XtraReport?.Id;
        }
        set
        {
            if (IsLoading)
            {
                return;
            }
            else if (value == null)
            {
                XtraReport = null;
                return;
            }

            XtraReport = this.ElrivioSession.GetObjectByKey<BaseReport>(value.Value)
                         ?? throw new InvalidOperationException($"The record of type 'BaseReport' with the key '{value.ToString()}' was not found!");
        }
    }

    /// <summary>
    /// Hook called with an outgoing message. It does nothing here, so a subclass can override it to
    /// change the message before it is used.
    /// </summary>
    public virtual void CustomizeEmailMessage(ReportDeliveryEmailMessage mailMessage)
    {
    }

    /// <summary>
    /// Runs once when a new instance is created, not when an existing one is loaded. It calls the
    /// base first, so base defaults exist before this method overrides them.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        // Guid is assigned before IdOriginal, because IdOriginal is built from it on the next
        // line.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();

        // Current user
        var user = this.ElrivioSession.GetAuditableCurrentUserFromSecurity();
        if (user != null)
        {
            ObjectOwnerId = user.Id;
            ObjectOwnerName = user.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }

        // New deliveries start enabled, which makes CronExpression required on the first save.
        IsEnabled = true;

        // Configuration defaults are applied last, after identity and owner are set.
        AfterConstructionCore();
    }

    /// <summary>
    /// Copies defaults for template, group and mail format from the SystemSetup configuration for
    /// this session. ExportFormat is fixed to Pdf.
    /// </summary>
    private void AfterConstructionCore()
    {
        // default settings
        var configuration = SystemSetup.GetConfiguration(this.ElrivioSession);
        MailBodyTemplate = configuration.ReportDelivery_DefaultMailBodyTemplate;
        this.ReportDeliveryGroup = configuration.ReportDelivery_DefaultGroup;
        PreferedMailBodyFormat = configuration.ReportDelivery_DefaultPreferedMailBodyFormat;
        ExportFormat = ExportFormat.Pdf;
    }

    /// <summary>
    /// This override and the ones after it up to CheckModel only call the base implementation and
    /// add no behaviour of their own.
    /// </summary>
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
    /// Called before each save. The base runs first, then identity, author and dates are refreshed
    /// on this object.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // Covers objects whose IdOriginal was cleared or was never set at construction; it falls
        // back to the current Guid text.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }

        // When no user is resolved, null goes to the setter, which passes it through
        // StringUtils.TrimToEmptyString.
        ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
        // A single timestamp is read once, so on the first save DateInsert and DateUpdate hold the
        // same value.
        var dateTimeNow = DateTimeProvider.Now;
        // DateInsert is written only for an unsaved object, while DateUpdate changes on every
        // save. The private fields are set because both public properties are read-only aliases.
        if (IsNewObject)
        {
            SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, dateTimeNow);
        }
        SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, dateTimeNow);

        // Registers tag handling for this type during the save, after the base and audit steps.
        this.RegisterTagHandling<ReportDelivery>();
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();

        // Runs after the base saved handling has completed.
        this.HandleOnSavedEvent();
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
    /// Aliased to the Tags string, so criteria and persistence work on Tags while code works with
    /// the collection object.
    /// </summary>
    [PersistentAlias("Tags")]
    [PersistentAliasEvaluationVary()]
    [ModelDefault("IsVisibleInDashboards", "False")]
    public TagCollection TagCollection
    {
        get
        {
            // https://supportcenter.devexpress.com/internal-ticket/details/t1302928
            if (this.tagCollection == null)
            {
                this.tagCollection = new TagCollection(this.Tags, value => this.Tags = value);
            }
            return this.tagCollection;
        }
    }

    /// <summary>
    /// Raw storage string behind TagCollection, hidden from views, dashboards and reports.
    /// </summary>
    [Size(2000)]
    [VisibleInDashboards(false)]
    [VisibleInReports(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public string Tags
    {
        get
        {
            return this.tags;
        }
        set
        {
            // Unlike the other string setters, this one stores the value as given, without
            // trimming.
            SetPropertyValue(nameof(this.Tags), ref this.tags, value);
        }
    }

    /// <summary>
    /// Explicit implementation so ITaggingSupported.Tags returns the collection while the public
    /// Tags member stays the raw string.
    /// </summary>
    TagCollection ITaggingSupported.Tags
    {
        get
        {
            return TagCollection;
        }
    }

    /// <summary>
    /// Describes this type to the ModelBuilder: its own table, deferred deletion, optimistic
    /// locking, auditing, notifications and a fixed type identifier. Every member is then
    /// registered with a getter, a setter where one exists, a size and flags that repeat the
    /// attributes above.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var builder = modelBuilder.Entity<ReportDelivery>().MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable).DeferredDeletion(true)
                      .OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new System.Guid("9c6f44ef-b778-4c87-af29-a0405b4d2b9d"));

        // Gives the builder a factory that creates instances through the session constructor.
        builder.Constructor(x => new ReportDelivery(x.Session));

        builder.ModelSource(XpoModelSource.Model);

        // members
        builder.Property<string>(CronDescriptionPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty)
        .Getter(x => x.CronDescription).Setter((obj, value) => obj.CronDescription = value).Size(CronDescriptionPropertySize).IsAuditable(true)
        .IsNotifiable(true);
        builder.Property<string>(CronExpressionPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.CronExpression)
        .Setter((obj, value) => obj.CronExpression = value).Size(CronExpressionPropertySize).IsAuditable(true).IsNotifiable(true);
        // The date aliases are registered with a getter only, and with auditing and notifications
        // off, so the changes made on every save are not audited.
        builder.Property<System.DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.ElrivioPersistentAlias).Getter(x => x.DateInsert)
        .ValueConverter(typeof(ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        builder.Property<System.DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.ElrivioPersistentAlias).Getter(x => x.DateUpdate)
        .ValueConverter(typeof(ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        builder.Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.Description)
        .Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
        builder.Property<string>(ExportDirectoryPathMaskedPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ExportDirectoryPathMasked)
        .Setter((obj, value) => obj.ExportDirectoryPathMasked = value).Size(ExportDirectoryPathMaskedPropertySize).IsAuditable(true).IsNotifiable(true);
        builder.Property<string>(ExportFileNameMaskedPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ExportFileNameMasked)
        .Setter((obj, value) => obj.ExportFileNameMasked = value).Size(ExportFileNameMaskedPropertySize).IsAuditable(true).IsNotifiable(true);
        // Guid is audited but not notifiable; identity and owner fields are marked non-notifiable
        // in the same way.
        builder.Property<System.Guid>(GuidPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.Guid)
        .Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
        builder.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true)
        .IsAuditable(false).IsNotifiable(false);
        builder.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.IdOriginal)
        .Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
        builder.Property<bool>(IsEmptyReportDeliveryEnabledPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.IsEmptyReportDeliveryEnabled)
        .Setter((obj, value) => obj.IsEmptyReportDeliveryEnabled = value).IsAuditable(true).IsNotifiable(true);
        builder.Property<bool>(IsEnabledPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.IsEnabled)
        .Setter((obj, value) => obj.IsEnabled = value).IsAuditable(true).IsNotifiable(true);
        builder.Property<bool>(IsFileExportOnlyPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.IsFileExportOnly)
        .Setter((obj, value) => obj.IsFileExportOnly = value).IsAuditable(true).IsNotifiable(true);
        builder.Property<string>(MailSubjectPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.MailSubject)
        .Setter((obj, value) => obj.MailSubject = value).Size(MailSubjectPropertySize).IsAuditable(true).IsNotifiable(true);
        builder.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.Name).Setter((obj, value) => obj.Name = value)
        .Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
        builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ObjectLastUpdateAuthorName)
        .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        builder.Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ObjectOwnerId)
        .Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        builder.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ObjectOwnerName)
        .Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        builder.Property<ExportFormat>(ExportFormatPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.ExportFormat)
        .Setter((obj, value) => obj.ExportFormat = value).IsAuditable(true).IsNotifiable(true);
        // Repeats the DataSourceCriteria from the MailBodyTemplate attribute. If only one is
        // edited, the two filters differ.
        builder.Property<BaseReport>(MailBodyTemplatePropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Association("EmailBodyTemplateReportDeliveries-MailBodyTemplate")
        .Getter(x => x.MailBodyTemplate).Setter((obj, value) => obj.MailBodyTemplate = value).IsAuditable(true).IsNotifiable(true).DataSourceCriteria("IsSubReport = False And IsInplaceReport = False And [ReportObjectType]"
                                                                                                                                                       + " =" + " ##VELTETOR_ModelType#VELTETOR.Enterprise.BusinessModelling.ReportDelivery#");
        builder.Property<MailBodyFormat>(PreferedMailBodyFormatPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Getter(x => x.PreferedMailBodyFormat)
        .Setter((obj, value) => obj.PreferedMailBodyFormat = value).IsAuditable(true).IsNotifiable(true);
        // The Recipients alias is registered with a getter only; membership changes go through the
        // link collection.
        builder.Property<IList<NotificationRecipient>>(RecipientsPropertyName).Aggregated(true).ManyToManyAlias(ReportDeliveryToRecipientLinksPropertyName, "NotificationRecipient")
        .Getter(x => x.Recipients);
        // Both collections are registered as aggregated associations, which makes the messages and
        // recipient links owned by this delivery.
        builder.Property<DevExpress.Xpo.XPCollection<ReportDeliveryEmailMessage>>(ReportDeliveryEmailMessagesPropertyName)
        .Association("ReportDeliveryEmailMessages-ReportDelivery", AssociationType.Aggregated).Getter(x => x.ReportDeliveryEmailMessages);
        builder.Property<ReportDeliveryGroup>(ReportDeliveryGroupPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty)
        .Association("ReportDeliveries-ReportDeliveryGroup").Getter(x => x.ReportDeliveryGroup).Setter((obj, value) => obj.ReportDeliveryGroup = value).IsAuditable(true).IsNotifiable(true);
        builder.Property<DevExpress.Xpo.XPCollection<ReportDeliveryToRecipientLink>>(ReportDeliveryToRecipientLinksPropertyName)
        .Association("ReportDeliveryToRecipientLinks-ReportDelivery", AssociationType.Aggregated).Getter(x => x.ReportDeliveryToRecipientLinks);
        // Uses the same filter as the XtraReport attribute, without the ReportObjectType condition
        // that the mail body template has.
        builder.Property<BaseReport>(XtraReportPropertyName).MemberType(ElrivioMemberType.ElrivioStandardProperty).Association("ReportDeliveries-XtraReport")
        .Getter(x => x.XtraReport).Setter((obj, value) => obj.XtraReport = value).IsAuditable(true).IsNotifiable(true).DataSourceCriteria("IsSubReport = False And IsInplaceReport = False");
    } 
}
