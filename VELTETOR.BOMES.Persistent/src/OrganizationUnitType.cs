/*
 * Defines the persisted organizational unit type, a named record with a description, two flags and
 * a one-to-many link to organization units, plus identity, ownership and audit fields that the
 * object fills in itself. When a new object is created, AfterConstructionInternal sets its Guid,
 * copies that Guid's text into IdOriginal and records the current user as owner. Each save runs
 * OnSavingInternal, which refills a blank IdOriginal, records the last update author and stamps
 * the dates. RegisterEntity describes the same properties to a ModelBuilder, repeating the sizes,
 * cloning rules and key settings that the attributes declare.
 */
using System;
using System.ComponentModel;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
	/// <summary>
	/// 
	/// <para>Entity: Organizational unit type</para>
	/// 
	/// </summary>
	[DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
	[DeferredDeletion(true)]
	public sealed class OrganizationUnitType : ElrivioBaseObject, IInt16ApplicationObject
	{
		#region [PersistentEntity]

		#region [Private Fields]

		/// <summary>
		/// Enterprise.BusinessModelling.Creation
		/// (ELRIVIO_CLASS_ENTITY_ATTR_date_insert)
		/// </summary>
		[Persistent(DateInsertPropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateInsert;
		/// <summary>
		/// DateInsert has only a getter, so this name is what OnSavingInternal passes to
		/// SetPropertyValue to write the private field, and only while the object is new.
		/// </summary>
		public const string DateInsertPropertyName = "DateInsert";

		/// <summary>
		/// Enterprise.BusinessModelling.Modification
		/// (ELRIVIO_CLASS_ENTITY_ATTR_date_update)
		/// </summary>
		[Persistent(DateUpdatePropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateUpdate;
		/// <summary>
		/// OnSavingInternal writes the field under this name on every save, so it always holds the
		/// time of the latest save.
		/// </summary>
		public const string DateUpdatePropertyName = "DateUpdate";

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_description)
		/// </summary>
		public const string DescriptionPropertyName = "Description";
		/// <summary>
		/// The Description Size attribute and the Size call in RegisterEntity both use this value,
		/// so changing it here changes both.
		/// </summary>
		public const int DescriptionPropertySize = 2000;
		private string description = string.Empty;

		/// <summary>
		/// Enterprise.BusinessModelling.GEB
		/// (ELRIVIO_CLASS_ENTITY_ATTR_guid)
		/// </summary>
		private Guid guid;
		/// <summary>
		/// (ELRIVIO_PROP_FIELD_guid)
		/// </summary>
		public const string GuidPropertyName = "Guid";

		/// <summary>
		/// The Id setter assigns this field directly instead of calling SetPropertyValue, so
		/// setting Id raises no change notification. RegisterEntity maps the column as smallint,
		/// which holds only -32768 to 32767.
		/// </summary>
		private Int32 id;
		/// <summary>
		/// (ELRIVIO_PROP_FIELD_id)
		/// </summary>
		public const string IdPropertyName = "Id";

		/// <summary>
		/// AfterConstructionInternal fills this from the Guid, and OnSavingInternal refills it
		/// whenever it is blank or whitespace at save time.
		/// </summary>
		private string idOriginal = string.Empty;
		/// <summary>
		/// (ELRIVIO_PROP_FIELD_id_original)
		/// </summary>
		public const string IdOriginalPropertyName = "IdOriginal";
		/// <summary>
		/// The IdOriginal Size attribute and the Size call in RegisterEntity both use this value.
		/// </summary>
		public const int IdOriginalPropertySize = 255;

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_is_legal_subject)
		/// </summary>
		private bool isLegalSubject;
		/// <summary>
		/// (ELRIVIO_PROP_FIELD_is_legal_subject)
		/// </summary>
		public const string IsLegalSubjectPropertyName = "IsLegalSubject";

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_is_operations_department)
		/// </summary>
		private bool isOperationsDepartment;
		/// <summary>
		/// (ELRIVIO_PROP_FIELD_is_operations_department)
		/// </summary>
		public const string IsOperationsDepartmentPropertyName = "IsOperationsDepartment";

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_name)
		/// </summary>
		private string name = string.Empty;
		/// <summary>
		/// The required-field rule on Name runs in the Save context, so an empty name blocks saving
		/// but not editing.
		/// </summary>
		public const string NamePropertyName = "Name";
		public const int NamePropertySize = 255;

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_last_update_author)
		/// </summary>
		private string objectLastUpdateAuthorName = string.Empty;
		/// <summary>
		/// OnSavingInternal overwrites this on every save with the name of the current auditable
		/// user.
		/// </summary>
		public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
		public const int ObjectLastUpdateAuthorNamePropertySize = 100;

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_owner_id)
		/// </summary>
		private int? objectOwnerId = null;
		/// <summary>
		/// The field is nullable so that an object created with no current user can record its
		/// owner as null instead of a made-up id.
		/// </summary>
		public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

		/// <summary>
		/// (ELRIVIO_PROP_FIELD_owner)
		/// </summary>
		private string objectOwnerName = string.Empty;
		public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
		public const int ObjectOwnerNamePropertySize = 100;

		#endregion

		#region [Public Properties]

		/// <summary>
		/// Enterprise.BusinessModelling.Creation
		/// (ELRIVIO_CLASS_ENTITY_ATTR_date_insert)
		/// </summary>
		[PersistentAlias("dateInsert")]
		[DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
		[DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable()]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert
		{
			get
			{
				return dateInsert;
			}
		}

		/// <summary>
		/// Enterprise.BusinessModelling.Modification
		/// (ELRIVIO_CLASS_ENTITY_ATTR_date_update)
		/// </summary>
		[PersistentAlias("dateUpdate")]
		[DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
		[DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation()]
		[LockingDisabled()]
		[NonCloneable()]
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
			get
			{
				return description;
			}
			set
			{
				// The value passes through TrimToEmptyString before SetPropertyValue stores it, so
				// the stored form is trimmed.
				SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
			}
		}

		/// <summary>
		/// Enterprise.BusinessModelling.GEB
		/// (ELRIVIO_CLASS_ENTITY_ATTR_guid)
		/// </summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable()]
		[Indexed("GCRecord", Unique = true)]
		public Guid Guid
		{
			// The unique index covers Guid together with GCRecord, the deferred-deletion marker,
			// so uniqueness is checked on the pair and not on Guid alone.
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
		[DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
		[DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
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
				id = value;
			}
		}

		/// <summary>
		/// IdOriginal cannot be edited in the UI and is hidden in all views. It is unique together
		/// with GCRecord in the same way as Guid.
		/// </summary>
		[DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable()]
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
				SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
			}
		}

		/// <summary>
		/// ImmediatePostData sends each edit to the object as soon as the editor changes, so
		/// anything that depends on this flag in an open view updates before the object is saved.
		/// </summary>
		[ImmediatePostData]
		public bool IsLegalSubject
		{
			get
			{
				return isLegalSubject;
			}
			set
			{
				SetPropertyValue(IsLegalSubjectPropertyName, ref isLegalSubject, value);
			}
		}

		/// <summary>
		/// Posted immediately for the same reason as IsLegalSubject.
		/// </summary>
		[ImmediatePostData]
		public bool IsOperationsDepartment
		{
			get
			{
				return isOperationsDepartment;
			}
			set
			{
				SetPropertyValue(IsOperationsDepartmentPropertyName, ref isOperationsDepartment, value);
			}
		}

		/// <summary>
		/// Kötelező szöveges tulajdonságok üres érték ellenőrzése.
		/// </summary>
		[RuleRequiredField("VR_OrganizationUnitType_Name_RequiredField", DefaultContexts.Save)]
		[NonCloneable()]
		[Size(NamePropertySize)]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// The name is trimmed before storage, so the required-field rule checks the
				// trimmed value.
				SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
			}
		}

		/// <summary>
		/// Enterprise.BusinessModelling.Modification
		/// (ELRIVIO_CLASS_ENTITY_ATTR_last_update_author)
		/// </summary>
		[DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation()]
		[LockingDisabled()]
		[NonCloneable()]
		[Size(ObjectLastUpdateAuthorNamePropertySize)]
		public string ObjectLastUpdateAuthorName
		{
			get
			{
				return objectLastUpdateAuthorName;
			}
			set
			{
				// OnSavingInternal passes null here when no current user is found, because of its
				// null-conditional access, so TrimToEmptyString receives null in that case.
				SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
			}
		}

		/// <summary>
		/// Enterprise.BusinessModelling.Creation
		/// (ELRIVIO_CLASS_ENTITY_ATTR_owner_id)
		/// </summary>
		[DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
		[DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
		[DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable()]
		public int? ObjectOwnerId
		{
			get
			{
				return objectOwnerId;
			}
			set
			{
				// AfterConstructionInternal sets this once, from the current user's Id, or to null
				// when there is no such user.
				SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
			}
		}

		/// <summary>
		/// Enterprise.BusinessModelling.Creation
		/// (ELRIVIO_CLASS_ENTITY_ATTR_owner)
		/// </summary>
		[DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable()]
		[Size(ObjectOwnerNamePropertySize)]
		public string ObjectOwnerName
		{
			get
			{
				return objectOwnerName;
			}
			set
			{
				// AfterConstructionInternal sets this together with ObjectOwnerId: to the user's
				// Name, or to an empty string when there is no user.
				SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
			}
		}

		#endregion

		#region [Associations]

		/// <summary>
		/// This association name must match the one on the OrganizationUnit side and the string
		/// passed to Association in RegisterEntity, or XPO cannot pair the two ends.
		/// </summary>
		[Association("OrganizationUnits-OrganizationUnitType")]
		public XPCollection<OrganizationUnit> OrganizationUnits
		{
			get
			{
				// GetCollection looks up the association by property name and gives back the XPO
				// collection of related units. The name must match OrganizationUnitsPropertyName.
				return GetCollection<OrganizationUnit>(OrganizationUnitsPropertyName);
			}
		}

		public const string OrganizationUnitsPropertyName = "OrganizationUnits";
		#endregion

		#endregion

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="session">Aktuális munkamenet.</param>
		public OrganizationUnitType(Session session)
			: base(session)
		{
			// NOTE: Ezen a ponton a property-ket nem állíthatjuk, mert a megalkotó mechanizmus minden tulajdonságot a kezdőértékére állít.
		}

		#region [ElrivioObject Methods]

		/// <summary>
		/// This hook runs for newly created objects and not for ones loaded from the database, so
		/// initial values go here rather than in the constructor. Order matters: the Guid is set
		/// first, because IdOriginal copies its text.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();

			Guid = ElrivioObjectMetadata.SessionIdentificator;
			// Guid.ToString() gives the 36-character hyphenated form, for example 8 + 4 + 4 + 4 +
			// 12 hex digits plus 4 hyphens, which fits within IdOriginalPropertySize of 255.
			IdOriginal = Guid.ToString();

			// ObjectOwner
			IElrivioSecurityUser actualUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
			// Both owner fields are assigned on both branches, so ownership is always set
			// explicitly: either from the user or to null and an empty string.
			if (actualUser != null)
			{
				ObjectOwnerId = actualUser.Id;
				ObjectOwnerName = actualUser.Name;
			}
			else
			{
				ObjectOwnerId = null;
				ObjectOwnerName = string.Empty;
			}
		}

		/// <summary>
		/// Adatbázisból történő objektum betöltés esemény.
		/// </summary>
		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		/// <summary>
		/// Only calls the base. Any per-property reaction added here should keep the base call so
		/// that inherited change handling still runs.
		/// </summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		}

		protected override void OnSavingInternal()
		{
			// The base runs first, and this entity's own stamping comes after it.
			base.OnSavingInternal();

			// IdOriginal
			if (string.IsNullOrWhiteSpace(IdOriginal))
			{
				// Restores the default if IdOriginal was cleared or set to whitespace. For
				// example, a value of "   " is replaced by the Guid text.
				IdOriginal = Guid.ToString();
			}

			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

			// Reading the clock once means a new object's DateInsert and DateUpdate hold exactly
			// the same value after its first save.
			DateTime now = DateTimeProvider.Now;
			// IsNewObject is true only until the first commit, so DateInsert is written once, and
			// later saves change only DateUpdate. Both dates are written to the fields through
			// SetPropertyValue because their properties have no setters.
			if (IsNewObject)
			{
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

		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
		}

		protected override void CheckModel()
		{
			base.CheckModel();
		}
		#endregion

		#region [EntityRegistration]

		/// <summary>
		/// Describes the entity to the ModelBuilder with getter and setter delegates, sizes and
		/// flags. These repeat the attribute settings above, so a changed size, key or cloning rule
		/// must be changed in both places.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			// The chain maps the class to its own table and turns on deferred deletion (matching
			// the class attribute), optimistic locking, auditing and notification. TypeId gives
			// the entity a fixed Guid.
			EntityBuilder<OrganizationUnitType> organizationUnitTypeEntity = modelBuilder.Entity<OrganizationUnitType>()
				.MapInheritance(MapInheritanceType.OwnTable)
				.DeferredDeletion()
				.OptimisticLocking()
				.IsAuditable()
				.IsNotifiable()
				.TypeId(new Guid("d31f7b4b-63f1-4deb-931d-8f06963dc936"));

			// The constructor delegate builds instances through the public session constructor, so
			// AfterConstructionInternal still runs for objects the model creates. The two date
			// properties below are registered as Field members with getters only, matching their
			// read-only properties.
			organizationUnitTypeEntity.Constructor(x => new OrganizationUnitType(x.Session));

			// DateInsert
			organizationUnitTypeEntity.Property<DateTime>(DateInsertPropertyName)
				.MemberType(ElrivioMemberType.Field)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable()
				.IsAuditable(false)
				.IsNotifiable(false);

			// DateUpdate
			organizationUnitTypeEntity.Property<DateTime>(DateUpdatePropertyName)
				.MemberType(ElrivioMemberType.Field)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable()
				.IsAuditable(false)
				.IsNotifiable(false);

			// Description
			organizationUnitTypeEntity.Property<string>(DescriptionPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.Description)
				.Setter((obj, value) => obj.Description = value)
				.Size(DescriptionPropertySize)
				.IsAuditable()
				.IsNotifiable();

			// Guid
			organizationUnitTypeEntity.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable()
				.IsAuditable()
				.IsNotifiable(false);

			// Id
			organizationUnitTypeEntity.Property<int>(IdPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key()
				.IsAuditable(false)
				.IsNotifiable(false)
				.DbType("smallint");

			// IdOriginal
			organizationUnitTypeEntity.Property<string>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize)
				.NonCloneable()
				.IsAuditable()
				.IsNotifiable(false);

			// IsLegalSubject
			organizationUnitTypeEntity.Property<bool>(IsLegalSubjectPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.IsLegalSubject)
				.Setter((obj, value) => obj.IsLegalSubject = value)
				.IsAuditable()
				.IsNotifiable();

			// IsOperationsDepartment
			organizationUnitTypeEntity.Property<bool>(IsOperationsDepartmentPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.IsOperationsDepartment)
				.Setter((obj, value) => obj.IsOperationsDepartment = value)
				.IsAuditable()
				.IsNotifiable();

			// Name
			organizationUnitTypeEntity.Property<string>(NamePropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.Name)
				.Setter((obj, value) => obj.Name = value)
				.Size(NamePropertySize)
				.NonCloneable()
				.IsAuditable()
				.IsNotifiable();

			// ObjectLastUpdateAuthorName
			organizationUnitTypeEntity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.ObjectLastUpdateAuthorName)
				.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.Size(ObjectLastUpdateAuthorNamePropertySize)
				.NonCloneable()
				.IsAuditable(false)
				.IsNotifiable(false);

			// ObjectOwnerId
			organizationUnitTypeEntity.Property<int?>(ObjectOwnerIdPropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.ObjectOwnerId)
				.Setter((obj, value) => obj.ObjectOwnerId = value)
				.NonCloneable()
				.IsAuditable(false)
				.IsNotifiable(false);

			// ObjectOwnerName
			organizationUnitTypeEntity.Property<string>(ObjectOwnerNamePropertyName)
				.MemberType(ElrivioMemberType.Default)
				.Getter(x => x.ObjectOwnerName)
				.Setter((obj, value) => obj.ObjectOwnerName = value)
				.Size(ObjectOwnerNamePropertySize)
				.NonCloneable()
				.IsAuditable(false)
				.IsNotifiable(false);

			// OrganizationUnits
			organizationUnitTypeEntity.Property<XPCollection<OrganizationUnit>>(OrganizationUnitsPropertyName)
				.Association("OrganizationUnits-OrganizationUnitType", AssociationType.OneToMany)
				.Getter(x => x.OrganizationUnits);
		}

		#endregion
	}
}
