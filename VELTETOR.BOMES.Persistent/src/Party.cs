/*
 * Party is the abstract persistent base for parties; its IsLegalSubject calculation
 * pattern-matches the Person and OrganizationUnit subtypes. It holds contact, audit and ownership
 * fields, and its string setters run values through TrimToEmptyString before storing them.
 * Construction stamps identity and owner, schedules the calculated HasComments, HasDocuments and
 * IsLegalSubject values, and fills in a default currency. Saving stamps the insert and update
 * dates and the last author, and keeps a NotificationRecipientEntity with the same Guid in step
 * with Name, Email and Person.User. Deleting removes that recipient. Comments, document links and
 * tags are exposed through their support interfaces, and RegisterEntity repeats the property
 * metadata through the fluent model builder.
 */
namespace VELTETOR.BOMES.Persistent;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo;

using BusinessModelType = Enterprise.Xpo.BusinessModelType;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.Xpo.Metadata;
using System.Linq;
using System.Linq.Expressions;

[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public abstract class Party : ElrivioBaseObject, ICommentsSupported, IDocumentsSupported, ITaggingSupported, IPersistentPropertyCalculatorOwner
{
    /// <summary>
    /// Stored under the column name DateInsert, while the public property is only a read-only alias
    /// of this field. The value is therefore written only by OnSavingInternal through
    /// SetPropertyValue on this field.
    /// </summary>
    [Persistent(nameof(DateInsert)), ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateInsert;
    public const string DateInsertPropertyName = nameof(DateInsert);
    [ModelDefault(StModelFormat.DisplayFormat, "G"), ModelDefault(StModelFormat.EditMask, "G"), PersistentAlias(nameof(dateInsert)), ReadOnlyPersistentProperty, NonCloneable, ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public DateTime DateInsert
    {
        get
        {
            return dateInsert;
        }
    }
    /// <summary>
    /// Nullable, so parties that were never safely deleted hold null. The non-unique index lets
    /// many rows share one value, including null.
    /// </summary>
    DateTime? dateSafelyDeleted;
    public const string DateSafelyDeletedPropertyName = nameof(DateSafelyDeleted);
    [ModelDefault(StModelFormat.DisplayFormat, "G"), ModelDefault(StModelFormat.EditMask, "G"), ValueConverter(typeof(GeneralDateTimeConverter)), Indexed(Unique = false), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public DateTime? DateSafelyDeleted
    {
        get
        {
            return dateSafelyDeleted;
        }
        set
        {
            SetPropertyValue(DateSafelyDeletedPropertyName, ref dateSafelyDeleted, value);
        }
    }
    /// <summary>
    /// Stored under the column DateUpdate and exposed only through a getter. OnSavingInternal
    /// overwrites it with the current time on every save.
    /// </summary>
    [Persistent(nameof(DateUpdate)), ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateUpdate;
    public const string DateUpdatePropertyName = nameof(DateUpdate);
    [ModelDefault(StModelFormat.DisplayFormat, "G"), ModelDefault(StModelFormat.EditMask, "G"), PersistentAlias(nameof(dateUpdate)), ReadOnlyPersistentProperty, NonCloneable, LockingDisabled, IgnoreSystemObjectValidation, ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public DateTime DateUpdate
    {
        get
        {
            return dateUpdate;
        }
    }
    /// <summary>
    /// Starts as an empty string, and the setter passes each incoming value through
    /// TrimToEmptyString before it is stored, up to 2000 characters. The other text fields below
    /// follow the same pattern.
    /// </summary>
    string description = string.Empty;
    public const string DescriptionPropertyName = nameof(Description);
    public const int DescriptionPropertySize = 2000;
    [Size(DescriptionPropertySize)]
    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
        }
    }
    string email = string.Empty;
    public const string EmailPropertyName = nameof(Email);
    public const int EmailPropertySize = 255;
    [Size(EmailPropertySize)]
    public string Email
    {
        get
        {
            return email;
        }
        set
        {
            SetPropertyValue(EmailPropertyName, ref email, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// The unique index covers the pair of this column and GCRecord, not Guid on its own. The value
    /// is assigned once in AfterConstructionInternal and is also the search key for the matching
    /// NotificationRecipientEntity.
    /// </summary>
    Guid guid;
    public const string GuidPropertyName = nameof(Guid);
    [NonCloneable, Indexed("GCRecord", Unique = true), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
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
    int id;
    public const string IdPropertyName = nameof(Id);
    [Key(true), ModelDefault(StModelFormat.DisplayFormat, "#,0.##"), ModelDefault(StModelFormat.EditMask, ""), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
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
    public const string HasCommentsPropertyName = nameof(HasComments);
    /// <summary>
    /// Read through GetCalculatedPropertyValue with the persisted field passed by ref. The function
    /// that recomputes it is attached in InitializePersistentPropertyCalculations.
    /// </summary>
    [PersistentAlias(nameof(hasComments)), ElrivioVisibleInDetailView(false), ElrivioVisibleInLookupListView(false)]
    public bool HasComments
    {
        get
        {
            return this.GetCalculatedPropertyValue<bool>(HasCommentsPropertyName, ref hasComments);
        }
    }
    /// <summary>
    /// The field, not the property, is persisted, under the column name HasComments. The property
    /// above is only an alias of this field.
    /// </summary>
    [Persistent(nameof(HasComments))]
    bool hasComments;
    public const string HasDocumentsPropertyName = nameof(HasDocuments);
    [PersistentAlias(nameof(hasDocuments)), ElrivioVisibleInDetailView(false), ElrivioVisibleInLookupListView(false)]
    public bool HasDocuments
    {
        get
        {
            return this.GetCalculatedPropertyValue<bool>(HasDocumentsPropertyName, ref hasDocuments);
        }
    }
    [Persistent(nameof(HasDocuments))]
    bool hasDocuments;
    /// <summary>
    /// Seeded from Guid.ToString() at construction. OnSavingInternal refills it from Guid whenever
    /// it is blank, so a saved party always has a value here.
    /// </summary>
    string idOriginal = string.Empty;
    public const string IdOriginalPropertyName = nameof(IdOriginal);
    public const int IdOriginalPropertySize = 255;
    /// <summary>
    /// If exists is identical to <see cref="Guid"/>. It can be modified for data transferring processes.
    /// </summary>
    [NonCloneable, Indexed("GCRecord", Unique = true), Size(IdOriginalPropertySize), LocalizableData(false), ModelDefault(StModelFormat.AllowEdit, "False"), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public string IdOriginal
    {
        get
        {
            return idOriginal;
        }
        set
        {
            SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
        }
    }
    bool isCustomer;
    public const string IsCustomerPropertyName = nameof(IsCustomer);
    /// <summary>
    /// ImmediatePostData makes the UI post this value as soon as it is edited, rather than when the
    /// editor loses focus.
    /// </summary>
    [ImmediatePostData]
    public bool IsCustomer
    {
        get
        {
            return isCustomer;
        }
        set
        {
            SetPropertyValue(IsCustomerPropertyName, ref isCustomer, value);
        }
    }
    [Persistent(nameof(IsLegalSubject))]
    bool isLegalSubject;
    public const string IsLegalSubjectPropertyName = nameof(IsLegalSubject);
    [PersistentAlias(nameof(isLegalSubject))]
    public bool IsLegalSubject
    {
        get
        {
            return this.GetCalculatedPropertyValue<bool>(IsLegalSubjectPropertyName, ref isLegalSubject);
        }
    }
    /// <summary>
    /// Returns a boxed bool so it can serve as a CalculatedProperty.UpdateAction. A Person always
    /// yields true. An OrganizationUnit yields true only when its OrganizationUnitType exists and
    /// is itself a legal subject; a null type gives false. Any other subtype gives false.
    /// </summary>
    object CalculateIsLegalSubject()
    {
        return this switch
        {
            Person => true,
            OrganizationUnit ou => ou?.OrganizationUnitType?.IsLegalSubject == true,
            _ => false,
        };
    }
    bool isSupplier;
    public const string IsSupplierPropertyName = nameof(IsSupplier);
    [ImmediatePostData]
    public bool IsSupplier
    {
        get
        {
            return isSupplier;
        }
        set
        {
            SetPropertyValue(IsSupplierPropertyName, ref isSupplier, value);
        }
    }
    string name = string.Empty;
    public const string NamePropertyName = nameof(Name);
    public const int NamePropertySize = 255;
    /// <summary>
    /// Validation fails on Save when Name is empty. NonCloneable keeps a copied party from
    /// inheriting the name.
    /// </summary>
    [RuleRequiredField($"VR_{nameof(Party)}_{NamePropertyName}_RequiredField", DefaultContexts.Save), NonCloneable, Size(NamePropertySize)]
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
        }
    }
    string number = string.Empty;
    public const string NumberPropertyName = nameof(Number);
    public const int NumberPropertySize = 255;
    [Size(NumberPropertySize)]
    public string Number
    {
        get
        {
            return number;
        }
        set
        {
            SetPropertyValue(NumberPropertyName, ref number, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// Overwritten on every save with the name of the current auditable user, so it records who
    /// saved last rather than who created the party.
    /// </summary>
    string objectLastUpdateAuthorName = string.Empty;
    public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;
    [ModelDefault(StModelFormat.AllowEdit, "False"), Size(ObjectLastUpdateAuthorNamePropertySize), NonCloneable, IgnoreSystemObjectValidation, LockingDisabled, ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public string ObjectLastUpdateAuthorName
    {
        get
        {
            return objectLastUpdateAuthorName;
        }
        set
        {
            SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// Filled once at construction from the current auditable user. It stays null when there is no
    /// such user.
    /// </summary>
    int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
    [ModelDefault(StModelFormat.AllowEdit, "False"), ModelDefault(StModelFormat.DisplayFormat, "#,0.##"), ModelDefault(StModelFormat.EditMask, ""), NonCloneable, ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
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
    string objectOwnerName = string.Empty;
    public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
    public const int ObjectOwnerNamePropertySize = 100;
    [ModelDefault(StModelFormat.AllowEdit, "False"), Size(ObjectOwnerNamePropertySize), NonCloneable, ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public string ObjectOwnerName
    {
        get
        {
            return objectOwnerName;
        }
        set
        {
            SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
        }
    }
    string phoneNumber = string.Empty;
    public const string PhoneNumberPropertyName = nameof(PhoneNumber);
    public const int PhoneNumberPropertySize = 255;
    [Size(PhoneNumberPropertySize)]
    public string PhoneNumber
    {
        get
        {
            return phoneNumber;
        }
        set
        {
            SetPropertyValue(PhoneNumberPropertyName, ref phoneNumber, value.TrimToEmptyString());
        }
    }
    public const string PicturePropertyName = nameof(Picture);
    /// <summary>
    /// A delayed property has no backing field in this class. XPO loads the bytes only when Picture
    /// is first read, which keeps large images out of list loads.
    /// </summary>
    [NonCloneable, Delayed(true), ElrivioVisibleInListView(false), ElrivioImageEditor]
    public byte[] Picture
    {
        get
        {
            return GetDelayedPropertyValue<byte[]>(PicturePropertyName);
        }
        set
        {
            SetDelayedPropertyValue<byte[]>(PicturePropertyName, value);
        }
    }
    public const string ShortNamePropertyName = nameof(ShortName);
    public const int ShortNamePropertySize = 20;
    string shortName = string.Empty;
    [Size(ShortNamePropertySize)]
    public string ShortName
    {
        get
        {
            return shortName;
        }
        set
        {
            SetPropertyValue(ShortNamePropertyName, ref shortName, value.TrimToEmptyString());
        }
    }
    public Party(Session session)
        : base(session) { }
    /// <summary>
    /// Calls base first, then sets Guid from ElrivioObjectMetadata.SessionIdentificator. IdOriginal
    /// must be copied after that assignment so that it repeats the new Guid.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();
        // With no auditable user the owner fields are reset explicitly, to null and an empty
        // string.
        var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        if (currentUser != null)
        {
            ObjectOwnerId = currentUser.Id;
            ObjectOwnerName = currentUser.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }
        // Schedules the three calculated properties for evaluation. Without this their persisted
        // fields would keep default false values until something else requested an update.
        this.RegisterPropertyUpdateRequest(HasCommentsPropertyName);
        this.RegisterPropertyUpdateRequest(HasDocumentsPropertyName);
        this.RegisterPropertyUpdateRequest(IsLegalSubjectPropertyName);
        // Runs last, so the default currency is looked up only after the object's identity and
        // owner are set.
        AfterConstructionCore();
    }
    private void AfterConstructionCore()
    {
        UpdatePreferredCurrency();
    }
    protected override void OnLoading()
    {
        base.OnLoading();
    }
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }
    /// <summary>
    /// Adds nothing to the base change handling. Property-specific reactions for parties belong
    /// here, after the base call.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            // Workaround for new resurrected or deserialized objects and for
            // situations when set property Guid to empty string in BO.
            IdOriginal = Guid.ToString();
        }
        // The null-conditional lets a save with no current user through; the result still goes
        // through the trimming setter.
        ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
        // A single timestamp is read once, so a new party gets exactly equal DateInsert and
        // DateUpdate values.
        var now = DateTimeProvider.Now;
        if (IsNewObject)
        {
            // The public properties have no setters, so the fields are written through
            // SetPropertyValue to keep change tracking.
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
        }
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        this.RegisterTagHandling<Party>();
        // Runs after the audit stamps, so the notification sync and the currency default see the
        // final state of this save.
        OnSavingCore();
    }
    /// <summary>
    /// Syncs the notification recipient only in a non-nested session, and only when the party is
    /// new, or Name, Email or (for a Person) User changed, including changes made in nested
    /// sessions. For example, editing only PhoneNumber on an existing party changes no recipient.
    /// IsDeleted is passed on, so a deleted party removes its recipient.
    /// </summary>
    void OnSavingCore()
    {
        if (!ElrivioSession.IsNested && (IsNewObject
            || Changes.IsPropertyChangedIncludingNestedSessions(NamePropertyName)
            || Changes.IsPropertyChangedIncludingNestedSessions(EmailPropertyName)
            || (this is Person person && person.Changes.IsPropertyChangedIncludingNestedSessions(nameof(Person.User)))))
        {
            UpdateNotificationRecipient(Guid, IsDeleted);
        }
        // A deleted party gets no default currency, so no configuration lookup runs for an object
        // that is going away.
        if (!IsDeleted)
            UpdatePreferredCurrency();
    }
    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
        // HandleOnSavedEvent is called only after the base saved logic has run.
        this.HandleOnSavedEvent();
    }
    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
        OnDeletingCore();
    }
    void OnDeletingCore()
    {
        // Unlike the save path, this runs without the nested-session check and always asks for
        // removal of the recipient.
        UpdateNotificationRecipient(Guid, isDeleted: true);
    }
    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }
    public const string CommentsPropertyName = nameof(Comments);
    /// <summary>
    /// Aggregated marks comments as part of the party, so XPO deletes them together with it. The
    /// association name must match the one used in RegisterEntity.
    /// </summary>
    [Aggregated, Association("Party-Comments"), ElrivioVisibleInDetailView(false)]
    public XPCollection<PartyComment> Comments
    {
        get
        {
            return GetCollection<PartyComment>(CommentsPropertyName);
        }
    }
    public const string DocumentLinksPropertyName = nameof(DocumentLinks);
    /// <summary>
    /// Same aggregated ownership as Comments, applied to the party's document links.
    /// </summary>
    [Aggregated, Association("Party-DocumentLinks"), ElrivioVisibleInDetailView(false)]
    public XPCollection<PartyToDocumentLink> DocumentLinks
    {
        get
        {
            return GetCollection<PartyToDocumentLink>(DocumentLinksPropertyName);
        }
    }
    Currency preferredCurrency = null;
    public const string PreferredCurrencyPropertyName = nameof(PreferredCurrency);
    /// <summary>
    /// Exposes the currency key as an alias of PreferredCurrency.Id. The setter works in terms of
    /// the reference: null clears it, and a key with no Currency row throws. For example, setting 7
    /// when no Currency has key 7 raises InvalidOperationException.
    /// </summary>
    [Browsable(false), NonCloneable, PersistentAlias($"{nameof(PreferredCurrency)}.{nameof(Currency.Id)}"), RefId]
    public int? PreferredCurrencyRefId
    {
        get
        {
            return PreferredCurrency?.Id;
        }
        set
        {
            // Incoming values are dropped while loading, because the reference itself is loaded
            // through PreferredCurrency.
            if (IsLoading)
            {
                return;
            }
            if (!value.HasValue)
            {
                PreferredCurrency = null;
                return;
            }
            PreferredCurrency = ElrivioSession.GetObjectByKey<Currency>(value.Value) ??
                throw new InvalidOperationException(@$"The record of type '{nameof(Currency)}' with the key '{value}' was not found!");
        }
    }
    /// <summary>
    /// ImmediatePostData refreshes the UI as soon as a currency is picked. The association's other
    /// end lives on Currency.
    /// </summary>
    [ImmediatePostData, Association("Parties-PreferredCurrency")]
    public Currency PreferredCurrency
    {
        get
        {
            return preferredCurrency;
        }
        set
        {
            SetPropertyValue(PreferredCurrencyPropertyName, ref preferredCurrency, value);
        }
    }
    public void UpdatePreferredCurrency()
    {
        // ??= assigns only when PreferredCurrency is null, so an explicit choice is never
        // replaced. If the configuration's General_DefaultPartyCurrency is null, the property
        // stays null.
        PreferredCurrency ??= ApplicationSetup.GetConfiguration(ElrivioSession).General_DefaultPartyCurrency;
    }
    /// <summary>
    /// Looks in the session's in-memory objects first, so a recipient created earlier in the same
    /// unsaved session is found, and only then queries the data. When isDeleted is true, an
    /// existing, not-yet-deleted recipient is deleted and the return value may be null. Otherwise a
    /// missing recipient is created with guidToSearch and then updated.
    /// </summary>
    public NotificationRecipientEntity UpdateNotificationRecipient(Guid guidToSearch, bool isDeleted)
    {
        var target = ElrivioSession.FindObjectInMemory<NotificationRecipientEntity>(x => x.Guid == guidToSearch)
            ?? ElrivioSession.Query<NotificationRecipientEntity>().FirstOrDefault(x => x.Guid == guidToSearch);
        if (isDeleted)
        {
            if (!target.IsNullOrDeleted())
                target.Delete();
        }
        else
        {
            if (target == null)
            {
                target = new NotificationRecipientEntity(Session);
                target.Guid = guidToSearch;
            }
            // Type, Email and Name are copied on every call, so the recipient always reflects the
            // party's current values rather than those at creation.
            target.TargetType = ((IElrivioObject)this).ToBusinessModelType();
            target.Email = Email;
            target.Name = Name;
            // True only for a Person with a User. Organization units and users-less persons get
            // false.
            target.GenerateApplicationNotifications = this is Person person && person.User != null;
        }
        return target;
    }
    #region ICommentsSupported
    IEnumerable<Comment> ICommentsSupported.Comments
    {
        get
        {
            return Comments;
        }
    }
    /// <summary>
    /// Builds the comment in this party's Session with origin id and type filled in. It is not
    /// saved here; it is committed together with the session.
    /// </summary>
    public PartyComment AddComment(string message)
    {
        return new PartyComment(Session)
        {
            Party = this,
            Message = message,
            OriginObjectId = Guid,
            OriginObjectType = BusinessModelType.Get(ClassInfo.ClassType)
        };
    }
    /// <summary>
    /// Filters PartyComment rows by this party. The inTransaction flag is handed to XPQuery, which
    /// decides whether uncommitted session changes are included.
    /// </summary>
    IQueryable<Comment> ICommentsSupported.CommentsQuery(bool inTransaction)
    {
        return new XPQuery<PartyComment>(Session, inTransaction).Where(x => x.Party == this);
    }
    /// <summary>
    /// Forwards to the public AddComment and returns its PartyComment typed as a Comment.
    /// </summary>
    Comment ICommentsSupported.AddComment(string message)
    {
        return AddComment(message);
    }
    #endregion ICommentsSupported
    #region IDocumentsSupported
    IEnumerable<DocumentLink> IDocumentsSupported.DocumentLinks
    {
        get
        {
            return DocumentLinks;
        }
    }
    /// <summary>
    /// The getter always throws NotSupportedException, so code must never read this property.
    /// According to its message, it exists only for the XAF list editor running in server mode.
    /// </summary>
    [VisibleInReports(false), VisibleInDashboards(false), VisibleInDetailView(false)]
    public XPCollection<DocumentLink> XafDocumentLinks
    {
        get
        {
            throw new NotSupportedException(@$"This is only place holder for XAF list editor. XAF must use Server mode!");
        }
    }
    /// <summary>
    /// Both the provider and its ProvidedDocument must be non-null. An existing, non-deleted link
    /// to the same document is returned instead of a new one, so repeated calls do not duplicate
    /// links. If the first match is deleted, a fresh link is created.
    /// </summary>
    public DocumentLink LinkDocument(IDocumentProvider documentProvider)
    {
        ElrivioArgumentException.ThrowIfNull(documentProvider, nameof(documentProvider));
        ElrivioArgumentException.ThrowIfNull(documentProvider.ProvidedDocument, nameof(documentProvider.ProvidedDocument));
        var documentLink = DocumentLinks.FirstOrDefault(x => x.Document == documentProvider.ProvidedDocument);
        if (documentLink.IsNullOrDeleted())
        {
            documentLink = new PartyToDocumentLink(Session)
            {
                Party = this,
                Document = documentProvider.ProvidedDocument,
                OriginObjectId = Guid,
                OriginObjectType = BusinessModelType.Get(ClassInfo.ClassType)
            };
        }
        return documentLink;
    }
    /// <summary>
    /// Removes every link to the provided document, not just the first one. With no matches,
    /// nothing happens.
    /// </summary>
    public void UnlinkDocument(IDocumentProvider documentProvider)
    {
        ElrivioArgumentException.ThrowIfNull(documentProvider, nameof(documentProvider));
        ElrivioArgumentException.ThrowIfNull(documentProvider.ProvidedDocument, nameof(documentProvider.ProvidedDocument));
        // The matches are copied into an array before any Delete call, so deleting does not change
        // the sequence being enumerated.
        var documentLinks = DocumentLinks.Where(x => x.Document == documentProvider.ProvidedDocument).ToArray();
        if (documentLinks.Length > 0)
        {
            foreach (var item in documentLinks)
            {
                item.Delete();
            }
        }
    }
    #endregion IDocumentsSupported
    /// <summary>
    /// Created on first access over the current Tags string and cached afterwards. Edits through
    /// the collection are written back via the callback into Tags.
    /// </summary>
    TagCollection tagCollection = null;
    [PersistentAlias(nameof(Tags)), ModelDefault(StModelFormat.IsVisibleInDashboards, "False"), PersistentAliasEvaluationVary]
    public TagCollection TagCollection
    {
        get
        {
            return tagCollection ??= new TagCollection(Tags, value =>
            {
                Tags = value;
            });
        }
    }
    /// <summary>
    /// Holds the raw tag text, up to 2000 characters. It is hidden from every view and report;
    /// TagCollection is the structured way to edit it.
    /// </summary>
    [VisibleInReports(false), VisibleInDashboards(false), Size(2000), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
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
    string tags = string.Empty;
    /// <summary>
    /// The interface returns the TagCollection wrapper, not the string property that shares the
    /// name.
    /// </summary>
    TagCollection ITaggingSupported.Tags
    {
        get
        {
            return TagCollection;
        }
    }
    protected override void CheckModel()
    {
        base.CheckModel();
    }
    #region Persistent properties initializations

    /// <summary>
    /// Called for each calculated property, with dispatch by property name. HasComments checks for
    /// PartyComment rows whose Party is this object, and HasDocuments uses the shared document
    /// helper. InitializePropertyCalculation then runs for every property, whichever branch
    /// matched.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
        if (property.PropertyName == HasCommentsPropertyName)
        {
            this.InitializeHasCommentsUpdateFunction<PartyComment>(x => x.Party == this, property);
        }
        else if (property.PropertyName == HasDocumentsPropertyName)
        {
            this.InitializeHasDocumentsUpdateFunction(property);
        }
        InitializePropertyCalculation(property);
    }

    void InitializePropertyCalculation(CalculatedProperty property)
    {
        // Only IsLegalSubject is handled here. Its update action is CalculateIsLegalSubject, which
        // is re-evaluated whenever an update is requested.
        if (property.PropertyName == IsLegalSubjectPropertyName)
        {
            property.UpdateAction = CalculateIsLegalSubject;
        }
    }

    #endregion Persistent properties initializations

    #region Entity definition

    /// <summary>
    /// Repeats the attribute metadata through the fluent builder. Party gets its own table in the
    /// inheritance hierarchy, deferred deletion, optimistic locking, audit, notifications and a
    /// fixed TypeId. Each property entry must stay consistent with the attributes on the matching
    /// member above.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entityBuilder = modelBuilder.Entity<Party>()
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(Guid.Parse("997c5b7e-b20c-49ee-ae2e-485c61230179"));
        // Registered as abstract, matching the class declaration, so only subtypes are
        // instantiated.
        entityBuilder.IsAbstract(true);
        // Registered as a read-only member with only a getter. Timestamps are kept out of audit
        // and notifications because every save changes them.
        entityBuilder.Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyDataMember)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<DateTime?>(DateSafelyDeletedPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.DateSafelyDeleted)
            .Setter((obj, value) => obj.DateSafelyDeleted = value)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.ReadOnlyDataMember)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<string>(DescriptionPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Description)
            .Setter((obj, value) => obj.Description = value)
            .Size(DescriptionPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<string>(EmailPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Email)
            .Setter((obj, value) => obj.Email = value)
            .Size(EmailPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        // Calculated flags are registered as aggregate properties with getters only, yet they
        // remain audited and notifiable.
        entityBuilder.Property<bool>(HasCommentsPropertyName)
            .MemberType(ElrivioMemberType.AggregateProperty)
            .Getter(x => x.HasComments)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<bool>(HasDocumentsPropertyName)
            .MemberType(ElrivioMemberType.AggregateProperty)
            .Getter(x => x.HasDocuments)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The key is excluded from audit and notifications.
        entityBuilder.Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        entityBuilder.Property<bool>(IsCustomerPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.IsCustomer)
            .Setter((obj, value) => obj.IsCustomer = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<bool>(IsLegalSubjectPropertyName)
            .MemberType(ElrivioMemberType.AggregateProperty)
            .Getter(x => x.IsLegalSubject)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<bool>(IsSupplierPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.IsSupplier)
            .Setter((obj, value) => obj.IsSupplier = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Name)
            .Setter((obj, value) => obj.Name = value)
            .Size(NamePropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        entityBuilder.Property<string>(NumberPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Number)
            .Setter((obj, value) => obj.Number = value)
            .Size(NumberPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Ownership and author fields are stamped by the class itself, so they are excluded from
        // audit and notifications.
        entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ObjectOwnerNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entityBuilder.Property<string>(PhoneNumberPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.PhoneNumber)
            .Setter((obj, value) => obj.PhoneNumber = value)
            .Size(PhoneNumberPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Delayed(true) here mirrors the Delayed attribute on Picture.
        entityBuilder.Property<byte[]>(PicturePropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.Picture)
            .Setter((obj, value) => obj.Picture = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .Delayed(true);
        entityBuilder.Property<string>(ShortNamePropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Getter(x => x.ShortName)
            .Setter((obj, value) => obj.ShortName = value)
            .Size(ShortNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Directional aggregated associations, whose names must equal those in the Association
        // attributes on Comments and DocumentLinks.
        entityBuilder
            .Property<XPCollection<PartyComment>>(CommentsPropertyName)
            .Association("Party-Comments", AssociationType.Directional)
            .Aggregated(true)
            .Getter(x => x.Comments)
            ;
        entityBuilder
            .Property<XPCollection<PartyToDocumentLink>>(DocumentLinksPropertyName)
            .Association("Party-DocumentLinks", AssociationType.Directional)
            .Aggregated(true)
            .Getter(x => x.DocumentLinks)
            ;
        // PreferredCurrency is registered as a many-to-one association.
        entityBuilder.Property<Currency>(PreferredCurrencyPropertyName)
            .MemberType(ElrivioMemberType.DataMember)
            .Association("Parties-PreferredCurrency", AssociationType.ManyToOne)
            .Getter(x => x.PreferredCurrency)
            .Setter((obj, value) => obj.PreferredCurrency = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion Entity definition
}
