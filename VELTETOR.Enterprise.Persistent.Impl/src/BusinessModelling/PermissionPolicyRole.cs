/*
 * Defines an abstract persistent security role for XPO and XAF. The role keeps a code, a name, a
 * description and audit fields, along with a permission policy and collections of type
 * permissions, navigation permissions, user links, visibility links and workflow approvals.
 * Explicit interface members adapt it to the DevExpress role interfaces and to the Elrivio role
 * interface, converting between the two permission-policy enums by numeric cast. New objects get a
 * Guid and an owner in AfterConstructionInternal, and every save stamps the update author and
 * timestamps in OnSavingInternal. The permission matrix and the action collection are built lazily
 * and cleared after each load. RegisterEntity repeats the attribute metadata as fluent
 * model-builder configuration.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Utils;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xpo.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling;


/// <summary>
/// With deferred deletion, a deleted role is marked through XPO's GCRecord column instead of being
/// removed at once, which is why the unique indexes below include GCRecord.
/// </summary>
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public abstract class PermissionPolicyRole :
    ElrivioBaseObject,
    IPermissionPolicyRoleWithUsers, ISecurityRole, INavigationPermissions, ISecuritySystemRole, IElrivioSecurityRole
{
    public const string ADMIN_USER_NAME = "admin";
    public const string ADMIN_ROLE_CODE = "ADMINISTRATOR";

    public const string SYSADMIN_USER_NAME = "sysadmin";

    public const string SYSTEM_USER_NAME = "system";

    public const string DASHBOARD_MANAGER_ROLE_CODE = "DASHBOARD_MANAGER";

    /// <summary>
    /// The string backing fields start as empty strings, so their getters return an empty string,
    /// not null, until something assigns them.
    /// </summary>
    private string code = string.Empty;
    private string description = string.Empty;

    private string idOriginal = string.Empty;
    private string name = string.Empty;
    private string objectLastUpdateAuthorName = string.Empty;
    private string objectOwnerName = string.Empty;
    private string permittedActions = string.Empty;

    public PermissionPolicyRole(Session session) : base(session)
    {
    }

    /// <summary>
    /// Lazily built cache for PermissionMatrix. It stays null until first read and is reset to null
    /// in OnLoadedCore.
    /// </summary>
    BindingList<TypePermissionMatrixItem> permissionMatrix;
    public BindingList<TypePermissionMatrixItem> PermissionMatrix
    {
        get
        {
            // The first read builds the matrix from this role with
            // TypePermissionMatrixItem.GetPermissionMatrix, and later reads return the same
            // BindingList until the object is loaded again.
            if (permissionMatrix == null)
            {
                var list = TypePermissionMatrixItem.GetPermissionMatrix(this);
                permissionMatrix = new BindingList<TypePermissionMatrixItem>(list);
            }
            return permissionMatrix;
        }
    }
    /// <summary>
    /// Lazy cache for the action collection. Like permissionMatrix, it is cleared after loading so
    /// it is rebuilt against the loaded PermittedActions value.
    /// </summary>
    XafActionCollection permittedActionsCollection;
    [VisibleInDashboards(false)]
    [VisibleInReports(false)]
    [VisibleInListView(false)]
    public XafActionCollection PermittedActionsCollection
    {
        get
        {
            // The collection is created once per load and bound to this role and to the type-info
            // member for the PermittedActions string property.
            return permittedActionsCollection ?? (permittedActionsCollection = new XafActionCollection(this, TypeInfo.FindMember(PermittedActionsPropertyName, false)));
        }
    }

    /// <summary>
    /// The conversion relies on both enums sharing the same numeric values: the stored Elrivio
    /// value is cast directly to the DevExpress enum.
    /// </summary>
    public SecurityPermissionPolicy GetDevExpressPermissionPolicy()
    {
        return (SecurityPermissionPolicy)PermissionPolicy;
    }

    public void SetDevExpressPermissionPolicy(SecurityPermissionPolicy policy)
    {
        // The cast goes through byte, so only the low byte of the DevExpress value reaches the
        // Elrivio enum. For example, underlying value 2 becomes Elrivio value 2.
        PermissionPolicy = (ElrivioPermissionPolicy)(byte)policy;
    }

    IEnumerable<IElrivioPermissionPolicyUser> IElrivioSecurityRole.Users => this.Users;
    /// <summary>
    /// Adds a user through the Elrivio interface. A null argument is rejected first, then the
    /// argument must be a concrete PermissionPolicyUser before it is added to the Users alias list.
    /// </summary>
    void IElrivioSecurityRole.AddUser(IElrivioPermissionPolicyUser user)
    {
        ElrivioArgumentException.ThrowIfNull(user, nameof(user));
        var permissionPolicyUser = ElrivioArgumentException.ThrowIfNotType<PermissionPolicyUser>(user, nameof(user));
        this.Users.Add(permissionPolicyUser);
    }

    /// <summary>
    /// OfType silently skips any element that does not implement the interface, instead of
    /// throwing.
    /// </summary>
    IEnumerable<IPermissionPolicyTypePermissionObject> IPermissionPolicyRole.TypePermissions => TypePermissions.OfType<IPermissionPolicyTypePermissionObject>();
    /// <summary>
    /// Creates the type-permission object in this role's Session. The CLR type is resolved to its
    /// business-model type, and Role is set so the object joins this role's TypePermissions
    /// association. It is virtual so a subclass can return a derived permission object.
    /// </summary>
    public virtual PermissionPolicyTypePermissionsObject CreateTypePermissionObject(Type targetType)
    {
        return new PermissionPolicyTypePermissionsObject(Session) { TargetType = BusinessModelType.Get(targetType), Role = this };
    }
    IPermissionPolicyTypePermissionObject IPermissionPolicyRole.CreateTypePermissionObject(Type targetType)
    {
        return CreateTypePermissionObject(targetType);
    }
    /// <summary>
    /// Works like CreateTypePermissionObject, but stores the navigation item path and links the new
    /// object through the NavigationPermissions-Role association.
    /// </summary>
    public virtual PermissionPolicyNavigationPermissionsObject CreateNavigationPermissionObject(string itemPath)
    {
        return new PermissionPolicyNavigationPermissionsObject(Session) { ItemPath = itemPath, Role = this };
    }
    IPermissionPolicyNavigationPermissionObject INavigationPermissions.CreateNavigationPermissionObject(string itemPath)
    {
        return CreateNavigationPermissionObject(itemPath);
    }
    IEnumerable<IPermissionPolicyNavigationPermissionObject> INavigationPermissions.NavigationPermissions => NavigationPermissions.OfType<IPermissionPolicyNavigationPermissionObject>();
    IEnumerable<IPermissionPolicyUser> IPermissionPolicyRoleWithUsers.Users => Users.OfType<IPermissionPolicyUser>();
    /// <summary>
    /// Maps the DevExpress interface property onto the Get/Set conversion methods, so both views of
    /// the policy read and write the same persisted field.
    /// </summary>
    SecurityPermissionPolicy IPermissionPolicyRole.PermissionPolicy
    {
        get => GetDevExpressPermissionPolicy();
        set => SetDevExpressPermissionPolicy(value);
    }
    /// <summary>
    /// Both interface flags always read false, and assignments are discarded, so nothing set
    /// through the DevExpress interface can turn them on for this role.
    /// </summary>
    bool IPermissionPolicyRole.CanEditModel
    {
        get => false;
        set { }
    }
    bool IPermissionPolicyRole.IsAdministrative
    {
        get => false;
        set { }
    }

    /// <summary>
    /// The new modifier hides a CodePropertyName constant of the same name in the base class.
    /// </summary>
    public new const string CodePropertyName = "Code";
    public const int CodePropertySize = 255;

    /// <summary>
    /// The private persisted field behind the read-only DateInsert property. It is written only
    /// through SetPropertyValue in OnSavingInternal and converted by GeneralDateTimeConverter.
    /// </summary>
    [Persistent(DateInsertPropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;
    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// The backing field for DateUpdate. It follows the same pattern as dateInsert but is rewritten
    /// on every save.
    /// </summary>
    [Persistent(DateUpdatePropertyName)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;
    public const string DateUpdatePropertyName = "DateUpdate";

    public const string DescriptionPropertyName = "Description";
    public const int DescriptionPropertySize = 2000;

    private Guid guid;
    public const string GuidPropertyName = "Guid";

    /// <summary>
    /// The key field. Its setter assigns it directly, without SetPropertyValue, so assigning it
    /// raises no change notification.
    /// </summary>
    private int id;
    public const string IdPropertyName = "Id";

    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;

    private bool isSystemObject;
    public const string IsSystemObjectPropertyName = "IsSystemObject";

    public const string NamePropertyName = "Name";
    public const int NamePropertySize = 255;

    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    private int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const int ObjectOwnerNamePropertySize = 100;

    private ElrivioPermissionPolicy permissionPolicy;
    public const string PermissionPolicyPropertyName = "PermissionPolicy";

    public const string PermittedActionsPropertyName = "PermittedActions";
    /// <summary>
    /// In XPO, a size of -1 means an unlimited-length column for PermittedActions.
    /// </summary>
    public const int PermittedActionsPropertySize = -1;

    /// <summary>
    /// Property-name constants for the collection properties. The ManyToManyAlias attributes below
    /// use the same names as string literals.
    /// </summary>
    public const string ApprovedWorkflowTransitionsPropertyName = "ApprovedWorkflowTransitions";
    public const string NavigationPermissionsPropertyName = "NavigationPermissions";
    public const string TypePermissionsPropertyName = "TypePermissions";
    public const string UsersPropertyName = "Users";
    public const string UserToRoleLinksPropertyName = "UserToRoleLinks";
    public const string VisibilityLinksPropertyName = "VisibilityLinks";
    public const string WorkflowTransitionRoleApprovalsPropertyName = "WorkflowTransitionRoleApprovals";

    /// <summary>
    /// Code is required and unique when saving. Because the unique index pairs Code with GCRecord,
    /// a deferred-deleted role does not block reusing its code.
    /// </summary>
    [RuleRequiredField("VR_PermissionPolicyRole_Code_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [RuleUniqueValue("VR_PermissionPolicyRole_Code_unique", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    [Size(CodePropertySize)]
    [LocalizableData(false)]
    public string Code
    {
        get
        {
            return code;
        }
        set
        {
            // The incoming value passes through TrimToEmptyString before being stored, as with the
            // other string setters.
            SetPropertyValue(nameof(Code), ref code, value.TrimToEmptyString());
        }
    }

    /// <summary>
    /// DateInsert has only a getter. PersistentAlias maps it to the dateInsert field, so queries
    /// and sorting use the stored column.
    /// </summary>
    [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias(nameof(dateInsert))]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert
    {
        get
        {
            return dateInsert;
        }
    }

    [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias(nameof(dateUpdate))]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate
    {
        get
        {
            return dateUpdate;
        }
    }

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get { return description; }
        set { SetPropertyValue(nameof(Description), ref description, value.TrimToEmptyString()); }
    }

    /// <summary>
    /// The Guid is indexed together with GCRecord as unique, so two live roles cannot share it. It
    /// is assigned automatically in AfterConstructionInternal.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    public Guid Guid
    {
        get
        {
            return guid;
        }
        set
        {
            SetPropertyValue(nameof(Guid), ref guid, value);
        }
    }

    [DevExpress.Xpo.Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public int Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    /// <summary>
    /// IdOriginal defaults to the string form of Guid. It is hidden from views and not editable,
    /// and it is unique per GCRecord like Code.
    /// </summary>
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
        get
        {
            return idOriginal;
        }
        set
        {
            SetPropertyValue(nameof(IdOriginal), ref idOriginal, value.TrimToEmptyString());
        }
    }

    /// <summary>
    /// ImmediatePostData makes XAF post the editor value as soon as it changes, so dependent UI
    /// refreshes without waiting for focus to leave.
    /// </summary>
    [ImmediatePostData]
    [NonCloneable]
    public bool IsSystemObject
    {
        get
        {
            return isSystemObject;
        }
        set
        {
            SetPropertyValue(nameof(IsSystemObject), ref isSystemObject, value);
        }
    }

    [RuleRequiredField("VR_PermissionPolicyRole_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [NonCloneable]
    [Size(NamePropertySize)]
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            // The property name is given as a literal here, and it equals nameof(Name).
            SetPropertyValue("Name", ref name, value.TrimToEmptyString());
        }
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
        get
        {
            return objectLastUpdateAuthorName;
        }
        set
        {
            SetPropertyValue(nameof(ObjectLastUpdateAuthorName), ref objectLastUpdateAuthorName, value.TrimToEmptyString());
        }
    }

    /// <summary>
    /// ObjectOwnerId is nullable. It stays null when no auditable current user exists at creation
    /// time.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    public int? ObjectOwnerId
    {
        get
        {
            return objectOwnerId;
        }
        set
        {
            SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Size(ObjectOwnerNamePropertySize)]
    public string ObjectOwnerName
    {
        get
        {
            return objectOwnerName;
        }
        set
        {
            SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
        }
    }

    /// <summary>
    /// The stored policy uses the Elrivio enum. The DevExpress view of the same value goes through
    /// the cast in GetDevExpressPermissionPolicy.
    /// </summary>
    [ImmediatePostData]
    public ElrivioPermissionPolicy PermissionPolicy
    {
        get
        {
            return permissionPolicy;
        }
        set
        {
            SetPropertyValue<ElrivioPermissionPolicy>(nameof(PermissionPolicy), ref permissionPolicy, value);
        }
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Size(PermittedActionsPropertySize)]
    public string PermittedActions
    {
        get
        {
            return permittedActions;
        }
        set
        {
            SetPropertyValue(nameof(PermittedActions), ref permittedActions, value.TrimToEmptyString());
        }
    }

    /// <summary>
    /// An alias list that exposes the WorkflowTransition end of each WorkflowTransitionRoleApproval
    /// link, instead of a direct association.
    /// </summary>
    [Aggregated, ManyToManyAlias("WorkflowTransitionRoleApprovals", "WorkflowTransition")]
    public IList<WorkflowTransition> ApprovedWorkflowTransitions
    {
        get
        {
            return GetList<WorkflowTransition>(nameof(ApprovedWorkflowTransitions));
        }
    }

    /// <summary>
    /// Aggregated means XPO deletes these navigation permissions together with the role.
    /// </summary>
    [IgnoreSystemObjectValidation]
    [Aggregated, Association("NavigationPermissions-Role")]
    public XPCollection<PermissionPolicyNavigationPermissionsObject> NavigationPermissions
    {
        get
        {
            return GetCollection<PermissionPolicyNavigationPermissionsObject>(nameof(NavigationPermissions));
        }
    }

    [Aggregated, Association("TypePermissions-Role")]
    public XPCollection<PermissionPolicyTypePermissionsObject> TypePermissions
    {
        get
        {
            return GetCollection<PermissionPolicyTypePermissionsObject>(nameof(TypePermissions));
        }
    }

    /// <summary>
    /// Users is an alias over UserToRoleLinks that exposes each link's User.
    /// IElrivioSecurityRole.AddUser adds to this list.
    /// </summary>
    [Aggregated, ManyToManyAlias("UserToRoleLinks", "User")]
    public IList<PermissionPolicyUser> Users
    {
        get
        {
            return GetList<PermissionPolicyUser>(nameof(Users));
        }
    }

    [Aggregated, Association("UserToRoleLinks-Role")]
    public XPCollection<UserToRoleLink> UserToRoleLinks
    {
        get
        {
            return GetCollection<UserToRoleLink>(nameof(UserToRoleLinks));
        }
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Aggregated, Association("VisibilityLinks-Role")]
    public XPCollection<VisibilityLink> VisibilityLinks
    {
        get
        {
            return GetCollection<VisibilityLink>(nameof(VisibilityLinks));
        }
    }

    [Aggregated, Association("WorkflowTransitionRoleApprovals-Role")]
    public XPCollection<WorkflowTransitionRoleApproval> WorkflowTransitionRoleApprovals
    {
        get
        {
            return GetCollection<WorkflowTransitionRoleApproval>(nameof(WorkflowTransitionRoleApprovals));
        }
    }

    /// <summary>
    /// Runs for a newly created role, not for one loaded from the database.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        // The Guid comes from ElrivioObjectMetadata.SessionIdentificator. IdOriginal is then set
        // from it, so the two start out matching.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();

        // The owner is taken from the current auditable user. Without such a user, the owner id is
        // cleared to null and the name to an empty string.
        var cu = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        if (cu != null)
        {
            ObjectOwnerId = cu.Id;
            ObjectOwnerName = cu.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }

        // New roles always start as non-system objects, whatever the base class set.
        IsSystemObject = false;
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    /// <summary>
    /// After XPO fills the fields from the database, the cached matrix and action collection are
    /// dropped so they are rebuilt from the loaded data.
    /// </summary>
    protected override void OnLoaded()
    {
        base.OnLoaded();
        OnLoadedCore();
    }

    private void OnLoadedCore()
    {
        permissionMatrix = null;
        permittedActionsCollection = null;
    }


    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Stamps audit data before every save. The base logic runs first.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // This fills in IdOriginal again from Guid if it was cleared or left blank, for example by
        // an import that set it to whitespace.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }

        var cu = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        // When there is no current user, cu?.Name is null and is passed to the setter as is.
        ObjectLastUpdateAuthorName = cu?.Name;

        // A single timestamp is read once and used for both fields. On the first save DateInsert
        // and DateUpdate are equal, for example both 10:00:00. A later save at 11:30 changes only
        // DateUpdate.
        var dnow = DateTimeProvider.Now;
        if (IsNewObject)
        {
            // SetPropertyValue is used with the read-only property's name and its field, so the
            // change is tracked and written even though DateInsert has no setter.
            SetPropertyValue(nameof(DateInsert), ref dateInsert, dnow);
        }
        SetPropertyValue(nameof(DateUpdate), ref dateUpdate, dnow);
    }

    /// <summary>
    /// These overrides only forward to the base implementation and add no behavior of their own.
    /// </summary>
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


    #region Entity registration

    /// <summary>
    /// Repeats the attribute metadata as fluent configuration. The role gets its own table,
    /// deferred deletion, optimistic locking, auditing and notifications, and a fixed type id.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        EntityBuilder<PermissionPolicyRole>? eb = modelBuilder.Entity<PermissionPolicyRole>().MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new Guid("70ea2528-62a9-49e5-acf8-0b85ca29487f"));

        // The entity is registered as abstract, so concrete role subclasses supply the instances.
        // Its model source is code.
        eb.IsAbstract(true);
        eb.ModelSource(XpoModelSource.Code);

        // This uses CodePropertyName instead of nameof, which gives the same "Code" string. The
        // size constants are shared with the attributes, so changing a constant updates both
        // configurations.
        eb.Property<string>(CodePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Code).Setter((obj, value) => obj.Code = value).Size(CodePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);

        // Both date fields are registered as calculated persistent members with a getter but no
        // setter, matching their read-only properties. They are not audited or notified.
        eb.Property<DateTime>(nameof(DateInsert)).MemberType(ElrivioMemberType.CalculatedPersistent).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        eb.Property<DateTime>(nameof(DateUpdate)).MemberType(ElrivioMemberType.CalculatedPersistent).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        eb.Property<string>(nameof(Description)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);

        eb.Property<Guid>(nameof(Guid)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);

        // Id is registered as the key and excluded from auditing and notifications.
        eb.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);

        eb.Property<string>(nameof(IdOriginal)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);

        eb.Property<bool>(nameof(IsSystemObject)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IsSystemObject).Setter((obj, value) => obj.IsSystemObject = value).NonCloneable(true).IsAuditable(true).IsNotifiable(true);

        eb.Property<string>(nameof(Name)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);

        // The owner and last-update author fields are registered as neither auditable nor
        // notifiable, unlike user-edited fields such as Code and Name.
        eb.Property<string>(nameof(ObjectLastUpdateAuthorName)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        eb.Property<int?>(nameof(ObjectOwnerId)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        eb.Property<string>(nameof(ObjectOwnerName)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        // The unlimited size constant (-1) is passed through to the builder as well.
        eb.Property<string>(nameof(PermittedActions)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.PermittedActions).Setter((obj, value) => obj.PermittedActions = value).Size(PermittedActionsPropertySize).IsAuditable(true).IsNotifiable(true);

        // The alias lists are registered with the same link collection and end names as their
        // ManyToManyAlias attributes.
        eb.Property<IList<WorkflowTransition>>(nameof(ApprovedWorkflowTransitions)).Aggregated(true).ManyToManyAlias("WorkflowTransitionRoleApprovals", "WorkflowTransition").Getter(x => x.ApprovedWorkflowTransitions);

        // Each owned collection is registered as an aggregated one-to-many association, with the
        // same association name as its attribute.
        eb.Property<XPCollection<PermissionPolicyNavigationPermissionsObject>>(nameof(NavigationPermissions)).Association("NavigationPermissions-Role", AssociationType.OneToMany).Aggregated(true).Getter(x => x.NavigationPermissions);

        eb.Property<ElrivioPermissionPolicy>(nameof(PermissionPolicy)).MemberType(ElrivioMemberType.Persistent).Getter(x => x.PermissionPolicy).Setter((obj, value) => obj.PermissionPolicy = value).IsAuditable(true).IsNotifiable(true);

        eb.Property<XPCollection<PermissionPolicyTypePermissionsObject>>(nameof(TypePermissions)).Association("TypePermissions-Role", AssociationType.OneToMany).Aggregated(true).Getter(x => x.TypePermissions);

        eb.Property<IList<PermissionPolicyUser>>(nameof(Users)).Aggregated(true).ManyToManyAlias("UserToRoleLinks", "User").Getter(x => x.Users);

        eb.Property<XPCollection<UserToRoleLink>>(nameof(UserToRoleLinks)).Association("UserToRoleLinks-Role", AssociationType.OneToMany).Aggregated(true).Getter(x => x.UserToRoleLinks);

        eb.Property<XPCollection<VisibilityLink>>(nameof(VisibilityLinks)).Association("VisibilityLinks-Role", AssociationType.OneToMany).Aggregated(true).Getter(x => x.VisibilityLinks);

        eb.Property<XPCollection<WorkflowTransitionRoleApproval>>(nameof(WorkflowTransitionRoleApprovals)).Association("WorkflowTransitionRoleApprovals-Role", AssociationType.OneToMany).Aggregated(true).Getter(x => x.WorkflowTransitionRoleApprovals);
    }

    #endregion


}
