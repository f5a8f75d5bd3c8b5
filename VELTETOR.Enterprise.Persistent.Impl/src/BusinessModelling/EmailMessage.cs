using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Emailing;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling {

  [XafDefaultProperty( SubjectPropertyName )]
  [DeferredDeletion( true )]
  public class EmailMessage : ElrivioBaseObject, IDateInsertUpdate, IDocumentsSupported, IPersistentPropertyCalculatorOwner, IInt32RootObject, IElrivioRootObject, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor {

    /// <summary>
    /// Default value for the <see cref="ResendCount"/> property to be set when object is created.
    /// </summary>
    public const short ResendCountDefaultValue = 0;

    /// <summary>
    /// Default value for the <see cref="ResendMaxCount"/> property to be set when object is created.
    /// </summary>
    public const short ResendMaxCountDefaultValue = 17;

    /// <summary>
    /// Name of the <see cref="Body"/> property used for data-binding.
    /// </summary>
    public const String BodyPropertyName = "Body";

    /// <summary>
    /// Size of the <see cref="Body"/> persistent property used for data-binding.
    /// </summary>
    public const int BodyPropertySize = -1;

    private string body = string.Empty;

    /// <summary>
    /// Gets or sets the body of the mail.
    /// </summary>
    [Size( BodyPropertySize )]
    public string Body {
      get {
        return body;
      }
      set {
        // The value is trimmed before it is stored, so leading and trailing whitespace is never
        // saved. The Size of -1 lets the body be of unlimited length.
        SetPropertyValue( BodyPropertyName, ref body, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="BodyFormat"/> property used for data-binding.
    /// </summary>
    public const String BodyFormatPropertyName = "BodyFormat";
    private MailBodyFormat bodyFormat;

    /// <summary>
    /// Gets or sets the format of the mail body.
    /// </summary>
    [ImmediatePostData]
    public MailBodyFormat BodyFormat {
      get {
        return bodyFormat;
      }
      set {
        SetPropertyValue<MailBodyFormat>( BodyFormatPropertyName, ref bodyFormat, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="DateInsert"/> property used for data-binding.
    /// </summary>
    public const String DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// This field is mapped under the column name DateInsert. It is written only through
        /// SetPropertyValue in OnSavingInternal, and the property itself is read-only.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        /// <summary>
        /// Gets the date when the new mail was created.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert => dateInsert;

    /// <summary>
    /// Name of the <see cref="DateSuccessfullySent"/> property used for data-binding.
    /// </summary>
    public const String DateSuccessfullySentPropertyName = "DateSuccessfullySent";
    private Nullable<DateTime> dateSuccessfullySent;

    /// <summary>
    /// Gets or sets the date when the mail was successfully sent.
    /// </summary>
    [ModelDefault( "DisplayFormat", "G" )]
    [ModelDefault( "EditMask", "G" )]
    [ValueConverter( typeof(GeneralDateTimeConverter) )]
    public Nullable<DateTime> DateSuccessfullySent {
      get {
        return dateSuccessfullySent;
      }
      set {
        SetPropertyValue( DateSuccessfullySentPropertyName, ref dateSuccessfullySent, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="DateUpdate"/> property used for data-binding.
    /// </summary>
    public const String DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// This field is written only in OnSavingInternal, on every save. Locking is disabled for
        /// the property, so a timestamp change alone does not count as a conflicting edit.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        /// <summary>
        /// Gets the date when the mail was modified.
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
        public DateTime DateUpdate => dateUpdate;

    /// <summary>
    /// Name of the <see cref="From"/> property used for data-binding.
    /// </summary>
    public const String FromPropertyName = "From";

    /// <summary>
    /// Size of the <see cref="From"/> persistent property used for data-binding.
    /// </summary>
    public const int FromPropertySize = 255;

    private string from = string.Empty;

    /// <summary>
    /// Gets or sets the sender address of the mail.
    /// </summary>
    [Size( FromPropertySize )]
    public string From {
      get {
        return from;
      }
      set {
        SetPropertyValue( FromPropertyName, ref from, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="Guid"/> property used for data-binding.
    /// </summary>
    public const String GuidPropertyName = "Guid";
    private Guid guid;

    /// <summary>
    /// Gets or sets the unique identifier of the mail.
    /// </summary>
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    [NonCloneable]
    [Indexed( "GCRecord", Unique = true )]
    public Guid Guid {
      get {
        return guid;
      }
      set {
        SetPropertyValue( GuidPropertyName, ref guid, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="Id"/> property used for data-binding.
    /// </summary>
    public const String IdPropertyName = "Id";
    private Int32 id;

    /// <summary>
    /// Gets or sets the key of the mail.
    /// </summary>
    [Key( true )]
    [ModelDefault( "DisplayFormat", "#,0.##" )]
    [ModelDefault( "EditMask", "" )]
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    public Int32 Id {
      get {
        return id;
      }
      set {
        id = value;
      }
    }

    /// <summary>
    /// Name of the <see cref="IdOriginal"/> property used for data-binding.
    /// </summary>
    public const String IdOriginalPropertyName = "IdOriginal";

    /// <summary>
    /// Size of the <see cref="IdOriginal"/> persistent property used for data-binding.
    /// </summary>
    public const int IdOriginalPropertySize = 255;

    private string idOriginal = string.Empty;

    /// <summary>
    /// Gets or sets the original identifier of the mail.
    /// </summary>
    [ModelDefault( "AllowEdit", "False" )]
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    [NonCloneable]
    [Indexed( "GCRecord", Unique = true )]
    [Size( IdOriginalPropertySize )]
    [LocalizableData( false )]
    public string IdOriginal {
      get {
        return idOriginal;
      }
      set {
        SetPropertyValue( IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="Importance"/> property used for data-binding.
    /// </summary>
    public const String ImportancePropertyName = "Importance";
    private MailImportance importance;

    /// <summary>
    /// Gets or sets the importance of the mail.
    /// </summary>
    [ImmediatePostData]
    public MailImportance Importance {
      get {
        return importance;
      }
      set {
        SetPropertyValue<MailImportance>( ImportancePropertyName, ref importance, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="MailMessageState"/> property used for data-binding.
    /// </summary>
    public const String MailMessageStatePropertyName = "MailMessageState";
    private MailMessageState mailMessageState;

    /// <summary>
    /// Gets or sets the state of the mail.
    /// </summary>
    [ImmediatePostData]
    [Indexed( Unique = false )]
    public MailMessageState MailMessageState {
      get {
        return mailMessageState;
      }
      set {
        SetPropertyValue<MailMessageState>( MailMessageStatePropertyName, ref mailMessageState, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="ObjectLastUpdateAuthorName"/> property used for data-binding.
    /// </summary>
    public const String ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

    /// <summary>
    /// Size of the <see cref="ObjectLastUpdateAuthorName"/> persistent property used for data-binding.
    /// </summary>
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    private string objectLastUpdateAuthorName = string.Empty;

    /// <summary>
    /// Gets or sets the name of the user who last updated the mail.
    /// </summary>
    [ModelDefault( "AllowEdit", "False" )]
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [Size( ObjectLastUpdateAuthorNamePropertySize )]
    public string ObjectLastUpdateAuthorName {
      get {
        return objectLastUpdateAuthorName;
      }
      set {
        SetPropertyValue( ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="ObjectOwnerId"/> property used for data-binding.
    /// </summary>
    public const String ObjectOwnerIdPropertyName = "ObjectOwnerId";
    private Nullable<Int32> objectOwnerId;

    /// <summary>
    /// Gets or sets the identifier of the owner of the mail.
    /// </summary>
    [ModelDefault( "AllowEdit", "False" )]
    [ModelDefault( "DisplayFormat", "#,0.##" )]
    [ModelDefault( "EditMask", "" )]
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    [NonCloneable]
    public Nullable<Int32> ObjectOwnerId {
      get {
        return objectOwnerId;
      }
      set {
        SetPropertyValue( ObjectOwnerIdPropertyName, ref objectOwnerId, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="ObjectOwnerName"/> property used for data-binding.
    /// </summary>
    public const String ObjectOwnerNamePropertyName = "ObjectOwnerName";

    /// <summary>
    /// Size of the <see cref="ObjectOwnerName"/> persistent property used for data-binding.
    /// </summary>
    public const int ObjectOwnerNamePropertySize = 100;

    private string objectOwnerName = string.Empty;

    /// <summary>
    /// Gets or sets the name of the owner of the mail.
    /// </summary>
    [ModelDefault( "AllowEdit", "False" )]
    [ElrivioVisibleInDetailView( false )]
    [ElrivioVisibleInListView( false )]
    [ElrivioVisibleInLookupListView( false )]
    [NonCloneable]
    [Size( ObjectOwnerNamePropertySize )]
    public string ObjectOwnerName {
      get {
        return objectOwnerName;
      }
      set {
        SetPropertyValue( ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="Priority"/> property used for data-binding.
    /// </summary>
    public const String PriorityPropertyName = "Priority";
    private MailPriority priority;

    /// <summary>
    /// Gets or sets the priority of the mail.
    /// </summary>
    [ImmediatePostData]
    public MailPriority Priority {
      get {
        return priority;
      }
      set {
        SetPropertyValue<MailPriority>( PriorityPropertyName, ref priority, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="ReplyTo"/> property used for data-binding.
    /// </summary>
    public const String ReplyToPropertyName = "ReplyTo";

    /// <summary>
    /// Size of the <see cref="ReplyTo"/> persistent property used for data-binding.
    /// </summary>
    public const int ReplyToPropertySize = 255;

    private string replyTo = string.Empty;

    /// <summary>
    /// Gets or sets the reply-to addresses of the mail.
    /// </summary>
    [Size( ReplyToPropertySize )]
    public string ReplyTo {
      get {
        return replyTo;
      }
      set {
        SetPropertyValue( ReplyToPropertyName, ref replyTo, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="ResendCount"/> property used for data-binding.
    /// </summary>
    public const String ResendCountPropertyName = "ResendCount";
    /// <summary>
    /// The shown range is 0 to 100. New messages start at ResendCountDefaultValue, which is 0.
    /// </summary>
    private Int16 resendCount;

    /// <summary>
    /// Gets or sets how many times the mail was resent.
    /// </summary>
    [ModelDefault( "DisplayFormat", "#,0.##" )]
    [ModelDefault( "EditMask", "" )]
    [ModelDefault( "MinValue", "0" )]
    [ModelDefault( "MaxValue", "100" )]
    [Indexed( Unique = false )]
    public Int16 ResendCount {
      get {
        return resendCount;
      }
      set {
        SetPropertyValue<Int16>( ResendCountPropertyName, ref resendCount, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="ResendMaxCount"/> property used for data-binding.
    /// </summary>
    public const String ResendMaxCountPropertyName = "ResendMaxCount";
    /// <summary>
    /// New messages start at ResendMaxCountDefaultValue, which is 17. The editor bounds are 0 to
    /// 100.
    /// </summary>
    private Int16 resendMaxCount;

    /// <summary>
    /// Gets or sets how many times the mail may be resent at most.
    /// </summary>
    [ModelDefault( "DisplayFormat", "#,0.##" )]
    [ModelDefault( "EditMask", "" )]
    [ModelDefault( "MinValue", "0" )]
    [ModelDefault( "MaxValue", "100" )]
    public Int16 ResendMaxCount {
      get {
        return resendMaxCount;
      }
      set {
        SetPropertyValue<Int16>( ResendMaxCountPropertyName, ref resendMaxCount, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="ScheduledDeliveryDate"/> property used for data-binding.
    /// </summary>
    public const String ScheduledDeliveryDatePropertyName = "ScheduledDeliveryDate";
    private Nullable<DateTime> scheduledDeliveryDate;

    /// <summary>
    /// Gets or sets the date when the mail is scheduled to be delivered.
    /// </summary>
    [ModelDefault( "DisplayFormat", "G" )]
    [ModelDefault( "EditMask", "G" )]
    [ValueConverter( typeof(GeneralDateTimeConverter) )]
    public Nullable<DateTime> ScheduledDeliveryDate {
      get {
        return scheduledDeliveryDate;
      }
      set {
        SetPropertyValue( ScheduledDeliveryDatePropertyName, ref scheduledDeliveryDate, value );
      }
    }

    /// <summary>
    /// Name of the <see cref="Subject"/> property used for data-binding.
    /// </summary>
    public const String SubjectPropertyName = "Subject";

    /// <summary>
    /// Size of the <see cref="Subject"/> persistent property used for data-binding.
    /// </summary>
    public const int SubjectPropertySize = 2048;

    private string subject = string.Empty;

    /// <summary>
    /// Gets or sets the subject of the mail.
    /// </summary>
    [Size( SubjectPropertySize )]
    public string Subject {
      get {
        return subject;
      }
      set {
        SetPropertyValue( SubjectPropertyName, ref subject, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="To"/> property used for data-binding.
    /// </summary>
    public const String ToPropertyName = "To";

    /// <summary>
    /// Size of the <see cref="To"/> persistent property used for data-binding.
    /// </summary>
    public const int ToPropertySize = 255;

    /// <summary>
    /// The To column is limited to 255 characters, and that limit covers the whole ';'-separated
    /// list of recipients together.
    /// </summary>
    private string to = string.Empty;

    /// <summary>
    /// Gets or sets the recipients of the mail.
    /// </summary>
    [Size( ToPropertySize )]
    public string To {
      get {
        return to;
      }
      set {
        SetPropertyValue( ToPropertyName, ref to, value.TrimToEmptyString() );
      }
    }

    /// <summary>
    /// Name of the <see cref="HasDocuments"/> property used for data-binding.
    /// </summary>
    public const String HasDocumentsPropertyName = "HasDocuments";

        /// <summary>
        /// This field stores the calculated value. The getter returns it through
        /// GetCalculatedPropertyValue, which refreshes it when an update has been requested.
        /// </summary>
        [Persistent("HasDocuments")]
        private bool hasDocuments;
        /// <summary>
        /// Gets whether there are associated documents.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [PersistentAlias("hasDocuments")]
        public Boolean HasDocuments => this.GetCalculatedPropertyValue( HasDocumentsPropertyName, ref hasDocuments );

    /// <summary>
    /// Name of the <see cref="DocumentLinks"/> property used for data-binding.
    /// </summary>
    public const String DocumentLinksPropertyName = "DocumentLinks";

        /// <summary>
        /// The links are aggregated, so they belong to this message and are deleted together with
        /// it.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [Aggregated]
        [Association("EmailMessage-DocumentLinks")]
        public XPCollection<EmailMessageToDocumentLink> DocumentLinks => GetCollection<EmailMessageToDocumentLink>( DocumentLinksPropertyName );

    public EmailMessage( Session session ) : base( session ) {
    }

    protected override void AfterConstructionInternal() {
      base.AfterConstructionInternal();
      // Guid comes from the session identificator, and IdOriginal is taken from it. Both must be
      // assigned in this order, because IdOriginal reads Guid.
      Guid = ElrivioObjectMetadata.SessionIdentificator;
      IdOriginal = Guid.ToString();
      // The owner is recorded from the security user present at creation. With no user, the owner
      // is explicitly null and the name is empty.
      IElrivioSecurityUser elrivioSecurityUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
      if( elrivioSecurityUser!=null ) {
        ObjectOwnerId = elrivioSecurityUser.Id;
        ObjectOwnerName = elrivioSecurityUser.Name;
      } else {
        ObjectOwnerId = null;
        ObjectOwnerName = string.Empty;
      }
      ResendCount = ResendCountDefaultValue;
      ResendMaxCount = ResendMaxCountDefaultValue;
      // HasDocuments is a calculated persistent value. The update request is registered at
      // construction so that it is recalculated; its function is attached in
      // InitializePersistentPropertyCalculations.
      this.RegisterPropertyUpdateRequest( HasDocumentsPropertyName );
      // Mail defaults are applied after the audit and identity fields have been set. From is taken
      // from the outgoing address in the system configuration, and a new message always starts as
      // a Draft.
      AfterConstructionCore();
    }

    private void AfterConstructionCore() {
      From = SystemSetup.GetConfiguration(ElrivioSession).Mail_OutgoingMailAddress;
      MailMessageState = MailMessageState.Draft;
      Priority = MailPriority.Normal;
      Importance = MailImportance.Normal;
    }

    protected override void OnLoading() {
      base.OnLoading();
    }

    protected override void OnLoaded() {
      base.OnLoaded();
    }

    protected override void OnChangedInternal( ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue ) {
      base.OnChangedInternal( memberInfo, propertyName, oldValue, newValue );
    }

    protected override void OnSavingInternal() {
      base.OnSavingInternal();
      // IdOriginal is filled in again from Guid if it was cleared after construction. This keeps
      // it non-blank, which matters because it is indexed as unique together with GCRecord.
      if( string.IsNullOrWhiteSpace(IdOriginal) ) {
        IdOriginal = Guid.ToString();
      }
      // The last author is written on every save. When no auditable user is current, the
      // null-conditional passes null to the setter, which trims the value through
      // TrimToEmptyString.
      ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
      DateTime now = DateTimeProvider.Now;
      // DateInsert is set only on the first save, while DateUpdate is set on every save. Both use
      // the same timestamp, so a new message has equal insert and update dates.
      if( IsNewObject ) {
        SetPropertyValue(DateInsertPropertyName ,ref dateInsert, now );
      }
      SetPropertyValue(DateUpdatePropertyName ,ref dateUpdate, now );
    }

    protected override void OnSavedInternal() {
      base.OnSavedInternal();
    }

    protected override void OnDeletingInternal() {
      base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal() {
      base.OnDeletedInternal();
    }


    /// <summary>
    /// Checks the property to test whether it is necessary and eventually initializes the update function.
    /// </summary>
    /// <param name="property">The property to be checked.</param>
    public override void InitializePersistentPropertyCalculations( CalculatedProperty property ) {
      base.InitializePersistentPropertyCalculations(property);
      // Only the HasDocuments property gets an update function here; any other calculated property
      // is left to the base class.
      if( property.PropertyName==HasDocumentsPropertyName ) {
        this.InitializeHasDocumentsUpdateFunction(property);
      }
    }

    public override String ToString() {
      // An empty subject falls back to the base text, so a message without a subject still has a
      // display value.
      if( !string.IsNullOrEmpty( Subject ) ) {
        return Subject;
      }
      return base.ToString();
    }

    protected override void CheckModel() {
      base.CheckModel();
      CheckModelCore();
    }

    private void CheckModelCore() {
      // A message may be saved as a draft without recipients. Only the Waiting state requires a
      // non-blank To, so switching the state to Waiting without recipients makes the save fail.
      if( MailMessageState==MailMessageState.Waiting && string.IsNullOrWhiteSpace( To ) ) {
          throw ModelValidationException.User( $"{LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Mail_EmailMessage_CheckModel_UnableToSaveMailDueToMissingRecipient}" );
      }
      if( MailMessageState==MailMessageState.Waiting ) {
        // In the Waiting state the sender must be non-blank and pass IsValidEmail. Drafts are
        // saved with any sender value, including an empty one.
        if( string.IsNullOrWhiteSpace( From ) || !From.IsValidEmail() ) {
          throw ModelValidationException.User( $"{LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Mail_EmailMessage_CheckModel_UnableToSaveEmailDueToMissingSender}"  );
        }
      }
      IMailConfiguration mailConfiguration = SystemSetup.GetMailConfiguration(ElrivioSession);
      // The count check uses every link, including links whose Document is null. The size checks
      // below only use links that have a document, so a link without a document adds to the count
      // but not to the size.
      if( DocumentLinks.Count>mailConfiguration.MaxAttachmentCount ) {
        throw ModelValidationException.User( String.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Mail_EmailMessage_CheckModel_UnableToSaveMailDueToExceededMaximumCountOfAllAttachments, mailConfiguration.MaxAttachmentCount));
      }
      // Documents are collected once into an array so the total and per-file checks work on the
      // same set. If no link has a document, both size checks are skipped.
      Document[] documents = DocumentLinks.Where( x => x.Document!=null ).Select( x => x.Document ).ToArray();
      if( documents.Length>0 ) {
        Int64 totalAttachmentsSize = documents.Sum( x => x.Size );
        // The total is compared against the configured limit for all attachments together; the
        // second format argument is that limit divided by 1000000 with integer division, so a
        // limit of 25000000 is shown as 25 and 2500000 as 2, the remainder being dropped.
        if( totalAttachmentsSize>mailConfiguration.MaxAllAttachmentsSize ) {
          throw ModelValidationException.User( String.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Mail_EmailMessage_CheckModel_UnableToSaveMailDueToExceededMaximumSizeOfAllAttachments, mailConfiguration.MaxAllAttachmentsSize, mailConfiguration.MaxAllAttachmentsSize/1000000));
        }
      }
      if( documents.Length>0 ) {
        foreach( Document document in documents ) {
          // Each document is checked on its own against the per-attachment limit, after the total
          // check. A message can pass the total check yet fail here when one file alone is over
          // the single-file limit. The shown megabyte value is integer-divided by 1000000 in the
          // same way.
          if( document.Size>mailConfiguration.MaxAttachmentSize ) {
            throw ModelValidationException.User( String.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_Mail_EmailMessageAttachment_CheckModel_EmailAttachmentIsTooLarge, mailConfiguration.MaxAttachmentSize, mailConfiguration.MaxAttachmentSize/1000000));
          }
        }
      }
    }

    /// <summary>
    /// This explicit implementation exposes the aggregated links as plain DocumentLink items to
    /// callers that use IDocumentsSupported.
    /// </summary>
    System.Collections.Generic.IEnumerable<DocumentLink> IDocumentsSupported.DocumentLinks {
      get {
        return DocumentLinks;
      }
    }

    /// <summary>
    /// Gets document links associated with this mail message.
    /// </summary>
    [VisibleInDashboards(false)]
    [VisibleInReports(false)]
    [VisibleInDetailView(false)]
        public XPCollection<DocumentLink> XafDocumentLinks {
      get {
        // This getter always throws. The property exists only for the list editor, and any code
        // that reads it fails.
        throw new NotSupportedException( "This is only place holder for XAF list editor. XAF must use Server mode!" );
      }
    }

    /// <summary>
    /// Returns the existing link for the provided document, or creates one, so linking the same
    /// document twice does not add a second link. A link that is found but deleted is replaced by a
    /// new one. Throws when the provider or its document is null.
    /// </summary>
    public DocumentLink LinkDocument( IDocumentProvider documentProvider ) {
      ElrivioArgumentException.ThrowIfNull( documentProvider, nameof(documentProvider) );
      ElrivioArgumentException.ThrowIfNull( documentProvider.ProvidedDocument, $"{nameof(documentProvider)}.{nameof(documentProvider.ProvidedDocument)}" );
      EmailMessageToDocumentLink link = DocumentLinks.FirstOrDefault( x => x.Document==documentProvider.ProvidedDocument );
      // IsNullOrDeleted covers both the case where no link matched and the case where the match is
      // marked as deleted.
      if( link.IsNullOrDeleted() ) {
        link = new EmailMessageToDocumentLink( Session ) {
          EmailMessage = this,
          Document = documentProvider.ProvidedDocument,
          OriginObjectId = Guid,
          OriginObjectType = BusinessModelType.Get( ClassInfo.ClassType )
        };
      }
      return link;
    }

    /// <summary>
    /// Deletes every link to the provided document, including duplicates. Nothing happens when
    /// there is none. Throws when the provider or its document is null.
    /// </summary>
    public void UnlinkDocument( IDocumentProvider documentProvider ) {
      ElrivioArgumentException.ThrowIfNull( documentProvider, nameof(documentProvider) );
      ElrivioArgumentException.ThrowIfNull( documentProvider.ProvidedDocument, $"{nameof(documentProvider)}.{nameof(documentProvider.ProvidedDocument)}" );
      EmailMessageToDocumentLink[] links = DocumentLinks.Where( x => x.Document==documentProvider.ProvidedDocument ).ToArray();
      if( links.Length>0 ) {
        foreach( EmailMessageToDocumentLink link in links ) {
          link.Delete();
        }
      }
    }

    public Emailing.MailMessage ConvertToMailMessage() {
      Emailing.MailMessage mailMessage = Emailing.MailMessage.Create(this.Subject, this.Body);
      mailMessage.Importance = Importance;
      mailMessage.Priority = Priority;
      mailMessage.BodyFormat = BodyFormat;
      // The sender is set only when From holds text. Otherwise the MailMessage keeps whatever
      // sender Create assigns.
      if (string.IsNullOrWhiteSpace(this.From)==false) {
        //use of custom email address
        mailMessage.SetFromAddress(this.From);
      }
      foreach (string item in SplitBySeparator(this.To)) {
        mailMessage.AddToRecipient(item);
      }
      foreach (string item in SplitBySeparator(this.ReplyTo)) {
        mailMessage.AddReplyToAddress(item);
      }
      // Documents whose IsLink is true, and links without a document, are left out of the sent
      // mail. They still count toward the attachment limits checked before saving. The content of
      // each document is read in full into memory here.
      foreach (Document item in DocumentLinks.Where(x=>x.Document!=null && x.Document.IsLink==false).Select(x=>x.Document)) {
        byte[] data = item.GetContent();
        MailAttachment attachment = Emailing.MailAttachment.FromBytes(item.Name, data);
        mailMessage.Attachments.Add(attachment);
      }
      return mailMessage;
    }

    /// <summary>
    /// Splits on ';' and trims each part. Parts that are empty after trimming are skipped, and a
    /// null or blank input yields nothing, so callers can loop over the result without checking it
    /// first.
    /// </summary>
    IEnumerable<string> SplitBySeparator(string recipients) {
      if (string.IsNullOrWhiteSpace(recipients) == false) {
        foreach (string item in recipients.Split(';')) {
          string value = item.TrimToNull();
          if (value != null) {
            yield return value;
          }
        }
      }
    }

    /// <summary>
    /// This registration must match the attributes on the class: the same names, sizes, converters,
    /// and non-cloneable flags. The TypeId identifies the entity type and must stay the same once
    /// data exists.
    /// </summary>
    public static void RegisterEntity( ModelBuilder modelBuilder ) {
      EntityBuilder<EmailMessage> entity = modelBuilder.Entity<EmailMessage>().
        MapInheritance(MapInheritanceType.OwnTable).
        DeferredDeletion(true).
        OptimisticLocking(true).
        IsAuditable(true).
        XafDefaultProperty(SubjectPropertyName).
        IsNotifiable(true).
        TypeId(new Guid("7a444241-e018-41e7-997e-182a50b772ba"));
      entity.Constructor(x => new EmailMessage(x!.Session));
      entity.ModelSource(Xpo.Model.XpoModelSource.Unknown);
      entity.Property<string>(BodyPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Body).Setter((obj, value) => obj.Body = value).Size(EmailMessage.BodyPropertySize).IsAuditable(true).IsNotifiable(true);
      entity.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateInsert).ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<Nullable<DateTime>>(DateSuccessfullySentPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.DateSuccessfullySent).Setter((obj, value) => obj.DateSuccessfullySent = value).ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter)).IsAuditable(true).IsNotifiable(true);
      entity.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateUpdate).ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<string>(FromPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.From).Setter((obj, value) => obj.From = value).Size(EmailMessage.FromPropertySize).IsAuditable(true).IsNotifiable(true);
      entity.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
      // HasDocuments is registered as calculated-persistent and has no setter. It is changed only
      // through the calculation function.
      entity.Property<bool>(HasDocumentsPropertyName).MemberType(ElrivioMemberType.CalculatedPersistent).Getter(x => x.HasDocuments).IsAuditable(true).IsNotifiable(true);
      entity.Property<Int32>(IdPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(EmailMessage.IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
      entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(EmailMessage.ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<Nullable<Int32>>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(EmailMessage.ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
      entity.Property<string>(ReplyToPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ReplyTo).Setter((obj, value) => obj.ReplyTo = value).Size(EmailMessage.ReplyToPropertySize).IsAuditable(true).IsNotifiable(true);
      entity.Property<Int16>(ResendCountPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ResendCount).Setter((obj, value) => obj.ResendCount = value).IsAuditable(true).IsNotifiable(true);
      entity.Property<Int16>(ResendMaxCountPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ResendMaxCount).Setter((obj, value) => obj.ResendMaxCount = value).IsAuditable(true).IsNotifiable(true);
      entity.Property<Nullable<DateTime>>(ScheduledDeliveryDatePropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.ScheduledDeliveryDate).Setter((obj, value) => obj.ScheduledDeliveryDate = value).ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter)).IsAuditable(true).IsNotifiable(true);
      entity.Property<string>(SubjectPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Subject).Setter((obj, value) => obj.Subject = value).Size(EmailMessage.SubjectPropertySize).IsAuditable(true).IsNotifiable(true);
      entity.Property<string>(ToPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.To).Setter((obj, value) => obj.To = value).Size(EmailMessage.ToPropertySize).IsAuditable(true).IsNotifiable(true);
      entity.Property<MailBodyFormat>(BodyFormatPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.BodyFormat).Setter((obj, value) => obj.BodyFormat = value).IsAuditable( true).IsNotifiable( true );
      // The association name must match the Association attribute on DocumentLinks and the
      // corresponding name on the link class.
      entity.Property<XPCollection<EmailMessageToDocumentLink>>(DocumentLinksPropertyName).Association("EmailMessage-DocumentLinks", Xpo.Model.Core.AssociationType.OneToMany).Aggregated(true).Getter(x => x.DocumentLinks);
      entity.Property<MailImportance>(ImportancePropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Importance).Setter((obj, value) => obj.Importance = value).IsAuditable(true).IsNotifiable(true);
      entity.Property<MailMessageState>(MailMessageStatePropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.MailMessageState).Setter((obj, value) => obj.MailMessageState = value).IsAuditable(true).IsNotifiable(true);
      entity.Property<MailPriority>(PriorityPropertyName).MemberType(ElrivioMemberType.General).Getter(x => x.Priority).Setter((obj, value) => obj.Priority = value).IsAuditable(true).IsNotifiable(true);
    }
  }
}
