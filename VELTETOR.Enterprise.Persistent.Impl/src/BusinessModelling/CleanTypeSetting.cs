/*
 * Stores one cleaning rule for old records of a single persistent type: the type, an optional
 * criteria filter, the name of the DateTime property used to judge age, an age threshold in hours,
 * a batch size, an optional record cap, and whether to delete by direct SQL or archive. Save-time
 * rules on the class tie these together. Direct SQL deletion forbids criteria and needs a type
 * marked with DeleteByDirectSqlEnabledAttribute, archiving needs a type implementing
 * IGuidIdentifiedObject, and the batch size must be positive. Construction fills identity, owner
 * and defaults, and saving stamps the author and timestamps. RegisterEntity describes the same
 * properties to the model builder again, so the attributes and the registration must stay
 * consistent.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

/// <summary>
/// CleanTypeSetting
/// </summary>
[RuleCriteria("VR_CleanTypeSetting_CriteriaString", DefaultContexts.Save, "IsNullOrEmpty(CriteriaString)", TargetCriteria = "UseDeleteByDirectSql=True", CustomMessageTemplate = "Criteria cannot be used in direct SQL delete")]
[RuleCriteria("VR_CleanTypeSetting_IsDataArchivingEnabled_Supported", DefaultContexts.Save, "IsDataArchivingEnabled = False", TargetCriteria = "IsDataArchivingSupported = False", CustomMessageTemplate = "Data archiving is not supported for the selected type")]
[RuleCriteria("VR_CleanTypeSetting_PersistentType_Selected", DefaultContexts.Save, "IsSelectedPersistentType = True", CustomMessageTemplate = "Selected type is not persistent")]
[RuleCriteria("VR_CleanTypeSetting_RemoveBatchItemCount_Bigger_Than_Zero", DefaultContexts.Save, "RemoveBatchItemCount > 0", CustomMessageTemplate = "Remove Batch Item Count must be greater than zero.")]
[RuleCriteria("VR_CleanTypeSetting_UseDeleteByDirectSql_Supported", DefaultContexts.Save, "UseDeleteByDirectSql = False", TargetCriteria = "IsDeleteByDirectSqlSupported = False", CustomMessageTemplate = "Delete by direct SQL is not supported for the selected type")]
[AppearanceRule("IsDataArchivingEnabled - Hidden", AppearanceItemType.ViewItem, TargetItems = "IsDataArchivingEnabled", Context = "Any", Criteria = "UseDeleteByDirectSql=True", Enabled = DevExpress.Utils.DefaultBoolean.False, Visibility = ViewItemVisibility.Show)]
[DeferredDeletionAttribute(true)]
public sealed class CleanTypeSetting : ElrivioBaseObject, ICleanTypeSetting, IEnableDisable, IInt32RootObject
{
    // AfterConstructionInternal assigns this to new objects only. Loaded objects keep whatever
    // name they stored, and the required-field rule still rejects an emptied value on save.
    public const string DrivingDateTimePropertyNameDefaultValue = "DateInsert";

    // AfterConstructionInternal assigns this to new objects, so the RemoveBatchItemCount > 0 rule
    // passes without user input.
    public const int RemoveBatchItemCountDefaultValue = 900;

    // Because && binds tighter than ||, this reads as null OR (valid AND has attribute). With no
    // type selected it returns true, so the direct SQL rule stays quiet and the required-field
    // rule on PersistentType reports instead. An invalid type yields false, and then the class
    // rule requires UseDeleteByDirectSql to be false.
    [Browsable(false)]
    public bool IsDeleteByDirectSqlSupported => PersistentType == null || PersistentType.IsValid && PersistentType.SystemTypeInfo.HasAttribute<DeleteByDirectSqlEnabledAttribute>();

    // Uses the same null-or-valid pattern as above, with IGuidIdentifiedObject as the test. When
    // it is false, the archiving rule on the class requires IsDataArchivingEnabled to be false.
    [Browsable(false)]
    public bool IsDataArchivingSupported => PersistentType == null || PersistentType.IsValid && typeof(IGuidIdentifiedObject).IsAssignableFrom(PersistentType.SystemTypeInfo.Type);

    // The PersistentType_Selected rule requires this to be true. A selected type fails if it is
    // invalid or its type info is not persistent.
    [Browsable(false)]
    public bool IsSelectedPersistentType => PersistentType == null || PersistentType.IsValid && PersistentType.SystemTypeInfo.IsPersistent;
  
    // This is null until PersistentTypeDataSource is first read, then holds the list for the
    // lifetime of this object.
    private List<BusinessModelType> _persistentTypeDataSource;

    // DataSourceProperty on PersistentType refers to this private member by its name string, so
    // renaming it breaks the lookup. The list is built once per instance, so types added to
    // XpoCache afterwards do not appear in this object's lookup.
    private List<BusinessModelType> PersistentTypeDataSource
    {
        get
        {
            if (_persistentTypeDataSource == null)
            {
                // Only persistent model types whose type info passes ShouldBeVisibleInEsentLookup
                // are offered as choices.
                _persistentTypeDataSource = XpoCache.GetPersistentModelTypes().Where(x => x.SystemTypeInfo.ShouldBeVisibleInEsentLookup()).ToList();
            }

            return _persistentTypeDataSource;
        }
    }

    // Callers using the interface see a TimeSpan, while the stored value stays a double count of
    // hours. For example, setting 1.5 days stores 36.0, and reading 36.0 returns 1.5 days.
    TimeSpan? ICleanTypeSetting.OlderThanInterval
    {
        get
        {
            return OlderThanIntervalAsTimeSpan();
        }
        set
        {
            // A null value stores null rather than zero, which keeps "no threshold" distinct from
            // "older than 0 hours".
            OlderThanInterval = value == null ? (double?)null : value.Value.TotalHours;
        }
    }

    // The interface works with System.Type, while the persistent member holds a BusinessModelType.
    // The getter returns null when no type is selected, and the setter maps back through
    // BusinessModelType.Get.
    Type ICleanTypeSetting.PersistentType
    {
        get => PersistentType?.SystemType;
        set => PersistentType = BusinessModelType.Get(value);
    }

    /// <summary>
    /// Criteria
    /// </summary>
    [Xpo.Validation.Rules.RuleValidCriteria("VR_CleanTypeSetting_RuleValidCriteria", DefaultContexts.Save)]
    [CriteriaOptionsAttribute("PersistentType.SystemType")]
    [EditorAliasAttribute("CriteriaPropertyEditor")]
    [ImmediatePostDataAttribute]
    [Size(SizeAttribute.Unlimited)]
    public string CriteriaString
    {
        get => criteriaString;
        set => SetPropertyValue(CriteriaStringPropertyName, ref criteriaString, value.TrimToEmptyString());
    }
    // Starts empty, which is the only value the direct SQL rule accepts. Setting
    // UseDeleteByDirectSql therefore works on a new object until criteria are entered.
    private string criteriaString = string.Empty;
    public const string CriteriaStringPropertyName = "CriteriaString";
    public const int CriteriaStringPropertySize = SizeAttribute.Unlimited;

    /// <summary>
    /// Date Insert
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty()]
    public DateTime DateInsert => dateInsert;
    // The value lives in this private mapped field and is exposed read-only through the
    // PersistentAlias on DateInsert. Only OnSavingInternal writes it, on the first save.
    [Persistent("DateInsert")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;
    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// Date Update
    /// </summary>
    [IgnoreSystemObjectValidation]
    [LockingDisabled()]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty()]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public DateTime DateUpdate => dateUpdate;

    // OnSavingInternal overwrites this on every save with the same timestamp it uses for
    // DateInsert.
    [Persistent("DateUpdate")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;
    public const string DateUpdatePropertyName = "DateUpdate";

    /// <summary>
    /// The name of the DateTime property that should be used when searching for old data.
    /// </summary>
    [RuleRequiredField("VR_CleanTypeSetting_DrivingDateTimePropertyName_RequiredField", DefaultContexts.Save)]
    [Size(DrivingDateTimePropertyNamePropertySize)]
    public string DrivingDateTimePropertyName
    {
        get => drivingDateTimePropertyName;
        set => SetPropertyValue(DrivingDateTimePropertyNamePropertyName, ref drivingDateTimePropertyName, value.TrimToEmptyString());
    }
    private string drivingDateTimePropertyName = string.Empty;
    public const string DrivingDateTimePropertyNamePropertyName = "DrivingDateTimePropertyName";
    public const int DrivingDateTimePropertyNamePropertySize = 255;

    /// <summary>
    /// Guid
    /// </summary>
    [Indexed("GCRecord", Unique=true)]
    [NonCloneable]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public Guid Guid
    {
        // The value comes from the session identificator in AfterConstructionInternal. The unique
        // index is composite with GCRecord, so it constrains the pair rather than the Guid alone.
        get => guid;
        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }
    private Guid guid;
    public const string GuidPropertyName = "Guid";

    /// <summary>
    /// Id
    /// </summary>
    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public int Id
    {
        get => id;
        // The setter assigns the field directly instead of calling SetPropertyValue, so it raises
        // no change notification. Key(true) lets XPO generate the value.
        set => id = value;
    }
    private int id;
    public const string IdPropertyName = "Id";

    /// <summary>
    /// Id Original
    /// </summary>
    [Indexed("GCRecord", Unique = true)]
    [LocalizableData(false)]
    [NonCloneable]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Size(IdOriginalPropertySize)]
    [ModelDefault("AllowEdit", "False")]
    public string IdOriginal
    {
        get => idOriginal;
        // AfterConstructionInternal sets this to the Guid text, and OnSavingInternal restores that
        // text if the value is blank at save time.
        set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
    }
    private string idOriginal = string.Empty;
    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;

    /// <summary>
    /// Data Archiving Enabled
    /// </summary>
    [ImmediatePostData]
    public bool IsDataArchivingEnabled
    {
        get => isDataArchivingEnabled;
        // The appearance rule on the class disables this editor while UseDeleteByDirectSql is
        // true. ImmediatePostData makes the rule re-evaluate as soon as the value changes.
        set => SetPropertyValue(IsDataArchivingEnabledPropertyName, ref isDataArchivingEnabled, value);
    }
    private bool isDataArchivingEnabled;
    public const string IsDataArchivingEnabledPropertyName = "IsDataArchivingEnabled";

    /// <summary>
    /// Enabled
    /// </summary>
    [ImmediatePostData]
    [IgnoreSystemObjectValidation]
    public bool IsEnabled
    {
        get => isEnabled;
        // AfterConstructionInternal sets this to true, so new settings start enabled.
        set => SetPropertyValue(IsEnabledPropertyName, ref isEnabled, value);
    }
    private bool isEnabled;
    public const string IsEnabledPropertyName = "IsEnabled";

    /// <summary>
    /// Max Record Count
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int? MaxRecordCount
    {
        get => maxRecordCount;
        // Null and non-null values are both accepted, and no rule in this class limits the range.
        set => SetPropertyValue(MaxRecordCountPropertyName, ref maxRecordCount, value);
    }
    private int? maxRecordCount;
    public const string MaxRecordCountPropertyName = "MaxRecordCount";

    /// <summary>
    /// ObjectLastUpdateAuthorName
    /// </summary>
    [SizeAttribute(ObjectLastUpdateAuthorNamePropertySize)]
    [NonCloneable]
    [LockingDisabled()]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    public string ObjectLastUpdateAuthorName
    {
        get => objectLastUpdateAuthorName;
        // OnSavingInternal overwrites this on every save with the current auditable user's name.
        // The value becomes null when there is no such user.
        set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
    }
    private string objectLastUpdateAuthorName = string.Empty;
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    /// <summary>
    /// Object Owner Id
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [NonCloneable]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public int? ObjectOwnerId
    {
        get => objectOwnerId;
        // AfterConstructionInternal sets this once from the current auditable user, and nothing in
        // this class changes it later. The value stays null when no user is found.
        set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
    }
    private int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    /// <summary>
    /// ObjectOwnerName
    /// </summary>
    [NonCloneable]
    [SizeAttribute(ObjectOwnerNamePropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public string ObjectOwnerName
    {
        get => objectOwnerName;
        set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
    }
    private string objectOwnerName = string.Empty;
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const int ObjectOwnerNamePropertySize = 100;

    /// <summary>
    /// Records older than this time interval are subject to cleaning.
    /// The OlderThanInterval is measured in hours.
    /// </summary>
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hour, "10000000d", "0h", "d|h|m", "0h", false)]
    public double? OlderThanInterval
    {
        get => olderThanInterval;
        // The unit is hours. OlderThanIntervalAsTimeSpan, SetOlderThanInterval and the interface
        // property convert to and from TimeSpan.
        set => SetPropertyValue(OlderThanIntervalPropertyName, ref olderThanInterval, value);
    }
    private double? olderThanInterval;
    public const string OlderThanIntervalPropertyName = "OlderThanInterval";

    public TimeSpan? OlderThanIntervalAsTimeSpan()
    {
        // Null stays null, otherwise hours become a TimeSpan. For example, 48.0 gives 2 days and
        // 0.5 gives 30 minutes.
        return OlderThanInterval == null ? (TimeSpan?)null : TimeSpan.FromHours(OlderThanInterval.Value);
    }
    public void SetOlderThanInterval(TimeSpan? value)
    {
        // This is the inverse of OlderThanIntervalAsTimeSpan and does the same as the interface
        // setter. For example, 90 minutes stores 1.5.
        OlderThanInterval = value == null ? (double?)null : value.Value.TotalHours;
    }

    /// <summary>
    /// The type that references persistent object(s) in the database that should be removed when they are old enough.
    /// </summary>
    [RuleRequiredField("VR_CleanTypeSetting_PersistentType_RequiredField", DefaultContexts.Save)]
    [DataSourceProperty("PersistentTypeDataSource")]
    [ValueConverter(typeof(BusinessModelTypeValueConverter))]
    public BusinessModelType PersistentType
    {
        get => persistentType;
        // Changing this value changes the results of IsDeleteByDirectSqlSupported,
        // IsDataArchivingSupported and IsSelectedPersistentType, which the class rules check on
        // save. BusinessModelTypeValueConverter converts the value for storage.
        set => SetPropertyValue<BusinessModelType>(PersistentTypePropertyName, ref persistentType, value);
    }
    private BusinessModelType persistentType;
    public const string PersistentTypePropertyName = "PersistentType";

    /// <summary>
    /// Maximum number of entities that can be processed within one commit operation.
    /// </summary>
    [RuleRange("VR_CleanTypeSetting_RemoveBatchItemCount_Range", DefaultContexts.Save, 0, int.MaxValue)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "1")]
    public int RemoveBatchItemCount
    {
        // RuleRange allows 0, but the class rule RemoveBatchItemCount > 0 rejects it on save, so
        // the accepted range is 1 to int.MaxValue.
        get => removeBatchItemCount;
        set => SetPropertyValue(RemoveBatchItemCountPropertyName, ref removeBatchItemCount, value);
    }
    private int removeBatchItemCount;
    public const string RemoveBatchItemCountPropertyName = "RemoveBatchItemCount";

    /// <summary>
    /// Delete the Records By Direct SQL.
    /// </summary>
    [ImmediatePostData]
    public bool UseDeleteByDirectSql
    {
        // ImmediatePostData lets the appearance rule disable IsDataArchivingEnabled right away.
        // The class rules then require empty criteria and a type that supports direct SQL
        // deletion.
        get => useDeleteByDirectSql;
        set => SetPropertyValue(UseDeleteByDirectSqlPropertyName, ref useDeleteByDirectSql, value);
    }
    private bool useDeleteByDirectSql;
    public const string UseDeleteByDirectSqlPropertyName = "UseDeleteByDirectSql";

    [Browsable(false)]
    [PersistentAlias(PersistentTypeFullNameAliasExpression)]
    public string PersistentTypeFullName => PersistentType?.GetFullName();
    public const string PersistentTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.PersistentType]].Single([FullName])";
    // RegisterEntity passes the expression as two literal strings, identical to these constants,
    // rather than by referencing them.
    public const string PersistentTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.PersistentType]].Single([FullName])";
    public const string PersistentTypeFullNamePropertyName = "PersistentTypeFullName";

    // XPO needs this session constructor to create and load instances. RegisterEntity also
    // registers it as the constructor.
    public CleanTypeSetting(DevExpress.Xpo.Session session) : base(session) { }

    // The base runs first so that ElrivioObjectMetadata and the session are ready before the
    // values below are read.
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        // Guid is set before IdOriginal because IdOriginal copies its string form.
        this.Guid = this.ElrivioObjectMetadata.SessionIdentificator;

        this.IdOriginal = Guid.ToString();

        // The user may be null, in which case both owner fields become null instead of throwing.
        var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        this.ObjectOwnerId = user?.Id;
        this.ObjectOwnerName = user?.Name;

        IsEnabled = true;
        // These defaults let a new object pass the DrivingDateTimePropertyName and
        // RemoveBatchItemCount rules without user input.
        DrivingDateTimePropertyName = CleanTypeSetting.DrivingDateTimePropertyNameDefaultValue;
        RemoveBatchItemCount = CleanTypeSetting.RemoveBatchItemCountDefaultValue;
    }

    // OnLoading, OnLoaded and OnChangedInternal only call their base implementations, so their
    // behavior comes from ElrivioBaseObject.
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
    // The base runs first, then this method fills the identity and audit columns that go into the
    // same save.
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // IdOriginal can be cleared by a setter after construction, so this check restores the
        // Guid text rather than saving an empty value.
        if (String.IsNullOrWhiteSpace(this.IdOriginal))
        {
            this.IdOriginal = Guid.ToString();
        }

        // This runs on every save, so the author is always the user at the last save, or null if
        // none.
        this.ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

        // The time is read once, so a new object gets identical DateInsert and DateUpdate values.
        DateTime now = DateTimeProvider.Now;
        // DateInsert is written only on the first save and keeps that value on later updates.
        if (this.IsNewObject)
        {
            // DateInsert has no setter, so the field is updated through SetPropertyValue by
            // reference, which also marks the property as changed.
            this.SetPropertyValue(CleanTypeSetting.DateInsertPropertyName, ref this.dateInsert, now);
        }

        this.SetPropertyValue(CleanTypeSetting.DateUpdatePropertyName, ref this.dateUpdate, now);
    }
    // OnSavedInternal, OnDeletingInternal, OnDeletedInternal,
    // InitializePersistentPropertyCalculations and CheckModel only call their base
    // implementations.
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

    // The new modifier hides the base class's static RegisterEntity. Calling it through the base
    // type will not run this method.
    public static new void RegisterEntity(Xpo.Model.Core.ModelBuilder modelBuilder)
    {
        // Maps the class to its own table with deferred deletion, optimistic locking, auditing,
        // notification and a fixed type id. Each property is then registered with getters and
        // setters that go through the public properties. CriteriaString uses Size(-1), the value
        // of SizeAttribute.Unlimited, and DrivingDateTimePropertyName uses the literal 255 that
        // matches its constant. The read-only dates have getters only, and PersistentTypeFullName
        // is registered as a persistent alias.
        modelBuilder.Entity<VELTETOR.Enterprise.BusinessModelling.CleanTypeSetting>().MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new System.Guid("04CEE76D-0458-46BD-A265-BE2CE4995FE8")).Constructor(x => new VELTETOR.Enterprise.BusinessModelling.CleanTypeSetting(x.Session)).ModelSource(Xpo.Model.XpoModelSource.Persistent)
            .Property<String>(nameof(CriteriaString)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.CriteriaString).Setter((obj, value) => obj.CriteriaString = value).Size(-1).IsAuditable(true).IsNotifiable(true)
            .Property<DateTime>(CleanTypeSetting.DateInsertPropertyName).MemberType(Xpo.Model.ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false)
            .Property<DateTime>(nameof(DateUpdate)).MemberType(Xpo.Model.ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false)
            .Property<String>(nameof(DrivingDateTimePropertyName)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.DrivingDateTimePropertyName).Setter((obj, value) => obj.DrivingDateTimePropertyName = value).Size(255).IsAuditable(true).IsNotifiable(true)
            .Property<Guid>(nameof(Guid)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false)
            .Property<Int32>(nameof(Id)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false)
            .Property<String>(nameof(IdOriginal)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false)
            .Property<Boolean>(nameof(IsDataArchivingEnabled)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.IsDataArchivingEnabled).Setter((obj, value) => obj.IsDataArchivingEnabled = value).IsAuditable(true).IsNotifiable(true)
            .Property<Boolean>(nameof(IsEnabled)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.IsEnabled).Setter((obj, value) => obj.IsEnabled = value).IsAuditable(true).IsNotifiable(true)
            .Property<Int32?>(nameof(MaxRecordCount)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.MaxRecordCount).Setter((obj, value) => obj.MaxRecordCount = value).IsAuditable(true).IsNotifiable(true)
            .Property<String>(nameof(ObjectLastUpdateAuthorName)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false)
            .Property<Int32?>(nameof(ObjectOwnerId)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false)
            .Property<String>(nameof(ObjectOwnerName)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false)
            .Property<Double?>(nameof(OlderThanInterval)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.OlderThanInterval).Setter((obj, value) => obj.OlderThanInterval = value).IsAuditable(true).IsNotifiable(true)
            .Property<VELTETOR.Enterprise.Xpo.BusinessModelType>(nameof(PersistentType)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.PersistentType).Setter((obj, value) => obj.PersistentType = value).ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.BusinessModelTypeValueConverter)).IsAuditable(true).IsNotifiable(true)
            .Property<String>(nameof(PersistentTypeFullName)).MemberType(Xpo.Model.ElrivioMemberType.PersistentAlias).Getter(x => x.PersistentTypeFullName).PersistentAlias("[<TypeObject>][Id = [^.PersistentType]].Single([FullName])", "[<TypeObject>][Id = [^.PersistentType]].Single([FullName])").IsAuditable(false).IsNotifiable(false)
            .Property<Int32>(nameof(RemoveBatchItemCount)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.RemoveBatchItemCount).Setter((obj, value) => obj.RemoveBatchItemCount = value).IsAuditable(true).IsNotifiable(true)
            .Property<Boolean>(nameof(UseDeleteByDirectSql)).MemberType(Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.UseDeleteByDirectSql).Setter((obj, value) => obj.UseDeleteByDirectSql = value).IsAuditable(true).IsNotifiable(true);
    }
}
