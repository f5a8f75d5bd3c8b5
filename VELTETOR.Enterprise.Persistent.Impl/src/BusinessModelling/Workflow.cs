/*
 * Defines the persisted workflow entity that binds a named workflow to one business model type,
 * owns its statuses and transitions, and points at one status as its default. Attributes configure
 * XPO persistence, validation and UI appearance, while RegisterEntity repeats the same mapping
 * through the code-based ModelBuilder. New objects get an identity, an owner and IsActive = true
 * in AfterConstructionInternal. Each save refills a blank IdOriginal and refreshes the last-update
 * author and the timestamps. The DefaultWorkflowStatus setter keeps both ends of the one-to-one
 * link in step, and deletion clears that link through the same setter.
 */
using System.ComponentModel;

using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// On save, the pair (IsDefault, TargetType) must be unique only among records that are both active
/// and default, so each target type can have at most one active default workflow. Inactive or
/// non-default workflows are left out by TargetCriteria and may repeat freely.
/// </summary>
[RuleCombinationOfPropertiesIsUnique("VR_Workflow_TargetType_and_IsDefault_must_be_unique_when_active",
    DefaultContexts.Save,
    $"{IsDefaultPropertyName}, {TargetTypePropertyName}",
    TargetCriteria = $"{IsActivePropertyName} = true AND {IsDefaultPropertyName} = true",
    Name = "TargetType and IsDefault must be unique when active")]
[AppearanceRule("DefaultWorkflowStatus editable", AppearanceItemType.ViewItem,
    TargetItems = DefaultWorkflowStatusPropertyName,
    Context = "Any",
    Criteria = "IsOneToOneRequired = false",
    Enabled = DefaultBoolean.False)]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
public sealed class Workflow : ElrivioBaseObject, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported,
    IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported,
    INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject,
    IInt32IdentifiedObject, IIntIdentifiedObject, ISystemObject, IWorkflowModule
{
    #region Fields and constants

    /// <summary>
    /// The backing field is mapped to a column under the public property name, because the
    /// DateInsert property is only a read-only alias of this field.
    /// </summary>
    [Persistent(DateInsertPropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;
    /// <summary>
    /// Column and property name used by the attributes, by SetPropertyValue in OnSavingInternal and
    /// by RegisterEntity, so all three stay in step.
    /// </summary>
    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// Like dateInsert, this field is written only from OnSavingInternal and is exposed through a
    /// read-only alias property.
    /// </summary>
    [Persistent(DateUpdatePropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;
    public const string DateUpdatePropertyName = "DateUpdate";

    /// <summary>
    /// Starts as empty rather than null, matching the trimmed values the setter stores.
    /// </summary>
    private string description = string.Empty;
    public const string DescriptionPropertyName = "Description";
    public const int DescriptionPropertySize = 2000;

    private Guid guid;
    public const string GuidPropertyName = "Guid";

    private int id;
    public const string IdPropertyName = "Id";

    private string idOriginal = string.Empty;
    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;

    private bool isActive;
    public const string IsActivePropertyName = "IsActive";

    private bool isDefault;
    public const string IsDefaultPropertyName = "IsDefault";

    private bool isSystemObject;
    public const string IsSystemObjectPropertyName = "IsSystemObject";

    private string name = string.Empty;
    public const string NamePropertyName = "Name";
    public const int NamePropertySize = 255;

    private string objectLastUpdateAuthorName = string.Empty;
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    /// <summary>
    /// Nullable because a new object may be created with no auditable current user, in which case
    /// AfterConstructionInternal leaves the owner unset.
    /// </summary>
    private int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    private string objectOwnerName = string.Empty;
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const int ObjectOwnerNamePropertySize = 100;

    private BusinessModelType targetType;
    public const string TargetTypePropertyName = "TargetType";

    public const string TargetTypeFullNamePropertyName = "TargetTypeFullName";
    /// <summary>
    /// Criteria expression that looks up the TypeObject row whose Id equals the outer object's
    /// TargetType and returns its FullName, so the full name can be filtered and sorted on without
    /// loading the type.
    /// </summary>
    public const string TargetTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";
    /// <summary>
    /// Holds the same expression as the stored form; RegisterEntity passes both to PersistentAlias.
    /// </summary>
    public const string TargetTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";

    private WorkflowStatus defaultWorkflowStatus;
    public const string DefaultWorkflowStatusPropertyName = "DefaultWorkflowStatus";

    public const string WorkflowStatusesPropertyName = "WorkflowStatuses";
    public const string WorkflowTransitionsPropertyName = "WorkflowTransitions";

    #endregion Fields and constants

    #region Persistent properties

    /// <summary>
    /// Applied in AfterConstructionInternal, so a newly created workflow is active unless changed
    /// before saving.
    /// </summary>
    public const bool IsActiveDefaultValue = true;

    /// <summary>
    /// Read-only view of the dateInsert field; there is no setter, so the value changes only when
    /// OnSavingInternal writes the field.
    /// </summary>
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    [ModelDefault("EditMask", "G")]
    [ModelDefault("DisplayFormat", "G")]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public DateTime DateInsert
    {
        get => dateInsert;
    }

    /// <summary>
    /// Excluded from system-object validation and from locking, because every save rewrites it; a
    /// locking check on it would make concurrent saves conflict on the timestamp alone.
    /// </summary>
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    [ModelDefault("EditMask", "G")]
    [ModelDefault("DisplayFormat", "G")]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public DateTime DateUpdate
    {
        get => dateUpdate;
    }

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get => description;
        // The value is normalised with TrimToEmptyString before SetPropertyValue compares it with
        // the stored one, so whitespace-only edits do not raise a change.
        set => SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
    }

    /// <summary>
    /// The unique index covers Guid together with GCRecord, so a deferred-deleted row, which
    /// carries a GCRecord value, is indexed apart from live rows.
    /// </summary>
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public Guid Guid
    {
        get => guid;
        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }

    [Key(true)]
    [ModelDefault("EditMask", "")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public int Id
    {
        get => id;
        // Assigns the field directly, without SetPropertyValue, so setting the key raises no
        // change notification.
        set => id = value;
    }

    /// <summary>
    /// IdOriginal is unique per GCRecord value in the same way as Guid, and defaults to the Guid's
    /// string form.
    /// </summary>
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    [Size(IdOriginalPropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [LocalizableData(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public string IdOriginal
    {
        get => idOriginal;
        set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
    }

    /// <summary>
    /// Posted immediately so that IsOneToOneRequired and the appearance rule that depends on it are
    /// re-evaluated as soon as the flag changes. The composite index matches the columns tested by
    /// the uniqueness rule on the class.
    /// </summary>
    [ImmediatePostData]
    [Indexed(IsDefaultPropertyName, TargetTypePropertyName, Unique = false)]
    public bool IsActive
    {
        get => isActive;
        set => SetPropertyValue(IsActivePropertyName, ref isActive, value);
    }

    /// <summary>
    /// Posted immediately, like IsActive, so the view updates while the user edits.
    /// </summary>
    [ImmediatePostData]
    public bool IsDefault
    {
        get => isDefault;
        set => SetPropertyValue(IsDefaultPropertyName, ref isDefault, value);
    }

    // OneToOneReq
    [Browsable(false)]
    public bool IsOneToOneRequired => !string.IsNullOrWhiteSpace(Name) && TargetType != null && IsActive;

    /// <summary>
    /// Posted immediately so that the UI can react to the flag at once; it is not cloned and is
    /// reset to false for new objects.
    /// </summary>
    [ImmediatePostData]
    [NonCloneable]
    public bool IsSystemObject
    {
        get => isSystemObject;
        set => SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
    }

    /// <summary>
    /// Required on save; since the setter trims, a name of spaces only becomes empty and fails this
    /// rule.
    /// </summary>
    [RuleRequiredField("VR_Workflow_Name_RequiredField", DefaultContexts.Save)]
    [Size(NamePropertySize)]
    [NonCloneable]
    public string Name
    {
        get => name;
        set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
    }

    /// <summary>
    /// Filled on every save from the current user, so it is read-only in the UI and, like
    /// DateUpdate, excluded from locking and system-object validation.
    /// </summary>
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public string ObjectLastUpdateAuthorName
    {
        get => objectLastUpdateAuthorName;
        set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
    }

    /// <summary>
    /// Set once in AfterConstructionInternal from the current user and not editable in the UI.
    /// </summary>
    [ModelDefault("EditMask", "")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public int? ObjectOwnerId
    {
        get => objectOwnerId;
        set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
    }

    [Size(ObjectOwnerNamePropertySize)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public string ObjectOwnerName
    {
        get => objectOwnerName;
        set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
    }

    /// <summary>
    /// The value converter turns a BusinessModelType into a storable column value and back; the
    /// lookup editor offers only the types listed by TargetTypeDataSourceProperty.
    /// </summary>
    [Indexed(Unique = false)]
    [ValueConverter(typeof(BusinessModelTypeValueConverter))]
    [DataSourceProperty(nameof(TargetTypeDataSourceProperty))]
    [RuleRequiredField("VR_Workflow_TargetType_RequiredField", DefaultContexts.Save)]
    public BusinessModelType TargetType
    {
        get => targetType;
        set => SetPropertyValue(TargetTypePropertyName, ref targetType, value);
    }

    /// <summary>
    /// Hidden in the UI; in queries the alias expression is evaluated, while in code the getter
    /// derives the name directly and returns null when TargetType is null.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(TargetTypeFullNameAliasExpression)]
    public string TargetTypeFullName
    {
        get => TargetType?.GetFullName();
    }

    /// <summary>
    /// The lookup editor draws choices from this workflow's own WorkflowStatuses, and an empty
    /// value only yields a save warning, not an error, so a workflow can be saved before its
    /// statuses exist.
    /// </summary>
    [ImmediatePostData]
    [NonCloneable]
    [EditorAlias("LookupProperty")]
    [DataSourceProperty(WorkflowStatusesPropertyName)]
    [OneToOneAssociation("DefaultForWorkflow-DefaultWorkflowStatus")]
    [ExpandObjectMembers(ExpandObjectMembers.Never)]
    [RuleRequiredField("VR_Workflow_DefaultWorkflowStatus_RequiredField", DefaultContexts.Save, Name = "RequiredField", ResultType = ValidationResultType.Warning)]
    public WorkflowStatus DefaultWorkflowStatus
    {
        get => defaultWorkflowStatus;
        set
        {
            // While loading from storage, only the field is assigned, so the counterpart status is
            // not touched and no change is recorded.
            if (IsLoading)
            {
                defaultWorkflowStatus = value; //-- ne setuje se preko SetPropertyValue zbog options (IsLoading == true znaci da se dize sa storage-a)

                return;
            }

            // Reassigning the current value is a no-op, which also ends any back-and-forth if the
            // counterpart's setter assigns back to this property.
            if (defaultWorkflowStatus != value)
            {
                var previousValue = defaultWorkflowStatus;

                // The field is updated before the counterpart is touched. Example: W points at
                // status A and is set to B, so A's DefaultForWorkflow is cleared if it still names
                // W, B's is set to W, and one change from A to B is reported.
                defaultWorkflowStatus = value;

                // The old status is released only if it still points here, so a status that has
                // already been claimed by another workflow is left alone.
                if (previousValue?.DefaultForWorkflow == this)
                    previousValue.DefaultForWorkflow = null;

                if (defaultWorkflowStatus != null)
                    defaultWorkflowStatus.DefaultForWorkflow = this;

                // Passes both old and new values, so change tracking and auditing can see the full
                // transition.
                OnChanged(DefaultWorkflowStatusPropertyName, previousValue, defaultWorkflowStatus);
            }
        }
    }

    /// <summary>
    /// Exposes the default status by its integer key; the persistent alias lets queries filter on
    /// DefaultWorkflowStatus.Id without joining the object.
    /// </summary>
    [Browsable(false)]
    [RefId]
    [NonCloneable]
    [PersistentAlias("DefaultWorkflowStatus.Id")]
    public int? DefaultWorkflowStatusRefId
    {
        get => DefaultWorkflowStatus?.Id;
        set
        {
            // Ignored during loading, since the object reference is restored by the data layer
            // itself.
            if (IsLoading)
                return;

            // Null clears the default; any other key is resolved in the current session and routed
            // through the DefaultWorkflowStatus setter, so the one-to-one link stays in step. An
            // unknown key throws InvalidOperationException and leaves the default as it was.
            DefaultWorkflowStatus = value == null
                ? null
                : ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<WorkflowStatus>(value.Value, false)
                  ?? throw new InvalidOperationException($"The record of type '{nameof(WorkflowStatus)}' with the key '{value}' was not found!");
        }
    }

    /// <summary>
    /// Aggregated: the statuses belong to this workflow and are handled together with it as one
    /// unit.
    /// </summary>
    [Association("WorkflowStatuses-Workflow", typeof(WorkflowStatus)), Aggregated]
    public XPCollection<WorkflowStatus> WorkflowStatuses => GetCollection<WorkflowStatus>(WorkflowStatusesPropertyName);

    /// <summary>
    /// Aggregated in the same way as WorkflowStatuses, so the transitions are handled together with
    /// their workflow.
    /// </summary>
    [Association("WorkflowTransitions-Workflow", typeof(WorkflowTransition)), Aggregated]
    public XPCollection<WorkflowTransition> WorkflowTransitions => GetCollection<WorkflowTransition>(WorkflowTransitionsPropertyName);

    #endregion Persistent properties

    #region TargetTypeDataSourceProperty

    /// <summary>
    /// Filled on first read and then kept for the life of this instance; types added to the cache
    /// later do not appear until a new instance is created.
    /// </summary>
    private List<BusinessModelType> targetTypeDataSourceProperty;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal List<BusinessModelType> TargetTypeDataSourceProperty
    {
        get
        {
            // Keeps only persistent model types that have system type information, implement
            // IWorkflowSupported and should be visible in lookups. A type with no SystemTypeInfo
            // is skipped before the other checks can dereference it.
            if (targetTypeDataSourceProperty == null)
            {
                //lazy load
                targetTypeDataSourceProperty = XpoCache.GetAllModelTypes()
                                                       .Where(x => x.IsPersistent && x.SystemTypeInfo != null && x.SystemTypeInfo.Implements<IWorkflowSupported>() && x.SystemTypeInfo.ShouldBeVisibleInEsentLookup())
                                                       .ToList();
            }

            return targetTypeDataSourceProperty;
        }
    }

    #endregion TargetTypeDataSourceProperty

    #region Constructors

    /// <summary>
    /// Every instance is bound to the XPO session passed in, which ElrivioSession and the lifecycle
    /// hooks rely on.
    /// </summary>
    public Workflow(Session session) : base(session)
    {
    }

    #endregion Constructors

    #region Lifecycle

    /// <summary>
    /// Sets up a new object: identity, owner and defaults are assigned here and not on load.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        // IdOriginal mirrors the Guid from the start, giving the record a second identifier that
        // OnSavingInternal restores if it is ever blanked.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();

        // With no auditable current user, the owner is set to null and an empty name rather than
        // left at defaults, so both fields agree.
        var currentUser = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();

        if (currentUser != null)
        {
            ObjectOwnerId = currentUser.Id;
            ObjectOwnerName = currentUser.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }

        IsSystemObject = false;
        IsActive = IsActiveDefaultValue;
    }

    /// <summary>
    /// Runs before each save and stamps audit data after the base logic.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // Guards against IdOriginal being cleared by an edit or an import: a blank or whitespace
        // value is replaced by the Guid string before it is stored.
        if (string.IsNullOrWhiteSpace(IdOriginal))
            IdOriginal = Guid.ToString();

        // Records who saved last; when there is no current user, null is passed to the setter.
        ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

        // One timestamp is read and reused, so on the first save DateInsert and DateUpdate are
        // equal.
        var now = DateTimeProvider.Now;

        // DateInsert is written only for new objects; later saves update DateUpdate alone.
        if (IsNewObject)
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);

        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
    }

    /// <summary>
    /// After deletion, the default status link is cleared through the property setter, which also
    /// resets the status's DefaultForWorkflow if it still points here.
    /// </summary>
    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();

        DefaultWorkflowStatus = null;
    }

    #endregion Lifecycle

    #region Model registration

    /// <summary>
    /// Registers the same mapping in code that the attributes describe: own table, deferred
    /// deletion, optimistic locking, auditing and notifications, under a fixed type identifier.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<Workflow>()
                                 .MapInheritance(MapInheritanceType.OwnTable)
                                 .DeferredDeletion(true)
                                 .OptimisticLocking(true)
                                 .IsAuditable(true)
                                 .IsNotifiable(true)
                                 .TypeId(new Guid("5d4cedb0-0c1e-42c0-883e-df40222e68e9"));

        // The factory unwraps the session from the builder's argument and calls the public
        // constructor.
        entity.Constructor(session => new Workflow(session.Session));
        entity.ModelSource(XpoModelSource.Code);

        // Timestamps are read-only persistent members with no setter, and they are kept out of
        // auditing and notifications because every save changes them.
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

        // The key is neither audited nor notified, and it is the only member registered with
        // Key(true).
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

        entity.Property<bool>(IsActivePropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Getter(x => x.IsActive)
              .Setter((obj, value) => obj.IsActive = value)
              .IsAuditable(true)
              .IsNotifiable(true);

        entity.Property<bool>(IsDefaultPropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Getter(x => x.IsDefault)
              .Setter((obj, value) => obj.IsDefault = value)
              .IsAuditable(true)
              .IsNotifiable(true);

        entity.Property<bool>(IsSystemObjectPropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Getter(x => x.IsSystemObject)
              .Setter((obj, value) => obj.IsSystemObject = value)
              .NonCloneable(true)
              .IsAuditable(true)
              .IsNotifiable(true);

        entity.Property<string>(NamePropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Getter(x => x.Name)
              .Setter((obj, value) => obj.Name = value)
              .Size(NamePropertySize)
              .NonCloneable(true)
              .IsAuditable(true)
              .IsNotifiable(true);

        // Owner and last-author fields are maintained by the lifecycle hooks and are therefore
        // excluded from auditing and notifications.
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

        entity.Property<BusinessModelType>(TargetTypePropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Getter(x => x.TargetType)
              .Setter((obj, value) => obj.TargetType = value)
              .ValueConverter(typeof(BusinessModelTypeValueConverter))
              .IsAuditable(true)
              .IsNotifiable(true);

        // Registered with both alias expressions and no setter; it is derived from TargetType and
        // is not audited.
        entity.Property<string>(TargetTypeFullNamePropertyName)
              .MemberType(ElrivioMemberType.PersistentAlias)
              .Getter(x => x.TargetTypeFullName)
              .PersistentAlias(TargetTypeFullNameAliasExpression, TargetTypeFullNameAliasExpressionInMemory)
              .IsAuditable(false)
              .IsNotifiable(false);

        // The association name must match the OneToOneAssociation attribute on
        // DefaultWorkflowStatus so that both ends of the link resolve to the same pair.
        entity.Property<WorkflowStatus>(DefaultWorkflowStatusPropertyName)
              .MemberType(ElrivioMemberType.Persistent)
              .Association("DefaultForWorkflow-DefaultWorkflowStatus", AssociationType.OneToOne)
              .Getter(x => x.DefaultWorkflowStatus)
              .Setter((obj, value) => obj.DefaultWorkflowStatus = value)
              .IsAuditable(true)
              .IsNotifiable(true);

        // Both collections are one-to-many and aggregated, matching their attributes, and expose
        // only a getter because XPO manages the collection contents.
        entity.Property<XPCollection<WorkflowStatus>>(WorkflowStatusesPropertyName)
              .Association("WorkflowStatuses-Workflow", AssociationType.OneToMany)
              .Aggregated(true)
              .Getter(x => x.WorkflowStatuses);

        entity.Property<XPCollection<WorkflowTransition>>(WorkflowTransitionsPropertyName)
              .Association("WorkflowTransitions-Workflow", AssociationType.OneToMany)
              .Aggregated(true)
              .Getter(x => x.WorkflowTransitions);
    }

    #endregion Model registration
}
