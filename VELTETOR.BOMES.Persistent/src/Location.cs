#region
using System;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.ValueConverters;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
#endregion


namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Represents the 'VELTETOR.BOMES.Persistent.Location' entity, which is the part of the 'VELTETOR.BOMES.Persistent' module.
    /// </summary>
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class Location : ElrivioBaseObject, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedEditableObject, IDateInsertUpdate, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, INamingSupported, IInt32IdentifiedObject
    {
        #region Named Constants

        /// <summary>
        /// Identifies the '<see cref="DateInsert"/>' property.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Identifies the '<see cref="DateUpdate"/>' property.
        /// </summary>
        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// Identifies the '<see cref="Description"/>' property.
        /// </summary>
        public const string DescriptionPropertyName = "Description";

        /// <summary>
        /// Specifies the <see cref="Description"/> size.
        /// </summary>
        public const int DescriptionPropertySize = 2000;

        /// <summary>
        /// Identifies the '<see cref="Guid"/>' property.
        /// </summary>
        public const string GuidPropertyName = "Guid";

        /// <summary>
        /// Identifies the '<see cref="Id"/>' property.
        /// </summary>
        public const string IdPropertyName = "Id";

        /// <summary>
        /// Identifies the '<see cref="IdOriginal"/>' property.
        /// </summary>
        public const string IdOriginalPropertyName = "IdOriginal";

        /// <summary>
        /// Specifies the <see cref="IdOriginal"/> size.
        /// </summary>
        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// Identifies the '<see cref="Name"/>' property.
        /// </summary>
        public const string NamePropertyName = "Name";

        /// <summary>
        /// Specifies the <see cref="Name"/> size.
        /// </summary>
        public const int NamePropertySize = 255;

        /// <summary>
        /// Identifies the '<see cref="ObjectLastUpdateAuthorName"/>' property.
        /// </summary>
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        /// <summary>
        /// Specifies the <see cref="ObjectLastUpdateAuthorName"/> size.
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Identifies the '<see cref="ObjectOwnerId"/>' property.
        /// </summary>
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        /// <summary>
        /// Identifies the '<see cref="ObjectOwnerName"/>' property.
        /// </summary>
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        /// <summary>
        /// Specifies the <see cref="ObjectOwnerName"/> size.
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// Identifies the '<see cref="ChildLocations"/>' property.
        /// </summary>
        public const string ChildLocationsPropertyName = "ChildLocations";

        /// <summary>
        /// Identifies the '<see cref="ParentLocation"/>' property.
        /// </summary>
        public const string ParentLocationPropertyName = "ParentLocation";

        /// <summary>
        /// Identifies the '<see cref="Resources"/>' property.
        /// </summary>
        public const string ResourcesPropertyName = "Resources";

        #endregion
        #region Fields

        /// <summary>
        /// The field carries the persistent mapping and the converter. The DateInsert property is a
        /// read-only alias over it. OnSavingInternal only assigns it when the object is new.
        /// </summary>
        [PersistentAttribute("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateInsert;

        /// <summary>
        /// The field carries the persistent mapping and the converter. The DateUpdate property is a
        /// read-only alias over it. OnSavingInternal refreshes it on each save.
        /// </summary>
        [PersistentAttribute("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateUpdate;

        private string description = string.Empty;
        private System.Guid guid;

        private int id;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private System.Nullable<System.Int32> objectOwnerId;
        private string objectOwnerName = string.Empty;
        private Location parentLocation;
        #endregion
        #region Properties

        /// <summary>
        /// Gets the date and time when the object was first saved.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public System.DateTime DateInsert
        {
            get { return this.dateInsert; }
        }

        /// <summary>
        /// Gets the date and time when the object was last saved.
        /// </summary>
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
        public System.DateTime DateUpdate
        {
            get { return this.dateUpdate; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return this.description; }
            // The value is trimmed before it is stored. Leading and trailing spaces are therefore
            // never persisted.
            set { this.SetPropertyValue(Location.DescriptionPropertyName, ref this.description, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public System.Guid Guid
        {
            get { return this.guid; }
            // Guid has a unique index together with GCRecord. Assigning a Guid already used by
            // another row with the same GCRecord state breaks that index.
            set { this.SetPropertyValue(Location.GuidPropertyName, ref this.guid, value); }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get { return this.id; }
            // The key is assigned directly, not through SetPropertyValue. As a result no change
            // notification is raised for Id.
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the original identifier.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get { return this.idOriginal; }
            // The value is trimmed before it is stored. Whitespace-only input becomes empty and is
            // refilled from the Guid on save.
            set { this.SetPropertyValue(Location.IdOriginalPropertyName, ref this.idOriginal, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [RuleRequiredField("VR_Location_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get { return this.name; }
            // The value is trimmed before it is stored. A whitespace-only name then becomes empty
            // and is caught by the required-field rule on save.
            set { this.SetPropertyValue(Location.NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the name of the user who last saved the object.
        /// </summary>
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
            get { return this.objectLastUpdateAuthorName; }
            set { this.SetPropertyValue(Location.ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the key of the owning user.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public System.Nullable<System.Int32> ObjectOwnerId
        {
            get { return this.objectOwnerId; }
            set { this.SetPropertyValue(Location.ObjectOwnerIdPropertyName, ref this.objectOwnerId, value); }
        }

        /// <summary>
        /// Gets or sets the name of the owning user.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get { return this.objectOwnerName; }
            set { this.SetPropertyValue(Location.ObjectOwnerNamePropertyName, ref this.objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets the child locations.
        /// </summary>
        [Association("ChildLocations-ParentLocation")]
        public DevExpress.Xpo.XPCollection<Location> ChildLocations
        {
            // The collection name must equal the ChildLocations association. The association name
            // here and in RegisterEntity is "ChildLocations-ParentLocation".
            get { return this.GetCollection<Location>(Location.ChildLocationsPropertyName); }
        }

        /// <summary>
        /// Gets or sets the parent location.
        /// </summary>
        [ImmediatePostData]
        [Association("ChildLocations-ParentLocation")]
        public Location ParentLocation
        {
            get { return this.parentLocation; }
            // Setting the parent goes through SetPropertyValue. The association then keeps the
            // parent's ChildLocations in step with this reference.
            set { this.SetPropertyValue<Location>(Location.ParentLocationPropertyName, ref this.parentLocation, value); }
        }

        /// <summary>
        /// Gets or sets the key of the parent location.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("ParentLocation.Id")]
        [RefId]
        public System.Nullable<System.Int32> ParentLocationRefId
        {
            // With no parent this yields null, matching the nullable alias "ParentLocation.Id".
            get { return this.ParentLocation?.Id; }
            set
            {
                // The store fills this object while it loads, and this key is only an alias of
                // ParentLocation.Id. Returning here means loading never triggers a session lookup
                // and never replaces a reference that is already set.
                if (this.IsLoading == true)
                {
                    return;
                }

                // A null key clears the parent. It is not treated as an error.
                if (value.HasValue == false)
                {
                    this.ParentLocation = null;
                    return;
                }

                // An unknown key throws instead of leaving the parent null. A bad key therefore
                // never clears the parent without notice. The message shows the key that was asked
                // for.
                this.ParentLocation = this.ElrivioSession.GetObjectByKey<Location>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'Location' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Gets the resources at this location.
        /// </summary>
        [Association("Resources-Location")]
        public DevExpress.Xpo.XPCollection<Resource> Resources
        {
            // The name passed here must equal the property name of the "Resources-Location"
            // association.
            get { return this.GetCollection<Resource>(Location.ResourcesPropertyName); }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Location"/> class.
        /// Use this constructor to initialize a non-persistent object.
        /// </summary>
        /// <param name="session">The <see cref="Session"/> object used to initialize a non-persistent object.</param>
        public Location(Session session) : base(session)
        {
            //Auditable, Notifiable, ElrivioObject
        }

        #endregion
        #region Methods


        /// <summary>
        /// Performs additional custom initialization after the <see cref="Session.AfterConstruction"/> method is called, before an object is passed to the <see cref="Session.ObjectCreated"/> event handler.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // New records take the Guid from the object metadata's SessionIdentificator.
            // IdOriginal must be set after this line, because the next line reads the Guid.
            this.Guid = base.ElrivioObjectMetadata.SessionIdentificator;
            // IdOriginal has a unique index together with GCRecord. Using the Guid text as the
            // default gives each new record a distinct value among rows with the same GCRecord
            // state.
            this.IdOriginal = this.Guid.ToString();

            // The owner fields are cleared first, so with no current user the owner stays null and
            // the name stays empty. A value present before this point is never kept.
            this.ObjectOwnerId = null;
            this.ObjectOwnerName = String.Empty;
            IElrivioSecurityUser? objectOwner = this.ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (objectOwner != null)
            {
                this.ObjectOwnerId = objectOwner.Id;
                this.ObjectOwnerName = objectOwner.Name;
            }
        }

        /// <summary>
        /// Triggers the code that runs when an object is being loaded from a database or populated from a dataset by issuing a query against the database. It is also invoked by the <see cref="Session.Reload(object)"/> method.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Invokes the <see cref="Session.ObjectLoaded"/> event. It is also invoked by the <see cref="Session.Reload(object)"/> method.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Performs additional custom actions after a property value has changed.
        /// </summary>
        /// <param name="memberInfo">Zugehöriges Member.</param>
        /// <param name="propertyName">Name des Members.</param>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Performs additional custom actions before an object is saved to the database.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            #region Changing
            #region IdOriginal

            // The setter trims input, so a whitespace-only value arrives here as empty. It is
            // refilled from the Guid so the unique IdOriginal index never receives a blank value.
            if (String.IsNullOrWhiteSpace(this.IdOriginal) == true)
            {
                this.IdOriginal = this.Guid.ToString();
            }
            #endregion
            #region IUpdateAuthorSupported

            // This is read on every save, not only the first. The author name therefore always
            // reflects whoever saved most recently.
            IElrivioSecurityUser? lastUpdateAuthor = this.ElrivioSession.GetAuditableCurrentUserFromSecurity();
            // With no current user, null is passed to the setter. The setter passes it through
            // StringUtils.TrimToEmptyString.
            this.ObjectLastUpdateAuthorName = lastUpdateAuthor?.Name;
            #endregion
            #region IDateInsertUpdate

            // A single timestamp is taken once. For a new record, DateInsert and DateUpdate then
            // hold the same value.
            DateTime saveDateTime = DateTimeProvider.Now;

            if (this.IsNewObject == true)
            {
                // DateInsert has no setter, so the field is written through SetPropertyValue. This
                // keeps change tracking in place. It runs only while the object is new, so later
                // saves leave the insert time unchanged.
                this.SetPropertyValue(Location.DateInsertPropertyName, ref this.dateInsert, saveDateTime);
            }

            // DateUpdate is written on every save, including the first one.
            this.SetPropertyValue(Location.DateUpdatePropertyName, ref this.dateUpdate, saveDateTime);
            #endregion
            #endregion
        }

        /// <summary>
        /// Performs additional custom actions after an object is saved to the database.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <summary>
        /// Performs additional custom actions before an object is deleted from the database.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Performs additional custom actions after an object is deleted from the database.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <summary>
        /// Triggers default initialization for persistent properties of calculated persistent types.
        /// </summary>
        /// <param name="property">A <see cref="CalculatedProperty"/> object.</param>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <summary>
        /// Performs automatic ORM model validation by calling the <see cref="Session.CheckModel"/> method when the <see cref="Session.ApplyOrmReflectionInformation"/> method is called.
        /// Subscribe to the <see cref="Session.AfterApplyOrmReflectionInformation"/> event to disable automatic model validation.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }



        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // This registration repeats the rules the attributes declare on the properties. Sizes,
            // key, non-cloneable flags and association names here must stay in step with those
            // attributes and the size constants.
            EntityBuilder<Location> entityBuilder = modelBuilder.Entity<Location>().MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("54aa57bc-8f41-4efa-a485-9a3cbd03ead9"));

            // Every instance built through the model goes through the session constructor. This
            // reaches AfterConstructionInternal for new objects.
            entityBuilder.Constructor(x => new Location(x.Session));

            // Both timestamp properties get only a getter, because they are set solely in
            // OnSavingInternal. They are kept out of auditing and notifications, since they change
            // on every save.
            entityBuilder.Property<DateTime>(Location.DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<DateTime>(Location.DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<string>(Location.DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityBuilder.Property<System.Guid>(Location.GuidPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Id is the key and is excluded from auditing and notifications.
            entityBuilder.Property<int>(Location.IdPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<string>(Location.IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(255)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entityBuilder.Property<string>(Location.NamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(255)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityBuilder.Property<string>(Location.ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(100)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<System.Nullable<System.Int32>>(Location.ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<string>(Location.ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(100)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name is built from the two property-name constants, giving
            // "ChildLocations-ParentLocation". It must equal the attribute on ChildLocations and
            // ParentLocation. Child locations are registered as aggregated.
            entityBuilder.Property<DevExpress.Xpo.XPCollection<Location>>(Location.ChildLocationsPropertyName)
                .Association(Location.ChildLocationsPropertyName + "-" + Location.ParentLocationPropertyName, AssociationType.Aggregated)
                .Getter(x => x.ChildLocations);

            // The parent side of the same association is registered as a reference. Parent changes
            // are audited and raise notifications.
            entityBuilder.Property<Location>(Location.ParentLocationPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Association(Location.ChildLocationsPropertyName + "-" + Location.ParentLocationPropertyName, AssociationType.Reference)
                .Getter(x => x.ParentLocation)
                .Setter((obj, value) => obj.ParentLocation = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Resources are registered as aggregated under "Resources-Location". That name must
            // equal the attribute on the Resources property.
            entityBuilder.Property<DevExpress.Xpo.XPCollection<Resource>>(Location.ResourcesPropertyName)
                .Association("Resources-Location", AssociationType.Aggregated)
                .Getter(x => x.Resources);
        }

        #endregion
    }
}
