/*
 * Defines the stored currency record on top of DevExpress XPO. It holds a code, a name, a
 * description and two short symbols, and links to parties and to exchange rates. Every text setter
 * passes its value through TrimToEmptyString before SetPropertyValue, so change tracking and
 * validation see the stored form. Construction stamps a Guid, an IdOriginal copied from it and the
 * owner taken from the current auditable user; each save then refreshes the last author and the
 * timestamps. RegisterEntity describes the same properties again for the model builder, so each
 * property below appears in both places.
 */
#pragma warning disable 1591, 8981, 563, 562, 549, 469, 219, 414, 612, 618, 8905, 8907, 8601, 8632

namespace VELTETOR.BOMES.Persistent {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Security.Cryptography;

	using DevExpress.Xpo;
	using DevExpress.ExpressApp;
	using DevExpress.ExpressApp.Actions;
	using DevExpress.ExpressApp.Editors;
	using DevExpress.ExpressApp.Model;
	using DevExpress.ExpressApp.ConditionalAppearance;
	using DevExpress.ExpressApp.Localization;
	using DevExpress.ExpressApp.DC;
	using DevExpress.Persistent.Base;
	using DevExpress.Persistent.Validation;
	using DevExpress.ExpressApp.Xpo;

	using VELTETOR.Enterprise;
	using VELTETOR.Enterprise.BusinessModelling;
	using VELTETOR.Enterprise.BusinessModelling.Attributes;

	using VELTETOR.Utils;
	using VELTETOR.Utils.Metadata;

	#region Entities
	/// <summary>
	/// Deferred deletion is declared here and again in RegisterEntity; deleted rows are marked
	/// through GCRecord rather than removed, which is why the unique indexes below include
	/// GCRecord.
	/// </summary>
	[ModelDefault("IsVisibleInDashboards","True")]
	[DeferredDeletion(true)]
	public sealed class Currency : ElrivioBaseObject, VELTETOR.Enterprise.BusinessModelling.ICodeIdentifiedEditableObject, VELTETOR.Enterprise.BusinessModelling.ICodeIdentifiedObject, VELTETOR.Enterprise.BusinessModelling.IInt16ApplicationObject, VELTETOR.Enterprise.BusinessModelling.IInt16IdentifiedObject, VELTETOR.Enterprise.Xpo.IXpoPersistentObject, VELTETOR.Enterprise.BusinessModelling.General.IPersistentObjectBase, VELTETOR.Enterprise.Xpo.IElrivioUnitOfWorkProvider, DevExpress.Xpo.Helpers.IXPClassInfoProvider, DevExpress.Xpo.Metadata.Helpers.IXPDictionaryProvider, VELTETOR.Enterprise.BusinessModelling.General.IChangedProperties, DevExpress.Xpo.Helpers.ISessionProvider, DevExpress.Xpo.Helpers.IObjectLayerProvider, DevExpress.Xpo.Helpers.IDataLayerProvider, VELTETOR.Enterprise.Xpo.IElrivioObject, VELTETOR.Enterprise.Xpo.IElrivioSessionProvider, VELTETOR.Utils.Metadata.ICustomMetadataProvider, VELTETOR.Enterprise.BusinessModelling.IElrivioApplicationObject, VELTETOR.Enterprise.BusinessModelling.IElrivioRootObject, VELTETOR.Enterprise.BusinessModelling.IAuditingSupported, VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedObject, VELTETOR.Enterprise.BusinessModelling.IDateInsertUpdate, VELTETOR.Enterprise.BusinessModelling.IDateInsert, VELTETOR.Enterprise.BusinessModelling.IDateUpdate, VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedEditableObject, VELTETOR.Enterprise.BusinessModelling.IIdOriginalSupported, VELTETOR.Enterprise.BusinessModelling.INotificationSupported, VELTETOR.Enterprise.BusinessModelling.IObjectOwnerAndLastAuthor, VELTETOR.Enterprise.BusinessModelling.IObjectLastUpdateAuthor, VELTETOR.Enterprise.BusinessModelling.IObjectOwner, VELTETOR.Enterprise.BusinessModelling.INamingSupported, VELTETOR.Enterprise.BusinessModelling.INamedObject
	{
		#region Constants
		// The PropertyName constants are the strings passed to SetPropertyValue and GetCollection,
		// so change notifications and collection lookups use exactly the property's name; the Size
		// constants match the Size attributes and the registration sizes.
		public const String CodePropertyName = "Code";
		public const Int32 CodePropertySize = 255;
		// Stored under the column name DateInsert through GeneralDateTimeConverter; only
		// OnSavingInternal writes it, and the DateInsert property exposes it read-only.
		[DevExpress.Xpo.Persistent("DateInsert")]
		[ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
		private DateTime dateInsert;
		public const String DateInsertPropertyName = "DateInsert";
		[DevExpress.Xpo.Persistent("DateUpdate")]
		[ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
		private DateTime dateUpdate;
		public const String DateUpdatePropertyName = "DateUpdate";
		public const String DescriptionPropertyName = "Description";
		public const Int32 DescriptionPropertySize = 2000;
		// Set during construction from the session identificator; IdOriginal is derived from it,
		// so it must be assigned first.
		private Guid guid;
		public const String GuidPropertyName = "Guid";
		// Written directly rather than through SetPropertyValue, so assigning Id raises no change
		// notification.
		private Int32 id;
		public const String IdPropertyName = "Id";
		public const String IdOriginalPropertyName = "IdOriginal";
		public const Int32 IdOriginalPropertySize = 255;
		public const String NamePropertyName = "Name";
		public const Int32 NamePropertySize = 255;
		public const String ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
		public const Int32 ObjectLastUpdateAuthorNamePropertySize = 100;
		// Nullable because construction stores null when no auditable user is available.
		private Int32? objectOwnerId;
		public const String ObjectOwnerIdPropertyName = "ObjectOwnerId";
		public const String ObjectOwnerNamePropertyName = "ObjectOwnerName";
		public const Int32 ObjectOwnerNamePropertySize = 100;
		public const String SymbolPropertyName = "Symbol";
		public const Int32 SymbolPropertySize = 4;
		public const String SymbolEnPropertyName = "SymbolEn";
		public const Int32 SymbolEnPropertySize = 4;
		public const String PartiesPropertyName = "Parties";
		public const String SourceExchangeRatesPropertyName = "SourceExchangeRates";
		public const String TargetExchangeRatesPropertyName = "TargetExchangeRates";
		#endregion
		
		#region Properties
		private String code = string.Empty;
		// The unique index spans Code and GCRecord, so a deleted row keeps a different GCRecord
		// value and does not collide with a live currency that reuses its code.
		[Indexed("GCRecord", Unique = true)]
		[Size(255)]
		[RuleRequiredField("VR_Currency_Code_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
		[RuleUniqueValue("VR_Currency_Code_unique", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
		[NonCloneable]
		[LocalizableData(false)]
		public String Code {
			get {
				return code;
			}
			set {
				// Validation for required and unique values runs on the value after
				// TrimToEmptyString, not on the raw input.
				SetPropertyValue(CodePropertyName, ref code, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Read-only alias over the dateInsert field; with no setter, the only way to change it is
		// the SetPropertyValue call on the field in OnSavingInternal.
		[NonCloneable]
		[PersistentAlias("dateInsert")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("EditMask", "G")]
		[ModelDefault("DisplayFormat", "G")]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert {
			get {
				return dateInsert;
			}
		}
		
		// Rewritten on every save, like ObjectLastUpdateAuthorName, which carries the same
		// LockingDisabled and IgnoreSystemObjectValidation attributes.
		[NonCloneable]
		[PersistentAlias("dateUpdate")]
		[ReadOnlyPersistentProperty]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("EditMask", "G")]
		[ModelDefault("DisplayFormat", "G")]
		public DateTime DateUpdate {
			get {
				return dateUpdate;
			}
		}
		
		private String description = string.Empty;
		[Size(2000)]
		public String Description {
			get {
				return description;
			}
			set {
				SetPropertyValue(DescriptionPropertyName, ref description, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Unique together with GCRecord, in the same way as Code.
		[Indexed("GCRecord", Unique = true)]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		public Guid Guid {
			get {
				return guid;
			}
			set {
				SetPropertyValue(GuidPropertyName, ref guid, value);
			}
		}
		
		// Key(true) asks XPO to generate the key; the registration maps this Int32 to a smallint
		// column.
		[Key(true)]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("EditMask", "")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		public Int32 Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}
		
		// Hidden and not editable in views; filled from Guid at construction and filled again
		// during save if it is blank or whitespace.
		private String idOriginal = string.Empty;
		[Indexed("GCRecord", Unique = true)]
		[Size(255)]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		[LocalizableData(false)]
		public String IdOriginal {
			get {
				return idOriginal;
			}
			set {
				SetPropertyValue(IdOriginalPropertyName, ref idOriginal, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Required on save but, unlike Code, not unique, so two currencies may share a name.
		private String name = string.Empty;
		[Size(255)]
		[RuleRequiredField("VR_Currency_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
		[NonCloneable]
		public String Name {
			get {
				return name;
			}
			set {
				SetPropertyValue(NamePropertyName, ref name, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Overwritten on each save with the current auditable user's name.
		private String objectLastUpdateAuthorName = string.Empty;
		[Size(100)]
		[NonCloneable]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		public String ObjectLastUpdateAuthorName {
			get {
				return objectLastUpdateAuthorName;
			}
			set {
				SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Set once at construction; OnSavingInternal leaves it alone, so it keeps the creator even
		// after later edits.
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		[ModelDefault("EditMask", "")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		public Int32? ObjectOwnerId {
			get {
				return objectOwnerId;
			}
			set {
				SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
			}
		}
		
		// Paired with ObjectOwnerId and set in the same branch, so both describe the same user or
		// both are cleared.
		private String objectOwnerName = string.Empty;
		[Size(100)]
		[NonCloneable]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		public String ObjectOwnerName {
			get {
				return objectOwnerName;
			}
			set {
				SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// Limited to 4 characters by both the Size attribute and the registration.
		private String symbol = string.Empty;
		[Size(4)]
		[LocalizableData(false)]
		public String Symbol {
			get {
				return symbol;
			}
			set {
				SetPropertyValue(SymbolPropertyName, ref symbol, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		private String symbolEn = string.Empty;
		[Size(4)]
		[LocalizableData(false)]
		public String SymbolEn {
			get {
				return symbolEn;
			}
			set {
				SetPropertyValue(SymbolEnPropertyName, ref symbolEn, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
			}
		}
		
		// XPO pairs association ends by name, so this collection holds the Party objects whose
		// reference uses the association "Parties-PreferredCurrency".
		[Association("Parties-PreferredCurrency")]
		public XPCollection<Party> Parties {
			get {
				return GetCollection<Party>(PartiesPropertyName);
			}
		}
		
		// Collects ExchangeRate objects whose reference uses the association
		// "SourceExchangeRates-TargetCurrency"; the pairing follows that string, not this
		// property's name.
		[Association("SourceExchangeRates-TargetCurrency")]
		public XPCollection<ExchangeRate> SourceExchangeRates {
			get {
				return GetCollection<ExchangeRate>(SourceExchangeRatesPropertyName);
			}
		}
		
		// Collects ExchangeRate objects paired through "TargetExchangeRates-SourceCurrency".
		[Association("TargetExchangeRates-SourceCurrency")]
		public XPCollection<ExchangeRate> TargetExchangeRates {
			get {
				return GetCollection<ExchangeRate>(TargetExchangeRatesPropertyName);
			}
		}
		#endregion
		
		// Only passes the session to the base class; RegisterEntity builds instances through this
		// constructor.
		public Currency(Session session) : 
				base(session) {
		}
		
		// The base call runs first so that ElrivioObjectMetadata is ready before it is read below.
		protected override void AfterConstructionInternal() {
			base.AfterConstructionInternal();
			// Guid is assigned before IdOriginal, because the next line reads Guid to build the
			// IdOriginal text.
			Guid = base.ElrivioObjectMetadata.SessionIdentificator;
			IdOriginal = Guid.ToString();
			// With a user, both owner fields are copied from it; otherwise ObjectOwnerId becomes
			// null and ObjectOwnerName becomes empty, so neither holds a stale value.
			var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
			if (user != null) {
				ObjectOwnerId = user.Id;
				ObjectOwnerName = user.Name;
			}
			else {
				ObjectOwnerId = null;
				ObjectOwnerName = string.Empty;
			}
		}
		
		// Adds nothing beyond the base call; property changes are handled entirely by the base
		// class.
		protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) {
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		}
		
		// The deletion, load and save hooks from here to OnSavedInternal only delegate to the base
		// class.
		protected override void OnDeletedInternal() {
			base.OnDeletedInternal();
		}
		
		protected override void OnDeletingInternal() {
			base.OnDeletingInternal();
		}
		
		protected override void OnLoaded() {
			base.OnLoaded();
		}
		
		protected override void OnLoading() {
			base.OnLoading();
		}
		
		protected override void OnSavedInternal() {
			base.OnSavedInternal();
		}
		
		// Runs the base save logic first, then fills in the audit fields before the object is
		// written.
		protected override void OnSavingInternal() {
			base.OnSavingInternal();
			// Restores IdOriginal when it has been cleared, for example a value of spaces becomes
			// the Guid text again.
			if ((string.IsNullOrWhiteSpace(IdOriginal) == true)) {
				IdOriginal = Guid.ToString();
			}
			// With no auditable user the null-conditional gives null, which the setter passes
			// through TrimToEmptyString.
			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
			// The time is read once, so a first save gives DateInsert and DateUpdate the same
			// value: saved new at T, both become T; saved again at T2, only DateUpdate becomes T2.
			var now = VELTETOR.Utils.DateTimeProvider.Now;
			if (IsNewObject == true) {
				SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
			}
			SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
		}
		
		
		#region Class Registration
		
		// Registers the entity with the model builder: the inheritance mapping, deferred deletion,
		// optimistic locking, auditing and notification flags, a fixed type id, then each property
		// with its accessors, kind, size and flags.
		public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder) {
			// The chain is cast back to EntityBuilder<Currency> so that the typed Constructor and
			// Property calls below are available.
			var typeBuilder = modelBuilder.Entity<Currency>()
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("58c5e7e4-1350-4175-8cdc-b8add8d944d9"))
				as VELTETOR.Enterprise.Xpo.Model.Core.EntityBuilder<Currency>;
			// The builder creates instances through this delegate, passing the session from its
			// argument.
			typeBuilder
				.Constructor(x => new Currency(x.Session))
			;
			// The registration repeats the attribute settings: size 255, not cloneable, and both
			// audited and notified.
			typeBuilder.Property<String>(nameof(Code))
				.Getter(x => x.Code)
				.Setter((obj, value) => obj.Code = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(255)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(true)
			;
			
			// Registered as a persistent alias with a getter only and the same converter as the
			// field; neither timestamp is audited or notified.
			typeBuilder.Property<DateTime>(nameof(DateInsert))
				.Getter(x => x.DateInsert)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.PersistentAlias)
				.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<DateTime>(nameof(DateUpdate))
				.Getter(x => x.DateUpdate)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.PersistentAlias)
				.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<String>(nameof(Description))
				.Getter(x => x.Description)
				.Setter((obj, value) => obj.Description = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(2000)
				.IsAuditable(true)
				.IsNotifiable(true)
			;
			// Guid is audited but not notified, unlike Code and Name, which are both.
			typeBuilder.Property<Guid>(nameof(Guid))
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false)
			;
			// The only registration with an explicit smallint column type; it is marked as the key
			// and is neither audited nor notified.
			typeBuilder.Property<Int32>(nameof(Id))
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.DbType("smallint")
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<String>(nameof(IdOriginal))
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(255)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false)
			;
			typeBuilder.Property<String>(nameof(Name))
				.Getter(x => x.Name)
				.Setter((obj, value) => obj.Name = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(255)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(true)
			;
			// The ownership and last-author fields are registered as neither audited nor notified,
			// so their automatic updates add no audit entries.
			typeBuilder.Property<String>(nameof(ObjectLastUpdateAuthorName))
				.Getter(x => x.ObjectLastUpdateAuthorName)
				.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(100)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<Int32?>(nameof(ObjectOwnerId))
				.Getter(x => x.ObjectOwnerId)
				.Setter((obj, value) => obj.ObjectOwnerId = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<String>(nameof(ObjectOwnerName))
				.Getter(x => x.ObjectOwnerName)
				.Setter((obj, value) => obj.ObjectOwnerName = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(100)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
			;
			typeBuilder.Property<String>(nameof(Symbol))
				.Getter(x => x.Symbol)
				.Setter((obj, value) => obj.Symbol = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(4)
				.IsAuditable(true)
				.IsNotifiable(true)
			;
			typeBuilder.Property<String>(nameof(SymbolEn))
				.Getter(x => x.SymbolEn)
				.Setter((obj, value) => obj.SymbolEn = value)
				.MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular)
				.Size(4)
				.IsAuditable(true)
				.IsNotifiable(true)
			;
			
			// Each of the three collections is registered by getter only, as one-to-many, using
			// the same association name as its attribute.
			typeBuilder.Property<XPCollection<Party>>(nameof(Parties))
				.Getter(x => x.Parties)
				.Association("Parties-PreferredCurrency", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.OneToMany);
			
			typeBuilder.Property<XPCollection<ExchangeRate>>(nameof(SourceExchangeRates))
				.Getter(x => x.SourceExchangeRates)
				.Association("SourceExchangeRates-TargetCurrency", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.OneToMany);
			
			typeBuilder.Property<XPCollection<ExchangeRate>>(nameof(TargetExchangeRates))
				.Getter(x => x.TargetExchangeRates)
				.Association("TargetExchangeRates-SourceCurrency", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.OneToMany);
		}
		#endregion
		
		// Adds nothing to the base calculation setup; this entity declares no calculated
		// properties of its own.
		public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
			base.InitializePersistentPropertyCalculations(property);
		}
		
		// Delegates the model check entirely to the base class.
		protected override void CheckModel() {
			base.CheckModel();
		}
		
	}
	#endregion
}

#pragma warning restore 1591, 8981, 563, 562, 549, 469, 219, 414, 612, 618, 8905, 8907, 8601, 8632
