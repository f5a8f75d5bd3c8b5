/*
 * Persists one object-level permission of a security policy: a criteria string that selects
 * objects of the parent type permission's target type, plus nullable read, write and delete
 * states. The states are stored in the project's own ElrivioPermissionState enum. The
 * GetDevExpress/SetDevExpress pairs expose them to the DevExpress security interface as
 * SecurityPermissionState by numeric cast. The owning PermissionPolicyTypePermissionsObject
 * supplies both the target type for the criteria editor and the role returned by
 * CalculateReferenceRoleGuid, so changing it requests a role recalculation. RegisterEntity repeats
 * the attribute metadata for the project's model builder, so the two must be kept in step.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Utils;

/// <summary>
/// Default property, ParentTable inheritance and deferred deletion are declared again in
/// RegisterEntity; a change to one must be made in the other.
/// </summary>
[XafDefaultProperty(nameof(Criteria))]
[MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)] // KEEP ParentTable value! IMPORTANT!
[DeferredDeletion(true)]
public sealed class PermissionPolicyObjectPermissionsObject : PermissionObject, IPermissionPolicyObjectPermissionsObject
{
    /// <summary>
    /// Property name and column size shared by the [Size] attribute and RegisterEntity; 4000 caps
    /// the stored criteria text.
    /// </summary>
    public const string CriteriaPropertyName = "Criteria";
    public const int CriteriaPropertySize = 4000;

    /// <summary>
    /// Null means no state is set for that operation; the DevExpress accessors then also return
    /// null.
    /// </summary>
    private System.Nullable<ElrivioPermissionState> deleteState;
    public const string DeleteStatePropertyName = "DeleteState";

    private System.Nullable<ElrivioPermissionState> readState;
    public const string ReadStatePropertyName = "ReadState";

    private System.Nullable<ElrivioPermissionState> writeState;
    public const string WriteStatePropertyName = "WriteState";
    //---------------------------------------------------------------------- Properties Member Names:

    private PermissionPolicyTypePermissionsObject typePermissionObject;
    /// <summary>
    /// Name of the parent type permission reference, used by the change handler and RegisterEntity.
    /// </summary>
    public const string TypePermissionObjectPropertyName = "TypePermissionObject";

    /// <summary>
    /// The role Guid comes from the parent type permission's role; it is null if either the parent
    /// or its role is missing.
    /// </summary>
    protected override Guid? CalculateReferenceRoleGuid()
    {
        return TypePermissionObject?.Role?.Guid;
    }

    /// <summary>
    /// Maps the stored read state for DevExpress security: null stays null, and any set value is
    /// converted by number.
    /// </summary>
    public SecurityPermissionState? GetDevExpressReadState()
    {
        if (ReadState.HasValue)
        {
            // Converts by the underlying enum value, so ElrivioPermissionState and
            // SecurityPermissionState must keep matching numeric values for Allow and Deny.
            return (SecurityPermissionState)ReadState;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Inverse of GetDevExpressReadState; passing null clears the stored state.
    /// </summary>
    public void SetDevExpressReadState(SecurityPermissionState? state)
    {
        if (state != null)
        {
            // Same numeric cast in the other direction; a state that has no counterpart in
            // ElrivioPermissionState would be stored as an unnamed enum value.
            ReadState = (ElrivioPermissionState)state;
        }
        else
        {
            ReadState = null;
        }
    }

    /// <summary>
    /// The write and delete pairs below follow the same null handling and numeric-cast rule as the
    /// read pair.
    /// </summary>
    public SecurityPermissionState? GetDevExpressWriteState()
    {
        if (WriteState.HasValue)
        {
            return (SecurityPermissionState)WriteState;
        }
        else
        {
            return null;
        }
    }

    public void SetDevExpressWriteState(SecurityPermissionState? state)
    {
        if (state != null)
        {
            WriteState = (ElrivioPermissionState)state;
        }
        else
        {
            WriteState = null;
        }
    }

    public SecurityPermissionState? GetDevExpressDeleteState()
    {
        if (DeleteState.HasValue)
        {
            return (SecurityPermissionState)DeleteState;
        }
        else
        {
            return null;
        }
    }

    public void SetDevExpressDeleteState(SecurityPermissionState? state)
    {
        if (state != null)
        {
            DeleteState = (ElrivioPermissionState)state;
        }
        else
        {
            DeleteState = null;
        }
    }

    /// <summary>
    /// Null when no parent type permission is assigned.
    /// </summary>
    public override int? GetTypePermissionId()
    {
        return TypePermissionObject?.Id;
    }

    /// <summary>
    /// These base-class accessors return the stored Elrivio values directly, without the conversion
    /// used by the interface members below.
    /// </summary>
    public override string GetCriteria()
    {
        return Criteria;
    }

    public override System.Nullable<ElrivioPermissionState> GetWriteState()
    {
        return WriteState;
    }

    public override System.Nullable<ElrivioPermissionState> GetReadState()
    {
        return ReadState;
    }

    public override System.Nullable<ElrivioPermissionState> GetDeleteState()
    {
        return DeleteState;
    }

    #region IPermissionPolicyObjectPermissionsObject Members

    /// <summary>
    /// Explicit interface members let DevExpress security read and write this object in its own
    /// types, while the public properties keep the Elrivio enum.
    /// </summary>
    IPermissionPolicyTypePermissionObject IPermissionPolicyObjectPermissionsObject.TypePermissionObject
    {
        get { return TypePermissionObject; }
    }

    SecurityPermissionState? IPermissionPolicyObjectPermissionsObject.ReadState
    {
        get { return GetDevExpressReadState(); }
        set { SetDevExpressReadState(value); }
    }
    SecurityPermissionState? IPermissionPolicyObjectPermissionsObject.WriteState
    {
        get { return GetDevExpressWriteState(); }
        set { SetDevExpressWriteState(value); }
    }
    SecurityPermissionState? IPermissionPolicyObjectPermissionsObject.DeleteState
    {
        get { return GetDevExpressDeleteState(); }
        set { SetDevExpressDeleteState(value); }
    }
    /// <summary>
    /// Navigation has no stored field here: the getter always yields null and assigned values are
    /// discarded.
    /// </summary>
    SecurityPermissionState? IPermissionPolicyObjectPermissionsObject.NavigateState
    {
        get { return null; }
        set { }
    }
    #endregion
    #region properties declaration
    /// <summary>
    /// Saving fails unless Criteria is non-empty and passes RuleValidCriteria. CriteriaOptions
    /// points the popup criteria editor at the SystemType of the parent type permission's target
    /// type.
    /// </summary>
    [RuleRequiredField("VR_PermissionPolicyObjectPermissionsObject_Criteria_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [RuleValidCriteria("VR_PermissionPolicyObjectPermissionsObject_RuleValidCriteria", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.TargetTypeProperty)]
    [EditorAlias(EditorAliases.PopupCriteriaPropertyEditor)]
    [Size(CriteriaPropertySize)]
    [CriteriaOptions("TypePermissionObject.TargetType.SystemType")]
    public string Criteria
    {
        get { return criteria; }
        // The value is passed through TrimToEmptyString before SetPropertyValue stores it, so XPO
        // raises its change notification for the normalized value.
        set { SetPropertyValue(CriteriaPropertyName, ref criteria, value.TrimToEmptyString()); }
    }

    /// <summary>
    /// ImmediatePostData makes XAF post the edited value at once, so dependent UI can refresh
    /// without leaving the editor; the same holds for ReadState and WriteState.
    /// </summary>
    [ImmediatePostData]
    public System.Nullable<ElrivioPermissionState> DeleteState
    {
        get { return deleteState; }
        set { SetPropertyValue<System.Nullable<ElrivioPermissionState>>(DeleteStatePropertyName, ref deleteState, value); }
    }

    [ImmediatePostData]
    public System.Nullable<ElrivioPermissionState> ReadState
    {
        get { return readState; }
        set { SetPropertyValue<System.Nullable<ElrivioPermissionState>>(ReadStatePropertyName, ref readState, value); }
    }

    [ImmediatePostData]
    public System.Nullable<ElrivioPermissionState> WriteState
    {
        get { return writeState; }
        set { SetPropertyValue<System.Nullable<ElrivioPermissionState>>(WriteStatePropertyName, ref writeState, value); }
    }

    /// <summary>
    /// Required on save. The association name must match the one registered in RegisterEntity,
    /// where it is marked aggregated.
    /// </summary>
    [ImmediatePostData]
    [Association("ObjectPermissions-TypePermissionObject")]
    [RuleRequiredField("VR_PermissionPolicyObjectPermissionsObject_TypePermissionObject_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
    public PermissionPolicyTypePermissionsObject TypePermissionObject
    {
        get { return typePermissionObject; }
        set { SetPropertyValue(TypePermissionObjectPropertyName, ref typePermissionObject, value); }
    }
    /// <summary>
    /// Hidden, non-cloned key view of TypePermissionObject; the PersistentAlias lets queries filter
    /// on TypePermissionObject.Id.
    /// </summary>
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias($"{nameof(TypePermissionObject)}.Id"), RefId]
    public int? TypePermissionObjectRefId
    {
        get { return TypePermissionObject?.Id; }
        set
        {
            // Writes made while loading are ignored; the getter derives the value from
            // TypePermissionObject in any case.
            if (IsLoading)
            {
                return;
            }
            // Null clears the parent reference instead of looking up a key.
            if (value == null)
            {
                TypePermissionObject = null;
                return;
            }
            // Looks the key up in this object's session. For example, value 42 with no such record
            // throws InvalidOperationException before the assignment, leaving TypePermissionObject
            // unchanged.
            var obj = ElrivioSession.GetObjectByKey<PermissionPolicyTypePermissionsObject>(value.Value);
            TypePermissionObject = obj ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyTypePermissionsObject)}' with the key '{value}' was not found!");
        }
    }
    #endregion properties declaration

    /// <summary>
    /// New objects start with an empty string instead of null.
    /// </summary>
    private string criteria = string.Empty;

    #region construction
    /// <summary>
    /// The session binds the object to its XPO unit of work; the Constructor lambda in
    /// RegisterEntity uses this overload.
    /// </summary>
    public PermissionPolicyObjectPermissionsObject(Session session) : base(session) { }

    /// <summary>
    /// Only delegates to the base class; no per-type defaults are set after construction.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }
    #endregion construction

    #region loading
    protected override void OnLoading()
    {
        // called before the property values are loaded from the storage
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        // called after the property values are loaded i.e. from the storage
        base.OnLoaded();
    }
    #endregion loading

    #region property change event handler

    /// <summary>
    /// Base handling runs first, then the class-specific reaction in OnChangedCore.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // The constant pattern compares the strings by value. Only the parent reference can change
        // the role found by CalculateReferenceRoleGuid, so other properties do not request a
        // recalculation.
        if (propertyName is TypePermissionObjectPropertyName)
        {
            this.RequestReferenceRoleIdRecalculation();
        }
    }
    #endregion property change event handler

    #region saving
    /// <summary>
    /// The save and delete overrides below only forward to the base class.
    /// </summary>
    protected override void OnSavingInternal()
    {
        // called BEFORE the properties data are saved.
        base.OnSavingInternal();
    }
    protected override void OnSavedInternal()
    {
        // called AFTER the properties data are saved.
        base.OnSavedInternal();
    }
    #endregion saving

    #region deleting
    protected override void OnDeletingInternal()
    {
        // called BEFORE the object is deleted
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        // called AFTER the object is deleted
        base.OnDeletedInternal();
    }
    #endregion deleting

    #region additional methods

    /// <summary>
    /// Adds no calculations beyond those of the base class.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }
    protected override void CheckModel()
    {
        base.CheckModel();
    }
    #endregion additional methods

    /// <summary>
    /// Describes the entity to the project's model builder; its settings mirror the attributes on
    /// the class and its properties.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<PermissionPolicyObjectPermissionsObject>();
        // The parent registration and ParentTable mapping must agree with the class attribute, so
        // that rows are stored in the PermissionObject table.
        entity.Parent(modelBuilder.Entity<PermissionObject>());
        entity.MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable); // KEEP ParentTable value! IMPORTANT!
        entity.DeferredDeletion(true);
        entity.OptimisticLocking(true);
        entity.IsAuditable(true);
        entity.XafDefaultProperty(PermissionPolicyObjectPermissionsObject.CriteriaPropertyName);
        entity.IsNotifiable(true);
        entity.TypeId(new Guid("66465b52-1d1b-4087-beaa-95469bc3811a"));
        // Factory the model uses to create instances for a given session.
        entity.Constructor(x => new PermissionPolicyObjectPermissionsObject(x.Session));
        entity.ModelSource(XpoModelSource.DataStore);

        #region field 'Criteria'
        // Getter and setter delegate to the public properties, so values set through the model
        // still pass through Criteria's trimming and change notification.
        entity.Property<string>(PermissionPolicyObjectPermissionsObject.CriteriaPropertyName)
            .MemberType(ElrivioMemberType.Common)
            .Getter(x => x.Criteria)
            .Setter((obj, value) => obj.Criteria = value)
            .Size(PermissionPolicyObjectPermissionsObject.CriteriaPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        #endregion field 'Criteria'

        #region field 'DeleteState'
        entity.Property<System.Nullable<ElrivioPermissionState>>(PermissionPolicyObjectPermissionsObject.DeleteStatePropertyName)
            .MemberType(ElrivioMemberType.Common)
            .Getter(x => x.DeleteState)
            .Setter((obj, value) => obj.DeleteState = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        #endregion field 'DeleteState'

        #region field 'ReadState'
        entity.Property<System.Nullable<ElrivioPermissionState>>(PermissionPolicyObjectPermissionsObject.ReadStatePropertyName)
            .MemberType(ElrivioMemberType.Common)
            .Getter(x => x.ReadState)
            .Setter((obj, value) => obj.ReadState = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        #endregion field 'ReadState'

        #region field 'TypePermissionObject'
        // The association name must equal the [Association] attribute on TypePermissionObject;
        // here it is also declared aggregated.
        entity.Property<PermissionPolicyTypePermissionsObject>(PermissionPolicyObjectPermissionsObject.TypePermissionObjectPropertyName)
            .MemberType(ElrivioMemberType.Common)
            .Association("ObjectPermissions-TypePermissionObject", associationType: AssociationType.Aggregated)
            .Getter(x => x.TypePermissionObject)
            .Setter((obj, value) => obj.TypePermissionObject = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        #endregion field 'TypePermissionObject'

        #region field 'WriteState'
        entity.Property<System.Nullable<ElrivioPermissionState>>(PermissionPolicyObjectPermissionsObject.WriteStatePropertyName)
            .MemberType(ElrivioMemberType.Common)
            .Getter(x => x.WriteState)
            .Setter((obj, value) => obj.WriteState = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        #endregion field 'WriteState'
    }
}
