/*
 * An abstract persistent link that ties a source object, recorded by its Guid and
 * BusinessModelType, to either a user or a role. Subclasses supply GetSourceObject; the
 * VisibilityLinkType field, set only through SetVisibilityLinkType, decides whether the calculated
 * Name reads from User or from Role. A new link gets its Guid and IdOriginal in
 * AfterConstructionInternal, and OnSavingInternal refills a blank IdOriginal and stamps the insert
 * and update dates. RoleRefId and UserRefId turn integer keys into Role and User through the
 * session. RegisterEntity repeats the same member metadata through the fluent ModelBuilder, so it
 * must stay in step with the attributes.
 */
using System;
using System.ComponentModel;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.Xpo.ValueConverters;

namespace VELTETOR.Enterprise.BusinessModelling;


/// <summary>
/// Visibility link indicates that instances of OBJECT type are visible for USER or ROLE.
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)]
[DeferredDeletion(false)]
public abstract class VisibilityLink : ElrivioBaseObject, IInt32ManyToManyLink, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IIdOriginalSupported, INotificationSupported, IVisibilityLink
{
	/// <summary>
	/// Backing field for the read-only DateInsert property; it is written only in OnSavingInternal,
	/// and only while the object is new.
	/// </summary>
	[ValueConverter(typeof(GeneralDateTimeConverter))]
	[Persistent("DateInsert")]
	private DateTime dateInsert;


	public const string DateInsertPropertyName = "DateInsert";

	/// <summary>
	/// Backing field for DateUpdate; OnSavingInternal re-stamps it on every save.
	/// </summary>
	[ValueConverter(typeof(GeneralDateTimeConverter))]
	[Persistent("DateUpdate")]
	private DateTime dateUpdate;


	public const string DateUpdatePropertyName = "DateUpdate";

	/// <summary>
	/// Seeded in AfterConstructionInternal; the Guid property carries a unique index, so two links
	/// cannot share a value.
	/// </summary>
	private Guid guid;


	public const string GuidPropertyName = "Guid";

	/// <summary>
	/// Key field; the Id setter assigns it directly, without SetPropertyValue, so no change
	/// notification is raised.
	/// </summary>
	private Int32 id;


	public const string IdPropertyName = "Id";

	public const string IdOriginalPropertyName = "IdOriginal";
	public const int IdOriginalPropertySize = 255;

	/// <summary>
	/// Starts empty and is replaced with the Guid text on construction; the setter trims every
	/// value through TrimToEmptyString.
	/// </summary>
	private string idOriginal = string.Empty;

	private Guid? sourceObjectGuid;


	public const string SourceObjectGuidPropertyName = "SourceObjectGuid";

	private BusinessModelType sourceObjectType;


	public const string SourceObjectTypePropertyName = "SourceObjectType";

	/// <summary>
	/// The VisibilityLinkType property has no setter, so SetVisibilityLinkType is the only way to
	/// change this field.
	/// </summary>
	[Persistent("VisibilityLinkType")]
	private VisibilityLinkType visibilityLinkType;


	public const string VisibilityLinkTypePropertyName = "VisibilityLinkType";

	public const string NamePropertyName = "Name";
	/// <summary>
	/// VisibilityLinkType 0 picks User.Name and any other value picks Role.Name, with '?' for a
	/// missing name. For example, a type-0 link with no User gives '?', even if a Role is set.
	/// </summary>
	public const string NameAliasExpression = "Iif(VisibilityLinkType = 0, IsNull(User.Name, '?'), IsNull(Role.Name, '?'))";
	public const string NameAliasExpressionInMemory = "Iif(VisibilityLinkType = 0, IsNull(User.Name, '?'), IsNull(Role.Name, '?'))";
	public const int NamePropertySize = 255;

	public const string SourceObjectTypeFullNamePropertyName = "SourceObjectTypeFullName";
	/// <summary>
	/// Finds the TypeObject whose Id equals the outer link's SourceObjectType ([^.] refers to the
	/// link) and returns its FullName.
	/// </summary>
	public const string SourceObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.SourceObjectType]].Single([FullName])";
	public const string SourceObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.SourceObjectType]].Single([FullName])";

	private PermissionPolicyRole role;


	public const string RolePropertyName = "Role";

	private PermissionPolicyUser user;


	public const string UserPropertyName = "User";


	/// <summary>
	/// Resolved by each concrete subclass; SourceObject casts the result to ElrivioBaseObject.
	/// </summary>
	public abstract IVisibilitySupported GetSourceObject();




	[NonPersistent]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[EditorAlias("ObjectPropertyEditor")]
	public ElrivioBaseObject SourceObject
	{
		// Null when the source object is missing or is not an ElrivioBaseObject.
		get { return GetSourceObject() as ElrivioBaseObject; }
	}

	/// <summary>
	/// Goes through SetPropertyValue, so the change is tracked and raises notification like any
	/// other property.
	/// </summary>
	public void SetVisibilityLinkType(VisibilityLinkType type)
	{
		SetPropertyValue<VisibilityLinkType>(VisibilityLinkTypePropertyName, ref visibilityLinkType, type);
	}

	/// <summary>
	/// Prefers the user's name, then the role's, whatever VisibilityLinkType says. A link with both
	/// set shows the user's name here, while Name for a non-zero type shows the role's.
	/// </summary>
	public override string ToString()
	{
		return User?.Name ?? Role?.Name ?? base.ToString();
	}

	/// <summary>
	/// Read-only in code; the PersistentAlias to the private field still lets criteria and sorting
	/// use it.
	/// </summary>
	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[ReadOnlyPersistentProperty]
	[NonCloneable]
	[PersistentAlias("dateInsert")]
	[ModelDefault("DisplayFormat", "G")]
	public DateTime DateInsert
	{
		get { return dateInsert; }
	}

	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[IgnoreSystemObjectValidation]
	[LockingDisabled]
	[NonCloneable]
	[PersistentAlias("dateUpdate")]
	[ReadOnlyPersistentProperty]
	[ModelDefault("DisplayFormat", "G")]
	public DateTime DateUpdate
	{
		get { return dateUpdate; }
	}

	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[Indexed(Unique = true)]
	public Guid Guid
	{
		get { return guid; }
		set { SetPropertyValue(GuidPropertyName, ref guid, value); }
	}

	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Key(true)]
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	public int Id
	{
		get { return id; }
		set { id = value; }
	}

	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[Indexed(Unique = true)]
	[LocalizableData(false)]
	[ModelDefault("AllowEdit", "False")]
	[Size(IdOriginalPropertySize)]
	public string IdOriginal
	{
		get { return idOriginal; }
		// Trimming happens before comparison, so setting padded or whitespace text stores the
		// trimmed form.
		set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
	}


	public Guid? SourceObjectGuid
	{
		get { return sourceObjectGuid; }
		set { SetPropertyValue(SourceObjectGuidPropertyName, ref sourceObjectGuid, value); }
	}

	[ValueConverter(typeof(BusinessModelTypeValueConverter))]
	public BusinessModelType SourceObjectType
	{
		get { return sourceObjectType; }
		set { SetPropertyValue<BusinessModelType>(SourceObjectTypePropertyName, ref sourceObjectType, value); }
	}

	[ReadOnlyPersistentProperty]
	[PersistentAlias("visibilityLinkType")]
	public VisibilityLinkType VisibilityLinkType
	{
		get { return visibilityLinkType; }
	}

	[Size(NamePropertySize)]
	[PersistentAlias(NameAliasExpression)]
	public string Name
	{
		// Evaluates the persistent alias rather than reading a field, so the result follows the
		// current User, Role and type.
		get { return EvaluateNameAlias(NameAliasExpression); }
	}

	[Browsable(false)]
	[PersistentAlias(SourceObjectTypeFullNameAliasExpression)]
	public string SourceObjectTypeFullName
	{
		// Computes in memory from SourceObjectType, giving null when no type is set; queries use
		// the TypeObject lookup alias instead.
		get { return SourceObjectType?.GetFullName(); }
	}

	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Association("VisibilityLinks-Role")]
	[ImmediatePostData()]
	public PermissionPolicyRole Role
	{
		get { return role; }
		set { SetPropertyValue<PermissionPolicyRole>(RolePropertyName, ref role, value); }
	}

	/// <summary>
	/// Integer view of Role. Null clears Role; any other value is loaded by key through the
	/// session's IElrivioDataAccessor. A key with no record throws InvalidOperationException, so
	/// setting RoleRefId = 5 when no role 5 exists fails instead of leaving Role unchanged.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("Role.Id")]
	[RefId]
	public int? RoleRefId
	{
		get { return Role?.Id; }
		set
		{
			// Writes that arrive while the object is loading are dropped, so Role keeps whatever
			// loading assigns.
			if (IsLoading) return;

			if (value == null)
				Role = null;
			else
				Role = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyRole>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyRole)}' with the key '{value}' was not found!");
		}
	}

	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Association("VisibilityLinks-User")]
	[ImmediatePostData()]
	public PermissionPolicyUser User
	{
		get { return user; }
		set { SetPropertyValue<PermissionPolicyUser>(UserPropertyName, ref user, value); }
	}

	/// <summary>
	/// Same contract as RoleRefId, applied to User: null clears, a known key loads the user, an
	/// unknown key throws.
	/// </summary>
	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias("User.Id")]
	[RefId]
	public int? UserRefId
	{
		get { return User?.Id; }
		set
		{
			// Ignored during loading for the same reason as in RoleRefId.
			if (IsLoading) return;

			if (value == null)
				User = null;
			else
				User = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(PermissionPolicyUser)}' with the key '{value}' was not found!");
		}
	}



	public VisibilityLink(Session session)
		: base(session)
	{
	}

	protected override void AfterConstructionInternal()
	{
		// Base initialization runs first, before the Guid is taken from SessionIdentificator.
		base.AfterConstructionInternal();

		// A new link takes its Guid from ElrivioObjectMetadata.SessionIdentificator. IdOriginal starts
		// as that Guid's text so the unique IdOriginal index has a value from the start.
		Guid = ElrivioObjectMetadata.SessionIdentificator;
		IdOriginal = Guid.ToString();
	}

	/// <summary>
	/// This and the following overrides only call the base implementation and add no behavior of
	/// their own.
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

	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();

		// Restores the Guid text if IdOriginal was set blank, for example to whitespace that
		// trimmed to empty, so the unique index never receives an empty value.
		if (string.IsNullOrWhiteSpace(IdOriginal))
			IdOriginal = Guid.ToString();

		// One timestamp feeds both dates, so on the first save DateInsert equals DateUpdate.
		var now = DateTimeProvider.Now;
		// IsNewObject holds only until the first save, which keeps DateInsert fixed afterwards.
		if (IsNewObject)
			SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);

		SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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

	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}

	protected override void CheckModel()
	{
		base.CheckModel();
	}

	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		// Registers the same metadata as the attributes above; a member changed in one place must
		// be changed in the other.
		var entity = modelBuilder
			.Entity<VisibilityLink>()
			.MapInheritance(MapInheritanceType.ParentTable)
			.DeferredDeletion(false)
			.OptimisticLocking(false)
			.IsAuditable(true)
			.IsNotifiable(true)
			.TypeId(new Guid("4929310a-a8b9-4c70-b7d0-10ef9bc1b3c0"));
		// Matches the class being abstract; only concrete subclasses are instantiated.
		entity.IsAbstract(true);
		entity.ModelSource(XpoModelSource.EnterpriseXpo);
		// Both date members are registered with a getter and no setter, matching their read-only
		// properties; they are excluded from auditing and notification.
		entity.Property<DateTime>(DateInsertPropertyName)
				.MemberType(ElrivioMemberType.RealDbmsColumn)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<DateTime>(DateUpdatePropertyName)
				.MemberType(ElrivioMemberType.RealDbmsColumn)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<int>(IdPropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<string>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		// Calculated member with separate database and in-memory expressions, which here are
		// identical strings.
		entity.Property<string>(NamePropertyName)
				.MemberType(ElrivioMemberType.CalculatedProperty)
				.Getter(x => x.Name)
				.Size(NamePropertySize)
				.PersistentAlias(NameAliasExpression, NameAliasExpressionInMemory)
				.IsAuditable(false)
				.IsNotifiable(false);
		// Source object identity members are auditable and notifiable, unlike the date and Id
		// members.
		entity.Property<Guid?>(SourceObjectGuidPropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Getter(x => x.SourceObjectGuid)
				.Setter((obj, value) => obj.SourceObjectGuid = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		entity.Property<BusinessModelType>(SourceObjectTypePropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Getter(x => x.SourceObjectType)
				.Setter((obj, value) => obj.SourceObjectType = value)
				.ValueConverter(typeof(BusinessModelTypeValueConverter))
				.IsAuditable(true)
				.IsNotifiable(true);
		entity.Property<string>(SourceObjectTypeFullNamePropertyName)
				.MemberType(ElrivioMemberType.CalculatedProperty)
				.Getter(x => x.SourceObjectTypeFullName)
				.PersistentAlias(SourceObjectTypeFullNameAliasExpression, SourceObjectTypeFullNameAliasExpressionInMemory)
				.IsAuditable(false)
				.IsNotifiable(false);
		// Association names must match the Association attributes on Role and User for the
		// one-to-many link to resolve.
		entity.Property<PermissionPolicyRole>(RolePropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Association("VisibilityLinks-Role", AssociationType.OneToMany)
				.Getter(x => x.Role)
				.Setter((obj, value) => obj.Role = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		entity.Property<PermissionPolicyUser>(UserPropertyName)
				.MemberType(ElrivioMemberType.PersistentStoredProperty)
				.Association("VisibilityLinks-User", AssociationType.OneToMany)
				.Getter(x => x.User)
				.Setter((obj, value) => obj.User = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		// No setter is registered, so the type changes only through SetVisibilityLinkType.
		entity.Property<VisibilityLinkType>(VisibilityLinkTypePropertyName)
				.MemberType(ElrivioMemberType.RealDbmsColumn)
				.Getter(x => x.VisibilityLinkType)
				.IsAuditable(true)
				.IsNotifiable(true);
	}
}
