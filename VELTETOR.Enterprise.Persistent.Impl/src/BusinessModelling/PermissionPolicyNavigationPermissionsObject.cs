/*
 * Persistent permission record that gives a navigation state for one UI item path to a role. As
 * with the other permission objects, properties are declared both by attributes and by the fluent
 * model in RegisterEntity. Reassigning Role asks the base class to recalculate the reference role,
 * which comes from the role's Guid. The navigation state is cast between ElrivioPermissionState
 * and DevExpress SecurityPermissionState to serve the XAF navigation-permission interface, which
 * also sees Role under its interface type.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.ComponentModel;

/// <summary>
/// Defines permission for UI navigation to application objects. 
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[XafDefaultProperty(nameof(ItemPath))]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class PermissionPolicyNavigationPermissionsObject : PermissionObject, IPermissionPolicyNavigationPermissionObject
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PermissionPolicyNavigationPermissionsObject"/> class.
	/// </summary>
	/// <param name="session">An XPO session that handles the relation between the root XPO Object and the store.</param>
	public PermissionPolicyNavigationPermissionsObject(Session session) : base(session) {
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
		
		// Runs after the base change handling; only a change of Role needs follow-up work here.
		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}
	private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
		// CalculateReferenceRoleGuid reads Role directly, so a new role makes the cached reference
		// role stale.
		if (propertyName == nameof(Role)) {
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
	/// The fluent model must match the class attributes; ItemPathPropertySize is shared with the
	/// [Size] attribute, and the fixed TypeId Guid identifies this entity type.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder) {
		var entity = modelBuilder.Entity<PermissionPolicyNavigationPermissionsObject>()
			.Parent((IEntityBuilder)modelBuilder.Entity<PermissionObject>())
			.MapInheritance(MapInheritanceType.ParentTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.XafDefaultProperty(ItemPathPropertyName)
			.IsNotifiable(true)
			.TypeId(new Guid("a18f9d3c-0beb-4338-9e49-a6d008f41bad"));
		entity.Constructor((IElrivioSession x) => new PermissionPolicyNavigationPermissionsObject(x.Session));
		entity.ModelSource(XpoModelSource.Code);
		entity.Property<string>(ItemPathPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ItemPath)
			.Setter((obj, value) => obj.ItemPath = value)
			.Size(ItemPathPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);
		entity.Property<ElrivioPermissionState?>(NavigateStatePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.NavigateState)
			.Setter((obj, value) => obj.NavigateState = value)
			.IsAuditable(true)
			.IsNotifiable(true);
		// The association name must equal the one in the [Association] attribute on Role.
		entity.Property<PermissionPolicyRole>(RolePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Association("NavigationPermissions-Role", AssociationType.Reference)
			.Getter(x => x.Role)
			.Setter((obj, value) => obj.Role = value)
			.IsAuditable(true)
			.IsNotifiable(true);
	}
	
	#region IPermissionPolicyNavigationPermissionObject
	SecurityPermissionState? IPermissionPolicyNavigationPermissionObject.NavigateState {
		get { return GetDevExpressNavigateState(); }
		set { SetDevExpressNavigateState(value); }
	}
	/// <summary>
	/// Converts by numeric cast, so each value maps to the SecurityPermissionState with the same
	/// underlying number; null stays null.
	/// </summary>
	public SecurityPermissionState? GetDevExpressNavigateState() {
		return NavigateState.HasValue ? (SecurityPermissionState)NavigateState.Value : null;
	}
	public void SetDevExpressNavigateState(SecurityPermissionState? state) {
		NavigateState = (ElrivioPermissionState?)state;
	}
	#endregion
	/// <summary>
	/// Null when no role is assigned.
	/// </summary>
	protected override Guid? CalculateReferenceRoleGuid() {
		return Role?.Guid;
	}
	public override string GetItemPath() {
		return ItemPath;
	}
	IPermissionPolicyRole IPermissionPolicyNavigationPermissionObject.Role {
		get { return Role; }
	}
	
	/// <summary>
	/// Required on Save; the value passes through StringUtils.TrimToEmptyString and may hold at
	/// most 512 characters.
	/// </summary>
	[RuleRequiredField("VR_PermissionPolicyNavigationPermissionsObject_ItemPath_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
	[ImmediatePostData]
	[Size(ItemPathPropertySize)]
	public string ItemPath {
		get => itemPath;
		set => SetPropertyValue(nameof(ItemPath), ref itemPath, StringUtils.TrimToEmptyString(value));
	}
	[ImmediatePostData]
	public ElrivioPermissionState? NavigateState {
		get => navigateState;
		set => SetPropertyValue(nameof(NavigateState), ref navigateState, value);
	}
	/// <summary>
	/// Required on Save, so a navigation permission cannot be stored without a role.
	/// </summary>
	[RuleRequiredField("VR_PermissionPolicyNavigationPermissionsObject_Role_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
	[ImmediatePostData]
	[Association("NavigationPermissions-Role")]
	public PermissionPolicyRole Role {
		get => role;
		set => SetPropertyValue(nameof(Role), ref role, value);
	}
	/// <summary>
	/// Id-based view of Role, persisted as an alias of Role.Id.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("Role.Id")]
	[RefId]
	public int? RoleRefId {
		get => Role?.Id;
		set {
			// Writes are ignored while the object loads, so a value set during loading does not
			// replace the reference.
			if (IsLoading) {
				return;
			}
			if (value == null) {
				Role = null;
				return;
			}
			// An unknown key throws InvalidOperationException; for example 7 looks up role key 7
			// in the session and fails if it is absent.
			Role = ElrivioSession.GetObjectByKey<PermissionPolicyRole>((int)value!) ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyRole)}' with the key '{value}' was not found!");
		}
	}
	
	public const string ItemPathPropertyName = nameof(ItemPath);
	public const int ItemPathPropertySize = 512;
	/// <summary>
	/// Starts empty rather than null.
	/// </summary>
	private string itemPath = string.Empty;
	private ElrivioPermissionState? navigateState;
	public const string NavigateStatePropertyName = nameof(NavigateState);
	private PermissionPolicyRole role;
	public const string RolePropertyName = nameof(Role);
}
