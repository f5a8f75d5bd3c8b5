/*
 * Defines the persisted Country record for an XPO/XAF data model. It holds codes, a name, a
 * description and two flags, plus bookkeeping fields for owner, last author and insert/update
 * times, and a one-to-many link to Address. Simple properties store into private fields through
 * SetPropertyValue, while the bookkeeping fields are filled by lifecycle hooks.
 * AfterConstructionInternal stamps identity and owner on a new instance, and OnSavingInternal
 * back-fills IdOriginal, records the last author and sets both timestamps just before each save.
 * RegisterEntity repeats the same shape in a fluent model builder keyed by the same name
 * constants, so attribute metadata and builder metadata must be changed together.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Deletion is deferred, so a deleted row is marked through GCRecord and kept. The unique
    /// indexes below pair their column with GCRecord for this reason: a deleted row can keep its
    /// Code, Guid or IdOriginal without blocking a live row that reuses the value.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed class Country : ElrivioBaseObject, ICodeIdentifiedEditableObject, ICodeIdentifiedObject, IInt16ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt16IdentifiedObject
    {
        /// <summary>
        /// These name and size constants are shared by the Size attributes, the SetPropertyValue
        /// calls and RegisterEntity. Changing a size here changes the attribute and the builder
        /// registration together.
        /// </summary>
        public const string Alpha2CodePropertyName = "Alpha2Code";
        public const int Alpha2CodePropertySize = 2;
        public const string Alpha3CodePropertyName = "Alpha3Code";
        public const int Alpha3CodePropertySize = 3;
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;
        /// <summary>
        /// Backing field for the read-only DateInsert property. It is written only through
        /// SetPropertyValue in OnSavingInternal, and the Persistent attribute maps it to the
        /// DateInsert column.
        /// </summary>
        [PersistentAttribute("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Same pattern as dateInsert, but this field is rewritten on every save, not only the
        /// first.
        /// </summary>
        [PersistentAttribute("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        /// <summary>
        /// Assigned in AfterConstructionInternal from ElrivioObjectMetadata.SessionIdentificator.
        /// </summary>
        Guid guid;
        public const string GuidPropertyName = "Guid";
        /// <summary>
        /// Key value. RegisterEntity declares its column as smallint, so stored values are limited
        /// to the 16-bit range even though the field is an int.
        /// </summary>
        int id;
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        bool isEuropeanUnionMember;
        public const string IsEuropeanUnionMemberPropertyName = "IsEuropeanUnionMember";
        bool isSchengenArea;
        public const string IsSchengenAreaPropertyName = "IsSchengenArea";
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        /// <summary>
        /// Nullable, so a missing numeric code stays distinct from 0.
        /// </summary>
        int? numericCode;
        public const string NumericCodePropertyName = "NumericCode";
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        /// <summary>
        /// Null when no auditable user was found at construction.
        /// </summary>
        int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// The setter passes the incoming value through TrimToEmptyString before storing it, as
        /// every string setter in this class does. Size caps the column at 2 characters.
        /// </summary>
        [Size(Alpha2CodePropertySize)]
        [LocalizableData(false)]
        public string Alpha2Code { get { return alpha2Code; } set { SetPropertyValue(Alpha2CodePropertyName, ref alpha2Code, value.TrimToEmptyString()); } }
        string alpha2Code = string.Empty;

        [Size(Alpha3CodePropertySize)]
        [LocalizableData(false)]
        public string Alpha3Code { get { return alpha3Code; } set { SetPropertyValue(Alpha3CodePropertyName, ref alpha3Code, value.TrimToEmptyString()); } }
        string alpha3Code = string.Empty;

        /// <summary>
        /// The required and unique checks run only in the Save context, so an empty or duplicate
        /// Code can exist in memory and is rejected only when saving. Because SkipNullOrEmptyValues
        /// is false, an empty value is checked as well. NonCloneable keeps a cloned copy from
        /// carrying over a code that would then fail the uniqueness rule.
        /// </summary>
        [RuleRequiredField("VR_Country_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, Name = "RequiredField", CustomMessageTemplate = "", SkipNullOrEmptyValues = false)]
        [RuleUniqueValue("VR_Country_Code_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, Name = "unique", CustomMessageTemplate = "", SkipNullOrEmptyValues = false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        [Size(CodePropertySize)]
        [LocalizableData(false)]
        public string Code { get { return code; } set { SetPropertyValue(CodePropertyName, ref code, value.TrimToEmptyString()); } }
        string code = string.Empty;

        /// <summary>
        /// Has no setter. PersistentAlias points queries at the dateInsert field, and the property
        /// is hidden from detail, list and lookup views.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert { get { return dateInsert; } }
        /// <summary>
        /// Marked IgnoreSystemObjectValidation and LockingDisabled, the same as
        /// ObjectLastUpdateAuthorName. These are the two values OnSavingInternal rewrites on every
        /// save.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate { get { return dateUpdate; } }
        [Size(DescriptionPropertySize)]
        public string Description { get { return description; } set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); } }
        string description = string.Empty;

        /// <summary>
        /// Hidden from all views and not cloned. It is unique among rows that share a GCRecord
        /// value, and it is set once at construction.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        public Guid Guid { get { return guid; } set { SetPropertyValue(GuidPropertyName, ref guid, value); } }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id { get { return id; } set { id = value; } }

        /// <summary>
        /// Read-only in the UI. It starts as the text form of Guid at construction and is re-filled
        /// on save if it is blank.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal { get { return idOriginal; } set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); } }
        string idOriginal = string.Empty;

        /// <summary>
        /// ImmediatePostData makes the UI post a change to this flag as soon as it is edited.
        /// </summary>
        [ImmediatePostData]
        public bool IsEuropeanUnionMember { get { return isEuropeanUnionMember; } set { SetPropertyValue(IsEuropeanUnionMemberPropertyName, ref isEuropeanUnionMember, value); } }

        [ImmediatePostData]
        public bool IsSchengenArea { get { return isSchengenArea; } set { SetPropertyValue(IsSchengenAreaPropertyName, ref isSchengenArea, value); } }

        /// <summary>
        /// Required on save, but unlike Code it has no uniqueness rule.
        /// </summary>
        [RuleRequiredField("VR_Country_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, Name = "RequiredField", CustomMessageTemplate = "", SkipNullOrEmptyValues = false)]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name { get { return name; } set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); } }
        string name = string.Empty;

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int? NumericCode { get { return numericCode; } set { SetPropertyValue(NumericCodePropertyName, ref numericCode, value); } }

        /// <summary>
        /// Hidden, non-editable bookkeeping value. OnSavingInternal overwrites it on every save.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName { get { return objectLastUpdateAuthorName; } set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); } }
        string objectLastUpdateAuthorName = string.Empty;

        /// <summary>
        /// Hidden and non-editable. It is set in AfterConstructionInternal from the current
        /// auditable user.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [NonCloneable]
        public int? ObjectOwnerId { get { return objectOwnerId; } set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); } }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName { get { return objectOwnerName; } set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); } }
        string objectOwnerName = string.Empty;

        public const string AddressesPropertyName = "Addresses";
        /// <summary>
        /// The association name must match the one on Address's end of the relation. GetCollection
        /// returns the related addresses under AddressesPropertyName.
        /// </summary>
        [Association("Addresses-Country")]
        public XPCollection<Address> Addresses { get { return GetCollection<Address>(AddressesPropertyName); } }

        /// <summary>
        /// XPO objects are bound to a Session. Setup for new instances is done in
        /// AfterConstructionInternal, not here.
        /// </summary>
        public Country(Session session) : base(session) { }

        /// <summary>
        /// Initialises a newly created Country after the base class has run its own initialisation.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // IdOriginal copies the text of the Guid just assigned, so both start tied to the same
            // value.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            // With a user, owner id and name are copied and the early return skips the clearing
            // branch. With no user, ObjectOwnerId is set to null and ObjectOwnerName to an empty
            // string.
            var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (user != null)
            {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
                return;
            }
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }

        /// <summary>
        /// This hook and those that follow it only defer to the base class.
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

        /// <summary>
        /// Runs before each save. The base logic runs first, then IdOriginal is back-filled, then
        /// the author is recorded, then the timestamps are set.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // IsNullOrWhiteSpace catches null, "" and whitespace-only values, for example an
            // IdOriginal cleared after construction. In each of these cases the Guid text is used
            // instead.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The null-conditional yields null when there is no auditable user, and that null is
            // passed to the setter.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // A single read of DateTimeProvider.Now feeds both stamps, so a new object gets equal
            // DateInsert and DateUpdate. For example, a first save at 10:00 sets both to 10:00,
            // and a later save at 11:00 moves only DateUpdate.
            DateTime now = DateTimeProvider.Now;
            // IsNewObject limits DateInsert to the first save. Neither date has a public setter,
            // so both are written through their fields.
            if (IsNewObject) { SetPropertyValue(DateInsertPropertyName, ref dateInsert, now); }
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

        /// <summary>
        /// Registers the entity in the model builder. It gets its own table, deferred deletion,
        /// optimistic locking, auditing and notification, plus a fixed type id. Each property entry
        /// pairs a name constant with a getter and, where the property is editable, a setter, and
        /// must agree with the attribute metadata on that property.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<Country>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("dffd0278-3c1f-419c-95c5-8bf50d959aa8"));
            // The constructor delegate lets the builder create instances bound to a session.
            entityBuilder.Constructor(x => new Country(x.Session));
            entityBuilder.Property<string>(Alpha2CodePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Alpha2Code)
                .Setter((obj, value) => obj.Alpha2Code = value)
                .Size(Alpha2CodePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<string>(Alpha3CodePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Alpha3Code)
                .Setter((obj, value) => obj.Alpha3Code = value)
                .Size(Alpha3CodePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<string>(CodePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);
            // Registered as Persistent with a getter only and no setter, so this date and
            // DateUpdate are not audited or notified.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            // Audited but not notifiable.
            entityBuilder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // The smallint DbType is what limits Id to 16-bit values.
            entityBuilder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .DbType("smallint");
            entityBuilder.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            entityBuilder.Property<bool>(IsEuropeanUnionMemberPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.IsEuropeanUnionMember)
                .Setter((obj, value) => obj.IsEuropeanUnionMember = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<bool>(IsSchengenAreaPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.IsSchengenArea)
                .Setter((obj, value) => obj.IsSchengenArea = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<int?>(NumericCodePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.NumericCode)
                .Setter((obj, value) => obj.NumericCode = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            // The three bookkeeping fields that follow are neither audited nor notified, so the
            // changes made automatically on save produce no audit or notification entries for
            // them.
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // One-to-many, using the same association name as the attribute on the Addresses
            // property.
            entityBuilder.Property<XPCollection<Address>>(AddressesPropertyName)
                .Association("Addresses-Country", AssociationType.OneToMany)
                .Getter(x => x.Addresses);
        }
    }
}
