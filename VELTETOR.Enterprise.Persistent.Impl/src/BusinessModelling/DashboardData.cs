/*
 * Holds one dashboard as a persistent business object: its layout content, name, description,
 * visibility mode, owner, tags and per-user or per-role visibility links.
 * AfterConstructionInternal fills in the identity and default values. OnChangedInternal can
 * restore the name when SynchronizeName is switched on. OnSavingInternal makes sure IdOriginal is
 * filled before tag handling is registered. ToStoredDataObject and ToJsonObject export the
 * dashboard, and UpdateByJsonObject and UpdateProperties import one, looking up shared users by
 * user name and shared roles by code in "|_|"-joined lists. RegisterEntity describes the same
 * members to the model builder, and AddVisibility and RemoveVisibility maintain the aggregated
 * VisibilityLinks collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Persistent.Impl.UI.Serializers;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Name becomes read-only while SynchronizeName is true, which matches OnChangedCore restoring the
/// old name when synchronization is switched back on. The second rule shows the SharedVisibility
/// layout item only while the criterion VisibilityMode != 2 holds.
/// </summary>
[AppearanceRule("DashboardData - Name editing disabled when synchronize name is true",
	TargetItems = "Name",
	Criteria = "SynchronizeName = True",
	Enabled = DevExpress.Utils.DefaultBoolean.False)]
[AppearanceRule("DashboardData_SharedTab_Visibility",
	DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.LayoutItem, Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show,
	Criteria = "VisibilityMode != 2", 
	TargetItems = "SharedVisibility")]
[System.ComponentModel.DisplayName("Dashboard")]
[ImageName("BO_DashboardData")]
[XafDefaultProperty(nameof(Name))]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class DashboardData : ElrivioBaseObject, IElrivioDashboardData
{
	/// <summary>
	/// Applied to every new object in AfterConstructionInternal, so a new dashboard starts with its
	/// Name locked by the first appearance rule.
	/// </summary>
	public const bool SynchronizeNameDefaultValue = true;
	
	public const string ContentPropertyName = "Content";
	/// <summary>
	/// Passed both to the Size attribute and to the model builder; in XPO a size of -1 means an
	/// unlimited text column rather than a fixed length.
	/// </summary>
	public const int ContentPropertySize = -1;

	public const string DescriptionPropertyName = "Description";
	public const int DescriptionPropertySize = 2000;

	private Guid guid;
	public const string GuidPropertyName = "Guid";

	private int id;
	public const string IdPropertyName = "Id";

	public const string IdOriginalPropertyName = "IdOriginal";
	public const int IdOriginalPropertySize = 255;
	
	private bool isSystemObject;
	public const string IsSystemObjectPropertyName = "IsSystemObject";

	public const string NamePropertyName = "Name";
	public const int NamePropertySize = 255;

	private bool synchronizeName;
	public const string SynchronizeNamePropertyName = "SynchronizeName";

	private ElrivioVisibilityMode visibilityMode;
	public const string VisibilityModePropertyName = "VisibilityMode";

	public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
	public const string ObjectOwnerIdAliasExpression = "ObjectOwner.Id";
	public const string ObjectOwnerIdAliasExpressionInMemory = "ObjectOwner.Id";

	public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
	public const string ObjectOwnerNameAliasExpression = "ObjectOwner.Name";
	public const string ObjectOwnerNameAliasExpressionInMemory = "ObjectOwner.Name";
	public const int ObjectOwnerNamePropertySize = 100;
	
	private XPCollection<PermissionPolicyUser> favoriteForUsers;
	public const string FavoriteForUsersPropertyName = "FavoriteForUsers";
	/// <summary>
	/// The template is handed, together with this instance, to ComposeCriteria when
	/// FavoriteForUsers first builds its collection, so the placeholders are resolved per
	/// dashboard.
	/// </summary>
	public const string FavoriteForUsersCollectionCriteriaTemplate = "[<UserToFavoriteObjectLink>][UserId = ^.Id AND ObjectGuid = {Guid} AND ObjectType = {ClassType}]";
	
	private PermissionPolicyUser objectOwner;
	public const string ObjectOwnerPropertyName = "ObjectOwner";

	public const string VisibilityLinksPropertyName = "VisibilityLinks";

	private TagCollection tagCollection;

	/// <summary>
	/// The string fields start as empty strings rather than null, so their getters return "" on an
	/// object that has never been assigned.
	/// </summary>
	private string content = string.Empty;
	private string description = string.Empty;
	private string idOriginal = string.Empty;
	private string name = string.Empty;
	private string tags = string.Empty;
     
	public DashboardData(Session session) : base(session) { }

	/// <summary>
	/// The order matters: Guid is set before IdOriginal because IdOriginal is derived from it.
	/// AfterConstructionCore runs last, so the default name is applied only if nothing before it
	/// set a non-blank Name.
	/// </summary>
	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();
		Guid = ElrivioObjectMetadata.SessionIdentificator;
		IdOriginal = Guid.ToString();
		IsSystemObject = false;
		// A new dashboard is owned by the current auditable user read from the database;
		// UpdateProperties later overwrites this with the importing user.
		ObjectOwner = ElrivioSecuritySystemImpl.GetAuditableCurrentUserFromDatabase<PermissionPolicyUser>(ElrivioSession);
		SynchronizeName = SynchronizeNameDefaultValue;
		AfterConstructionCore();
	}
     
	private void AfterConstructionCore()
	{
		// Whitespace-only names count as empty here, matching the required-field rule on Name.
		if (string.IsNullOrWhiteSpace(Name))
		{
			Name = LocalizationResource.NewDashboard;
		}
	}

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
		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}
     
	/// <summary>
	/// Fires only when SynchronizeName itself changes to true on an object that already exists and
	/// whose Name has a recorded change. In that case Name is reset to the value it had before that
	/// change, so manual renaming is undone when synchronization is re-enabled.
	/// </summary>
	private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		if (propertyName == SynchronizeNamePropertyName && SynchronizeName && !IsNewObject && IsPropertyChanged(NamePropertyName, out IPropertyChange changeName))
		{
			Name = changeName.OldValue as string;
		}
	}
     
	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
		// Covers the case where IdOriginal was cleared after construction, for example by
		// assigning whitespace, so a saved dashboard never keeps a blank IdOriginal and falls back
		// to its Guid text.
		if (string.IsNullOrWhiteSpace(IdOriginal))
		{
			IdOriginal = Guid.ToString();
		}
		this.RegisterTagHandling();
	}

	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
		this.HandleOnSavedEvent();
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

	/// <summary>
	/// Not persisted and hidden from the UI; reads and writes go straight through to Name, so there
	/// is no separate title value.
	/// </summary>
	[NonPersistent]
	[Browsable(false)]
	public string Title
	{ 
		get => Name; set => Name = value; 
	}
     
	/// <summary>
	/// Explicit interface member that maps the interface's title-synchronization flag onto
	/// SynchronizeName.
	/// </summary>
	bool IDashboardData.SynchronizeTitle
	{
		get => SynchronizeName; set => SynchronizeName = value;
	}

	/// <summary>
	/// Import goes through StoredObjectSerializer into a StoredDashboardData, so JSON input is
	/// subject to the same ownership, system-flag and visibility rules as UpdateProperties.
	/// </summary>
	public void UpdateByJsonObject(JsonObject jsonObject)
	{
		var storedDashboardData = StoredObjectSerializer.ToDashboardData(jsonObject);

		UpdateProperties(storedDashboardData);
	}

	public JsonObject ToJsonObject()
	{
		return StoredObjectSerializer.ToJsonObject(ToStoredDataObject());
	}

	/// <summary>
	/// The shared lists are filled only when VisibilityMode is Shared, and links whose user or role
	/// is null are skipped. For example, user links to "u1" and "u2" produce SharedVisibilityUsers
	/// "u1|_|u2"; roles are joined the same way by their Code.
	/// </summary>
	public StoredDashboardData ToStoredDataObject()
	{
		var dashboardDataStored = new StoredDashboardData
									{
										Content = Content,
										Name = Name,
										IdOriginal = IdOriginal,
										IsSystemObject = IsSystemObject,
										SynchronizeTitle = SynchronizeName,
										Description = Description,
										 VisibilityMode = VisibilityMode
									};
		if (dashboardDataStored.VisibilityMode == ElrivioVisibilityMode.Shared)
		{
			dashboardDataStored.SharedVisibilityUsers= string.Join("|_|", VisibilityLinks.Where(x => x.VisibilityLinkType == VisibilityLinkType.User && x.User !=null ).Select(x => x.User.UserName));
			dashboardDataStored.SharedVisibilityRoles = string.Join("|_|", VisibilityLinks.Where(x => x.VisibilityLinkType == VisibilityLinkType.Role && x.Role != null ).Select(x => x.Role.Code));
		}
		return dashboardDataStored;
	}
     
	/// <summary>
	/// IsSystemObject can be raised here but never cleared. It becomes true only if the incoming
	/// data says so and the current user is an internal application account, and it stays unchanged
	/// when no current user is found.
	/// </summary>
	public void UpdateProperties(StoredDashboardData data)
	{
		var user = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(ElrivioSession);
		if (!IsSystemObject && user != null)
		{
			IsSystemObject = data.IsSystemObject && user.AccountType == SecurityAccountType.AppInternalAccount;
		}
		
		if (IsNewObject)
		{
			VisibilityMode = ElrivioVisibilityMode.Public;
		}

		// Only system objects take IdOriginal from the data, and only when the incoming value is
		// non-blank; all other dashboards keep their own IdOriginal.
		if (IsSystemObject && !string.IsNullOrWhiteSpace(data.IdOriginal)) //only system objects have setters to IdOriginal
		{
			IdOriginal = data.IdOriginal;
		}
		Description = data.Description;
		// Ownership moves to the importing user regardless of who owned the source data; if no
		// current user was found, the owner is cleared.
		ObjectOwner = user;
		Name = data.Name;
		Content = data.Content;
		SynchronizeName = data.SynchronizeTitle;
		VisibilityMode = data.VisibilityMode;
		// Visibility links are only added here: existing links for users or roles absent from the
		// data are left in place. Because AddVisibility reuses a matching live link, importing the
		// same lists twice does not create duplicates.
		if (VisibilityMode == ElrivioVisibilityMode.Shared)
		{
			if (!string.IsNullOrWhiteSpace(data.SharedVisibilityUsers))
			{
				// RemoveEmptyEntries drops gaps, so "a|_||_|b" yields ["a","b"], and an input such
				// as "|_|" passes the whitespace check but yields an empty array, which the length
				// test then skips.
				string[] users = data.SharedVisibilityUsers.Split("|_|", StringSplitOptions.RemoveEmptyEntries);
				if (users.Length > 0)
				{
					// Names with no matching user are skipped silently; only users actually found
					// get a link.
					foreach (var visibilityUsers in ElrivioSession.FindObjectsInTransaction<PermissionPolicyUser>(x => users.Contains(x.UserName), data.SharedVisibilityUsers))
					{
						this.AddVisibility(visibilityUsers);
					}
				}
			}
			if (!string.IsNullOrWhiteSpace(data.SharedVisibilityRoles))
			{
				var roles = data.SharedVisibilityRoles.Split("|_|", StringSplitOptions.RemoveEmptyEntries);
				if (roles.Length > 0)
				{
					// Roles are matched on Code, mirroring how ToStoredDataObject exported them,
					// and unknown codes are skipped.
					foreach (var visibilityRoles  in ElrivioSession.FindObjectsInTransaction<PermissionPolicyRole>(x => roles.Contains(x.Code),data.SharedVisibilityRoles))
					{
						this.AddVisibility(visibilityRoles);
					}
				}
			}
		}
	}

	[Size(ContentPropertySize)]
	public string Content // no validation in this property - no required fields
	{
		get => content;
		set => SetPropertyValue(ContentPropertyName, ref content, value.TrimToEmptyString());
	}

	[Size(DescriptionPropertySize)]
	public string Description // no validation in this property - no required fields
	{
		get => description;
		set => SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
	}
     
	/// <summary>
	/// The unique index combines Guid with GCRecord, the deferred-deletion column, so a
	/// soft-deleted row does not block a live row with the same Guid.
	/// </summary>
	[Indexed("GCRecord", Unique = true)]
	[NonCloneable]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	public Guid Guid // no validation in this property - no required fields
	{
		get => guid;
		set => SetPropertyValue(GuidPropertyName, ref guid, value);
	}
	
	/// <summary>
	/// The key is generated by the store, and its setter bypasses SetPropertyValue, so assigning Id
	/// raises no change notification.
	/// </summary>
	[Key(true)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	public int Id // no validation in this property - no required fields
	{
		get => id;
		set => id = value;
	}

	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Indexed("GCRecord", Unique = true)]
	[NonCloneable]
	[Size(IdOriginalPropertySize)]
	[LocalizableData(false)]
	public string IdOriginal // no validation in this property - no required fields
	{
		get => idOriginal;
		set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
	}

	[NonCloneable]
	[ImmediatePostData]
	public bool IsSystemObject // no validation in this property - no required fields
	{
		get => isSystemObject;
		set => SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
	}

	[RuleRequiredField("VR_DashboardData_Name_RequiredField", DefaultContexts.Save)]
	[NonCloneable]
	[Size(NamePropertySize)]
	public string Name
	{
		get => name;
		set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
	}

	[ImmediatePostData]
	public bool SynchronizeName // no validation in this property - no required fields
	{
		get => synchronizeName;
		set => SetPropertyValue(SynchronizeNamePropertyName, ref synchronizeName, value);
	}
	
	[ImmediatePostData]
	[IgnoreSystemObjectValidation]
	public ElrivioVisibilityMode VisibilityMode // no validation in this property - no required fields
	{
		get => visibilityMode;
		set => SetPropertyValue(VisibilityModePropertyName, ref visibilityMode, value);
	}

	private int orderIndex;
	public const string OrderIndexPropertyName = "OrderIndex";
	public int OrderIndex
	{
		get => orderIndex;
		set => SetPropertyValue(OrderIndexPropertyName, ref orderIndex, value);
	}

	[ModelDefault("AllowEdit", "False")]
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[PersistentAlias(ObjectOwnerIdAliasExpression)]
	public int? ObjectOwnerId // no validation in this property - no required fields
	{
		// Evaluated through the ObjectOwner.Id alias, and the result is cast to int? so a
		// dashboard without an owner can yield null.
		get => (int?)Evaluate(ObjectOwnerIdAliasExpression);
	}

	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[PersistentAlias(ObjectOwnerNameAliasExpression)]
	[Size(ObjectOwnerNamePropertySize)]
	public string ObjectOwnerName // no validation in this property - no required fields
	{
		get => (string)Evaluate(ObjectOwnerNameAliasExpression);
	}

	[XPServerCollectionSourceCriteria(FavoriteForUsersCollectionCriteriaTemplate)]
	[ModelDefault("DataAccessMode", "Server")]
	public XPCollection<PermissionPolicyUser> FavoriteForUsers
	{
		// The collection is created lazily and its criteria are composed only once, on first
		// access, so the criteria reflect this object's values at that moment.
		get
		{
			if (favoriteForUsers == null)
			{
				favoriteForUsers = new XPCollection<PermissionPolicyUser>(Session);
				favoriteForUsers.CriteriaString = XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(FavoriteForUsersCollectionCriteriaTemplate, this);
			}
			return favoriteForUsers;
		}
	}
	
	[ModelDefault("AllowEdit", "False")]
	[NonCloneable]
	[Association("OwnedDashboardDatas-ObjectOwner")]
	[ImmediatePostData]
	public PermissionPolicyUser ObjectOwner // no validation in this property - no required fields
	{
		get => objectOwner;
		set => SetPropertyValue(ObjectOwnerPropertyName, ref objectOwner, value);
	}
     
	[Browsable(false)]
	[NonCloneable]
	[RefId]
	[PersistentAlias(ObjectOwnerIdAliasExpression)]
	public int? ObjectOwnerRefId
	{
		// The getter reads through the loaded owner. The setter is ignored while the object is
		// loading, clears the owner when given null, and throws InvalidOperationException when no
		// user has the given key.
		get => ObjectOwner?.Id;
		set
		{
			if (IsLoading) return;
			if (!value.HasValue)
			{
				ObjectOwner = null;
				return;
			}
			ObjectOwner = ElrivioSession.GetObjectByKey<PermissionPolicyUser>(value.Value) ??
						  throw new InvalidOperationException(
							  $"The record of type 'PermissionPolicyUser' with the key '{value}' was not found!");
		}
	}

     
	[IgnoreSystemObjectValidation]
	[Aggregated]
	[Association("DashboardData-VisibilityLinks")]
	public XPCollection<DashboardDataToVisibilityLink> VisibilityLinks
	{
		// The collection is aggregated, so in XPO the visibility links are deleted together with
		// the dashboard.
		get => GetCollection<DashboardDataToVisibilityLink>(VisibilityLinksPropertyName);
	}
     
	/// <summary>
	/// Registers the type with a fixed type id, its own table, deferred deletion, optimistic
	/// locking and auditing. Each member's getter and setter delegates route through the CLR
	/// properties above, so their trimming and change notification still apply. ObjectOwnerId and
	/// ObjectOwnerName are computed members whose alias is the same for database and in-memory
	/// evaluation.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		var entity = modelBuilder
			.Entity<DashboardData>()
			.MapInheritance(MapInheritanceType.OwnTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.IsNotifiable(false)
			.TypeId(new("3a82d440-8b9f-4891-909c-ba374f49a2c5"));
		// Gives the model builder a way to create instances bound to a session.
		entity.Constructor(x => new DashboardData(x.Session));
		entity.ModelSource(XpoModelSource.Model);
		entity.Property<string>(ContentPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.Content)
				.Setter((obj, value) => obj.Content = value)
				.Size(ContentPropertySize)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<string>(DescriptionPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.Description)
				.Setter((obj, value) => obj.Description = value)
				.Size(DescriptionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		// Id is registered as the key and excluded from auditing, unlike the descriptive members.
		entity.Property<int>(IdPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<string>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<bool>(IsSystemObjectPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.IsSystemObject)
				.Setter((obj, value) => obj.IsSystemObject = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<string>(NamePropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.Name)
				.Setter((obj, value) => obj.Name = value)
				.Size(NamePropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<int?>(ObjectOwnerIdPropertyName)
				.MemberType(ElrivioMemberType.BusinessModelComputedPersistent)
				.Getter(x => x.ObjectOwnerId)
				.PersistentAlias(ObjectOwnerIdAliasExpression, ObjectOwnerIdAliasExpressionInMemory)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<string>(ObjectOwnerNamePropertyName)
				.MemberType(ElrivioMemberType.BusinessModelComputedPersistent)
				.Getter(x => x.ObjectOwnerName)
				.Size(ObjectOwnerNamePropertySize)
				.PersistentAlias(ObjectOwnerNameAliasExpression, ObjectOwnerNameAliasExpressionInMemory)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
		entity.Property<bool>(SynchronizeNamePropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.SynchronizeName)
				.Setter((obj, value) => obj.SynchronizeName = value)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<XPCollection<PermissionPolicyUser>>(FavoriteForUsersPropertyName)
				.Getter(x => x.FavoriteForUsers);
		entity.Property<PermissionPolicyUser>(ObjectOwnerPropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Association("OwnedDashboardDatas-ObjectOwner", AssociationType.ManyToOne)
				.Getter(x => x.ObjectOwner)
				.Setter((obj, value) => obj.ObjectOwner = value)
				.IsAuditable(true)
				.IsNotifiable(false);
		entity.Property<XPCollection<DashboardDataToVisibilityLink>>(VisibilityLinksPropertyName)
				.Association("DashboardData-VisibilityLinks", AssociationType.OneToMany)
				.Aggregated(true)
				.Getter(x => x.VisibilityLinks);
		entity.Property<ElrivioVisibilityMode>(VisibilityModePropertyName)
				.MemberType(ElrivioMemberType.NonPersistent)
				.Getter(x => x.VisibilityMode)
				.Setter((obj, value) => obj.VisibilityMode = value)
				.IsAuditable(true)
				.IsNotifiable(false);
		// OrderIndex is registered with the Persistent member type, whereas the other settable
		// scalar members above use NonPersistent.
		entity.Property<int>(OrderIndexPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.OrderIndex).Setter((obj, value) => obj.OrderIndex = value).IsAuditable(true).IsNotifiable(false);
	}
     
	#region Tags

	[PersistentAlias("Tags")]
	[ModelDefault("IsVisibleInDashboards", "False")]
	[PersistentAliasEvaluationVary]
	public TagCollection TagCollection
	{
		// Created once, from the Tags value at first access, together with a callback that writes
		// changes back into Tags.
		get => tagCollection ??= new(Tags, value => Tags = value);
	}
     
	[Size(2000)]
	[VisibleInDashboards(false)]
	[VisibleInReports(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInLookupListView(false)]
	public string Tags
	{
		get => tags;
		// Unlike the other string properties, Tags is stored as given, without passing through
		// TrimToEmptyString.
		set => SetPropertyValue("Tags", ref tags, value);
	}
     
	TagCollection ITaggingSupported.Tags => TagCollection;
     
	#endregion
	IEnumerable<VisibilityLink> IVisibilitySupported.VisibilityLinks => VisibilityLinks;

	/// <summary>
	/// Throws on a null user. An existing live link of type User for the same user is returned
	/// unchanged; otherwise a new link is created, tied to this dashboard through the association
	/// and stamped with this Guid and business-model type. The current VisibilityMode is not
	/// checked.
	/// </summary>
	public VisibilityLink AddVisibility(PermissionPolicyUser user)
	{
		ElrivioArgumentException.ThrowIfNull(user);

		var visibility = VisibilityLinks.FirstOrDefault(x => x.VisibilityLinkType == VisibilityLinkType.User && x.User == user);
		
		if (visibility.IsNullOrDeleted())
		{
			visibility = new DashboardDataToVisibilityLink(Session);
			visibility.SetVisibilityLinkType(VisibilityLinkType.User);
			visibility.User = user;
			visibility.DashboardData = this;
			visibility.SourceObjectGuid = Guid;
			visibility.SourceObjectType = this.ToBusinessModelType();
		}
		
		return visibility;
	}
     
	/// <summary>
	/// Same behaviour as the user overload, but links are matched on Role with the Role link type.
	/// </summary>
	public VisibilityLink AddVisibility(PermissionPolicyRole role)
	{
		ElrivioArgumentException.ThrowIfNull(role);

		var visibility = VisibilityLinks.FirstOrDefault(x => x.VisibilityLinkType == VisibilityLinkType.Role && x.Role == role);
		
		if (visibility.IsNullOrDeleted())
		{
			visibility = new DashboardDataToVisibilityLink(Session);
			visibility.SetVisibilityLinkType(VisibilityLinkType.Role);
			visibility.Role = role;
			visibility.DashboardData = this;
			visibility.SourceObjectGuid = Guid;
			visibility.SourceObjectType = this.ToBusinessModelType();
		}
		
		return visibility;
	}

	public void RemoveVisibility(PermissionPolicyUser user)
	{
		// Besides links to the given user, this also deletes user links whose user is null or
		// deleted, so passing null removes only orphaned user links. ToArray takes a snapshot
		// first because deleting a link changes the collection being enumerated.
		foreach (var x in VisibilityLinks.Where(x => x.VisibilityLinkType == VisibilityLinkType.User && (x.User==user || x.User.IsNullOrDeleted())).ToArray())
			x.Delete();
	}

	public void RemoveVisibility(PermissionPolicyRole role)
	{
		// Works the same way for role links: links to the given role are deleted, along with role
		// links whose role is null or deleted.
		foreach (var x in VisibilityLinks.Where(x => x.VisibilityLinkType == VisibilityLinkType.Role && (x.Role==role || x.Role.IsNullOrDeleted())).ToArray())
			x.Delete();
	}
}
