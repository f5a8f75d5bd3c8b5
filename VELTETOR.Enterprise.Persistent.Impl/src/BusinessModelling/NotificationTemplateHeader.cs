 /*
  * Defines a persisted template header: a name, a description, Liquid header and footer text,
  * audit fields and a one-to-many collection of NotificationTemplate objects. When a new object is
  * constructed it takes a Guid from the session metadata, copies its string form into IdOriginal,
  * and records the current security user as owner. Before each save it fills a blank IdOriginal
  * again, records the last update author, and stamps the insert and update dates from one shared
  * timestamp. RegisterEntity repeats the attribute-declared members on a ModelBuilder entity,
  * using the same name and size constants, so both descriptions of the class must be changed
  * together.
  */
 #region using

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;

#endregion

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Deferred deletion marks deleted rows through GCRecord instead of removing them, which is why
    /// the unique indexes below are paired with GCRecord; RegisterEntity sets the same flag.
    /// </summary>
    [DeferredDeletion(true)]
    public sealed class NotificationTemplateHeader : ElrivioBaseObject,
        IInt32ApplicationObject,
        IIntIdentifiedObject
    {
        #region Constructor

        /// <summary>
        /// This constructor only passes the session on; defaults for new objects are set in
        /// AfterConstructionInternal.
        /// </summary>
        public NotificationTemplateHeader(Session session) : base(session)
        {
        }

        #endregion

        #region Property Strings

        /// <summary>
        /// These names serve as column names in the Persistent attributes, as the keys passed to
        /// SetPropertyValue and as the keys in RegisterEntity, so renaming one affects all three.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        /// <summary>
        /// The Size attributes on the properties and RegisterEntity both read the sizes here.
        /// </summary>
        public const int DescriptionPropertySize = 2000;
        public const string FooterPropertyName = "Footer";
        /// <summary>
        /// -1 is the value of SizeAttribute.Unlimited, so RegisterEntity gives Footer and Header
        /// the same unlimited size that their attributes declare.
        /// </summary>
        public const int FooterPropertySize = -1;
        public const string GuidPropertyName = "Guid";
        public const string HeaderPropertyName = "Header";
        public const int HeaderPropertySize = -1;
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        public const string NotificationTemplatesPropertyName = "NotificationTemplates";

        #endregion

        #region Fields

        /// <summary>
        /// String fields start as empty strings, so a new object returns "" rather than null before
        /// any setter runs.
        /// </summary>
        private string description = String.Empty;

        private string footer = String.Empty;

        private string header = String.Empty;

        private string idOriginal = String.Empty;

        private string name = String.Empty;

        private string objectLastUpdateAuthorName = String.Empty;

        private string objectOwnerName = String.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// The preview has no backing field and is rebuilt on every read by joining Header and
        /// Footer with no separator, e.g. "&lt;p&gt;Hi" plus "&lt;/p&gt;" gives
        /// "&lt;p&gt;Hi&lt;/p&gt;".
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        [EditorAlias("ELRIVIO HtmlTemplateStringEditor")]
        public string HtmlPreview
        {
            get { return Header + Footer; }
        }

        /// <summary>
        /// DateInsert is read-only from outside; the PersistentAlias points criteria at the private
        /// field, and only OnSavingInternal writes that field, on the first save.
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
        /// This private field is the stored column named DateInsert; values pass through
        /// GeneralDateTimeConverter when read and written.
        /// </summary>
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// DateUpdate is rewritten on every save, so it is hidden from all views and carries the
        /// same alias and converter pattern as DateInsert.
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

        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return description; }
            set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); }
        }

        [CodeEditorOptions(CodeEditorSyntax.Liquid)]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(SizeAttribute.Unlimited)]
        public string Footer
        {
            get { return footer; }
            set { SetPropertyValue(FooterPropertyName, ref footer, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Uniqueness covers Guid together with GCRecord, so a deferred-deleted row with a set
        /// GCRecord does not clash with a live row that has the same Guid.
        /// </summary>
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

        private Guid guid;

        [CodeEditorOptions(CodeEditorSyntax.Liquid)]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(SizeAttribute.Unlimited)]
        public string Header
        {
            get { return header; }
            set { SetPropertyValue(HeaderPropertyName, ref header, value.TrimToEmptyString()); }
        }

        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private int id;

        /// <summary>
        /// IdOriginal starts as the Guid string and cannot be edited in the UI; like Guid, it is
        /// unique only together with GCRecord.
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
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Validation in the Save context rejects an empty Name, because empty values are not
        /// skipped.
        /// </summary>
        [RuleRequiredField("VR_NotificationTemplateHeader_Name_RequiredField", "Save",
            ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false,
            Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get { return name; }
            set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); }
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
            set
            {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName,
                    value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// ObjectOwnerId stays null when the object was created with no current user; it is not
        /// editable in the UI.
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
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }

        private int? objectOwnerId;

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// The association name must match the one on NotificationTemplate and the one passed to
        /// Association in RegisterEntity.
        /// </summary>
        [Association("NotificationTemplates-NotificationTemplateHeader")]
        public XPCollection<NotificationTemplate> NotificationTemplates
        {
            get { return GetCollection<NotificationTemplate>(NotificationTemplatesPropertyName); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs for new objects only, after the base initialisation, to fill in identity and
        /// ownership.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // IdOriginal receives the default "D" format of the Guid, 36 characters with hyphens,
            // well inside its 255-character limit.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // The explicit cast requires the session to implement ICurrentUserProvider and throws
            // InvalidCastException if it does not.
            var elrivioSecurityUser = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (elrivioSecurityUser != null)
            {
                ObjectOwnerId = elrivioSecurityUser.Id;
                ObjectOwnerName = elrivioSecurityUser.Name;
            }
            else
            {
                // With no current user the owner fields are set to null and empty explicitly,
                // rather than left at their defaults.
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// Adds nothing to the base loading behaviour.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Adds nothing to the base loaded behaviour.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// Change handling is left entirely to the base class.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue,
            object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Runs before each save, after the base saving logic, so the values set here are part of
        /// the stored row.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Restores IdOriginal from the Guid if it was cleared or whitespace-only after
            // construction.
            if (string.IsNullOrWhiteSpace(IdOriginal))
                IdOriginal = Guid.ToString();

            // With no current user the null-conditional passes null to the setter instead of
            // throwing.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is read and used twice, so on the first save DateInsert and DateUpdate
            // are exactly equal; later saves move only DateUpdate forward.
            DateTime now = DateTimeProvider.Now;
            // SetPropertyValue is called on the private fields because DateInsert and DateUpdate
            // have no public setters.
            if (IsNewObject) SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        }

        /// <summary>
        /// Adds nothing after saving beyond the base class.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <summary>
        /// Deletion adds nothing beyond the base class; with deferred deletion this marks the row
        /// rather than removing it.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Adds nothing after deletion beyond the base class.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #region Calculated Properties

        /// <summary>
        /// No calculated properties of its own are set up; the call only defers to the base.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #endregion

        #region IPersistentObjectBase

        /// <summary>
        /// Model checking is left to the base class.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #region ElrivioModelRegistrator

        /// <summary>
        /// Describes the entity to the model builder: parent-table inheritance, deferred deletion,
        /// optimistic locking, auditing and notification, with a fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<NotificationTemplateHeader>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("c709f494-bdad-4f7d-b4a8-3e3ea70d88af"));

            // Registers the factory the model uses to create instances, through the same session
            // constructor.
            entityBuilder.Constructor(x => new NotificationTemplateHeader(x.Session));
            entityBuilder.ModelSource(XpoModelSource.ElrivioModel);

            // Both dates are registered as view-only calculated with a getter and no setter,
            // matching their read-only properties, and are neither audited nor notified.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.ViewOnlyCalculated)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.ViewOnlyCalculated)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Description, Footer and Header are audited and notify on change; their sizes come
            // from the same constants as the attributes.
            entityBuilder.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityBuilder.Property<string>(FooterPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Footer)
                .Setter((obj, value) => obj.Footer = value)
                .Size(FooterPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Guid is audited but not notified and is not copied when an object is cloned.
            entityBuilder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entityBuilder.Property<string>(HeaderPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Header)
                .Setter((obj, value) => obj.Header = value)
                .Size(HeaderPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Key(true) here matches the Key attribute on Id; the key itself is neither audited
            // nor notified.
            entityBuilder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // IdOriginal shares the 255-character size constant with its attribute and is not
            // cloned.
            entityBuilder.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Name is the only non-cloneable member that is both audited and notified.
            entityBuilder.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Owner and last-author fields are system data, so all three are registered as
            // non-cloneable, not audited and not notified.
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Normal)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The collection is registered as a dictionary one-to-many association under the same
            // name as its Association attribute, with a getter only.
            entityBuilder.Property<XPCollection<NotificationTemplate>>(NotificationTemplatesPropertyName)
                .Association("NotificationTemplates-NotificationTemplateHeader",
                    AssociationType.DictionaryOneToMany).Getter(x => x.NotificationTemplates);
        }

        #endregion
    }
}
