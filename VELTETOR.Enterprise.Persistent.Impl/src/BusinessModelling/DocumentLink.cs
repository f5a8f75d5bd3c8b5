/*
 * An abstract persistent link that ties a Document to an owning object, which each subclass
 * supplies through GetOwner. On construction it stamps a Guid, an IdOriginal derived from that
 * Guid, and the current auditable user as owner. On save it fills in a missing IdOriginal, the
 * last update author, the insert and update timestamps, and a fallback Annotation taken from the
 * owner. Whenever Document changes, the owner is asked to re-register its has-documents
 * calculation. DocumentRefId lets callers set the link by Document key. RegisterEntity describes
 * the same properties to the runtime model builder.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Document base class implementation.
    /// </summary>
    [AppearanceRule("DocumentLink_SharedTab_Visibility", AppearanceItemType.LayoutItem,
        Visibility = ViewItemVisibility.Show,
        Criteria = "Document.VisibilityMode != 2",
        TargetItems = "SharedVisibility")]
    [RemoveXafView(RemoveViewType.All)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public abstract class DocumentLink : ElrivioBaseObject, IDocumentLink, IDocumentProvider,
        IInt32RootObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject,
        IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject,
        IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor,
        IObjectLastUpdateAuthor, IObjectOwner, IInt32IdentifiedObject, IIntIdentifiedObject
    {
        /// <summary>
        /// The Annotation length limit is used both by the Size attribute on the property and by
        /// the Size call in RegisterEntity, so the two stay in step.
        /// </summary>
        public const string AnnotationPropertyName = "Annotation";
        public const int AnnotationPropertySize = 1000;

        /// <summary>
        /// Backing field mapped straight to the DateInsert column. The public property only reads
        /// it through a PersistentAlias, so the only write is the SetPropertyValue call in
        /// OnSavingInternal on a new object's first save.
        /// </summary>
        [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";

        [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// Assigned from ElrivioObjectMetadata.SessionIdentificator in AfterConstructionInternal.
        /// It also seeds IdOriginal there and in OnSavingInternal.
        /// </summary>
        private Guid guid;
        public const string GuidPropertyName = "Guid";

        /// <summary>
        /// Key value; its setter writes the field directly, without SetPropertyValue.
        /// </summary>
        private int id;
        public const string IdPropertyName = "Id";

        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Stays null when no auditable current user was found at construction.
        /// </summary>
        private int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// This class only stores OriginObjectId and OriginObjectType; nothing here assigns them.
        /// </summary>
        private Guid? originObjectId;
        public const string OriginObjectIdPropertyName = "OriginObjectId";

        private BusinessModelType originObjectType;
        public const string OriginObjectTypePropertyName = "OriginObjectType";

        public const string OriginObjectTypeFullNamePropertyName = "OriginObjectTypeFullName";
        /// <summary>
        /// Looks up the TypeObject whose Id equals the parent link's OriginObjectType and takes its
        /// FullName. The in-memory variant uses the identical expression.
        /// </summary>
        public const string OriginObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.OriginObjectType]].Single([FullName])";
        public const string OriginObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.OriginObjectType]].Single([FullName])";

        private Document document;
        public const string DocumentPropertyName = "Document";

        /// <summary>
        /// Abstract, and not called anywhere in this class; each subclass supplies it.
        /// </summary>
        public abstract string GetOwnerPropertyName();

        /// <summary>
        /// May return null; RegisterHasDocumentsCalculation, OriginObject and OnSavingCore all
        /// tolerate a null owner.
        /// </summary>
        public abstract IDocumentsSupported GetOwner();

        [NonPersistent]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [EditorAlias("ObjectPropertyEditor")]
        public ElrivioBaseObject MasterObject
        {
            // Goes through the virtual GetMaster, so a subclass can show a different master object
            // without changing this property.
            get { return GetMaster(); }
        }

        protected virtual ElrivioBaseObject GetMaster()
        {
            // Default master is the origin object, which is the owner when it is an
            // ElrivioBaseObject, otherwise null.
            return OriginObject;
        }

        [NonPersistent]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [EditorAlias("ObjectPropertyEditor")]
        public ElrivioBaseObject OriginObject
        {
            // Yields null when GetOwner returns null or an owner that is not an ElrivioBaseObject.
            get { return GetOwner() as ElrivioBaseObject; }
        }

        public override string ToString()
        {
            // The document name is used only when Document is set and its name is not blank. For
            // example, a document named "Invoice" gives "Invoice", while a name of "  " falls back
            // to base.ToString().
            if (Document != null && !string.IsNullOrWhiteSpace(Document.Name))
                return Document.Name;
            return base.ToString();
        }

        public void RegisterHasDocumentsCalculation()
        {
            // Silently does nothing for an owner-less link. OnChangedCore calls this on every
            // Document change, so the owner can refresh its has-documents state.
            var owner = GetOwner();
            if (owner == null)
                return;
            owner.RegisterHasDocumentsCalculation();
        }

        /// <summary>
        /// Explicit interface implementation that exposes the linked Document to callers that only
        /// know IDocumentProvider.
        /// </summary>
        Document IDocumentProvider.ProvidedDocument
        {
            get { return Document; }
        }

        [Size(AnnotationPropertySize)]
        [LocalizableData(false)]
        public string Annotation
        {
            get { return annotation; }
            // The value passes through StringUtils.TrimToEmptyString before SetPropertyValue, so
            // the stored value and the change comparison use the normalized string.
            set { SetPropertyValue(AnnotationPropertyName, ref annotation, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Read-only. The PersistentAlias points at the private field, which lets queries use the
        /// column while code cannot assign it.
        /// </summary>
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

        /// <summary>
        /// Like DateInsert, but the attributes exclude it from locking and from system-object
        /// validation, and it is rewritten on every save.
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
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }

        /// <summary>
        /// Unique index: two links saved with the same Guid would violate it.
        /// </summary>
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
        /// Key(true) makes XPO generate the value on insert.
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
            // Plain field write, so no change notification is raised for Id.
            set { id = value; }
        }

        /// <summary>
        /// Unique, edit-disabled in the model, and defaulted to the Guid's string form. Because of
        /// this, a blank value can never reach the database.
        /// </summary>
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
            // Trimmed the same way as Annotation before storage.
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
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
            // Overwritten on every save from the current auditable user, so edits made here do not
            // last past the next save.
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Set once at construction from the current auditable user, then left unchanged by this
        /// class.
        /// </summary>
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
            // Nullable: null means no user was available when the link was created.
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
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Non-unique index, since many links may point to the same origin object.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Indexed(Unique = false)]
        public Guid? OriginObjectId
        {
            get { return originObjectId; }
            set { SetPropertyValue(OriginObjectIdPropertyName, ref originObjectId, value); }
        }

        /// <summary>
        /// Converted for storage by BusinessModelTypeValueConverter.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType OriginObjectType
        {
            get { return originObjectType; }
            // Changing this does not trigger any recalculation here; only Document changes do.
            set { SetPropertyValue(OriginObjectTypePropertyName, ref originObjectType, value); }
        }

        /// <summary>
        /// Hidden from UI. In criteria it is evaluated by the alias expression; in code the getter
        /// computes it from OriginObjectType.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(OriginObjectTypeFullNameAliasExpression)]
        public string OriginObjectTypeFullName
        {
            get
            {
                // Returns null when no type is set; otherwise returns type.GetFullName().
                var type = OriginObjectType;
                if (type is null)
                    return null;
                return type.GetFullName();
            }
        }

        /// <summary>
        /// Save-context validation rule: a link cannot be saved without a Document.
        /// </summary>
        [RuleRequiredField("VR_DocumentLink_Document_RequiredField", DefaultContexts.Save)]
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [Association("DocumentLinks-Document")]
        public Document Document
        {
            get { return document; }
            // The change flows through OnChangedInternal to OnChangedCore, which calls
            // RegisterHasDocumentsCalculation on the owner.
            set { SetPropertyValue(nameof(Document), ref document, value); }
        }
        /// <summary>
        /// Key-based view of Document. Reading yields Document.Id, or null when there is no
        /// Document; queries resolve it through the alias Document.Id.
        /// </summary>
        [Browsable(false), PersistentAlias(nameof(Document) + "." + nameof(Document.Id)), NonCloneable]
        [RefId]
        public int? DocumentRefId
        {
            get { return Document?.Id; }
            set
            {
                // Assignments made while the object is loading are ignored, so only sets after
                // loading resolve a Document.
                if (IsLoading)
                    return;
                // A null key clears the link rather than looking anything up.
                if (!value.HasValue)
                {
                    Document = null;
                    return;
                }
                // Resolves the key through the session. A key with no matching record, for example
                // 42, throws InvalidOperationException with the message "...with the key '42' was
                // not found!" and leaves Document unchanged.
                Document = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Document>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'Document' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// The string backing fields start as empty strings rather than null.
        /// </summary>
        private string annotation = string.Empty;

        private string idOriginal = string.Empty;

        private string objectLastUpdateAuthorName = string.Empty;

        private string objectOwnerName = string.Empty;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public DocumentLink(Session session) : base(session) { }

        /// <summary>
        /// Runs after base construction logic. Guid must be set before IdOriginal because
        /// IdOriginal is copied from it.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // The session is cast to ICurrentUserProvider. When no auditable user is returned, the
            // owner id is null and the owner name is empty.
            var objectOwnerInfo = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (objectOwnerInfo != null)
            {
                ObjectOwnerId = objectOwnerInfo.Id;
                ObjectOwnerName = objectOwnerInfo.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// Method invoked before loading the object in memory.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Method invoked after loading the object in memory.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Method invoked after a property value has been changed. Called even when an object is being loaded, created or deleted.
        /// </summary>
        /// <param name="memberInfo">Metadata info object of the VELTETOR property.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="oldValue">The property value before modification.</param>
        /// <param name="newValue">The new property value.</param>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // The base handling runs first, then this class's own reaction in OnChangedCore.
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Reacts to a changed property of this object.
        /// </summary>
        /// <param name="memberInfo">Metadata info object of the VELTETOR property.</param>
        /// <param name="propertyName">The property name.</param>
        /// <param name="oldValue">The property value before modification.</param>
        /// <param name="newValue">The new property value.</param>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only changes to Document trigger work; every other property change is ignored here.
            if (propertyName == DocumentPropertyName)
            {
                RegisterHasDocumentsCalculation();
            }
        }

        /// <summary>
        /// Order of steps: base logic, the IdOriginal fallback, the last update author (passed as
        /// null when there is no current user), the timestamps, and finally the annotation
        /// fallback.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // IdOriginal cannot be undefined.
            if (string.IsNullOrWhiteSpace(IdOriginal))
                IdOriginal = Guid.ToString();

            // Update the last update author
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // Now is read once, so a new object's DateInsert and DateUpdate get the same value.
            var now = DateTimeProvider.Now;
            // DateInsert is written only on a new object's first save, which keeps the original
            // insert time on later saves.
            if (IsNewObject)
                SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
            SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);

            // Runs last, after the audit fields are updated.
            OnSavingCore();
        }

        private void OnSavingCore()
        {
            // Fills Annotation only when it is blank, so a user-entered annotation is kept. With
            // no owner, null is passed to the Annotation setter.
            if (string.IsNullOrWhiteSpace(Annotation))
            {
                Annotation = GetOwner()?.ToString();
            }
        }

        /// <summary>
        /// Pass-through overrides: saved, deleting, deleted, calculation and model-check hooks only
        /// defer to the base class here.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Method invoked after the object has been deleted.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <summary>
        /// XPO Runtime Persistent Properties Calculation.
        /// </summary>
        /// <param name="property">Persistent property to initialize.</param>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        // Register in elrivio runtime.
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Registers the abstract link type with the runtime. ParentTable inheritance stores
            // subclass data in this type's table, and the fixed TypeId Guid identifies the type in
            // metadata. Deferred deletion and optimistic locking are turned off, matching the
            // class attributes, and auditing and notification are turned on.
            var entity = modelBuilder.Entity<DocumentLink>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("18c5286f-8630-4448-b5cf-44470f43956a"));
            // Marks the entity abstract; concrete rows come from subclasses.
            entity.IsAbstract(true);
            // Each property below gets a getter and, except for the read-only ones, a setter that
            // routes through the public property, so trimming and change handling still apply.
            // DateInsert and DateUpdate have getters only and are Persistent members with
            // GeneralDateTimeConverter. OriginObjectTypeFullName is registered as a
            // PersistentAlias with both expressions. Document uses the Significant association
            // "DocumentLinks-Document", the same name as on the property.
            entity.ModelSource(XpoModelSource.AssemblyAttribute);

            // Annotation...
            entity.Property<string>(AnnotationPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Annotation)
                .Setter((obj, value) => { obj.Annotation = value; })
                .Size(AnnotationPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            // DateInsert...
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // DateUpdate...
            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Guid...
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Guid)
                .Setter((obj, value) => { obj.Guid = value; })
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // Id...
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => { obj.Id = value; })
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // IdOriginal...
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => { obj.IdOriginal = value; })
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // ObjectLastUpdateAuthorName...
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => { obj.ObjectLastUpdateAuthorName = value; })
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // ObjectOwnerId...
            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => { obj.ObjectOwnerId = value; })
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // ObjectOwnerName...
            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => { obj.ObjectOwnerName = value; })
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // OriginObjectId...
            entity.Property<Guid?>(OriginObjectIdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.OriginObjectId)
                .Setter((obj, value) => { obj.OriginObjectId = value; })
                .IsAuditable(true)
                .IsNotifiable(true);
            // OriginObjectType...
            entity.Property<BusinessModelType>(OriginObjectTypePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.OriginObjectType)
                .Setter((obj, value) => { obj.OriginObjectType = value; })
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(true)
                .IsNotifiable(true);
            // OriginObjectTypeFullName...
            entity.Property<string>(OriginObjectTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.OriginObjectTypeFullName)
                .PersistentAlias(OriginObjectTypeFullNameAliasExpression, OriginObjectTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Document...
            entity.Property<Document>(DocumentPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("DocumentLinks-Document", AssociationType.Significant)
                .Getter(x => x.Document)
                .Setter((obj, value) => { obj.Document = value; })
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
