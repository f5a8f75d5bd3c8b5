/*
 * Persists one link between a PermissionPolicyUser and a PermissionPolicyRole, keyed by an Int32
 * Id. On construction the link takes a Guid from session metadata and copies it into IdOriginal.
 * On save it refills IdOriginal if blank and stamps the insert and update times. When User or Role
 * changes, or the link is deleted, the users involved get RegisterAccountTypeRequest called.
 * RoleRefId and UserRefId set the references by key through the session, and RegisterEntity
 * describes the same members to a ModelBuilder.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

[ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)]
[DeferredDeletion(false)]
public sealed class UserToRoleLink : ElrivioBaseObject, IInt32ManyToManyLink
{
    public UserToRoleLink(Session session) : base(session) { }

    #region AfterConstructionInternal

    /// <summary>
    /// Base setup runs first; then Guid and IdOriginal receive the same identity, so both
    /// unique-indexed members are filled from the moment the object is built.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();
    }

    #endregion

    #region OnLoading

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    #endregion

    #region OnLoaded

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    #endregion

    #region OnChangedInternal

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// "is" with a string constant is an equality test on the property name. Changing User notifies
    /// both the previous and the new user, and the null-conditional calls skip whichever side is
    /// null; for example, the first assignment on a fresh link notifies only the new user. Changing
    /// Role notifies only the current User, and does nothing if no user is set yet. Other
    /// properties are ignored here.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue)
    {
        if (propertyName is UserPropertyName)
        {
            {
                var oldUser = oldValue as PermissionPolicyUser;
                var newUser = newValue as PermissionPolicyUser;

                oldUser?.RegisterAccountTypeRequest();
                newUser?.RegisterAccountTypeRequest();
            }
        }
        else if (propertyName is RolePropertyName)
        {
            User?.RegisterAccountTypeRequest();
        }
    }

    #endregion

    #region OnSavingInternal

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
        // A null or whitespace IdOriginal is rebuilt from Guid, so the unique-indexed column is
        // never saved blank.
        if (string.IsNullOrWhiteSpace(IdOriginal)) IdOriginal = Guid.ToString();

        // The clock is read once so that, on a first save, DateInsert and DateUpdate hold exactly
        // the same value.
        var now = DateTimeProvider.Now;

        // The backing fields are written through SetPropertyValue because both date properties are
        // getter-only; DateInsert is set only while the object is new, and DateUpdate on every
        // save.
        if (IsNewObject) SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
    }

    #endregion

    #region OnSavedInternal

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    #endregion

    #region OnDeletingInternal

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
        OnDeletingCore();
    }

    /// <summary>
    /// The user is notified before the link goes away, so the user can react to losing this role; a
    /// link without a user does nothing.
    /// </summary>
    private void OnDeletingCore()
    {
        User?.RegisterAccountTypeRequest();
    }

    #endregion

    #region OnDeletedInternal

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    #endregion

    #region InitializePersistentPropertyCalculations

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    #endregion

    #region CheckModel

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion

    #region Construction


    /// <summary>
    /// The value is read from the dateInsert field, which is stored in the "DateInsert" column
    /// through GeneralDateTimeConverter.
    /// </summary>
    [PersistentAlias(nameof(dateInsert))]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ReadOnlyPersistentProperty]
    [NonCloneable]
    public DateTime DateInsert
    {
        get
        {
            return dateInsert;
        }
    }


    [PersistentAlias(nameof(dateUpdate))]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [IgnoreSystemObjectValidation]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ReadOnlyPersistentProperty]
    [LockingDisabled]
    [NonCloneable]
    public DateTime DateUpdate
    {
        get
        {
            return dateUpdate;
        }
    }

    /// <summary>
    /// Unique index; the value is first assigned in AfterConstructionInternal.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed(Unique = true)]
    [NonCloneable]
    public Guid Guid
    {
        get
        {
            return guid;
        }
        set
        {
            SetPropertyValue(GuidPropertyName, ref guid, value);
        }
    }

    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public Int32 Id
    {
        get
        {
            return id;
        }
        set
        {
            // The field is written directly rather than through SetPropertyValue, so assigning Id
            // raises no change handling.
            id = value;
        }
    }

    [Indexed(Unique = true)]
    [Size(IdOriginalPropertySize)]
    [LocalizableData(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [ModelDefault("AllowEdit", "False")]
    public string? IdOriginal
    {
        get
        {
            return idOriginal;
        }
        set
        {
            // The incoming value passes through TrimToEmptyString before it is stored; the column
            // size is limited to IdOriginalPropertySize.
            SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
        }
    }

    [RuleRequiredField("VR_UserToRoleLink_Role_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
    [Association("UserToRoleLinks-Role")]
    [ImmediatePostData]
    public PermissionPolicyRole Role
    {
        get
        {
            return role;
        }
        set
        {
            SetPropertyValue(RolePropertyName, ref role, value);
        }
    }

    [PersistentAlias("Role.Id")]
    [RefId]
    [NonCloneable]
    [Browsable(false)]
    public Int32? RoleRefId
    {
        get
        {
            return Role?.Id;
        }
        set
        {
            // Writes that arrive while the object is loading are dropped, so the aliased value
            // cannot replace the Role reference during load.
            if (IsLoading) return;
            if (!value.HasValue)
            {
                Role = null;
                return;
            }

            // The key is looked up in ElrivioSession; a missing record throws. For example,
            // RoleRefId = 42 with no role 42 fails with a message naming key 42. A successful
            // lookup goes through the Role setter and so reaches OnChangedCore.
            Role = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyRole>(value.Value, false) ??
                   throw new InvalidOperationException($"The record of type 'PermissionPolicyRole' with the key '{value}' was not found!");
        }
    }

    [RuleRequiredField("VR_UserToRoleLink_User_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
    [Association("UserToRoleLinks-User")]
    [ImmediatePostData]
    public PermissionPolicyUser User
    {
        get
        {
            return user;
        }
        set
        {
            SetPropertyValue(UserPropertyName, ref user, value);
        }
    }

    [PersistentAlias("User.Id")]
    [RefId]
    [NonCloneable]
    [Browsable(false)]
    public Int32? UserRefId
    {
        get
        {
            return User?.Id;
        }
        set
        {
            // Like RoleRefId: ignored during loading, null clears User, and any other key resolves
            // through the session or throws; the resulting User assignment notifies both the old
            // and the new user.
            if (IsLoading) return;
            if (!value.HasValue)
            {
                User = null;
                return;
            }

            User = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value, false) ??
                   throw new InvalidOperationException($"The record of type 'PermissionPolicyUser' with the key '{value}' was not found!");
        }
    }

    #endregion

    #region PropertyNames

    [Persistent("DateInsert")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;

    public const string DateInsertPropertyName = nameof(DateInsert);

    [Persistent("DateUpdate")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;

    public const string DateUpdatePropertyName = nameof(DateUpdate);

    private Guid guid;

    public const string GuidPropertyName = nameof(Guid);

    private Int32 id;

    public const string IdPropertyName = nameof(Id);

    /// <summary>
    /// The field starts as an empty string, not null, until construction or a setter replaces it.
    /// </summary>
    private string? idOriginal = string.Empty;

    public const string IdOriginalPropertyName = nameof(IdOriginal);

    public const Int32 IdOriginalPropertySize = 255;

    private PermissionPolicyRole? role;

    public const string RolePropertyName = nameof(Role);

    private PermissionPolicyUser? user;

    public const string UserPropertyName = nameof(User);

    #endregion

    #region Model registration

    /// <summary>
    /// Registers the same shape that the attributes declare: own table, no deferred deletion, no
    /// optimistic locking, auditing and notifications on, and a fixed TypeId.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var e = modelBuilder
            .Entity<UserToRoleLink>()
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(false)
            .OptimisticLocking(false)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("c4cab711-5cf9-45bd-af90-46e4dbf6decf"));
        // The factory builds instances from the session supplied by the model.
        e.Constructor(x => new(x.Session));
        e.ModelSource(XpoModelSource.BaseModel);

        // Both timestamps are excluded from auditing and notifications, so the per-save DateUpdate
        // stamp produces no audit entries.
        e.Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        e.Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        e.Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.MetadataProperty)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // Id is the key and is not audited.
        e.Property<Int32>(IdPropertyName)
            .MemberType(ElrivioMemberType.MetadataProperty)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        e.Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.MetadataProperty)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // Role and User use the dependent side of the association names given in their Association
        // attributes, and both are audited and notified.
        e.Property<PermissionPolicyRole>(RolePropertyName)
            .MemberType(ElrivioMemberType.MetadataProperty)
            .Association("UserToRoleLinks-Role", AssociationType.DependentSide)
            .Getter(x => x.Role)
            .Setter((obj, value) => obj.Role = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        e.Property<PermissionPolicyUser>(UserPropertyName)
            .MemberType(ElrivioMemberType.MetadataProperty)
            .Association("UserToRoleLinks-User", AssociationType.DependentSide)
            .Getter(x => x.User)
            .Setter((obj, value) => obj.User = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion
}
