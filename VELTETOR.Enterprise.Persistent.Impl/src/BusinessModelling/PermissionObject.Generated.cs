/*
 * Provides the abstract persistent base for permission records, adding identity, ownership and
 * timestamp bookkeeping to ElrivioBaseObject. On construction it takes a Guid from the session
 * metadata and copies it into IdOriginal. It also records the current auditable user as owner when
 * security reports one, and queues a calculation of ReferencedRoleGuid. On every save it refills a
 * blank IdOriginal and stores the last update author's name. It then stamps DateInsert once, for a
 * new object, and DateUpdate on each save, both from DateTimeProvider.Now. ReferencedRoleGuid is a
 * stored calculated value whose update action calls the abstract CalculateReferenceRoleGuid, and
 * the Get* virtuals return null unless a subclass overrides them.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// With deferred deletion on, deleted rows are kept and marked through the GCRecord column
    /// rather than removed.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", @"True")]
    [DeferredDeletion(true)]
    public abstract class PermissionObject : ElrivioBaseObject, IInt32RootObject
    {
#region EntityBuilder DataModel

        public const string GuidPropertyName = "Guid";

        private Guid guid;

        /// <summary>
        /// The unique index covers this column together with GCRecord, the deferred-deletion
        /// marker, so uniqueness is judged on the pair rather than on the Guid alone.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid Guid
        {
            get
            {
                return this.guid;
            }
            set
            {
                // Writes go through SetPropertyValue, so the change is tracked and notified,
                // unlike the direct assignment used for Id.
                SetPropertyValue(GuidPropertyName, ref this.guid, value);
            }
        }

        public const string IdPropertyName = "Id";

        private int id;

        /// <summary>
        /// The database generates the key. As in other entities, the setter bypasses
        /// SetPropertyValue.
        /// </summary>
        [Key(autoGenerate: true)]
        [ModelDefault("DisplayFormat", @"#,0.##")]
        [ModelDefault("EditMask", @"")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        private int? objectOwnerId;

        /// <summary>
        /// This is read-only in the UI. AfterConstructionInternal fills it with the creating user's
        /// Id, or null when no auditable user is available.
        /// </summary>
        [ModelDefault("AllowEdit", @"False")]
        [ModelDefault("DisplayFormat", @"#,0.##")]
        [ModelDefault("EditMask", @"")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public int? ObjectOwnerId
        {
            get
            {
                return this.objectOwnerId;
            }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
            }
        }

        public const string IdOriginalPropertyName = "IdOriginal";

        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// The field starts as an empty string. The setter passes every value through
        /// TrimToEmptyString, and the column length is limited to 255.
        /// </summary>
        private string idOriginal = string.Empty;

        [Indexed("GCRecord", Unique = true)]
        [ModelDefault("AllowEdit", @"False")]
        [NonCloneable]
        [LocalizableData(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(IdOriginalPropertySize)]
        public string IdOriginal
        {
            get
            {
                return this.idOriginal;
            }
            set
            {
                // The same TrimToEmptyString step is used by the two name properties below.
                SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, value.TrimToEmptyString());
            }
        }

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// This holds the creator's name, limited to 100 characters. It is set once at
        /// construction, and to an empty string when there is no current user.
        /// </summary>
        private string objectOwnerName = string.Empty;

        [ModelDefault("AllowEdit", @"False")]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get
            {
                return this.objectOwnerName;
            }
            set
            {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref this.objectOwnerName, value.TrimToEmptyString());
            }
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// This is overwritten on every save with the name of the current auditable user.
        /// </summary>
        private string objectLastUpdateAuthorName = string.Empty;

        [ModelDefault("AllowEdit", @"False")]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return this.objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// The value is persisted from this private field under the column DateInsert and converted
        /// by GeneralDateTimeConverter. The public property has no setter, so only OnSavingInternal
        /// writes it, through SetPropertyValue on the field.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        [ModelDefault("DisplayFormat", @"G")]
        [ModelDefault("EditMask", @"G")]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public DateTime DateInsert
        {
            get
            {
                return this.dateInsert;
            }
        }

        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// Same storage pattern as dateInsert, but this field is refreshed on every save rather
        /// than only the first.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ModelDefault("DisplayFormat", @"G")]
        [ModelDefault("EditMask", @"G")]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public DateTime DateUpdate
        {
            get
            {
                return this.dateUpdate;
            }
        }

        public const string ReferencedRoleGuidPropertyName = "ReferencedRoleGuid";

        /// <summary>
        /// Holds the stored result of the ReferencedRoleGuid calculation, so it can be read and
        /// queried without recomputing.
        /// </summary>
        [Persistent("ReferencedRoleGuid")]
        private Guid? referencedRoleGuid;

        [PersistentAlias("referencedRoleGuid")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid? ReferencedRoleGuid
        {
            // Reads through GetCalculatedPropertyValue, passing the backing field by reference.
            get { return this.GetCalculatedPropertyValue(ReferencedRoleGuidPropertyName, ref this.referencedRoleGuid); }
        }

        /// <summary>
        /// Each subclass supplies the role Guid. InitializePropertyCalculation installs this method
        /// as the update action for ReferencedRoleGuid.
        /// </summary>
        protected abstract Guid? CalculateReferenceRoleGuid();

        /// <summary>
        /// This is the public entry point for asking that the role Guid be recomputed. The work is
        /// done in the virtual Core method, so a subclass can extend what a request triggers.
        /// </summary>
        public void RequestReferenceRoleIdRecalculation()
        {
            RequestReferenceRoleIdRecalculationCore();
        }

        protected virtual void RequestReferenceRoleIdRecalculationCore()
        {
            // Registers an update request for ReferencedRoleGuid, the same request that
            // AfterConstructionInternal makes.
            this.RegisterPropertyUpdateRequest(ReferencedRoleGuidPropertyName);
        }

        /// <summary>
        /// This and the following virtual accessors return null in the base class, meaning no
        /// value. A subclass overrides only the ones that apply to its kind of permission.
        /// </summary>
        public virtual string GetItemPath()
        {
            return null;
        }

        public virtual BusinessModelType GetTargetType()
        {
            return null;
        }

        public virtual int? GetTypePermissionId()
        {
            return null;
        }

        public virtual string GetCriteria()
        {
            return null;
        }

        public virtual string GetMembers()
        {
            return null;
        }

        public virtual ElrivioPermissionState? GetWriteState()
        {
            return null;
        }

        public virtual ElrivioPermissionState? GetReadState()
        {
            return null;
        }

        public virtual ElrivioPermissionState? GetCreateState()
        {
            return null;
        }

        public virtual ElrivioPermissionState? GetNavigateState()
        {
            return null;
        }

        public virtual ElrivioPermissionState? GetDeleteState()
        {
            return null;
        }
#endregion EntityBuilder DataModel

        public PermissionObject(Session session) : base(session)
        {
        }

        /// <summary>
        /// The order matters: the Guid must be set before IdOriginal copies it.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;

            // Guid.ToString() gives the 36-character hyphenated form, which fits within the
            // 255-character limit on IdOriginal.
            IdOriginal = Guid.ToString();

            var auditableCurrentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            // When security reports no auditable user, the owner fields are cleared explicitly
            // rather than left at their defaults.
            if (auditableCurrentUser is not null)
            {
                ObjectOwnerId = auditableCurrentUser.Id;
                ObjectOwnerName = auditableCurrentUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // Queues the first calculation so that a new object gets a ReferencedRoleGuid.
            this.RegisterPropertyUpdateRequest(ReferencedRoleGuidPropertyName);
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
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // A whitespace-only value also counts as blank here, so IdOriginal is rebuilt from the
            // Guid whenever it holds no real text.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The name is null when no user is available. It still passes through the setter's
            // TrimToEmptyString.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is taken per save, so a new object's DateInsert and DateUpdate hold
            // the identical value.
            var lNow = DateTimeProvider.Now;

            // Only the first save of an object writes DateInsert. Later saves leave it unchanged.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, lNow);
            }

            // The field is passed by reference because DateUpdate exposes no setter, and this
            // still records the change.
            SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, lNow);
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

        #region Persistent Property Calculations

        /// <summary>
        /// The base initialisation runs first, then this class wires its own calculated property.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
            InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            // Only ReferencedRoleGuid gets an update action here. Any other property name passes
            // through untouched.
            if (property.PropertyName == ReferencedRoleGuidPropertyName)
            {
                property.UpdateAction = () => CalculateReferenceRoleGuid();
            }
        }
        #endregion Persistent Property Calculations

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #region ModelBuilder Support

        /// <summary>
        /// Registers the entity with its own table, deferred deletion, optimistic locking, and both
        /// auditing and notification. The TypeId is fixed for this type.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<PermissionObject>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("b901b03c-2a0c-43b6-972b-71d477989be8"))
                ;
            // Because the entity is marked abstract, no constructor factory is registered for it,
            // unlike on concrete entities.
            entity.IsAbstract(true);

            entity
                .ModelSource(XpoModelSource.Store);
            #region Properties

            // DateInsert and DateUpdate are registered as Calculated with getters only, because
            // their values are set inside OnSavingInternal rather than through setters.
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The Guid is audited but not notified, and is excluded from cloning so that a copy
            // does not share the original's identity.
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(autoGenerate: true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // IdOriginal is registered with the same 255-character size as the attribute on the
            // property, and is audited.
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // ReferencedRoleGuid is the only member registered as PersistentCalculated, and it is
            // both audited and notified.
            entity.Property<Guid?>(ReferencedRoleGuidPropertyName)
                .MemberType(ElrivioMemberType.PersistentCalculated)
                .Getter(x => x.ReferencedRoleGuid)
                .IsAuditable(true)
                .IsNotifiable(true);
            #endregion Properties
        }

        #endregion ModelBuilder Support
    }

}
