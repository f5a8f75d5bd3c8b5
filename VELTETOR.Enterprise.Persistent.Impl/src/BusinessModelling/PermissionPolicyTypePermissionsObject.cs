/*
 * Stores one type-level entry of a role's security permissions: the target business type, five
 * nullable access states (create, read, write, delete, navigate) and the member-level and
 * object-level permission entries that belong to it. The class exposes those states in two ways:
 * in its own permission-state type through the overridden Get*State methods, and in DevExpress's
 * SecurityPermissionState through the IPermissionPolicyTypePermissionObject members. Changing
 * TargetType raises ItemsChanged so the list of selectable members is rebuilt. Changing Role
 * starts a role-id recalculation that spreads to every child permission entry. RegisterEntity
 * describes the same properties, associations and flags to the model builder that the XPO
 * attributes declare.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
  #region PermissionPolicyTypePermissionsObject

  [MapInheritance(MapInheritanceType.ParentTable)]
  [DeferredDeletion(true)]
  public sealed class PermissionPolicyTypePermissionsObject : PermissionObject, ICheckedListBoxItemsProvider, IPermissionPolicyTypePermissionObject
  {
    #region Xpo Property Definitions

    public const string CreateStatePropertyName = nameof(CreateState);
    /// <summary>
    /// A null state means no explicit setting for that operation; the same holds for the other four
    /// state fields.
    /// </summary>
    private ElrivioPermissionState? createState;

    public const string DeleteStatePropertyName = nameof(DeleteState);
    private ElrivioPermissionState? deleteState;

    public const string NavigateStatePropertyName = nameof(NavigateState);
    private ElrivioPermissionState? navigateState;

    public const string ReadStatePropertyName = nameof(ReadState);
    private ElrivioPermissionState? readState;

    public const string TargetTypePropertyName = nameof(TargetType);
    private BusinessModelType targetType;

    public const string TargetTypeFullNamePropertyName = nameof(TargetTypeFullName);
    /// <summary>
    /// Criteria for the persistent alias: it looks up the TypeObject whose Id equals this row's
    /// TargetType and takes its FullName. [^.TargetType] refers to the outer object from inside the
    /// nested lookup.
    /// </summary>
    public const string TargetTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";
    /// <summary>
    /// Alias expression handed to the model builder for in-memory evaluation, next to the database
    /// expression above.
    /// </summary>
    public const string TargetTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";


    public const string WriteStatePropertyName = nameof(WriteState);
    private ElrivioPermissionState? writeState;

    public const string MemberPermissionsPropertyName = nameof(MemberPermissions);

    public const string ObjectPermissionsPropertyName = nameof(ObjectPermissions);

    public const string RolePropertyName = nameof(Role);
    private PermissionPolicyRole role;

    #endregion Xpo Property Definitions

    #region Custom Notifyings

    /// <summary>
    /// Raised when TargetType changes, so a checked list box bound to this provider can ask
    /// GetCheckedListBoxItems again.
    /// </summary>
    public event EventHandler ItemsChanged;

    #endregion Custom Notifyings

    #region PersistentObjectBase Implementations

    /// <summary>
    /// Runs the base recalculation first and then asks each object-level and member-level child
    /// entry to recalculate too. That keeps the children's stored role reference in step with this
    /// entry's Role. It is triggered from OnChangedCore whenever Role is set.
    /// </summary>
    protected override void RequestReferenceRoleIdRecalculationCore()
    {
      base.RequestReferenceRoleIdRecalculationCore();

      foreach (PermissionPolicyObjectPermissionsObject objectPermission in this.ObjectPermissions)
      {
        objectPermission.RequestReferenceRoleIdRecalculation();
      }

      foreach (PermissionPolicyMemberPermissionsObject memberPermission in this.MemberPermissions)
      {
        memberPermission.RequestReferenceRoleIdRecalculation();
      }
    }

    /// <summary>
    /// The role reference comes from the owning Role; if no role is assigned yet, the result is
    /// null.
    /// </summary>
    protected override Guid? CalculateReferenceRoleGuid()
    {
      return this.Role?.Guid;
    }

    #endregion PersistentObjectBase Implementations

    #region Methods

    /// <summary>
    /// The handler is read into the null check and then invoked. With no subscribers, nothing
    /// happens.
    /// </summary>
    private void OnItemsChanged()
    {
      if (ItemsChanged != null)
      {
        ItemsChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Converts the stored read state to the DevExpress state type with an explicit cast. A null
    /// state stays null. The four matching getters below work the same way for write, delete,
    /// navigate and create.
    /// </summary>
    public SecurityPermissionState? GetDevExpressReadState()
    {
      if (ReadState is ElrivioPermissionState state)
      {
        return (SecurityPermissionState)state;
      }

      return null;
    }

    /// <summary>
    /// Opposite direction of GetDevExpressReadState: a value is cast back to the stored state type
    /// and null clears the setting. Writing goes through the ReadState property, so change
    /// notification and persistence still apply.
    /// </summary>
    public void SetDevExpressReadState(SecurityPermissionState? state)
    {
      if (state is SecurityPermissionState _state)
      {
        ReadState = (ElrivioPermissionState)_state;
      }
      else
      {
        ReadState = null;
      }
    }

    public SecurityPermissionState? GetDevExpressWriteState()
    {
      if (WriteState is ElrivioPermissionState state)
      {
        return (SecurityPermissionState)state;
      }

      return null;
    }

    public void SetDevExpressWriteState(SecurityPermissionState? state)
    {
      if (state is SecurityPermissionState _state)
      {
        WriteState = (ElrivioPermissionState)_state;
      }
      else
      {
        WriteState = null;
      }
    }

    public SecurityPermissionState? GetDevExpressDeleteState()
    {
      if (DeleteState is ElrivioPermissionState state)
      {
        return (SecurityPermissionState)state;
      }

      return null;
    }

    public void SetDevExpressDeleteState(SecurityPermissionState? state)
    {
      if (state is SecurityPermissionState _state)
      {
        DeleteState = (ElrivioPermissionState)_state;
      }
      else
      {
        DeleteState = null;
      }
    }

    public SecurityPermissionState? GetDevExpressNavigateState()
    {
      if (NavigateState is ElrivioPermissionState state)
      {
        return (SecurityPermissionState)state;
      }

      return null;
    }

    public void SetDevExpressNavigateState(SecurityPermissionState? state)
    {
      if (state is SecurityPermissionState _state)
      {
        NavigateState = (ElrivioPermissionState)_state;
      }
      else
      {
        NavigateState = null;
      }
    }

    public SecurityPermissionState? GetDevExpressCreateState()
    {
      if (CreateState is ElrivioPermissionState state)
      {
        return (SecurityPermissionState)state;
      }

      return null;
    }

    public void SetDevExpressCreateState(SecurityPermissionState? state)
    {
      if (state is SecurityPermissionState _state)
      {
        CreateState = (ElrivioPermissionState)_state;
      }
      else
      {
        CreateState = null;
      }
    }

    /// <summary>
    /// The overridden getters return the stored values unchanged. Callers of the base
    /// PermissionObject API see the native state type, whereas the interface members further down
    /// convert it.
    /// </summary>
    public override BusinessModelType GetTargetType()
    {
      return TargetType;
    }

    public override ElrivioPermissionState? GetWriteState()
    {
      return WriteState;
    }

    public override ElrivioPermissionState? GetReadState()
    {
      return ReadState;
    }

    public override ElrivioPermissionState? GetCreateState()
    {
      return CreateState;
    }

    public override ElrivioPermissionState? GetNavigateState()
    {
      return NavigateState;
    }

    public override ElrivioPermissionState? GetDeleteState()
    {
      return DeleteState;
    }

    #endregion Methods

    #region ICheckedListBoxItemsProvider Members

    /// <summary>
    /// Builds the choices for the "Members" editor as a map from member name to display caption.
    /// Any other member name, a missing TargetType or an invalid TargetType gives an empty
    /// dictionary. A member is listed if it is visible or carries SecurityBrowsableAttribute,
    /// looked up with inheritance.
    /// </summary>
    Dictionary<object, string> ICheckedListBoxItemsProvider.GetCheckedListBoxItems(string targetMemberName)
    {
      Dictionary<object, string> result = new Dictionary<object, string>();
      if (targetMemberName == "Members" && TargetType != null && TargetType.IsValid)
      {
        foreach (var iMemberInfo in TargetType.SystemTypeInfo.GetMembers())
        {
          if (iMemberInfo.Source.IsVisible || iMemberInfo.Source.IsAttributeDefined<SecurityBrowsableAttribute>(true))
          {
            string caption = CaptionHelper.GetMemberCaption(iMemberInfo.Source);
            // Two members with the same name are treated as an error instead of being overwritten.
            // For example, if "Name" is already mapped to caption "Name" and a second member
            // "Name" with caption "Title" appears, the exception carries "Name", "Name" and
            // "Title".
            if (result.ContainsKey(iMemberInfo.Name))
            {
              throw new LightDictionary<string, string>.DuplicatedKeyException(iMemberInfo.Name, result[iMemberInfo.Name], caption);
            }
            result.Add(iMemberInfo.Name, caption);
          }
        }
      }

      return result;
    }

    #endregion ICheckedListBoxItemsProvider Members

    #region IPermissionPolicyTypePermissionsObject Members

    /// <summary>
    /// The explicit interface members that follow give DevExpress security the role, child
    /// collections and states in its own types. OfType filters the XPO collections down to the
    /// interface element types.
    /// </summary>
    IPermissionPolicyRole IPermissionPolicyTypePermissionObject.Role => Role;

    IEnumerable<IPermissionPolicyObjectPermissionsObject> IPermissionPolicyTypePermissionObject.ObjectPermissions => ObjectPermissions.OfType<IPermissionPolicyObjectPermissionsObject>();

    IEnumerable<IPermissionPolicyMemberPermissionsObject> IPermissionPolicyTypePermissionObject.MemberPermissions => MemberPermissions.OfType<IPermissionPolicyMemberPermissionsObject>();

    /// <summary>
    /// Creates the child in this object's Session, sets its back reference to this entry and adds
    /// it to the aggregated collection. The new child is therefore saved and deleted together with
    /// its owner.
    /// </summary>
    public IPermissionPolicyMemberPermissionsObject CreateMemberPermission()
    {
      PermissionPolicyMemberPermissionsObject memberPermissions = new PermissionPolicyMemberPermissionsObject(Session);
      memberPermissions.TypePermissionObject = this;
      MemberPermissions.Add(memberPermissions);
      return memberPermissions;
    }

    public IPermissionPolicyObjectPermissionsObject CreateObjectPermission()
    {
      PermissionPolicyObjectPermissionsObject objectPermissions = new PermissionPolicyObjectPermissionsObject(Session);
      objectPermissions.TypePermissionObject = this;
      ObjectPermissions.Add(objectPermissions);
      return objectPermissions;
    }
    /// <summary>
    /// The interface exposes the target as a CLR Type: reading it gives the wrapped SystemType, or
    /// null if no target is set, and writing it resolves the Type through BusinessModelType.Get.
    /// </summary>
    Type IPermissionPolicyTypePermissionObject.TargetType { get => TargetType?.SystemType; set => TargetType = BusinessModelType.Get(value); }
    SecurityPermissionState? IPermissionPolicyTypePermissionObject.ReadState { get => GetDevExpressReadState(); set => SetDevExpressReadState(value); }
    SecurityPermissionState? IPermissionPolicyTypePermissionObject.WriteState { get => GetDevExpressWriteState(); set => SetDevExpressWriteState(value); }
    SecurityPermissionState? IPermissionPolicyTypePermissionObject.DeleteState { get => GetDevExpressDeleteState(); set => SetDevExpressDeleteState(value); }
    SecurityPermissionState? IPermissionPolicyTypePermissionObject.NavigateState { get => GetDevExpressNavigateState(); set => SetDevExpressNavigateState(value); }
    SecurityPermissionState? IPermissionPolicyTypePermissionObject.CreateState { get => GetDevExpressCreateState(); set => SetDevExpressCreateState(value); }

    #endregion IPermissionPolicyTypePermissionsObject Members

    #region Xpo properties

    [ImmediatePostData]
    public ElrivioPermissionState? CreateState
    {
      get => createState;
      set => SetPropertyValue(CreateStatePropertyName, ref createState, value);
    }

    [ImmediatePostData]
    public ElrivioPermissionState? DeleteState
    {
      get => deleteState;
      set => SetPropertyValue(DeleteStatePropertyName, ref deleteState, value);
    }

    [ImmediatePostData]
    public ElrivioPermissionState? NavigateState
    {
      get => navigateState;
      set => SetPropertyValue(NavigateStatePropertyName, ref navigateState, value);
    }

    [ImmediatePostData]
    public ElrivioPermissionState? ReadState
    {
      get => readState;
      set => SetPropertyValue(ReadStatePropertyName, ref readState, value);
    }

    /// <summary>
    /// Required on save. ImmediatePostData pushes changes to the object right away, so
    /// OnChangedCore can raise ItemsChanged while the user is still editing. The value converter
    /// translates between BusinessModelType and its stored form.
    /// </summary>
    [RuleRequiredField("VR_PermissionPolicyTypePermissionsObject_TargetType_RequiredField", DefaultContexts.Save, Name = "RequiredField", CustomMessageTemplate = "")]
    [ImmediatePostData]
    [ValueConverter(typeof(BusinessModelTypeValueConverter))]
    public BusinessModelType TargetType
    {
      get => targetType;
      set => SetPropertyValue(TargetTypePropertyName, ref targetType, value);
    }

    /// <summary>
    /// Hidden from the UI. In queries the value comes from the alias expression, while the
    /// in-memory getter asks the target type for its full name and gives null when no target is
    /// set.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(TargetTypeFullNameAliasExpression)]
    public string TargetTypeFullName
    {
      get { return TargetType?.GetFullName(); }
    }

    [ImmediatePostData]
    public ElrivioPermissionState? WriteState
    {
      get => writeState;
      set => SetPropertyValue(WriteStatePropertyName, ref writeState, value);
    }

    /// <summary>
    /// Aggregated: the member-level entries belong to this type entry. The association name must
    /// match the one used on the child side and in RegisterEntity.
    /// </summary>
    [Aggregated]
    [Association("MemberPermissions-TypePermissionObject")]
    public XPCollection<PermissionPolicyMemberPermissionsObject> MemberPermissions
    {
      get => GetCollection<PermissionPolicyMemberPermissionsObject>(MemberPermissionsPropertyName);
    }

    [Aggregated]
    [Association("ObjectPermissions-TypePermissionObject")]
    public XPCollection<PermissionPolicyObjectPermissionsObject> ObjectPermissions
    {
      get => GetCollection<PermissionPolicyObjectPermissionsObject>(ObjectPermissionsPropertyName);
    }

    /// <summary>
    /// Required on save. The association pairs this entry with the role's collection of type
    /// permissions.
    /// </summary>
    [RuleRequiredField("VR_PermissionPolicyTypePermissionsObject_Role_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
    [ImmediatePostData]
    [Association("TypePermissions-Role")]
    public PermissionPolicyRole Role
    {
      get => role;
      set => SetPropertyValue(RolePropertyName, ref role, value);
    }

    /// <summary>
    /// Exposes the role's integer key as a separate property, defined in queries as Role.Id. It is
    /// marked NonCloneable, so a copy does not take the key over directly.
    /// </summary>
    [RefIdAttribute]
    [Browsable(false)]
    [PersistentAlias("Role.Id")]
    [NonCloneable]
    public int? RoleRefId
    {
      get => Role?.Id;
      set
      {
        // Values arriving while the object is loading are ignored, because the key is always
        // derived from Role.
        if (IsLoading) return;

        if (value == null)
        {
          this.Role = null;
        }
        else
        {
          // A non-null key is resolved to the role object through the session's data accessor. An
          // unknown key throws InvalidOperationException instead of leaving Role unchanged, so a
          // bad key fails loudly.
          this.Role = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyRole>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyRole)}' with the key '{value}' was not found!");
        }

      }
    }

    #endregion Xpo properties

    #region ELRIVIO Constructors

    public PermissionPolicyTypePermissionsObject(Session session) : base(session) { }

    #endregion ELRIVIO Constructors

    #region PersistentObjectBase Implementations

    /// <summary>
    /// These lifecycle overrides only forward to the base class; they are the place to add
    /// type-specific behaviour.
    /// </summary>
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

    /// <summary>
    /// The base handling runs first, then the checks that apply to this type only.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
      base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
      OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Selects the follow-up by property name: a new TargetType changes the list of selectable
    /// members, and a new Role changes the role reference that this entry and its children must
    /// recalculate.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
      if (propertyName == TargetTypePropertyName)
      {
        OnItemsChanged();
      }
      else if (propertyName == RolePropertyName)
      {
        RequestReferenceRoleIdRecalculation();
      }
    }

    #region Saving and Deleting

    /// <summary>
    /// The saving and deleting hooks also forward to the base class unchanged.
    /// </summary>
    protected override void OnSavingInternal()
    {
      base.OnSavingInternal();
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

    #endregion Saving and Deleting

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
      base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
      base.CheckModel();
    }

    #endregion PersistentObjectBase Implementations

    #region Model Registration

    /// <summary>
    /// Registers this entity with the model builder, mirroring the class attributes: it is stored
    /// in the parent PermissionObject table and uses deferred deletion. On top of that it turns on
    /// optimistic locking, auditing and notification, and gives the entity a fixed type Guid.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
      EntityBuilder<PermissionPolicyTypePermissionsObject> entity = modelBuilder.Entity<PermissionPolicyTypePermissionsObject>()
        .Parent(modelBuilder.Entity<PermissionObject>())
        .MapInheritance(MapInheritanceType.ParentTable)
        .DeferredDeletion(true)
        .OptimisticLocking(true)
        .IsAuditable(true)
        .IsNotifiable(true)
        .TypeId(new Guid("fc3b1aa1-69c4-4a99-9936-9189de0b84ac"));

      // Factory the model builder uses to create instances from a session wrapper, calling the
      // Session constructor.
      entity.Constructor(elrivioSession => new PermissionPolicyTypePermissionsObject(elrivioSession.Session));
      entity.ModelSource(XpoModelSource.Designer);

      // Each persistent property is registered with a getter and setter that go through the public
      // property, so notification and change tracking still take place. Where the class uses a
      // value converter, it is registered here as well.
      entity.Property<BusinessModelType>(TargetTypePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.TargetType)
        .Setter((item, value) => item.TargetType = value)
        .ValueConverter(typeof(BusinessModelTypeValueConverter))
        .IsAuditable(true)
        .IsNotifiable(true);

      // The alias is read-only and registered with both the query expression and the in-memory
      // expression; it is neither audited nor notified.
      entity.Property<string>(TargetTypeFullNamePropertyName)
        .MemberType(ElrivioMemberType.PersistentAlias)
        .Getter(item => item.TargetTypeFullName)
        .PersistentAlias(TargetTypeFullNameAliasExpression, TargetTypeFullNameAliasExpressionInMemory)
        .IsAuditable(false)
        .IsNotifiable(false);

      entity.Property<ElrivioPermissionState?>(CreateStatePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.CreateState)
        .Setter((item, value) => item.CreateState = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      entity.Property<ElrivioPermissionState?>(DeleteStatePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.DeleteState)
        .Setter((item, value) => item.DeleteState = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      // Collections have only a getter, because XPO supplies the collection object; the
      // association name and the aggregated flag repeat the attributes on the property.
      entity.Property<XPCollection<PermissionPolicyMemberPermissionsObject>>(MemberPermissionsPropertyName)
        .Association("MemberPermissions-TypePermissionObject", AssociationType.Collection)
        .Aggregated(true)
        .Getter(item => item.MemberPermissions);

      entity.Property<ElrivioPermissionState?>(NavigateStatePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.NavigateState)
        .Setter((item, value) => item.NavigateState = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      entity.Property<XPCollection<PermissionPolicyObjectPermissionsObject>>(ObjectPermissionsPropertyName)
        .Association("ObjectPermissions-TypePermissionObject", AssociationType.Collection)
        .Aggregated(true)
        .Getter(item => item.ObjectPermissions);

      entity.Property<ElrivioPermissionState?>(ReadStatePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.ReadState)
        .Setter((item, value) => item.ReadState = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      // Registered as the reference end of the "TypePermissions-Role" association. It is audited
      // and notified like the state properties.
      entity.Property<PermissionPolicyRole>(RolePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Association("TypePermissions-Role", AssociationType.Reference)
        .Getter(item => item.Role)
        .Setter((item, value) => item.Role = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      entity.Property<ElrivioPermissionState?>(WriteStatePropertyName)
        .MemberType(ElrivioMemberType.Persistent)
        .Getter(item => item.WriteState)
        .Setter((item, value) => item.WriteState = value)
        .IsAuditable(true)
        .IsNotifiable(true);
    }

    #endregion Model Registration
  }

  #endregion PermissionPolicyTypePermissionsObject
}
