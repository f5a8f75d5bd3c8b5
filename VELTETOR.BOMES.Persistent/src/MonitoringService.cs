/*
 * Defines a persisted business object identified by a unique, trimmed code, with a name,
 * description, audit stamps, owner fields, a one-to-one aggregated info object and a one-to-many
 * collection of board instances. Static helpers find the "current" record through one process-wide
 * delegate, falling back to the code "DEFAULT" when no delegate is set. Lifecycle overrides keep
 * the state consistent: construction and saving call EnsureCode, saving fills IdOriginal from Guid
 * when it is blank and stamps the author and times, and a change to Name or Code requests a
 * recalculation of Title. RegisterEntity repeats the attribute metadata in the model builder,
 * giving each property its member type, size and cloning, auditing and notification flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Deferred deletion marks rows through GCRecord instead of removing them, which is why the unique
/// indexes below include GCRecord: a deleted row does not collide with a live row that reuses its
/// code, guid or original id.
/// </summary>
[XafDefaultProperty(nameof(Title))]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class MonitoringService : ElrivioBaseObject
    , IBomesCodeIdentifiedObject
    , IGuidIdentifiedObject
    , IIdOriginalSupported
    , IAuditingSupported
    , INotificationSupported
    , IObjectLastUpdateAuthor
    , IIntIdentifiedObject
    , ICodeIdentifiedEditableObject
    , IGuidIdentifiedEditableObject
    , IDateInsertUpdate
    , IObjectOwnerAndLastAuthor
    , INamedObject
{
    /// <summary>
    /// Code looked up whenever no current-code delegate has been installed.
    /// </summary>
    public const string DEFAULT_SERVICE_CODE = "DEFAULT";

    /// <summary>
    /// Static, so one delegate is shared by every instance and session; setting it through any
    /// instance changes what both static lookups below return for all callers.
    /// </summary>
    static Func<string> getCurrentMonitoringServiceCodeFunc;
    public void SetCurrentMonitoringServiceCodeFunc(Func<string> currentMonitoringServiceCodeFunc)
    {
        getCurrentMonitoringServiceCodeFunc = currentMonitoringServiceCodeFunc;
    }
    /// <summary>
    /// The delegate's result is returned unchecked, even if it is null or blank; defaultCode is
    /// used only when no delegate is set. For example, with no delegate, calling this with "X"
    /// returns "X".
    /// </summary>
    public static string GetCurrentMonitoringServiceCode(string defaultCode = DEFAULT_SERVICE_CODE)
    {
        if (getCurrentMonitoringServiceCodeFunc != null)
            return getCurrentMonitoringServiceCodeFunc.Invoke();
        return defaultCode;
    }
    /// <summary>
    /// Unlike GetCurrentMonitoringServiceCode, a blank code from the delegate throws here instead
    /// of being passed on. Without a delegate it looks up DEFAULT_SERVICE_CODE.
    /// </summary>
    public static MonitoringService GetCurrentMonitoringService(IElrivioSession session)
    {
        string code = DEFAULT_SERVICE_CODE;
        if (getCurrentMonitoringServiceCodeFunc != null)
        {
            code = getCurrentMonitoringServiceCodeFunc.Invoke();
            if (string.IsNullOrWhiteSpace(code))
                throw new InvalidOperationException($"No current {nameof(MonitoringService)} {nameof(CodePropertyName)} has been provided " +
                    $"by the {nameof(getCurrentMonitoringServiceCodeFunc)} delegate.");
        }
        // Returns null when no record carries the code, so callers must handle a missing service.
        return new ElrivioXPQuery<MonitoringService>(session).FirstOrDefault(i => i.Code == code);
    }
    /// <summary>
    /// Always looks up DEFAULT_SERVICE_CODE and ignores any installed delegate.
    /// </summary>
    public static MonitoringService GetDefaultMonitoringService(IElrivioSession session)
    {
        return new ElrivioXPQuery<MonitoringService>(session).FirstOrDefault(i => i.Code == DEFAULT_SERVICE_CODE);
    }

    public const string CodePropertyName = nameof(Code);
    public const int CodePropertySize = 255;
    string code = string.Empty;
    /// <summary>
    /// Persisted under the property's name because the public property is read-only;
    /// OnSavingInternal writes it through SetPropertyValue, and nothing else does.
    /// </summary>
    [Persistent(nameof(DateInsert))]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateInsert;
    public const string DateInsertPropertyName = nameof(DateInsert);
    [Persistent(nameof(DateUpdate))]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateUpdate;
    public const string DateUpdatePropertyName = nameof(DateUpdate);
    public const string DescriptionPropertyName = nameof(Description);
    public const int DescriptionPropertySize = 2000;
    string description = string.Empty;
    Guid guid;
    public const string GuidPropertyName = nameof(Guid);
    int id;
    public const string IdPropertyName = nameof(Id);
    string idOriginal = string.Empty;
    public const string IdOriginalPropertyName = nameof(IdOriginal);
    public const int IdOriginalPropertySize = 255;
    string name = string.Empty;
    public const string NamePropertyName = nameof(Name);
    public const int NamePropertySize = 255;
    string objectLastUpdateAuthorName = string.Empty;
    public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;
    int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
    string objectOwnerName = string.Empty;
    public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
    public const int ObjectOwnerNamePropertySize = 100;
    /// <summary>
    /// The calculated Title is stored in its own column, so queries and sorting can use it without
    /// evaluating the calculation.
    /// </summary>
    [Persistent(nameof(Title))]
    [Size(255)]
    string title = string.Empty;
    public const string TitlePropertyName = nameof(Title);
    public const int TitlePropertySize = 255;

    public const string MonitoringBoardInstancesPropertyName = nameof(MonitoringBoardInstances);

    MonitoringServiceInfo monitoringServiceInfo;
    public const string MonitoringServiceInfoPropertyName = nameof(MonitoringServiceInfo);

    /// <summary>
    /// Both rules run on save and do not skip empty values, so an empty code fails the required
    /// rule. Uniqueness is enforced by the validation rule and by the unique index over Code and
    /// GCRecord.
    /// </summary>
    [RuleUniqueValue("VR_MonitoringService_Code_Code_must_be_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Code must be unique", CustomMessageTemplate = "")]
    [RuleRequiredField("VR_MonitoringService_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    [Size(CodePropertySize)]
    public string Code
    {
        get => code;
        set => SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
    }

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias(nameof(dateInsert))]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert => dateInsert;

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias(nameof(dateUpdate))]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate => dateUpdate;

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get => description;
        set => SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
    }

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    public Guid Guid
    {
        get => guid;
        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    [Size(IdOriginalPropertySize)]
    [LocalizableData(false)]
    public string IdOriginal
    {
        get => idOriginal;
        set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
    }

    [Size(NamePropertySize)]
    public string Name
    {
        get => name;
        set => SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    public string ObjectLastUpdateAuthorName
    {
        get => objectLastUpdateAuthorName;
        set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
    }

    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    public int? ObjectOwnerId
    {
        get => objectOwnerId;
        set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Size(ObjectOwnerNamePropertySize)]
    public string ObjectOwnerName
    {
        get => objectOwnerName;
        set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
    }

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [PersistentAlias(nameof(title))]
    public string Title => this.GetCalculatedPropertyValue<string>(TitlePropertyName, ref title);

    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Association("MonitoringBoardInstances-MonitoringService")]
    public XPCollection<MonitoringBoardInstance> MonitoringBoardInstances => GetCollection<MonitoringBoardInstance>(MonitoringBoardInstancesPropertyName);

    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    [NonCloneable]
    [EditorAlias("ObjectProperty")]
    [Aggregated]
    [ExplicitLoading(1)]
    [OneToOneAssociation("MonitoringService-MonitoringServiceInfo")]
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    public MonitoringServiceInfo MonitoringServiceInfo
    {
        get => monitoringServiceInfo;
        // Keeps both ends of the one-to-one link in step and raises a change notification.
        set
        {
            // While the object loads from the database only the field is set: no back-reference
            // updates or change events, so loading does not mark related objects as modified.
            if (IsLoading)
            {
                monitoringServiceInfo = value;
                return;
            }
            // Assigning the same instance again is a no-op and raises no event.
            if (ReferenceEquals(monitoringServiceInfo, value))
                return;
            MonitoringServiceInfo previousMonitoringServiceInfo = monitoringServiceInfo;
            monitoringServiceInfo = value;
            // The old info is detached only if it still points here, so a back-reference that
            // already moved to another service is not cleared. Switching from A to B sets
            // A.MonitoringService to null and B.MonitoringService to this.
            if (previousMonitoringServiceInfo != null && ReferenceEquals(previousMonitoringServiceInfo.MonitoringService, this))
                previousMonitoringServiceInfo.MonitoringService = null;
            if (monitoringServiceInfo != null)
                monitoringServiceInfo.MonitoringService = this;
            OnChanged(MonitoringServiceInfoPropertyName, previousMonitoringServiceInfo, monitoringServiceInfo);
        }
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("MonitoringServiceInfo.Id")]
    [RefId]
    public int? MonitoringServiceInfoRefId
    {
        // Null when no info object is attached.
        get => MonitoringServiceInfo?.Id;
        set
        {
            // Ignored during loading, because the value is derived from the loaded info object.
            if (IsLoading)
                return;
            if (!value.HasValue)
            {
                MonitoringServiceInfo = null;
                return;
            }
            // A key with no matching record throws instead of silently clearing the link; a null
            // value clears it.
            MonitoringServiceInfo = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<MonitoringServiceInfo>(value.Value, false)
                ?? throw new InvalidOperationException($"The record of type '{nameof(MonitoringServiceInfo)}' with the key '{value}' was not found!");
        }
    }


    public MonitoringService(Session session)
        : base(session)
    {
    }

    /// <summary>
    /// Runs for newly created objects only, so a new service gets a code before any user input.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        this.EnsureCode();
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    /// <summary>
    /// Runs the base handling first, then requests derived updates.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // Only Name and Code feed Title, so only changes to them queue its recalculation; other
        // property changes leave it alone.
        if (propertyName is NamePropertyName or CodePropertyName)
            this.RegisterPropertyUpdateRequest(TitlePropertyName);
    }

    /// <summary>
    /// Order matters: base handling, then IdOriginal, author and timestamps, and EnsureCode last,
    /// so required-field and uniqueness checks at save see a code.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        if (string.IsNullOrWhiteSpace(IdOriginal))
            IdOriginal = Guid.ToString();
        // When no auditable user is found the setter receives null.
        ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

        // A single timestamp is read once, so a new record gets identical insert and update times.
        DateTime now = DateTimeProvider.Now;
        if (IsNewObject)
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

        OnSavingCore();
    }

    private void OnSavingCore()
    {
        this.EnsureCode();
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

        // Goes through the property setter, so the info object's back-reference is cleared too, if
        // it still points here, and a change event is raised.
        MonitoringServiceInfo = null;
    }

    /// <summary>
    /// Called per calculated property; only Title gets an update action here.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
        InitializePropertyCalculation(property);
    }

    private void InitializePropertyCalculation(CalculatedProperty property)
    {
        if (property.PropertyName == TitlePropertyName)
        {
            // Reads the current Name and Code each time it runs, so the result reflects values set
            // after registration.
            property.UpdateAction = () => string.IsNullOrWhiteSpace(Name) ? Code : Name;
        }
    }

    protected override void CheckModel()
    {
        base.CheckModel();

        CheckModelCore();
    }

    private void CheckModelCore()
    {
        // Runs the shared checks for code-identified objects after the base model checks.
        this.ValidateCodeIdentifiedObject();
    }

    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public new int Id
    {
        get => id;
        // Plain field assignment with no change notification, so key changes are not tracked as
        // edits.
        set => id = value;
    }

    /// <summary>
    /// Builds the same metadata as the attributes through the fluent model builder; the two
    /// descriptions must be kept in line when a property changes. The fixed TypeId Guid identifies
    /// this type.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<MonitoringService>()
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .XafDefaultProperty(TitlePropertyName)
            .IsNotifiable(true)
            .IsInfoExtenderOwner(true)
            .TypeId(new Guid("f4b5009b-df30-4140-93f8-0594cd8887ae"));

        // The factory unwraps the underlying XPO session, because the constructor takes a Session
        // rather than the wrapper.
        entity.Constructor(elrivioSession => new MonitoringService(elrivioSession.Session));

        entity.Property<string>(CodePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Code)
            .Setter((obj, value) => obj.Code = value)
            .Size(CodePropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Read-only persistent with a getter only, so the builder cannot assign insert or update
        // times; only the save logic does.
        entity.Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<string>(DescriptionPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Description)
            .Setter((obj, value) => obj.Description = value)
            .Size(DescriptionPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // Registered as the key, matching the Key attribute on Id, and left out of auditing and
        // notifications.
        entity.Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        entity.Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Name)
            .Setter((obj, value) => obj.Name = value)
            .Size(NamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<int?>(ObjectOwnerIdPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<string>(ObjectOwnerNamePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ObjectOwnerNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        // Calculated with no setter; its value comes from the update action registered for Title.
        entity.Property<string>(TitlePropertyName)
            .MemberType(ElrivioMemberType.Calculated)
            .Getter(x => x.Title)
            .Size(TitlePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Declared through the association only, with a getter and no member type or setter,
        // matching the read-only collection property.
        entity.Property<XPCollection<MonitoringBoardInstance>>(MonitoringBoardInstancesPropertyName)
            .Association("MonitoringBoardInstances-MonitoringService", AssociationType.OneToMany)
            .NonCloneable(true)
            .Getter(x => x.MonitoringBoardInstances);

        // The setter goes through MonitoringServiceInfo, so back-references stay in step.
        // ExplicitLoading(1) matches the property attribute, and marking it as an info extender
        // pairs with IsInfoExtenderOwner on the entity.
        entity.Property<MonitoringServiceInfo>(MonitoringServiceInfoPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("MonitoringService-MonitoringServiceInfo", AssociationType.OneToOne)
            .Getter(x => x.MonitoringServiceInfo)
            .Setter((obj, value) => obj.MonitoringServiceInfo = value)
            .IsInfoExtender(true)
            .IsAuditable(false)
            .IsNotifiable(true)
            .ExplicitLoading(1);
    }
}
