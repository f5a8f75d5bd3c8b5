/*
 * PersonGroup is a persistent business object for a named group of persons. It holds a
 * description, identity fields, owner and audit fields, and a many-to-many link to Person made
 * through PersonToPersonGroupLink objects. When a new group is built, it takes a Guid, copies that
 * Guid as text into IdOriginal and records the current security user as owner. On each save it
 * refills a blank IdOriginal, records the last update author and stamps the insert and update
 * times from one DateTimeProvider reading. Each property is described twice, by attributes and
 * again in RegisterEntity, so a change to one description must be made in the other as well.
 */
using DevExpress.Persistent.Base;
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
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// With deferred deletion, a deleted row stays in the table and is marked through GCRecord.
    /// This is why the unique indexes below combine their value with GCRecord.
    /// </summary>
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed class PersonGroup : ElrivioBaseObject, IInt32ApplicationObject
    {
        /// <summary>
        /// Name of the DateInsert property.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Backing field mapped straight to the DateInsert column through GeneralDateTimeConverter.
        /// The property has no setter, so only OnSavingInternal writes it.
        /// </summary>
        [PersistentAttribute("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        /// <summary>
        /// Read-only and hidden in every view. The persistent alias lets criteria refer to
        /// DateInsert through the field, and NonCloneable keeps a copy from taking the source
        /// group's insert time.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public DateTime DateInsert
        {
            get { return dateInsert; }
        }
        /// <summary>
        /// Name of the DateUpdate property.
        /// </summary>
        public const string DateUpdatePropertyName = "DateUpdate";
        /// <summary>
        /// Backing field for the DateUpdate column, overwritten by OnSavingInternal on every save,
        /// including the first.
        /// </summary>
        [PersistentAttribute("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        /// <summary>
        /// Like ObjectLastUpdateAuthorName, this property is marked LockingDisabled and
        /// IgnoreSystemObjectValidation, and both values are written on every save.
        /// </summary>
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [NonCloneable]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }
        /// <summary>
        /// Name of the Description property.
        /// </summary>
        public const string DescriptionPropertyName = "Description";
        /// <summary>
        /// String size of the Description property.
        /// </summary>
        public const int DescriptionPropertySize = 2000;
        /// <summary>
        /// Starts as an empty string, so a new group never holds null here before a value is
        /// assigned.
        /// </summary>
        private string description = string.Empty;
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return description; }
            // The value is passed through TrimToEmptyString before SetPropertyValue, so change
            // tracking compares and stores the normalized text. The column is bounded at 2000
            // characters.
            set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); }
        }
        /// <summary>
        /// Name of the Guid property.
        /// </summary>
        public const string GuidPropertyName = "Guid";
        private Guid guid;
        /// <summary>
        /// Hidden in all views and not copied on clone. The unique index pairs Guid with GCRecord,
        /// and the value is filled in AfterConstructionInternal.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }
        /// <summary>
        /// Name of the Id property.
        /// </summary>
        public const string IdPropertyName = "Id";
        private int id;
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [Key(true)]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Name of the IdOriginal property.
        /// </summary>
        public const string IdOriginalPropertyName = "IdOriginal";
        /// <summary>
        /// String size of the IdOriginal property.
        /// </summary>
        public const int IdOriginalPropertySize = 255;
        private string idOriginal = string.Empty;
        /// <summary>
        /// Holds the Guid in text form unless it is assigned elsewhere. It cannot be edited in the
        /// UI, is not localized, is unique together with GCRecord and is at most 255 characters
        /// long.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [LocalizableData(false)]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        public string IdOriginal
        {
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
        }
        /// <summary>
        /// Name of the Name property.
        /// </summary>
        public const string NamePropertyName = "Name";
        /// <summary>
        /// String size of the Name property.
        /// </summary>
        public const int NamePropertySize = 255;
        private string name = string.Empty;
        /// <summary>
        /// Required on the Save context with SkipNullOrEmptyValues false. A group whose name is
        /// still the default empty string therefore fails validation when it is saved.
        /// </summary>
        [NonCloneable]
        [Size(NamePropertySize)]
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_PersonGroup_Name_RequiredField", "Save", ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        public string Name
        {
            get { return name; }
            set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); }
        }
        /// <summary>
        /// Name of the ObjectLastUpdateAuthorName property.
        /// </summary>
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        /// <summary>
        /// String size of the ObjectLastUpdateAuthorName property.
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private string objectLastUpdateAuthorName = string.Empty;
        /// <summary>
        /// Set to the current user's name in OnSavingInternal on every save. It is hidden,
        /// read-only in the UI and limited to 100 characters.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
        }
        /// <summary>
        /// Name of the ObjectOwnerId property.
        /// </summary>
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        /// <summary>
        /// Nullable so that a group created with no current security user can hold null instead of
        /// an id.
        /// </summary>
        private int? objectOwnerId;
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        public int? ObjectOwnerId
        {
            get { return objectOwnerId; }
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }
        /// <summary>
        /// Name of the ObjectOwnerName property.
        /// </summary>
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        /// <summary>
        /// String size of the ObjectOwnerName property.
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;
        private string objectOwnerName = string.Empty;
        /// <summary>
        /// Paired with ObjectOwnerId. Both are set together in AfterConstructionInternal and are
        /// not changed by saving.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
        }
        /// <summary>
        /// Name of the Persons property.
        /// </summary>
        public const string PersonsPropertyName = "Persons";
        /// <summary>
        /// A many-to-many view built through the Person member of each PersonToPersonGroupLink.
        /// Persons has no storage of its own and is read through GetList.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(PersonToPersonGroupLinksPropertyName, "Person")]
        public IList<Person> Persons
        {
            get { return GetList<Person>(PersonsPropertyName); }
        }
        /// <summary>
        /// Name of the PersonToPersonGroupLinks property.
        /// </summary>
        public const string PersonToPersonGroupLinksPropertyName = "PersonToPersonGroupLinks";
        /// <summary>
        /// The association name must match the one declared on the other end in
        /// PersonToPersonGroupLink for XPO to pair the two collections.
        /// </summary>
        [Aggregated]
        [Association("PersonToPersonGroupLinks-PersonGroup")]
        public XPCollection<PersonToPersonGroupLink> PersonToPersonGroupLinks
        {
            get { return GetCollection<PersonToPersonGroupLink>(PersonToPersonGroupLinksPropertyName); }
        }

        public PersonGroup(Session session) : base(session) { }

        /// <summary>
        /// Sets up the identity and the owner of a newly built group after the base initialization
        /// has run.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // Guid comes from ElrivioObjectMetadata.SessionIdentificator, not a fresh Guid.NewGuid();
            // the unique index on Guid with GCRecord means two groups created from the same
            // identificator value would collide on save.
            Guid = ElrivioObjectMetadata.SessionIdentificator;

            // Guid.ToString() gives the 36-character hyphenated form, which fits well within the
            // 255-character limit of IdOriginal.
            IdOriginal = Guid.ToString();

            // This can return null, for example when no user is signed in. The branch below covers
            // that case.
            IElrivioSecurityUser objOwner = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            if (objOwner != null)
            {
                ObjectOwnerId = objOwner.Id;
                ObjectOwnerName = objOwner.Name;
            }
            else
            {
                // Both owner fields are cleared explicitly, so a group created with no user has no
                // owner id and an empty owner name.
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// This and the hooks below only call their base implementation and add no behavior of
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

            // Restores the Guid text if IdOriginal was cleared after construction, so a saved row
            // never stores a blank IdOriginal.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // When no user is found, the null-conditional operator passes null to the setter, and
            // TrimToEmptyString receives that null.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
            // The time is read once, so on a first save DateInsert and DateUpdate get exactly the
            // same value.
            DateTime now = DateTimeProvider.Now;
            // IsNewObject is true until the object has been saved once, so DateInsert is written
            // on the first save only.
            if (IsNewObject)
            {
                // SetPropertyValue writes to the private field because DateInsert has no setter. A
                // change notification is still raised under the public property name.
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

        /// <summary>
        /// Fluent registration that mirrors the attributes. It gives the group its own table,
        /// deferred deletion, optimistic locking, auditing, notification and a fixed TypeId that
        /// identifies this type.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<PersonGroup> entity = modelBuilder.Entity<PersonGroup>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("593f2526-092a-4b1a-98c9-0b44906cd9d9"));
            // Factory the model uses to build instances on a given session. It goes through the
            // same constructor as XPO does.
            entity.Constructor(x => new PersonGroup(x.Session));
            // The timestamps are registered with getters only and are left out of auditing and
            // notification, matching their read-only properties.
            entity.Property<DateTime>(DateInsertPropertyName)
                    .MemberType(ElrivioMemberType.DynamicCalculatedPersistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<DateTime>(DateUpdatePropertyName)
                    .MemberType(ElrivioMemberType.DynamicCalculatedPersistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Description and Name are both audited and notifiable, so edits to them are tracked
            // and announced. The identity and owner fields are not notifiable.
            entity.Property<string>(DescriptionPropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<Guid>(GuidPropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // The key is registered with a setter for the model, but changes to it are not
            // audited.
            entity.Property<int>(IdPropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(IdOriginalPropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            entity.Property<string>(NamePropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<int?>(ObjectOwnerIdPropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(ObjectOwnerNamePropertyName)
                    .MemberType(ElrivioMemberType.StoredPersistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Registered without a setter because the list comes from the link collection through
            // ManyToManyAlias.
            entity.Property<IList<Person>>(PersonsPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(PersonToPersonGroupLinksPropertyName, "Person")
                .Getter(x => x.Persons);
            // Composition association, which matches the Aggregated link collection: each link
            // belongs to this group.
            entity.Property<XPCollection<PersonToPersonGroupLink>>(PersonToPersonGroupLinksPropertyName)
                .Association("PersonToPersonGroupLinks-PersonGroup", AssociationType.Composition)
                .Aggregated(true)
                .Getter(x => x.PersonToPersonGroupLinks);
        }
    }
}
