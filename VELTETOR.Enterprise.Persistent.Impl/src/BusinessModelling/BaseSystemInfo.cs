/*
 * Serves as an abstract base for single system-information records, each subtype tied to one fixed
 * Guid that its GetIdentifier returns. Subtypes call GetSystemInfoInternal to load the record for
 * that Guid, which fails when the record is absent or deleted. They call CreateSystemInfoInternal
 * to build a new instance through its session constructor, and both methods look records up by the
 * unique Guid column. On construction the object records the current auditable user as owner, then
 * takes its Guid and IdOriginal from GetIdentifier. Each save stamps the last author and the
 * update time, and the insert time only for new objects, while RegisterEntity repeats the
 * attribute metadata for the fluent model builder.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// UI model defaults turn off New and Delete for these records, and deletion is physical rather
/// than deferred.
/// </summary>
[ModelDefault("AllowDelete", "False")]
[ModelDefault("AllowNew", "False")]
[DeferredDeletion(false)]
public abstract class BaseSystemInfo : ElrivioBaseObject, IDateInsertUpdate, IGuidIdentifiedObject, IIdOriginalSupported, IInt16IdentifiedObject, IObjectOwnerAndLastAuthor
{
	/// <summary>
	/// This backing field is mapped to the DateInsert column through GeneralDateTimeConverter, and
	/// the DateInsert property only aliases it, so OnSavingInternal writes the field directly
	/// through SetPropertyValue.
	/// </summary>
	[Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
	DateTime dateInsert;
	public const string DateInsertPropertyName = "DateInsert";
	[Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
	DateTime dateUpdate;
	public const string DateUpdatePropertyName = "DateUpdate";
	Guid guid;
	public const string GuidPropertyName = "Guid";
	int id;
	public const string IdPropertyName = "Id";
	string idOriginal = string.Empty;
	public const string IdOriginalPropertyName = "IdOriginal";
	/// <summary>
	/// This column size is shared by the Size attribute on IdOriginal and by RegisterEntity, so
	/// both metadata paths agree.
	/// </summary>
	public const int IdOriginalPropertySize = 255;
	string objectLastUpdateAuthorName = string.Empty;
	public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
	public const int ObjectLastUpdateAuthorNamePropertySize = 100;
	int? objectOwnerId;
	public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
	string objectOwnerName = string.Empty;
	public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
	public const int ObjectOwnerNamePropertySize = 100;

	/// <summary>
	/// Subtypes return their fixed identifier here, which becomes both Guid and IdOriginal, and
	/// AfterConstructionCore throws if Guid.Empty comes back.
	/// </summary>
	protected abstract Guid GetIdentifier();
	/// <summary>
	/// Loads the record whose Guid equals identifier and throws InvalidOperationException when none
	/// is found or IsNullOrDeleted reports true, so callers never receive null.
	/// </summary>
	protected static T GetSystemInfoInternal<T>(IElrivioSession session, Guid identifier) where T : BaseSystemInfo
	{
		var result = FindSystemInfoInternal<T>(session, identifier);
		if (result.IsNullOrDeleted())
		{
			throw new InvalidOperationException($"{typeof(T).Name} is not in the database!");
		}

		return result;
	}

	/// <summary>
	/// With no live record for this Guid it returns a fresh T, and otherwise it throws by default;
	/// with throwExcptionIfAlreadyExists false it hands back the existing record instead, so the
	/// result may be either new or loaded.
	/// </summary>
	protected static T CreateSystemInfoInternal<T>(IElrivioSession session, Guid identifier, bool throwExcptionIfAlreadyExists = true) where T : BaseSystemInfo
	{
		var result = FindSystemInfoInternal<T>(session, identifier);
		if (result.IsNullOrDeleted())
		{
			// T needs a public constructor taking the session, and construction runs
			// AfterConstructionInternal, so the new object's Guid comes from GetIdentifier and not
			// from the identifier argument.
			result = (T)Activator.CreateInstance(typeof(T), session);
		}
		else if (throwExcptionIfAlreadyExists)
		{
			throw new InvalidOperationException($"{typeof(T).Name} is already exist in the database! Identifier: {identifier}");
		}
		return result;
	}

	private static T FindSystemInfoInternal<T>(IElrivioSession session, Guid identifier) where T : BaseSystemInfo
	{
		// Guid carries a unique index, so at most one stored row matches, and both callers still
		// check the result with IsNullOrDeleted.
		return session.Query<T>().FirstOrDefault(x => x.Guid == identifier);
	}


	[ModelDefault("DisplayFormat", "G")]
	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[PersistentAlias("dateInsert")]
	[ReadOnlyPersistentProperty]
	public DateTime DateInsert
	{
		get { return dateInsert; }
	}
	[ModelDefault("DisplayFormat", "G")]
	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[IgnoreSystemObjectValidation]
	[LockingDisabled]
	[NonCloneable]
	[PersistentAlias("dateUpdate")]
	[ReadOnlyPersistentProperty]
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

	/// <summary>
	/// With Key(true) the key value is generated on insert, and this setter bypasses
	/// SetPropertyValue, so assigning it raises no change notification.
	/// </summary>
	[Key(true)]
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	public int Id
	{
		get { return id; }
		set { id = value; }
	}
	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[Indexed(Unique = true)]
	[Size(IdOriginalPropertySize)]
	[LocalizableData(false)]
	public string IdOriginal
	{
		get { return idOriginal; }
		// The value is trimmed on assignment through TrimToEmptyString, and the unique index stops
		// two records from sharing an IdOriginal.
		set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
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
		get { return objectLastUpdateAuthorName; }
		set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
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
		get { return objectOwnerId; }
		set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
	}
	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[Size(ObjectOwnerNamePropertySize)]
	public string ObjectOwnerName
	{
		get { return objectOwnerName; }
		set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
	}


	public BaseSystemInfo(Session session) : base(session)
	{
	}
	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();
		// This Guid from the session metadata is provisional, because AfterConstructionCore
		// overwrites it with the value from GetIdentifier.
		Guid = this.ElrivioObjectMetadata.SessionIdentificator;
		IdOriginal = Guid.ToString();

		// The owner is captured once at construction, and with no auditable user the owner id is
		// null and the name empty.
		var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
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
		// This call runs last, so the subtype's identifier replaces the session-derived Guid
		// assigned above.
		AfterConstructionCore();


	}
	void AfterConstructionCore()
	{
		var guid = GetIdentifier();
		// An empty identifier is rejected at construction, so a subtype returning Guid.Empty fails
		// at once rather than at lookup or save.
		if (guid == Guid.Empty)
		{
			throw new InvalidOperationException("GetIdentifier method must return valid Guid (not empty)");
		}
		Guid = guid;
		IdOriginal = guid.ToString();
	}
	/// <summary>
	/// The load, change, saved and delete overrides only forward to the base implementation.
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
		// IdOriginal is backfilled from Guid when it is blank, so a record whose IdOriginal was
		// set to whitespace saves with the Guid string instead.
		if (string.IsNullOrWhiteSpace(IdOriginal))
		{
			IdOriginal = Guid.ToString();
		}
		// The author becomes the current auditable user's name on every save, and with no such
		// user the null goes to the setter's TrimToEmptyString.
		ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
		// The time is read once and used for both stamps, so a first save at time T1 stores T1 in
		// DateInsert and DateUpdate, while a later save at T2 changes only DateUpdate.
		var now = DateTimeProvider.Now;

		if (this.IsNewObject)
		{
			// The date properties have no setter, so their backing fields are written through
			// SetPropertyValue under the property names to keep change tracking.
			SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
		}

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

	#region IXPLiteObject
	#region PersistentAlias
	/// <summary>
	/// Adds no calculations of its own beyond the base class.
	/// </summary>
	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}
	#endregion
	#endregion



	#region IXpoPersistentObject
	protected override void CheckModel()
	{
		base.CheckModel();
	}

	/// <summary>
	/// Hides the base RegisterEntity with new and registers BaseSystemInfo as an abstract type with
	/// its own table, optimistic locking, no deferred deletion and no auditing or notification,
	/// mirroring the attributes above.
	/// </summary>
	public static new void RegisterEntity(ModelBuilder modelBuilder)
	{
		var builder = modelBuilder.Entity<BaseSystemInfo>()
			.MapInheritance(MapInheritanceType.OwnTable)
			.DeferredDeletion(false)
			.OptimisticLocking(true)
			.IsAuditable(false)
			.IsNotifiable(false)
			.TypeId(new Guid("59830b47-abf4-4d55-9916-0e28c11e8875"));
		builder.IsAbstract(true);
		builder.ModelSource(XpoModelSource.Package);

		// The two date members are registered as Persistent with getters only, matching the
		// read-only properties, while the remaining members are Regular with both getter and
		// setter.
		builder.Property<DateTime>(DateInsertPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.DateInsert)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		builder.Property<DateTime>(DateUpdatePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.DateUpdate)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		builder.Property<Guid>(GuidPropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.Guid)
			.Setter((obj, value) => obj.Guid = value)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		// Id is the key here as well and is declared with a smallint column type.
		builder.Property<int>(IdPropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.Id)
			.Setter((obj, value) => obj.Id = value)
			.Key(true)
			.IsAuditable(false)
			.IsNotifiable(false)
			.DbType("smallint");
		builder.Property<string>(IdOriginalPropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.IdOriginal)
			.Setter((obj, value) => obj.IdOriginal = value)
			.Size(IdOriginalPropertySize)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.ObjectLastUpdateAuthorName)
			.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
			.Size(ObjectLastUpdateAuthorNamePropertySize)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		builder.Property<int?>(ObjectOwnerIdPropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.ObjectOwnerId)
			.Setter((obj, value) => obj.ObjectOwnerId = value)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);
		builder.Property<string>(ObjectOwnerNamePropertyName)
			.MemberType(ElrivioMemberType.Regular)
			.Getter(x => x.ObjectOwnerName)
			.Setter((obj, value) => obj.ObjectOwnerName = value)
			.Size(ObjectOwnerNamePropertySize)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

	}
	#endregion

}
