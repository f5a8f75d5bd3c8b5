namespace VELTETOR.BOMES.Persistent
{
    using System;
    using System.ComponentModel;
    using VELTETOR.Enterprise;
    using VELTETOR.Enterprise.BusinessModelling;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.General;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Enterprise.Xpo.ValueConverters;
    using VELTETOR.Utils;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;
    using DevExpress.Data;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using VELTETOR.Enterprise.BusinessModelling.Security;

    /// <summary>
    /// XPO persistent class representing assignable resource category.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed class ResourceCategory : ElrivioBaseObject, IAuditingSupported, IDateInsertUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, INamedObject, IObjectLastUpdateAuthor
    {
        #region Construction

        /// <summary>
        /// Constructs new instance of the <see cref="ResourceCategory"/>.
        /// </summary>
        /// <param name="session">XPO session.</param>
        public ResourceCategory(Session session) : base(session) { }

        /// <summary>
        /// This method is called after the constructor is finished.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // Guid comes from ElrivioObjectMetadata.SessionIdentificator and is assigned before
            // IdOriginal, because IdOriginal is built from it. Reversing the two lines would store
            // the string form of an empty Guid.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            // IdOriginal starts as the text form of Guid. OnSavingInternal restores it from Guid
            // again if it has been emptied before the object is stored.
            IdOriginal = Guid.ToString();

            // The owner is taken once, at construction, and is never changed by the saving logic
            // below. Only the last-update author is refreshed on each save.
            IElrivioSecurityUser currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            // When no current user is resolved, ObjectOwnerId stays null and ObjectOwnerName is
            // set to an empty string. Code reading the owner has to handle both of these forms.
            ObjectOwnerId = (currentUser != null) ? (int?)currentUser.Id : null;
            ObjectOwnerName = (currentUser != null) ? currentUser.Name : string.Empty;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Called before the object is loaded from the database.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Called when the object was loaded from the database.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        #endregion

        #region On Changed

        /// <summary>
        /// Called internally on property change.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion

        #region Saving

        /// <summary>
        /// Called internally before the object will be saved into the database.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Objects built outside AfterConstructionInternal, or whose IdOriginal was cleared or
            // set to whitespace (the setter trims whitespace to an empty string), reach saving
            // with an empty IdOriginal. Refilling it from Guid keeps the unique index on
            // IdOriginal and GCRecord from receiving a second empty value.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The last author is taken anew on every save. When no user is resolved the
            // null-conditional yields null, and the setter's TrimToEmptyString stores that as an
            // empty string rather than null.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is read once and used for both dates, so a new object saves with
            // DateInsert equal to DateUpdate instead of two values a few ticks apart.
            DateTime nowUtc = DateTimeProvider.Now;

            // DateInsert is written only while the object has not yet been stored. Later saves
            // leave it unchanged, and only DateUpdate moves forward.
            if (IsNewObject)
            {
                // The read-only properties expose no setter, so the backing fields are assigned
                // through SetPropertyValue to keep change tracking informed that the persistent
                // field changed.
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, nowUtc);
            }

            // DateUpdate carries LockingDisabled, so rewriting it on every save is not counted as
            // a change for the optimistic locking that is switched on at registration.
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, nowUtc);
        }

        /// <summary>
        /// Called internally after the object has been saved into the database.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        #endregion

        #region Deleting

        /// <summary>
        /// Called internally before the object will be deleted from the database.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Called internally after the object was deleted fom the database.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #endregion

        #region Calculated Properties

        /// <summary>
        /// Initializes persistent property <see cref="CalculatedProperty"/>.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region Check model

        /// <summary>
        /// Checks model on Save in XAF application.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #region Registration

        /// <summary>
        /// Registers type <see cref="ResourceCategory"/> into <see cref="ElrivioModel"/>.
        /// </summary>
        /// <param name="modelBuilder">Entity type builder of the <see cref="ResourceCategory"/>.</param>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // The entity gets its own table and is registered with deferred deletion, optimistic
            // locking, auditing and notification. These settings repeat the DeferredDeletion
            // attribute on the class, so the attribute and this registration must be changed
            // together. The fixed TypeId identifies the type in the model and must stay the same
            // for data that is already stored.
            var definition = modelBuilder.Entity<ResourceCategory>().MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("350a1998-355b-4ffc-8457-4c790ccd3f57"));

            // The model creates instances through this factory with the session it supplies, which
            // then leads into AfterConstructionInternal for new objects.
            definition.Constructor(x => new ResourceCategory(x.Session));

            // The two date properties are registered as Calculated, exposing only a getter. They
            // are excluded from cloning, auditing and notification, so the timestamp that every
            // save rewrites does not produce audit entries or notifications.
            definition.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            definition.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            definition.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Guid and IdOriginal are audited but do not notify. Both are marked NonCloneable, so
            // a cloned category receives fresh identifiers instead of copying these values, which
            // would conflict with the unique indexes.
            definition.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            definition.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            definition.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Name is excluded from cloning, so a copied category starts with an empty Name and
            // has to pass the required-field rule before it can be saved.
            definition.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            definition.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The owner and last-author fields are registered as not audited and not notifying.
            // Their automatic updates on construction and on every save therefore stay out of the
            // audit trail.
            definition.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            definition.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name has to match the one declared on the Resource side, otherwise
            // the two ends of the one-to-many link are not paired.
            definition.Property<XPCollection<Resource>>(ResourcesPropertyName)
                .Association("Resources-ResourceCategory", AssociationType.Collection)
                .Getter(x => x.Resources);
        }

        #endregion

        #region Fields and properties
        /// <summary>
        /// String literal '<c>DateInsert</c>' representing name of the property <see cref="DateInsert"/>.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// String literal '<c>DateUpdate</c>' representing name of the property <see cref="DateUpdate"/>.
        /// </summary>
        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// String literal '<c>Description</c>' representing name of the property <see cref="Description"/>.
        /// </summary>
        public const string DescriptionPropertyName = "Description";

        /// <summary>
        /// Numeric constant <c>2000</c> representing size of the property <see cref="Description"/> in database.
        /// </summary>
        public const int DescriptionPropertySize = 2000;

        /// <summary>
        /// String literal '<c>Guid</c>' representing name of the property <see cref="Guid"/>.
        /// </summary>
        public const string GuidPropertyName = "Guid";

        /// <summary>
        /// String literal '<c>Id</c>' representing name of the property <see cref="Id"/>.
        /// </summary>
        public const string IdPropertyName = "Id";

        /// <summary>
        /// String literal '<c>IdOriginal</c>' representing name of the property <see cref="IdOriginal"/>.
        /// </summary>
        public const string IdOriginalPropertyName = "IdOriginal";

        /// <summary>
        /// Numeric constant <c>255</c> representing size of the property <see cref="IdOriginal"/> in database.
        /// </summary>
        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// String literal '<c>Name</c>' representing name of the property <see cref="Name"/>.
        /// </summary>
        public const string NamePropertyName = "Name";

        /// <summary>
        /// Numeric constant <c>255</c> representing size of the property <see cref="Name"/> in database.
        /// </summary>
        public const int NamePropertySize = 255;

        /// <summary>
        /// String literal '<c>ObjectLastUpdateAuthorName</c>' representing name of the property <see cref="ObjectLastUpdateAuthorName"/>.
        /// </summary>
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        /// <summary>
        /// Numeric constant <c>100</c> representing size of the property <see cref="ObjectLastUpdateAuthorName"/> in database.
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// String literal '<c>ObjectOwnerId</c>' representing name of the property <see cref="ObjectOwnerId"/>.
        /// </summary>
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        /// <summary>
        /// String literal '<c>ObjectOwnerName</c>' representing name of the property <see cref="ObjectOwnerName"/>.
        /// </summary>
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        /// <summary>
        /// Numeric constant <c>100</c> representing size of the property <see cref="ObjectOwnerName"/> in database.
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// String literal '<c>Resources</c>' representing name of the property <see cref="Resources"/>.
        /// </summary>
        public const string ResourcesPropertyName = "Resources";

        /// <summary>
        /// <see cref="DateInsert"/> backing field.
        /// </summary>
        [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// Gets value of the property <see cref="DateInsert"/>.
        /// </summary>
        [PersistentAlias("dateInsert")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty()]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable()]
        public DateTime DateInsert
        {
            get { return dateInsert; }
        }

        /// <summary>
        /// <see cref="DateUpdate"/> backing field.
        /// </summary>
        [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        /// <summary>
        /// Gets value of the property <see cref="DateUpdate"/>.
        /// </summary>
        [PersistentAlias("dateUpdate")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty()]
        [IgnoreSystemObjectValidation()]
        [LockingDisabled()]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable()]
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }

        /// <summary>
        /// <see cref="Description"/> backing field.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Gets or sets value of the property <see cref="Description"/>.
        /// </summary>
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return description; }
            // Passing null, or text made only of whitespace, stores an empty string. Other text is
            // trimmed before it is compared and stored, so values that differ only by surrounding
            // spaces do not register as a change.
            set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// <see cref="Guid"/> backing field.
        /// </summary>
        private Guid guid;

        /// <summary>
        /// Gets or sets value of the property <see cref="Guid"/>.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable()]
        public Guid Guid
        {
            // The unique index covers Guid together with GCRecord. Objects that are
            // deferred-deleted carry a non-null GCRecord, so a Guid can appear again alongside a
            // row that has been soft-deleted.
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }

        /// <summary>
        /// <see cref="Id"/> backing field.
        /// </summary>
        private int id;

        /// <summary>
        /// Gets or sets value of the property <see cref="Id"/>.
        /// </summary>
        [Key(AutoGenerate = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// <see cref="IdOriginal"/> backing field.
        /// </summary>
        private string idOriginal = string.Empty;

        /// <summary>
        /// Gets or sets value of the property <see cref="IdOriginal"/>.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [LocalizableData(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(IdOriginalPropertySize)]
        public string IdOriginal
        {
            get { return idOriginal; }
            // IdOriginal is capped at IdOriginalPropertySize (255) characters. The text form of a
            // Guid is 36 characters, so the default value fits well inside that limit.
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// <see cref="Name"/> backing field.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Gets or sets value of the property <see cref="Name"/>.
        /// </summary>
        [RuleRequiredField("VR_ResourceCategory_Name_RequiredField", DefaultContexts.Save)]
        [NonCloneable()]
        [Size(NamePropertySize)]
        public string Name
        {
            get { return name; }
            // Trimming happens before the required-field rule is checked, so a Name made only of
            // spaces is stored as empty and fails validation on save.
            set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// <see cref="ObjectLastUpdateAuthorName"/> backing field.
        /// </summary>
        private string objectLastUpdateAuthorName = string.Empty;

        /// <summary>
        /// Gets or sets value of the property <see cref="ObjectLastUpdateAuthorName"/>.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation()]
        [LockingDisabled()]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// <see cref="ObjectOwnerId"/> backing field.
        /// </summary>
        private int? objectOwnerId;

        /// <summary>
        /// Gets or sets value of the property <see cref="ObjectOwnerId"/>.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [NonCloneable()]
        public int? ObjectOwnerId
        {
            get { return objectOwnerId; }
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }

        /// <summary>
        /// <see cref="ObjectOwnerName"/> backing field.
        /// </summary>
        private string objectOwnerName = string.Empty;

        /// <summary>
        /// Gets or sets value of the property <see cref="ObjectOwnerName"/>.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Collection <see cref="Resources"/>.
        /// </summary>
        [Association("Resources-ResourceCategory")]
        public XPCollection<Resource> Resources
        {
            // The collection is obtained through GetCollection under the registered property name,
            // so the string passed here has to stay the same as ResourcesPropertyName.
            get { return GetCollection<Resource>(ResourcesPropertyName); }
        }
        #endregion
    }
}
