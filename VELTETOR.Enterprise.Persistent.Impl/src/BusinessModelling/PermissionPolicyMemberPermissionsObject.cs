/*
 * Persistent permission record that gives read and write states to one or more members of the type
 * covered by a parent type-permission object. Each property is declared twice: by attributes on
 * the class and by the fluent model in RegisterEntity, which supplies getters, setters, sizes and
 * the association. Reassigning the parent asks the base class to recalculate the reference role,
 * which is read from the parent's role Guid. Read and write states are cast between
 * ElrivioPermissionState and DevExpress SecurityPermissionState to serve the XAF member-permission
 * interface, and the checked-list items for Members come from the parent.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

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
using System;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Defines permissions to type members. 
/// </summary>
[XafDefaultProperty(nameof(Members))]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class PermissionPolicyMemberPermissionsObject : PermissionObject, ICheckedListBoxItemsProvider, IPermissionPolicyMemberPermissionsObject
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PermissionPolicyMemberPermissionsObject"/> class.
	/// </summary>
	/// <param name="session">An XPO session that handles the relation between the root XPO Object and the store.</param>
	public PermissionPolicyMemberPermissionsObject(Session session) : base(session) {
	}
	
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
		// xpo lifecycle point
		base.OnChangedInternal(memberInfo: memberInfo, propertyName: propertyName, 
			oldValue: oldValue, newValue: newValue);
		
		// Runs after the base change handling; only a change of TypePermissionObject needs
		// follow-up work here.
		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}
	private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
		// CalculateReferenceRoleGuid reads the role through TypePermissionObject, so a new parent
		// can change the reference role and the cached value must be recalculated.
		if (propertyName == nameof(TypePermissionObject)) {
			RequestReferenceRoleIdRecalculation();
		}
	}
	
	protected override void OnSavingInternal() {
		// xpo lifecycle point
		base.OnSavingInternal();
	}
	protected override void OnSavedInternal() {
		// xpo lifecycle point
		base.OnSavedInternal();
	}
	
	protected override void OnDeletingInternal() {
		// xpo lifecycle point
		base.OnDeletingInternal();
	}
	protected override void OnDeletedInternal() {
		// xpo lifecycle point
		base.OnDeletedInternal();
	}
	public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
		base.InitializePersistentPropertyCalculations(property);
	}
	protected override void CheckModel() {
		base.CheckModel();
	}
	
	/// <summary>
	/// Mirrors the class attributes in the fluent model; the Size constants are shared with the
	/// [Size] attributes so both declarations agree on column lengths, and the fixed TypeId Guid
	/// identifies this entity type.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder) {
		var entity = modelBuilder.Entity<PermissionPolicyMemberPermissionsObject>()
			.Parent((IEntityBuilder)modelBuilder.Entity<PermissionObject>())
			.MapInheritance(MapInheritanceType.ParentTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.XafDefaultProperty(MembersPropertyName)
			.IsNotifiable(true)
			.TypeId(new Guid("b3ff5898-4ee8-4d33-b50e-da215c3598c3"));
		// Lets the model builder create instances from an IElrivioSession by passing on its
		// underlying XPO Session.
		entity.Constructor((IElrivioSession x) => new PermissionPolicyMemberPermissionsObject(x.Session));
		entity.ModelSource(XpoModelSource.Code);
		entity.Property<string>(CriteriaPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Criteria)
			.Setter((obj, value) => obj.Criteria = value)
			.Size(CriteriaPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);
		entity.Property<string>(MembersPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Members)
			.Setter((obj, value) => obj.Members = value)
			.Size(MembersPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);
		entity.Property<ElrivioPermissionState?>(ReadStatePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ReadState)
			.Setter((obj, value) => obj.ReadState = value)
			.IsAuditable(true)
			.IsNotifiable(true);
		// The association name must equal the one in the [Association] attribute on
		// TypePermissionObject, otherwise the two declarations describe different relations.
		entity.Property<PermissionPolicyTypePermissionsObject>(TypePermissionObjectPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Association("MemberPermissions-TypePermissionObject", AssociationType.Reference)
			.Getter(x => x.TypePermissionObject)
			.Setter((obj, value) => obj.TypePermissionObject = value)
			.IsAuditable(true)
			.IsNotifiable(true);
		entity.Property<ElrivioPermissionState?>(WriteStatePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.WriteState)
			.Setter((obj, value) => obj.WriteState = value)
			.IsAuditable(true)
			.IsNotifiable(true);
	}
	
	/// <summary>
	/// True only when every semicolon-separated name in Members is found on the parent's target
	/// type, after trimming; for example "Name; Age" checks "Name" and "Age" and returns false if
	/// either is missing.
	/// </summary>
	[Browsable(false)]
	public bool IsMemberExists {
		get {
			// An empty Members, a missing parent, a missing target type or a target type that is
			// not valid all give false before any lookup.
			if (string.IsNullOrEmpty(Members) || TypePermissionObject?.TargetType == null || !TypePermissionObject.TargetType.IsValid) {
				return false;
			}
			
			var typeInfo = TypePermissionObject.TargetType.SystemTypeInfo;
			var members = Members.Split(';');
			if (members.Length == 0) {
				return false;
			}
			foreach (var memberName in members) {
				if (typeInfo.FindMember(memberName.Trim()) == null) {
					return false;
				}
			}
			return true;
		}
	}
	/// <summary>
	/// Null when there is no parent or the parent has no role.
	/// </summary>
	protected override Guid? CalculateReferenceRoleGuid() {
		return TypePermissionObject?.Role?.Guid;
	}
	public override int? GetTypePermissionId() {
		return TypePermissionObject?.Id;
	}
	public override string GetCriteria() {
		return Criteria;
	}
	public override string GetMembers() {
		return Members;
	}
	public override ElrivioPermissionState? GetWriteState() {
		return WriteState;
	}
	public override ElrivioPermissionState? GetReadState() {
		return ReadState;
	}
	
	/// <summary>
	/// Event of ICheckedListBoxItemsProvider; OnItemsChanged raises it with empty arguments when a
	/// handler is attached.
	/// </summary>
	public event EventHandler ItemsChanged;
	private void OnItemsChanged() {
		if (ItemsChanged != null) {
			ItemsChanged(this, EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// Converts by numeric cast, so each value maps to the SecurityPermissionState with the same
	/// underlying number; null stays null.
	/// </summary>
	public SecurityPermissionState? GetDevExpressReadState() {
		return ReadState.HasValue ? (SecurityPermissionState)ReadState.Value : null;
	}
	public void SetDevExpressReadState(SecurityPermissionState? state) {
		ReadState = (ElrivioPermissionState?)state;
	}
	public SecurityPermissionState? GetDevExpressWriteState() {
		return WriteState.HasValue ? (SecurityPermissionState)WriteState.Value : null;
	}
	public void SetDevExpressWriteState(SecurityPermissionState? state) {
		WriteState = (ElrivioPermissionState?)state;
	}
	
	#region IPermissionPolicyMemberPermissionsObject
	/// <summary>
	/// Exposes the strongly typed parent under the interface type that XAF security expects.
	/// </summary>
	IPermissionPolicyTypePermissionObject IPermissionPolicyMemberPermissionsObject.TypePermissionObject {
		get { return TypePermissionObject; }
	}
	SecurityPermissionState? IPermissionPolicyMemberPermissionsObject.ReadState {
		get { return GetDevExpressReadState(); }
		set { SetDevExpressReadState(value); }
	}
	SecurityPermissionState? IPermissionPolicyMemberPermissionsObject.WriteState {
		get { return GetDevExpressWriteState(); }
		set { SetDevExpressWriteState(value); }
	}
	#endregion
	#region ICheckedListBoxItemsProvider
	/// <summary>
	/// The parent type permission supplies the items for the Members checked list box; with no
	/// parent an empty dictionary is returned, so the editor lists nothing.
	/// </summary>
	Dictionary<object, string> ICheckedListBoxItemsProvider.GetCheckedListBoxItems(string targetMemberName) {
		ICheckedListBoxItemsProvider typePermissionObject = this.TypePermissionObject;
		return typePermissionObject == null ? new Dictionary<object, string>() : typePermissionObject.GetCheckedListBoxItems(targetMemberName);
	}
	#endregion
	
	/// <summary>
	/// The criteria is validated on Save against the type reached by the CriteriaOptions path
	/// TypePermissionObject.TargetType.SystemType; the incoming value passes through
	/// StringUtils.TrimToEmptyString before it is stored.
	/// </summary>
	[RuleValidCriteria("VR_PermissionPolicyMemberPermissionsObject_RuleValidCriteria", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.CriteriaOptions)]
	[EditorAlias("PopupCriteriaPropertyEditor")]
	[Size(CriteriaPropertySize)]
	[CriteriaOptions($"{nameof(TypePermissionObject)}.{nameof(TypePermissionObject.TargetType)}.{nameof(TypePermissionObject.TargetType.SystemType)}")]
	public string Criteria {
		get => criteria;
		set => SetPropertyValue(nameof(Criteria), ref criteria, StringUtils.TrimToEmptyString(value));
	}
	/// <summary>
	/// Holds the chosen member names as one semicolon-separated string, the form IsMemberExists
	/// parses; it must be filled before Save.
	/// </summary>
	[RuleRequiredField("VR_PermissionPolicyMemberPermissionsObject_Members_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
	[EditorAlias("CheckedListBoxEditor")]
	[Size(MembersPropertySize)]
	public string Members {
		get => members;
		set => SetPropertyValue(nameof(Members), ref members, StringUtils.TrimToEmptyString(value));
	}
	[ImmediatePostData]
	public ElrivioPermissionState? ReadState {
		get => readState;
		set => SetPropertyValue(nameof(ReadState), ref readState, value);
	}
	[ImmediatePostData]
	public ElrivioPermissionState? WriteState {
		get => writeState;
		set => SetPropertyValue(nameof(WriteState), ref writeState, value);
	}
	/// <summary>
	/// Required on Save, so a member permission cannot be stored without its parent type
	/// permission.
	/// </summary>
	[RuleRequiredField("VR_PermissionPolicyMemberPermissionsObject_TypePermissionObject_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
	[ImmediatePostData]
	[Association("MemberPermissions-TypePermissionObject")]
	public PermissionPolicyTypePermissionsObject TypePermissionObject {
		get => typePermissionObject;
		set => SetPropertyValue(nameof(TypePermissionObject), ref typePermissionObject, value);
	}
	/// <summary>
	/// Id-based view of the parent, persisted as an alias of TypePermissionObject.Id.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("TypePermissionObject.Id")]
	[RefId]
	public int? TypePermissionObjectRefId {
		get => TypePermissionObject?.Id;
		set {
			// Writes are ignored while the object loads, so a value set during loading does not
			// replace the reference.
			if (IsLoading) {
				return;
			}
			if (value == null) {
				TypePermissionObject = null;
				return;
			}
			// A key that is not in the session throws InvalidOperationException instead of leaving
			// the reference unchanged; for example 42 looks up type-permission key 42.
			TypePermissionObject = ElrivioSession.GetObjectByKey<PermissionPolicyTypePermissionsObject>((int)value!) ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyTypePermissionsObject)}' with the key '{value}' was not found!");
		}
	}
	
	public const string CriteriaPropertyName = nameof(Criteria);
	public const int CriteriaPropertySize = 2000;
	
	public const string MembersPropertyName = nameof(Members);
	public const int MembersPropertySize = 2000;
	private ElrivioPermissionState? readState;
	public const string ReadStatePropertyName = nameof(ReadState);
	private ElrivioPermissionState? writeState;
	public const string WriteStatePropertyName = nameof(WriteState);
	private PermissionPolicyTypePermissionsObject typePermissionObject;
	public const string TypePermissionObjectPropertyName = nameof(TypePermissionObject);
	/// <summary>
	/// Both strings start empty rather than null.
	/// </summary>
	private string criteria = string.Empty;
	private string members = string.Empty;
}
