/*
 * Persists a postal address as a business object: street, postcode, city, state or province and a
 * Country reference, plus bookkeeping fields for identity, timestamps, owner and last author. A
 * change to Street, City or Postcode reaches OnChangedCore, which requests a recomputation of
 * FullAddress. The UpdateAction set up in InitializePropertyCalculation builds that string, and
 * the FullAddress getter reads the stored field through GetCalculatedPropertyValue.
 * OnSavingInternal fills IdOriginal when it is blank and stamps the author name and the insert and
 * update times before each save. RegisterEntity describes the same members, sizes and flags again
 * for the fluent ModelBuilder.
 */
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
using VELTETOR.Utils.Metadata;

using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// FullAddress is the property used as the object's caption, and DeferredDeletion marks rows as
    /// deleted rather than removing them; the unique indexes on Guid and IdOriginal include
    /// GCRecord, the column deferred deletion uses for that mark.
    /// </summary>
    [XafDefaultProperty(nameof(FullAddress))]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed class Address : ElrivioBaseObject, IInt32RootObject, IXpoPersistentObject, IPersistentObjectBase, IElrivioUnitOfWorkProvider, IXPClassInfoProvider, IXPDictionaryProvider, IChangedProperties, ISessionProvider, IObjectLayerProvider, IDataLayerProvider, IElrivioObject, IElrivioSessionProvider, ICustomMetadataProvider, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, IInt32IdentifiedObject, IIntIdentifiedObject
    {
        public const string CityPropertyName = "City";
        public const int CityPropertySize = 255;
        /// <summary>
        /// The string fields start as string.Empty, so a new object's City reads as empty rather
        /// than null before anything is assigned.
        /// </summary>
        private string city = string.Empty;
        /// <summary>
        /// The rule runs in the Save context with SkipNullOrEmptyValues false, so saving an address
        /// whose City is empty fails validation with an error.
        /// </summary>
        [RuleRequiredField("VR_Address_City_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(CityPropertySize)]
        public string City
        {
            get { return city; }
            // Assigning through SetPropertyValue raises the change notification that
            // OnChangedInternal and then OnChangedCore receive; the incoming value first passes
            // through StringUtils.TrimToEmptyString.
            set { SetPropertyValue(CityPropertyName, ref city, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// The private field is mapped to the DateInsert column, and GeneralDateTimeConverter
        /// converts the value between the object and the column.
        /// </summary>
        [PersistentAttribute("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert
        {
            get { return dateInsert; }
        }

        [PersistentAttribute("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }

        private Guid guid;
        public const string GuidPropertyName = "Guid";
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }

        private int id;
        public const string IdPropertyName = "Id";
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [Key(true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        private string idOriginal = string.Empty;
        /// <summary>
        /// Not editable in the UI; when left blank, OnSavingInternal fills it with Guid.ToString(),
        /// the 36-character hyphenated form, so after a save it is non-blank.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [Indexed("GCRecord", Unique = true)]
        [NonCloneable]
        [LocalizableData(false)]
        [Size(IdOriginalPropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public string IdOriginal
        {
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private string objectLastUpdateAuthorName = string.Empty;

        /// <summary>
        /// OnSavingInternal overwrites this on every save with the current auditable user's name,
        /// so a value assigned elsewhere lasts only until the next save.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        /// <summary>
        /// Nullable, so an address may carry no owner id at all.
        /// </summary>
        private int? objectOwnerId;

        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int? ObjectOwnerId
        {
            get { return objectOwnerId; }
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        private string objectOwnerName = string.Empty;
        /// <summary>
        /// Read-only in the UI and hidden in every view; unlike ObjectLastUpdateAuthorName it is
        /// not written during the save.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }

        public const string PostcodePropertyName = "Postcode";
        public const int PostcodePropertySize = 255;
        private string postcode = string.Empty;
        /// <summary>
        /// Optional and not validated; it appears in FullAddress only when City is non-blank.
        /// </summary>
        [Size(PostcodePropertySize)]
        public string Postcode
        {
            get { return postcode; }
            set { SetPropertyValue(PostcodePropertyName, ref postcode, StringUtils.TrimToEmptyString(value)); }
        }

        public const string StateProvincePropertyName = "StateProvince";
        public const int StateProvincePropertySize = 255;
        private string stateProvince = string.Empty;
        /// <summary>
        /// Not part of FullAddress and not watched by OnChangedCore, so changing it leaves
        /// FullAddress unchanged.
        /// </summary>
        [Size(StateProvincePropertySize)]
        public string StateProvince
        {
            get { return stateProvince; }
            set { SetPropertyValue(StateProvincePropertyName, ref stateProvince, StringUtils.TrimToEmptyString(value)); }
        }

        public const string StreetPropertyName = "Street";
        public const int StreetPropertySize = 255;
        private string street = string.Empty;
        /// <summary>
        /// Required in the Save context like City; an empty Street blocks the save.
        /// </summary>
        [RuleRequiredField("VR_Address_Street_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(StreetPropertySize)]
        public string Street
        {
            get { return street; }
            set { SetPropertyValue(StreetPropertyName, ref street, StringUtils.TrimToEmptyString(value)); }
        }

        public const string FullAddressPropertyName = "FullAddress";
        public const int FullAddressPropertySize = 255;
        /// <summary>
        /// The backing field is itself the persistent FullAddress column, limited to
        /// FullAddressPropertySize characters, while the public property has no setter and aliases
        /// this field.
        /// </summary>
        [PersistentAttribute("FullAddress"), Size(FullAddressPropertySize)]
        private string fullAddress = string.Empty;
        [PersistentAlias(nameof(fullAddress))]
        public string FullAddress
        {
            // The value is read from the stored field through GetCalculatedPropertyValue instead
            // of being built on every read; the text is produced by the UpdateAction registered in
            // InitializePropertyCalculation.
            get { return this.GetCalculatedPropertyValue<string>(FullAddressPropertyName, ref fullAddress); }
        }

        public const string CountryPropertyName = "Country";
        private Country country;
        /// <summary>
        /// ImmediatePostData makes the UI commit a new Country at once; the association name is the
        /// same one used for this member in RegisterEntity.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData]
        [Association("Addresses-Country")]
        public Country Country
        {
            get { return country; }
            set { SetPropertyValue<Country>(CountryPropertyName, ref country, value); }
        }

        /// <summary>
        /// Exposes the Country reference by key, and the PersistentAlias on Country.Id lets
        /// criteria use the same path; the getter yields null when no Country is set.
        /// </summary>
        [NonCloneable]
        [PersistentAlias("Country.Id")]
        [RefId]
        [Browsable(false)]
        public int? CountryRefId
        {
            get { return this.Country?.Id; }
            set
            {
                // Ignored during loading, so loading an object never triggers a key lookup or
                // replaces the loaded Country reference.
                if (IsLoading)
                {
                    //assigning the Id of an object is not possible while loading
                    return;
                }
                if (value == null)
                {
                    //if there was no id value assigned, then no reference should exist anymore
                    this.Country = null;
                    return;
                }
                // Resolves the key through the session, so assigning 7 sets Country to the Country
                // whose Id is 7; a key with no matching record throws InvalidOperationException
                // instead of clearing the reference.
                this.Country = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Country>(value.Value) ?? throw new InvalidOperationException($"The record of type 'Country' with the key '{value}' was not found!");
            }
        }

        public const string OrganizationUnitsPropertyName = "OrganizationUnits";
        [Association("OrganizationUnits-Address")]
        public XPCollection<OrganizationUnit> OrganizationUnits
        {
            // GetCollection returns the OrganizationUnit objects linked through the
            // OrganizationUnits-Address association; there is no setter, so membership is changed
            // through the collection itself.
            get { return GetCollection<OrganizationUnit>(OrganizationUnitsPropertyName); }
        }

        public Address(Session session) : base(session)
        {
        }
        private void AfterConstructionCore()
        {
            this.Country = ApplicationSetup.GetConfiguration(ElrivioSession).General_DefaultCountry;
        }

        /// <summary>
        /// The loading and loaded hooks only forward to the base class.
        /// </summary>
        protected override sealed void OnLoading()
        {
            base.OnLoading();
        }

        protected override sealed void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override sealed void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // The base handling runs first, then OnChangedCore reacts to changes of this class's
            // own properties.
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            this.OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Invoked when any persistent property has been changed.
        /// </summary>
        /// <param name="memberInfo">Contains all necessary information of the property to be changed or to be read</param>
        /// <param name="propertyName">The name of the property that has been changed.</param>
        /// <param name="oldValue">The old value of the changed property.</param>
        /// <param name="newValue">The new value of the changed property.</param>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only the three inputs of the FullAddress calculation request a recomputation;
            // StateProvince and Country changes do not. The request names the property, and the
            // new text comes from the UpdateAction set up in InitializePropertyCalculation.
            if (propertyName == CityPropertyName || propertyName == PostcodePropertyName || propertyName == StreetPropertyName)
            {
                this.RegisterPropertyUpdateRequest(FullAddressPropertyName);
            }
        }

        protected override sealed void OnSavingInternal()
        {
            base.OnSavingInternal();

            // A null, empty or whitespace IdOriginal is replaced by the Guid's string form; a
            // value already present is kept.
            if (string.IsNullOrWhiteSpace(this.IdOriginal))
            {
                this.IdOriginal = this.Guid.ToString();
            }

            // Set on every save, new or existing; if no auditable user is found, the
            // null-conditional passes null to the setter.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is taken, so on the first save DateInsert and DateUpdate are identical
            // and later saves move only DateUpdate. Both properties lack setters, so the fields
            // are set through SetPropertyValue directly.
            var now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        }

        protected override sealed void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        protected override sealed void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override sealed void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        public override sealed void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            // Base calculations are initialized first, then this class adds its own for
            // FullAddress.
            base.InitializePersistentPropertyCalculations(property);
            this.InitializePropertyCalculation(property);
        }
        /// <summary>
        /// Registers the property calculations for this instance.
        /// </summary>
        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            // Only FullAddress gets a callback here; any other calculated property passed in is
            // left as the base set it.
            if (property.PropertyName == FullAddressPropertyName)
            {
                property.UpdateAction = () =>
                {
                    // Street comes first and, when present, sets the separator to a comma and
                    // space; Postcode and City are appended only when City is non-blank. Example:
                    // Street "Main St 1", Postcode "12345", City "Springfield" gives "Main St 1,
                    // 12345 Springfield"; an empty Street gives "12345 Springfield"; a blank City
                    // gives "Main St 1" and drops the Postcode.
                    var sb = string.Empty;
                    var addressCopmonentSeparator = string.Empty;
                    if (!string.IsNullOrWhiteSpace(this.Street))
                    {
                        addressCopmonentSeparator = ", ";
                        sb += this.Street;
                    }
                    if (!string.IsNullOrWhiteSpace(this.City))
                    {
                        // Trim removes the joining space when Postcode is empty, so Postcode ""
                        // with City "Springfield" yields "Springfield" rather than " Springfield".
                        sb = sb + addressCopmonentSeparator + (this.Postcode + " " + this.City).Trim();
                    }
                    // When both Street and City are blank, the result is an empty string.
                    return sb;
                };
            }
        }
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Describes the entity to the fluent ModelBuilder with parent-table inheritance
            // mapping, deferred deletion, optimistic locking, auditing, notification and a fixed
            // TypeId, matching the class attributes.
            var entity = modelBuilder.Entity<Address>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .XafDefaultProperty(nameof(FullAddress))
                .IsNotifiable(true)
                .TypeId(new Guid("6509b1a4-bfcc-40f5-bc37-f8f4450c7523"));

            // Lets the model create Address instances from a session.
            entity.Constructor(x => new Address(x.Session));

            entity.Property<String>(CityPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.City)
                .Setter((obj, value) => obj.City = value)
                .Size(CityPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Both timestamps are registered as derived persistent properties with getters only,
            // matching the setter-less properties; in this class only OnSavingInternal writes
            // them.
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.DerivedPersistentProperty)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.DerivedPersistentProperty)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Registered as a calculated persistent property without a setter, auditable and
            // notifiable like the Street, Postcode and City values it is built from.
            entity.Property<String>(FullAddressPropertyName)
                .MemberType(ElrivioMemberType.CalculatedPersistentProperty)
                .Getter(x => x.FullAddress)
                .Size(FullAddressPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Guid is audited but raises no notifications, and NonCloneable matches the attribute
            // on the property.
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Id is the key here as well, and it is neither audited nor notified.
            entity.Property<Int32>(IdPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
		        .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<String>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entity.Property<String>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
		        .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<String>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
		        .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<String>(PostcodePropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.Postcode)
                .Setter((obj, value) => obj.Postcode = value)
                .Size(PostcodePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<String>(StateProvincePropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.StateProvince)
                .Setter((obj, value) => obj.StateProvince = value)
                .Size(StateProvincePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<String>(StreetPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Getter(x => x.Street)
                .Setter((obj, value) => obj.Street = value)
                .Size(StreetPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The association name and Standard type match the Association attribute on the
            // Country property.
            entity.Property<Country>(CountryPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Association("Addresses-Country", AssociationType.Standard)
                .Getter(x => x.Country)
                .Setter((obj, value) => obj.Country = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The collection is registered as bidirectional with a getter only, matching the
            // setter-less OrganizationUnits property.
            entity.Property<XPCollection<OrganizationUnit>>(OrganizationUnitsPropertyName)
                .Association("OrganizationUnits-Address", AssociationType.BiDirectional)
                .Getter(x => x.OrganizationUnits);
        }
    }
}
