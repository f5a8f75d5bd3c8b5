/*
 * Models a stored document record for DevExpress XPO. The record is either a file or a web link,
 * and it carries naming, content metadata, a validity interval, an owner, tags and per-user or
 * per-role visibility links. Property setters store values through SetPropertyValue. OnChangedCore
 * reacts to changes of Name, FileExtension, Url and IsLink, so FileExtension and the calculated
 * FileName are derived again. OnSavingInternal fills IdOriginal, the last author, DateInsert,
 * DateUpdate and OriginalName before each save. RegisterEntity describes the same members to the
 * Elrivio model builder, and its getters and setters go through the public properties, so each
 * setter's normalising also applies there.
 */
#pragma warning disable 1591

namespace VELTETOR.Enterprise.BusinessModelling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;
    using DevExpress.Xpo.Metadata.Helpers;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.DC.Xpo;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Base.General;
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.Xpo;
    using VELTETOR.Enterprise;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using VELTETOR.Utils;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.Tags;
    using VELTETOR.Enterprise.Xpo.ValueConverters;
    
    /// <summary>Defines a document object!</summary>
    public partial class Document : IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject, ITaggingSupported, IValidInterval, IVisibilitySupported, IObjectUserOwner {
        
        /// <summary>
        /// Property-name constants like this one are shared by the setters, the change handler and
        /// RegisterEntity. Renaming a property means keeping its constant in step with each of
        /// those places.
        /// </summary>
        public const string ContentHashPropertyName = "ContentHash";
        
        /// <summary>
        /// Each size constant gives a maximum stored length. It is used both by the Size attribute
        /// on the property and by the matching Size call in RegisterEntity, so both places must
        /// change together.
        /// </summary>
        public const int ContentHashPropertySize = 88;
        
        /// <summary>
        /// This backing field has no PersistentAttribute, because the DateCreated property itself
        /// is the mapped member. DateInsert and DateUpdate differ: their fields are mapped
        /// directly.
        /// </summary>
        private System.Nullable<System.DateTime> dateCreated;
        
        public const string DateCreatedPropertyName = "DateCreated";
        
        /// <summary>
        /// Mapped straight to the DateInsert column because the public DateInsert property has only
        /// a getter. OnSavingInternal writes this field through SetPropertyValue, and only for a
        /// new object.
        /// </summary>
        [DevExpress.Xpo.PersistentAttribute("DateInsert")]
        [DevExpress.Xpo.ValueConverterAttribute(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateInsert;

        public const string DateInsertPropertyName = "DateInsert";
        
        /// <summary>
        /// Same pattern as dateInsert, but OnSavingInternal writes this field on every save,
        /// whether the object is new or not.
        /// </summary>
        [DevExpress.Xpo.PersistentAttribute("DateUpdate")]
        [DevExpress.Xpo.ValueConverterAttribute(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateUpdate;

        public const string DateUpdatePropertyName = "DateUpdate";
        
        public const string DescriptionPropertyName = "Description";
        
        public const int DescriptionPropertySize = 2000;
        
        public const string FileExtensionPropertyName = "FileExtension";
        
        public const int FileExtensionPropertySize = 50;
        
        private FileType fileType;
        
        public const string FileTypePropertyName = "FileType";
        
        private System.Guid guid;
        
        public const string GuidPropertyName = "Guid";
        
        private bool hasThumbnail;

        public const string HasThumbnailPropertyName = "HasThumbnail";

        /// <summary>
        /// Key field. The Id setter assigns it directly, without SetPropertyValue and so without
        /// change notification.
        /// </summary>
        private int id;
        
        public const string IdPropertyName = "Id";
        
        public const string IdOriginalPropertyName = "IdOriginal";
        
        public const int IdOriginalPropertySize = 255;
        
        private bool isLink;

        public const string IsLinkPropertyName = "IsLink";
        
        private bool isUploaded;

        public const string IsUploadedPropertyName = "IsUploaded";
        
        public const string MimeTypePropertyName = "MimeType";
        
        public const int MimeTypePropertySize = 255;
        
        public const string NamePropertyName = "Name";
        
        public const int NamePropertySize = 255;
        
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        
        public const string OriginalNamePropertyName = "OriginalName";
        
        public const int OriginalNamePropertySize = 255;
        
        private long size;
        
        public const string SizePropertyName = "Size";
        
        public const string UrlPropertyName = "Url";
        
        public const int UrlPropertySize = 4000;
        
        /// <summary>
        /// ValidFrom and ValidTo are both nullable. A null on either side leaves that side of the
        /// IsValid interval open.
        /// </summary>
        private System.Nullable<System.DateTime> validFrom;

        public const string ValidFromPropertyName = "ValidFrom";

        private System.Nullable<System.DateTime> validTo;
        
        public const string ValidToPropertyName = "ValidTo";
        
        /// <summary>
        /// AfterConstructionCore sets this to Private for new objects. Objects loaded from storage
        /// keep their stored value.
        /// </summary>
        private ElrivioVisibilityMode visibilityMode;

        public const string VisibilityModePropertyName = "VisibilityMode";
        
        public const string FileNamePropertyName = "FileName";
        
        public const int FileNamePropertySize = 305;
        
        public const string IsValidPropertyName = "IsValid";

        /// <summary>
        /// Used when IsValid appears in a database query. Example: with ValidFrom null and ValidTo
        /// equal to the current moment the result is false, because ValidTo must be strictly later.
        /// With both null the result is true.
        /// </summary>
        public const string IsValidAliasExpression = "((ValidFrom IS NULL OR ValidFrom <= UtcNow()) AND (ValidTo IS NULL OR ValidTo > UtcNow()))";

        /// <summary>
        /// The IsValid getter evaluates this in-memory counterpart. Keep it the same as the
        /// expression above apart from the time function, or queries and loaded objects will
        /// disagree about validity.
        /// </summary>
        public const string IsValidAliasExpressionInMemory = "((ValidFrom IS NULL OR ValidFrom <= Now()) AND (ValidTo IS NULL OR ValidTo > Now()))";
        
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        /// <summary>
        /// ObjectOwnerId and ObjectOwnerName both read through the ObjectOwner reference, so with
        /// no owner they evaluate to null.
        /// </summary>
        public const string ObjectOwnerIdAliasExpression = "ObjectOwner.Id";

        public const string ObjectOwnerIdAliasExpressionInMemory = "ObjectOwner.Id";
        
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        public const string ObjectOwnerNameAliasExpression = "ObjectOwner.Name";

        public const string ObjectOwnerNameAliasExpressionInMemory = "ObjectOwner.Name";

        /// <summary>
        /// Same 100-character size as ObjectLastUpdateAuthorName, and both hold a Name taken from a
        /// user object.
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;
        
        public const string DocumentLinksPropertyName = "DocumentLinks";
        
        private DocumentType documentType;
        
        public const string DocumentTypePropertyName = "DocumentType";
        
        /// <summary>
        /// Owner reference on the OwnedDocuments-ObjectOwner association. ObjectOwnerRefId,
        /// ObjectOwnerId and ObjectOwnerName all read through it.
        /// </summary>
        private PermissionPolicyUser objectOwner;
        
        public const string ObjectOwnerPropertyName = "ObjectOwner";
        
        public const string VisibilityLinksPropertyName = "VisibilityLinks";
        
        /// <summary>
        /// Cache for TagCollection. It is created from the Tags string on first access, and this
        /// code does not rebuild it afterwards.
        /// </summary>
        private VELTETOR.Enterprise.BusinessModelling.Tags.TagCollection tagCollection;

        /// <summary>
        /// LoadDetailViewThumbnail uses this as the key for the storage thumbnail lookup. Editing
        /// is turned off in the UI model, so values come from code rather than from the editor.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(ContentHashPropertySize)]
        [LocalizableData(false)]
        public string ContentHash {
            get {
                return this.contentHash;
            }
            set {
                // Null becomes an empty string, so the Save rules and the thumbnail lookup never
                // see a null hash.
                this.SetPropertyValue(ContentHashPropertyName, ref this.contentHash, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// The save hooks do not touch this, unlike DateInsert and DateUpdate. It keeps whatever
        /// value code assigns, after the setter's adjustment.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [DevExpress.Xpo.ValueConverter(typeof(GeneralDateTimeConverter))]
        public System.Nullable<System.DateTime> DateCreated {
            get {
                return this.dateCreated;
            }
            set {
                // The value is floored to whole seconds, so sub-second parts are never stored.
                this.SetPropertyValue(DateCreatedPropertyName, ref this.dateCreated, value.HasValue ? DateTimeUtils.FloorToSecond(value.Value) : (System.DateTime?)null);
            }
        }

        /// <summary>
        /// Read-only from outside: the getter only returns the field, and OnSavingInternal writes
        /// it for new objects. PersistentAlias points at the field, so queries on DateInsert use
        /// the mapped column.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public System.DateTime DateInsert {
            get {
                return this.dateInsert;
            }
        }

        /// <summary>
        /// Written on every save. It shares LockingDisabled and IgnoreSystemObjectValidation with
        /// ObjectLastUpdateAuthorName, the other value that OnSavingInternal refreshes each time.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty]
        public System.DateTime DateUpdate {
            get {
                return this.dateUpdate;
            }
        }

        [DevExpress.Xpo.Size(DescriptionPropertySize)]
        public string Description {
            get {
                return this.description;
            }
            set {
                this.SetPropertyValue(DescriptionPropertyName, ref this.description, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// For links, UpdateFileExtensionFromUrl sets this value, and the UI does not allow direct
        /// edits.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(FileExtensionPropertySize)]
        [LocalizableData(false)]
        public string FileExtension {
            get {
                return this.fileExtension;
            }
            set {
                // The value is normalised first, and then OnFileExtensionChanging adds the single
                // leading dot. That way SetPropertyValue compares and stores the final form.
                // Example: if ".pdf" is stored and "pdf" is assigned, both end up as ".pdf", so
                // the value is unchanged.
                string newValue = StringUtils.TrimToEmptyString(value);
                this.OnFileExtensionChanging(ref newValue);
                this.SetPropertyValue(FileExtensionPropertyName, ref this.fileExtension, newValue);
            }
        }

        /// <summary>
        /// Stores a single leading dot. Example: "pdf" and "..pdf" both become ".pdf". An empty
        /// value stays empty.
        /// </summary>
        private void OnFileExtensionChanging(ref string newValue) {
            // Only leading dots are stripped, so "tar.gz" becomes ".tar.gz", while "." or "..."
            // becomes just ".".
            if (!string.IsNullOrWhiteSpace(newValue)) {
                newValue = "." + newValue.TrimStart('.');
            }
        }

        /// <summary>
        /// Together with FileExtension, this picks the default icon in LoadDetailViewThumbnail and
        /// supplies the type line of the tooltip.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public FileType FileType {
            get {
                return this.fileType;
            }
            set {
                this.SetPropertyValue(FileTypePropertyName, ref this.fileType, value);
            }
        }

        /// <summary>
        /// Unique together with GCRecord. It is copied into each new visibility link as
        /// SourceObjectGuid, and OnSavingInternal uses its text as the fallback for IdOriginal.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        public System.Guid Guid {
            get {
                return this.guid;
            }
            set {
                this.SetPropertyValue(GuidPropertyName, ref this.guid, value);
            }
        }

        /// <summary>
        /// Gates the storage lookup in LoadDetailViewThumbnail. When it is false, the default icon
        /// for the extension and type is used instead.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool HasThumbnail {
            get {
                return this.hasThumbnail;
            }
            set {
                this.SetPropertyValue(HasThumbnailPropertyName, ref this.hasThumbnail, value);
            }
        }

        [DevExpress.Xpo.Key(true)]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id {
            get {
                return this.id;
            }
            set {
                // Id is set without change tracking because the key is assigned by the persistence
                // layer.
                this.id = value;
            }
        }

        /// <summary>
        /// Unique together with GCRecord. NonCloneable keeps a copy from taking over the source's
        /// value, which would clash on that index.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [DevExpress.Xpo.Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal {
            get {
                return this.idOriginal;
            }
            set {
                this.SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Switching IsLink derives FileExtension again from Url. Turning it off leaves the current
        /// extension in place, because UpdateFileExtensionFromUrl does nothing for non-links.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool IsLink {
            get {
                return this.isLink;
            }
            set {
                this.SetPropertyValue(IsLinkPropertyName, ref this.isLink, value);
            }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool IsUploaded {
            get {
                return this.isUploaded;
            }
            set {
                this.SetPropertyValue(IsUploadedPropertyName, ref this.isUploaded, value);
            }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(MimeTypePropertySize)]
        [LocalizableData(false)]
        public string MimeType {
            get {
                return this.mimeType;
            }
            set {
                this.SetPropertyValue(MimeTypePropertyName, ref this.mimeType, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Required on Save with SkipNullOrEmptyValues turned off, so an empty Name fails
        /// validation. Name also feeds the calculated FileName and the OriginalName default in
        /// OnSavingCore.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_Document_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.Xpo.Size(NamePropertySize)]
        [LocalizableData(false)]
        public string Name {
            get {
                return this.name;
            }
            set {
                this.SetPropertyValue(NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Overwritten on every save from the current auditable user, so a value set here directly
        /// does not survive the next save.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName {
            get {
                return this.objectLastUpdateAuthorName;
            }
            set {
                this.SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Required on Save like Name. The getter returns the stored value, which stays empty until
        /// OnSavingCore copies Name into it.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_Document_OriginalName_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(OriginalNamePropertySize)]
        [LocalizableData(false)]
        public string OriginalName {
            get {
                return this.originalName;
            }
            set {
                this.SetPropertyValue(OriginalNamePropertyName, ref this.originalName, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Stored as a long. The tooltip shows it only when it is greater than zero.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.Persistent.Base.EditorAlias("ELRIVIO FileSizePropertyEditor")]
        public long Size {
            get {
                return this.size;
            }
            set {
                this.SetPropertyValue(SizePropertyName, ref this.size, value);
            }
        }

        /// <summary>
        /// When IsLink is set, a change to Url derives FileExtension again through OnChangedCore.
        /// The Url's characters are checked by ValidateLink through the IsValidUrl rule.
        /// </summary>
        [DevExpress.Persistent.Base.EditorAlias("ELRIVIO UriPropertyEditor")]
        [DevExpress.Xpo.Size(UrlPropertySize)]
        [LocalizableData(false)]
        public string Url {
            get {
                return this.url;
            }
            set {
                this.SetPropertyValue(UrlPropertyName, ref this.url, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// If ValidFrom is not earlier than ValidTo, IsValid is false at every moment, because no
        /// instant can satisfy both bounds.
        /// </summary>
        public System.Nullable<System.DateTime> ValidFrom {
            get {
                return this.validFrom;
            }
            set {
                this.SetPropertyValue(ValidFromPropertyName, ref this.validFrom, value);
            }
        }

        public System.Nullable<System.DateTime> ValidTo {
            get {
                return this.validTo;
            }
            set {
                this.SetPropertyValue(ValidToPropertyName, ref this.validTo, value);
            }
        }

        /// <summary>
        /// The appearance rule for SharedVisibility tests this value against 2. ImmediatePostData
        /// lets the view react to a change without waiting for the editor to lose focus.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public ElrivioVisibilityMode VisibilityMode {
            get {
                return this.visibilityMode;
            }
            set {
                this.SetPropertyValue(VisibilityModePropertyName, ref this.visibilityMode, value);
            }
        }

        /// <summary>
        /// Read-only. The getter reads the persisted fileName field through
        /// GetCalculatedPropertyValue. The value comes from the UpdateAction set in
        /// InitializePropertyCalculation, which runs on the update requests that OnChangedCore
        /// registers.
        /// </summary>
        [LocalizableData(false)]
        [DevExpress.Xpo.PersistentAlias("fileName")]
        public string FileName {
            get {
                return this.GetCalculatedPropertyValue<string>(FileNamePropertyName, ref this.fileName);
            }
        }

        [DevExpress.Xpo.PersistentAlias(IsValidAliasExpression)]
        public bool IsValid {
            get {
                // In memory this uses local Now(), while database queries use UtcNow() through
                // IsValidAliasExpression. ValidFrom is inclusive and ValidTo is exclusive.
                return (bool)this.Evaluate(IsValidAliasExpressionInMemory);
            }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Xpo.PersistentAlias(ObjectOwnerIdAliasExpression)]
        public System.Nullable<int> ObjectOwnerId {
            get {
                // Evaluate returns an object, and casting a null result to int? gives null when
                // there is no owner instead of throwing.
                return (System.Nullable<int>)this.Evaluate(ObjectOwnerIdAliasExpressionInMemory);
            }
        }

        /// <summary>
        /// Evaluated in memory from the owner's Name, giving null when ObjectOwner is null.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Xpo.PersistentAlias(ObjectOwnerNameAliasExpression)]
        [DevExpress.Xpo.Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName {
            get {
                return (string)this.Evaluate(ObjectOwnerNameAliasExpressionInMemory);
            }
        }

        /// <summary>
        /// Aggregated collection: its DocumentLink rows belong to this document. RegisterEntity
        /// marks the association as DependentObjects to match.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.MemberDesignTimeVisibility(false)]
        [DevExpress.Xpo.Aggregated]
        [DevExpress.Xpo.Association("DocumentLinks-Document")]
        public DevExpress.Xpo.XPCollection<DocumentLink> DocumentLinks {
            get {
                return this.GetCollection<DocumentLink>(DocumentLinksPropertyName);
            }
        }

        /// <summary>
        /// Plain reference. DocumentTypeRefId reads and sets it by key.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData]
        [DevExpress.Xpo.Association("Documents-DocumentType")]
        public DocumentType DocumentType {
            get {
                return this.documentType;
            }
            set {
                this.SetPropertyValue(DocumentTypePropertyName, ref this.documentType, value);
            }
        }

        /// <summary>
        /// Key-based view of DocumentType. PersistentAlias lets queries filter on DocumentType.Id
        /// without loading the referenced object.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("DocumentType.Id")]
        [RefId]
        public System.Nullable<int> DocumentTypeRefId {
            get {
                // A null DocumentType gives null instead of throwing.
                return this.DocumentType?.Id;
            }
            set {
                // Skipped while loading, because the DocumentType reference is loaded on its own.
                if (this.IsLoading) {
                    return;
                }
                // Example: assigning null clears the reference, while assigning 5 looks up
                // DocumentType 5 through the session accessor and assigns it.
                if (!value.HasValue) {
                    this.DocumentType = null;
                    return;
                }
                // An unknown key throws rather than leaving the old type in place.
                this.DocumentType = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<DocumentType>(value.Value, false)
                                    ?? throw new InvalidOperationException($"The record of type 'DocumentType' with the key '{value}' was not found!");
            }
        }

        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Association("OwnedDocuments-ObjectOwner")]
        public PermissionPolicyUser ObjectOwner {
            get {
                return this.objectOwner;
            }
            set {
                this.SetPropertyValue(ObjectOwnerPropertyName, ref this.objectOwner, value);
            }
        }

        /// <summary>
        /// Same key-based pattern as DocumentTypeRefId, applied to ObjectOwner.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("ObjectOwner.Id")]
        [RefId]
        public System.Nullable<int> ObjectOwnerRefId {
            get {
                return this.ObjectOwner?.Id;
            }
            set {
                // Skipped while loading, because the ObjectOwner reference is loaded on its own.
                if (this.IsLoading) {
                    return;
                }
                if (!value.HasValue) {
                    this.ObjectOwner = null;
                    return;
                }
                // An unknown key throws rather than leaving the old owner in place.
                this.ObjectOwner = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value, false)
                                   ?? throw new InvalidOperationException($"The record of type 'PermissionPolicyUser' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Aggregated DocumentToVisibilityLink rows. In this class, AddVisibility creates them and
        /// RemoveVisibility deletes them.
        /// </summary>
        [IgnoreSystemObjectValidation]
        [DevExpress.Xpo.Aggregated]
        [DevExpress.Xpo.Association("Document-VisibilityLinks")]
        public DevExpress.Xpo.XPCollection<DocumentToVisibilityLink> VisibilityLinks {
            get {
                return this.GetCollection<DocumentToVisibilityLink>(VisibilityLinksPropertyName);
            }
        }
    }
    
    /// <summary>Defines a document object!</summary>
    public partial class Document {

        /// <summary>
        /// String backing fields start as empty strings, so on a new object the getters return ""
        /// rather than null before any value is set.
        /// </summary>
        private string contentHash = string.Empty;
        
        private string description = string.Empty;
        
        private string fileExtension = string.Empty;
        
        private string idOriginal = string.Empty;
        
        private string mimeType = string.Empty;
        
        private string name = string.Empty;
        
        private string objectLastUpdateAuthorName = string.Empty;
        
        private string originalName = string.Empty;
        
        private string url = string.Empty;
        
        /// <summary>
        /// Persisted field behind the calculated FileName property, mapped to the FileName column.
        /// The FileName getter passes it by reference to GetCalculatedPropertyValue.
        /// </summary>
        [DevExpress.Xpo.PersistentAttribute("FileName")]
        [DevExpress.Xpo.SizeAttribute(FileNamePropertySize)]
        private string fileName = string.Empty;

        /// <summary>
        /// Tag text behind both Tags and TagCollection.
        /// </summary>
        private string tags = string.Empty;
        
        /// <summary>
        /// Other code creates documents through CreateInstance or through the Constructor delegate
        /// registered in RegisterEntity, and both pass a Session.
        /// </summary>
        internal Document(Session session) : 
                base(session) {
        }
        
        /// <inheritdoc />
        protected override void AfterConstructionInternal() {
            // Base construction logic runs first. AfterConstructionCore then sets the Guid and the
            // default visibility, which happens only for new objects and not for ones loaded from
            // storage.
            base.AfterConstructionInternal();
            this.AfterConstructionCore();
        }

        /// <summary>
        /// These are ordinary property assignments, so they go through SetPropertyValue and change
        /// handling like any later edit.
        /// </summary>
        private void AfterConstructionCore() {
            // Each new document gets its own Guid, as DocumentLink and DocumentType do.
            this.Guid = ElrivioObjectMetadata.SessionIdentificator;
            // New documents start with Private visibility.
            this.VisibilityMode = ElrivioVisibilityMode.Private;
        }
        
        /// <inheritdoc />
        protected override void OnLoading() {
            base.OnLoading();
        }
        
        /// <inheritdoc />
        protected override void OnLoaded() {
            base.OnLoaded();
        }
        
        /// <inheritdoc />
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            // Base handling runs first, then OnChangedCore applies this class's own rules for
            // derived values.
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            this.OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }
        
        /// <summary>
        /// Chain example: on a link, setting Url to "folder/report.pdf" calls
        /// UpdateFileExtensionFromUrl, which sets FileExtension to ".pdf". That change enters this
        /// method again and registers a FileName update.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            // FileName is derived from Name and FileExtension, so a change to either must ask for
            // it to be recalculated.
            if ((propertyName == FileExtensionPropertyName) 
                        || (propertyName == NamePropertyName)) {
				this.RegisterPropertyUpdateRequest(Document.FileNamePropertyName);
			}
			
            // Switching IsLink or editing Url rederives FileExtension. That in turn queues a
            // FileName update through the branch above.
            if ((propertyName == UrlPropertyName) 
                        || (propertyName == IsLinkPropertyName)) {
                this.UpdateFileExtensionFromUrl();
                
            }
        }
        
        /// <inheritdoc />
        protected override void OnSavingInternal() {
            // Base save handling runs first, then the steps below fill the audit fields in order.
            base.OnSavingInternal();
            // IdOriginal falls back to the Guid text, so it is always filled after a save. That
            // matters because it has a unique index together with GCRecord.
            if (string.IsNullOrWhiteSpace(this.IdOriginal)) {
                this.IdOriginal = this.Guid.ToString();
            }
            // Refreshed on every save. With no auditable current user, the null-conditional passes
            // null to the setter, which hands it to TrimToEmptyString.
            this.ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
            
            // One timestamp is used for both fields, so a new object has DateInsert equal to
            // DateUpdate.
            System.DateTime now = DateTimeProvider.Now;
            // IsNewObject decides whether DateInsert is written, so an existing document keeps its
            // first insert time while DateUpdate moves on.
            if (this.IsNewObject) {
                this.SetPropertyValue(Document.DateInsertPropertyName, ref this.dateInsert, now);
            }
            
            this.SetPropertyValue(Document.DateUpdatePropertyName, ref this.dateUpdate, now);
            this.RegisterTagHandling();
            // Runs after the audit fields are set. OriginalName is a required field, so defaulting
            // it from Name here lets a save pass when only Name was given.
            this.OnSavingCore();
        }
        
        /// <summary>
        /// Example: with Name "Budget" and an empty OriginalName, the document saves with
        /// OriginalName "Budget". A non-blank OriginalName is left as it is.
        /// </summary>
        private void OnSavingCore() {
            if (string.IsNullOrWhiteSpace(this.OriginalName)) {
                this.OriginalName = this.Name;
            }
        }
        
        /// <inheritdoc />
        protected override void OnSavedInternal() {
            base.OnSavedInternal();
            // Post-save work is handed to HandleOnSavedEvent after the base has finished.
            this.HandleOnSavedEvent();
        }
        
        /// <inheritdoc />
        protected override void OnDeletingInternal() {
            base.OnDeletingInternal();
        }
        
        /// <inheritdoc />
        protected override void OnDeletedInternal() {
            base.OnDeletedInternal();
        }
        
        /// <inheritdoc />
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            // The base registers its calculations first, then InitializePropertyCalculation
            // attaches the FileName rule.
            base.InitializePersistentPropertyCalculations(property);
            this.InitializePropertyCalculation(property);
        }
        
        private void InitializePropertyCalculation(CalculatedProperty property) {
            // Only FileName gets an UpdateAction here. Any other property passes through this
            // method unchanged.
            if ((property.PropertyName == FileNamePropertyName)) {
				// Edge cases: a null Name with ".pdf" gives ".pdf", because concatenating null
				// yields an empty string. A null Name with a blank extension gives an empty
				// string.
				property.UpdateAction = () =>
				{
				    // Example: Name "Report.pdf" with ".pdf" gives "Report.pdf" and not
				    // "Report.pdf.pdf". Without an extension, only the made-safe Name is used.
				    return
						string.IsNullOrWhiteSpace(this.FileExtension) ?
						(Name?.ToSafeFileName() ?? string.Empty) :
				        (Name?.ToSafeFileName()?.TrimEnd(this.FileExtension)) + this.FileExtension;
				};
			}
        }
        
        /// <inheritdoc />
        protected override void CheckModel() {
            base.CheckModel();
        }

        /// <summary>Tags that are attached to the current object, separated by "<see cref="Tag.SEPARATOR"/>"!</summary>
        [PersistentAlias(nameof(Tags))]
        [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "False")]
        [PersistentAliasEvaluationVary]
        public TagCollection TagCollection => tagCollection ?? (tagCollection = new TagCollection(Tags, 
                                                                                         value =>
                                                                                         {
                                                                                             // The callback writes the updated tag text back
                                                                                             // through the Tags setter, so changes made via
                                                                                             // TagCollection go through SetPropertyValue.
                                                                                             Tags = value;
                                                                                         }));

        /// <summary>Tags that are attached to the current object, separated by "<see cref="Tag.SEPARATOR"/>"!</summary>
        [VisibleInDashboards(false)]
	    [VisibleInReports(false)]
	    [ElrivioVisibleInDetailView(false)]
	    [ElrivioVisibleInListView(false)]
	    [ElrivioVisibleInLookupListView(false)]
	    [Size(2000)]
	    public string Tags
	    {
	        get
	        {
	            return this.tags;
	        }
	        set
	        {
	            // Unlike the other string setters, this one stores the value as given, without
	            // TrimToEmptyString. It also names the property with a literal instead of a
	            // constant.
	            SetPropertyValue("Tags", ref this.tags, value);
	        }
	    }

        /// <summary>Gets the tags that are attached to the current object!</summary>
        TagCollection ITaggingSupported.Tags => TagCollection;

        /// <summary>Gets the visibility links that this document has to the users and roles.</summary>
        IEnumerable<VisibilityLink> IVisibilitySupported.VisibilityLinks => VisibilityLinks;

        /// <summary>
        /// Returns the existing user link or creates one, so repeated calls do not add duplicates.
        /// A deleted match is replaced by a new link. A null user throws.
        /// </summary>
        public VisibilityLink AddVisibility(PermissionPolicyUser user)
        {
            ElrivioArgumentException.ThrowIfNull(user, "user");
            // Matches by reference on the user and by link type over the collection, so a role
            // link never satisfies a user search.
            var visibilityLink = VisibilityLinks.FirstOrDefault(x => (x.VisibilityLinkType == VisibilityLinkType.User)
                                                                     && (x.User == user));
            if (visibilityLink.IsNullOrDeleted())
            {
                // The new link is created in the document's Session. Setting its Document
                // reference places it in VisibilityLinks through the association.
                visibilityLink = new DocumentToVisibilityLink(Session);
                visibilityLink.SetVisibilityLinkType(VisibilityLinkType.User);
                visibilityLink.User = user;
                visibilityLink.Document = this;

                // The source Guid and type are taken when the link is created, so Guid must be set
                // before this call.
                visibilityLink.SourceObjectGuid = Guid;
                // SourceObjectType comes from ToBusinessModelType called on this document.
                visibilityLink.SourceObjectType = this.ToBusinessModelType();
            }

            return visibilityLink;
        }

        /// <summary>
        /// Works the same way for roles: it finds or creates the link and throws on a null role.
        /// </summary>
        public VisibilityLink AddVisibility(PermissionPolicyRole role)
        {
            // Mirror of the user overload. Only the type filter and the Role member differ.
            ElrivioArgumentException.ThrowIfNull(role, "role");
            var visibilityLink = VisibilityLinks.FirstOrDefault(x => (x.VisibilityLinkType == VisibilityLinkType.Role)
                                                                     && (x.Role == role));
            if (visibilityLink.IsNullOrDeleted())
            {
                visibilityLink = new DocumentToVisibilityLink(Session);
                visibilityLink.SetVisibilityLinkType(VisibilityLinkType.Role);
                visibilityLink.Role = role;
                visibilityLink.Document = this;

                visibilityLink.SourceObjectGuid = Guid;
                visibilityLink.SourceObjectType = this.ToBusinessModelType();
            }

            return visibilityLink;
        }

        /// <summary>
        /// Example: with user links to A, B and a user that was deleted, RemoveVisibility(A)
        /// deletes the links for A and for the deleted user and keeps the one for B.
        /// </summary>
        public void RemoveVisibility(PermissionPolicyUser user)
        {
            // Also removes user links whose user is null or deleted. ToArray takes a copy first,
            // because Delete changes the collection being enumerated.
            foreach (var link in VisibilityLinks.Where(x => (x.VisibilityLinkType == VisibilityLinkType.User)
                                                            && ((x.User == user) || x.User.IsNullOrDeleted()))
                                                .ToArray())
            {
                link.Delete();
            }
        }

        /// <summary>
        /// A null role matches role links whose Role is null, the same as the stale-link case. The
        /// user overload behaves the same way.
        /// </summary>
        public void RemoveVisibility(PermissionPolicyRole role)
        {
            // Also removes role links whose role is null or deleted, using a copy for the same
            // reason.
            foreach (var link in VisibilityLinks.Where(x => (x.VisibilityLinkType == VisibilityLinkType.Role)
                                                            && ((x.Role == role) || x.Role.IsNullOrDeleted()))
                                                .ToArray())
            {
                link.Delete();
            }
        }

        /// <summary>
        /// Registers Document with the model builder: type-level flags first, then the constructor
        /// and model source, then one Property entry per member. Getters and setters are lambdas
        /// over the public properties, so a value set through the model passes through the same
        /// normalising setter as a value set in code.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // OwnTable inheritance, deferred deletion and optimistic locking must stay in line
            // with the class attributes. The TypeId Guid identifies this type and should not be
            // changed.
            var builder = modelBuilder.Entity<Document>()
                                      .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
                                      .DeferredDeletion(true)
                                      .OptimisticLocking(true)
                                      .IsAuditable(true)
                                      .IsNotifiable(true)
                                      .TypeId(new System.Guid("da3f6928-1979-4d80-bc12-9aa950b27122"));

            // The builder creates instances through the internal Session constructor.
            builder.Constructor(x => new Document(x.Session));
            builder.ModelSource(XpoModelSource.DefaultModel);

            // Most simple members are both auditable and notifiable. The system-maintained ones
            // (Id, DateInsert, DateUpdate, ObjectLastUpdateAuthorName) turn both off.
            builder.Property<string>(Document.ContentHashPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.ContentHash)
                   .Setter((obj, value) => obj.ContentHash = value)
                   .Size(Document.ContentHashPropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<System.DateTime?>(Document.DateCreatedPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.DateCreated)
                   .Setter((obj, value) => obj.DateCreated = value)
                   .ValueConverter(typeof(GeneralDateTimeConverter))
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // ReadOnlyPersistent with no Setter: the model can read DateInsert, while
            // OnSavingInternal writes it.
            builder.Property<System.DateTime>(Document.DateInsertPropertyName)
                   .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                   .Getter(x => x.DateInsert)
                   .ValueConverter(typeof(GeneralDateTimeConverter))
                   .NonCloneable(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            builder.Property<System.DateTime>(Document.DateUpdatePropertyName)
                   .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                   .Getter(x => x.DateUpdate)
                   .ValueConverter(typeof(GeneralDateTimeConverter))
                   .NonCloneable(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            builder.Property<string>(Document.DescriptionPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Description)
                   .Setter((obj, value) => obj.Description = value)
                   .Size(Document.DescriptionPropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<string>(Document.FileExtensionPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.FileExtension)
                   .Setter((obj, value) => obj.FileExtension = value)
                   .Size(Document.FileExtensionPropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // FileName is read-only and calculated, but it is persisted, so queries can filter on
            // it. Its size of 305 is enough for a 255-character name plus a 50-character
            // extension.
            builder.Property<string>(Document.FileNamePropertyName)
                   .MemberType(ElrivioMemberType.ReadOnlyCalculatedPersistent)
                   .Getter(x => x.FileName)
                   .Size(Document.FileNamePropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // Guid and IdOriginal are audited but raise no notifications.
            builder.Property<System.Guid>(Document.GuidPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Guid)
                   .Setter((obj, value) => obj.Guid = value)
                   .NonCloneable(true)
                   .IsAuditable(true)
                   .IsNotifiable(false);

            builder.Property<bool>(Document.HasThumbnailPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.HasThumbnail)
                   .Setter((obj, value) => obj.HasThumbnail = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // Id is the key here and also in the Key attribute on the property, and the two must
            // agree.
            builder.Property<int>(Document.IdPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Id)
                   .Setter((obj, value) => obj.Id = value)
                   .Key(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            builder.Property<string>(Document.IdOriginalPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.IdOriginal)
                   .Setter((obj, value) => obj.IdOriginal = value)
                   .Size(Document.IdOriginalPropertySize)
                   .NonCloneable(true)
                   .IsAuditable(true)
                   .IsNotifiable(false);

            builder.Property<bool>(Document.IsLinkPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.IsLink)
                   .Setter((obj, value) => obj.IsLink = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<bool>(Document.IsUploadedPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.IsUploaded)
                   .Setter((obj, value) => obj.IsUploaded = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // Gives both the database expression and the in-memory expression, so the time basis
            // differs between the two paths.
            builder.Property<bool>(Document.IsValidPropertyName)
                   .MemberType(ElrivioMemberType.PersistentAlias)
                   .Getter(x => x.IsValid)
                   .PersistentAlias(Document.IsValidAliasExpression, Document.IsValidAliasExpressionInMemory)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            builder.Property<string>(Document.MimeTypePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.MimeType)
                   .Setter((obj, value) => obj.MimeType = value)
                   .Size(Document.MimeTypePropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<string>(Document.NamePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Name)
                   .Setter((obj, value) => obj.Name = value)
                   .Size(Document.NamePropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<string>(Document.ObjectLastUpdateAuthorNamePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.ObjectLastUpdateAuthorName)
                   .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                   .Size(Document.ObjectLastUpdateAuthorNamePropertySize)
                   .NonCloneable(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            // Alias members supply the database and in-memory expressions as a pair, matching the
            // PersistentAlias attribute on the property and the Evaluate call in its getter.
            builder.Property<int?>(Document.ObjectOwnerIdPropertyName)
                   .MemberType(ElrivioMemberType.PersistentAlias)
                   .Getter(x => x.ObjectOwnerId)
                   .PersistentAlias(Document.ObjectOwnerIdAliasExpression, Document.ObjectOwnerIdAliasExpressionInMemory)
                   .NonCloneable(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);

            builder.Property<string>(Document.ObjectOwnerNamePropertyName)
                   .MemberType(ElrivioMemberType.PersistentAlias)
                   .Getter(x => x.ObjectOwnerName)
                   .Size(Document.ObjectOwnerNamePropertySize)
                   .PersistentAlias(Document.ObjectOwnerNameAliasExpression, Document.ObjectOwnerNameAliasExpressionInMemory)
                   .NonCloneable(true)
                   .IsAuditable(false)
                   .IsNotifiable(false);
            
            builder.Property<string>(Document.OriginalNamePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.OriginalName)
                   .Setter((obj, value) => obj.OriginalName = value)
                   .Size(Document.OriginalNamePropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<long>(Document.SizePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Size)
                   .Setter((obj, value) => obj.Size = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<string>(Document.UrlPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.Url)
                   .Setter((obj, value) => obj.Url = value)
                   .Size(Document.UrlPropertySize)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<System.DateTime?>(Document.ValidFromPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.ValidFrom)
                   .Setter((obj, value) => obj.ValidFrom = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<System.DateTime?>(Document.ValidToPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.ValidTo)
                   .Setter((obj, value) => obj.ValidTo = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // Collections get no MemberType or Setter. They are read through the getter and filled
            // through the association.
            builder.Property<DevExpress.Xpo.XPCollection<DocumentLink>>(Document.DocumentLinksPropertyName)
                   .Association("DocumentLinks-Document", AssociationType.DependentObjects)
                   .Aggregated(true)
                   .Getter(x => x.DocumentLinks);

            // DocumentType and ObjectOwner are registered as simple reference members with
            // NoAssociation, unlike the two aggregated collections, which use DependentObjects.
            builder.Property<DocumentType>(Document.DocumentTypePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.DocumentType)
                   .Setter((obj, value) => obj.DocumentType = value)
                   .Association("Documents-DocumentType", AssociationType.NoAssociation)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<FileType>(Document.FileTypePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.FileType)
                   .Setter((obj, value) => obj.FileType = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            builder.Property<PermissionPolicyUser>(Document.ObjectOwnerPropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.ObjectOwner)
                   .Setter((obj, value) => obj.ObjectOwner = value)
                   .Association("OwnedDocuments-ObjectOwner", AssociationType.NoAssociation)
                   .IsAuditable(true)
                   .IsNotifiable(true);

            // Aggregated like DocumentLinks, matching the Aggregated attribute on the
            // VisibilityLinks property.
            builder.Property<DevExpress.Xpo.XPCollection<DocumentToVisibilityLink>>(Document.VisibilityLinksPropertyName)
                   .Association("Document-VisibilityLinks", AssociationType.DependentObjects)
                   .Aggregated(true)
                   .Getter(x => x.VisibilityLinks);

            builder.Property<ElrivioVisibilityMode>(Document.VisibilityModePropertyName)
                   .MemberType(ElrivioMemberType.Simple)
                   .Getter(x => x.VisibilityMode)
                   .Setter((obj, value) => obj.VisibilityMode = value)
                   .IsAuditable(true)
                   .IsNotifiable(true);
        }
    }
}
#pragma warning restore 1591
