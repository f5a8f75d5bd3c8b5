/*
 * Persistent lookup entity that classifies Documents, identified by a required unique Code and a
 * required Name. At construction it gets a Guid, an IdOriginal derived from that Guid, and the
 * current user as owner. Each save refreshes the last-update author and timestamps and registers
 * tag handling. Tags are kept as one string column and edited through a lazily built TagCollection
 * that writes back through the Tags setter. RegisterEntity describes the same properties to the
 * ModelBuilder, including a smallint key that matches IInt16ApplicationObject.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    using System;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.Security;
    using VELTETOR.Enterprise.BusinessModelling.Tags;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Enterprise.Xpo.ValueConverters;
    using VELTETOR.Utils;

    /// <summary>
    /// With deferred deletion, deleting only marks the row through GCRecord. The unique indexes
    /// below pair each column with GCRecord, so a deleted row's Code, Guid or IdOriginal does not
    /// block a live row that reuses it.
    /// </summary>
    [DeferredDeletion(true)]
    public sealed class DocumentType : ElrivioBaseObject, IInt16ApplicationObject, ITaggingSupported
    {
        #region constants

        #region Code

        public const string CodePropertyName = nameof(Code);
        public const int CodePropertySize = 255;

        #endregion

        #region Description

        public const string DescriptionPropertyName = nameof(Description);
        public const int DescriptionPropertySize = 2000;

        #endregion

        #region Guid

        public const string GuidPropertyName = nameof(Guid);

        #endregion

        #region Id

        public const string IdPropertyName = nameof(Id);

        #endregion

        #region IdOriginal

        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;

        #endregion

        #region IsSystemObject

        public const string IsSystemObjectPropertyName = nameof(IsSystemObject);

        #endregion

        #region Name

        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;

        #endregion

        #region ObjectLastUpdateAuthorName

        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        #endregion

        #region ObjectOwnerId

        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);

        #endregion

        #region ObjectOwnerName

        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;

        #endregion

        #endregion

        #region fields

        /// <summary>
        /// String fields start as empty strings, and the trimming setters also turn null into
        /// empty, so these properties are not expected to be null.
        /// </summary>
        private string code = string.Empty;

        #region DateInsert

        public const string DateInsertPropertyName = nameof(DateInsert);

        /// <summary>
        /// Stored under the column name DateInsert and converted by GeneralDateTimeConverter. Only
        /// OnSavingInternal writes it, on the first save of a new object, and the public property
        /// only reads it.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        #endregion

        #region DateUpdate

        public const string DateUpdatePropertyName = nameof(DateUpdate);

        /// <summary>
        /// Written on every save with the same timestamp as DateInsert on the first save, so a
        /// newly saved DocumentType has DateInsert equal to DateUpdate.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        #endregion

        private string description = string.Empty;

        private Guid guid;

        private int id;

        private string idOriginal = string.Empty;

        private bool isSystemObject;

        private string name = string.Empty;

        private string objectLastUpdateAuthorName = string.Empty;

        private int? objectOwnerId;

        private string objectOwnerName = string.Empty;

        private string tags = string.Empty;

        #endregion

        #region members

        #region Code

        /// <summary>
        /// Code must be present and unique among undeleted DocumentTypes. A value such as "  INV "
        /// is trimmed to "INV" before the unique check sees it.
        /// </summary>
        [RuleRequiredField(
            "VR_DocumentType_Code_RequiredField",
            "Save",
            ResultType = ValidationResultType.Error,
            InvertResult = false,
            SkipNullOrEmptyValues = false,
            Name = "RequiredField",
            CustomMessageTemplate = "")]
        [RuleUniqueValue(
            "VR_DocumentType_Code_Unique",
            "Save",
            ResultType = ValidationResultType.Error,
            InvertResult = false,
            SkipNullOrEmptyValues = false,
            Name = "Unique",
            CustomMessageTemplate = "")]
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        [LocalizableData(false)]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region DateInsert

        /// <summary>
        /// Read-only, with no setter; the value reaches the database through the aliased private
        /// field.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G")]
        [ModelDefault(ModelDefaultProperty.EditMask, "G")]
        [NonCloneable]
        [PersistentAlias(nameof(dateInsert))]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public DateTime DateInsert
        {
            get
            {
                return dateInsert;
            }
        }

        #endregion

        #region DateUpdate

        /// <summary>
        /// Excluded from locking checks and from system-object validation, so the automatic update
        /// on each save neither causes lock conflicts nor trips system-object rules.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G")]
        [ModelDefault(ModelDefaultProperty.EditMask, "G")]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias(nameof(dateUpdate))]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }

        #endregion

        #region Description

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region Guid

        /// <summary>
        /// Assigned at construction from ElrivioObjectMetadata.SessionIdentificator and also used
        /// as the fallback source for IdOriginal.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }

        #endregion

        #region Id

        /// <summary>
        /// Key(true) has the key generated on insert. The setter writes the field directly, without
        /// SetPropertyValue, so assigning Id raises no change notification. RegisterEntity maps the
        /// column as smallint, which limits keys to -32768..32767.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [Key(true)]
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##")]
        [ModelDefault(ModelDefaultProperty.EditMask, "")]
        public int Id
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

        #endregion

        #region IdOriginal

        /// <summary>
        /// Not editable in the UI. It starts as the Guid text and is refilled from Guid on save
        /// whenever it is blank or whitespace.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region IsSystemObject

        /// <summary>
        /// ImmediatePostData sends changes to the object as soon as the editor value changes, so
        /// dependent UI state updates without waiting for the editor to lose focus.
        /// </summary>
        [ImmediatePostData]
        [NonCloneable]
        public bool IsSystemObject
        {
            get
            {
                return isSystemObject;
            }
            set
            {
                SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
            }
        }

        #endregion

        #region Name

        /// <summary>
        /// Name is required on save. The value is trimmed, so a name of only spaces becomes empty
        /// and fails the rule.
        /// </summary>
        [RuleRequiredField(
            "VR_DocumentType_Name_RequiredField",
            "Save",
            ResultType = ValidationResultType.Error,
            InvertResult = false,
            SkipNullOrEmptyValues = false,
            Name = "RequiredField",
            CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region ObjectLastUpdateAuthorName

        /// <summary>
        /// Overwritten on every save with the current user's name, so edits made here are lost; it
        /// is empty when no auditable user is available.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(
                    ObjectLastUpdateAuthorNamePropertyName,
                    ref objectLastUpdateAuthorName,
                    StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region ObjectOwnerId

        /// <summary>
        /// Set only at construction from the auditable current user; null when there was none.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##")]
        [ModelDefault(ModelDefaultProperty.EditMask, "")]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public int? ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

        #endregion

        #region ObjectOwnerName

        /// <summary>
        /// Pairs with ObjectOwnerId and is empty when the object was created without an auditable
        /// user.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
            }
        }

        #endregion

        #region Tags

        #region Documents (collection 0..n)

        public const string DocumentsPropertyName = nameof(Documents);

        /// <summary>
        /// Inverse side of the Document-to-DocumentType link; the association name must match the
        /// Document side and RegisterEntity.
        /// </summary>
        [Association("Documents-DocumentType")]
        public XPCollection<Document> Documents
        {
            get
            {
                return GetCollection<Document>(DocumentsPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Created on first access from the current Tags string. Its callback writes changes back
        /// through the Tags setter, so edits made via the collection are persisted and tracked as
        /// changes of Tags.
        /// </summary>
        [PersistentAlias(nameof(Tags))]
        [ModelDefault("IsVisibleInDashboards", "False")]
        [PersistentAliasEvaluationVary]
        public TagCollection TagCollection
        {
            get
            {
                return tagCollection ??
                    (tagCollection = new TagCollection(Tags, value => Tags = value));
            }
        }

        [VisibleInDashboards(false)]
        [VisibleInReports(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [Size(2000)]
        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                SetPropertyValue(nameof(Tags), ref tags, value);
            }
        }

        /// <summary>
        /// Null until TagCollection is first read; the same instance is then reused.
        /// </summary>
        private TagCollection? tagCollection;

        /// <summary>
        /// Explicit implementation, so code working through ITaggingSupported gets the same cached
        /// TagCollection.
        /// </summary>
        TagCollection ITaggingSupported.Tags
        {
            get
            {
                return TagCollection;
            }
        }

        #endregion

        #endregion

        #region ctor

        public DocumentType(Session session) : base(session)
        {
        }

        #endregion

        #region methods

        #region general

        #region lifecycle

        /// <summary>
        /// Runs only for newly created objects, not for loaded ones. The base call comes first so
        /// these defaults are applied on top of whatever the base sets.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            // Derives IdOriginal from the Guid just assigned; the order of these two lines
            // matters.
            IdOriginal = Guid.ToString();

            // With no auditable user, for example during a background or system operation, the
            // object is left without an owner.
            var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            if (currentUser is null)
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
            else
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }

            IsSystemObject = false;
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        #endregion

        #region property changes

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion

        #region persistence

        /// <summary>
        /// The base call runs first, then these steps. IdOriginal is restored if it was cleared,
        /// the author name is refreshed, and then the timestamps are set.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // Yields null when there is no auditable user; the setter then stores an empty string.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One captured value is used for both timestamps so that DateInsert and DateUpdate
            // match exactly on the first save.
            var now = DateTimeProvider.Now;

            // IsNewObject is true only before the first commit, so DateInsert is written once and
            // kept on later saves.
            if (IsNewObject)
            {
                // Goes through SetPropertyValue on the private field because DateInsert has no
                // setter.
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            // Runs after the other updates of this save.
            this.RegisterTagHandling();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();

            // Runs after the base has handled the save.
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

        #endregion

        #region calculated property

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region validation

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #endregion

        #region model registration

        /// <summary>
        /// Builds in code the same metadata the attributes declare. It differs from the link entity
        /// in using its own table, deferred deletion and optimistic locking.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<DocumentType>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("eb1762f3-251a-4b01-a68d-a78a183a1ecb"));

            entity.Constructor(x => new DocumentType(x.Session));
            entity.ModelSource(XpoModelSource.Code);

            entity.Property<string>(CodePropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Registered as a read-only property with only a getter, and left out of auditing and
            // notifications because it changes on save.
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.ReadOnlyProperty)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.ReadOnlyProperty)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // The smallint column type here matches the Int16 range that IInt16ApplicationObject
            // implies for Id.
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .DbType("smallint");

            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entity.Property<bool>(IsSystemObjectPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.IsSystemObject)
                .Setter((obj, value) => obj.IsSystemObject = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Not audited or notified, since it is rewritten on every save.
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Only a getter is registered, because XPO manages the contents of the collection
            // through the association.
            entity.Property<XPCollection<Document>>(DocumentsPropertyName)
                .Association("Documents-DocumentType", AssociationType.Collection)
                .Getter(x => x.Documents);
        }

        #endregion

        #endregion
    }
}
