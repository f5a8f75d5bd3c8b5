/*
 * Stores one persisted record of a move between two workflow statuses, with the source and target
 * WorkflowStatus, the acting user, an owning object identified by OwnerId plus OwnerType, and the
 * From and To times. Construction stamps a Guid, derives IdOriginal from it and records the
 * current auditable user as owner. Saving fills the last-update author and the insert and update
 * timestamps. TimeInSourceStatus is a calculated, persisted number of hours between From and To,
 * re-requested whenever either time changes. RegisterEntity declares the same members a second
 * time through the fluent model builder, next to the attributes on the properties.
 */
#pragma warning disable IDE0005 // Nicht erforderliche using-Anweisungen entfernen
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Metadata;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling {
    /// <summary>
    /// The ModelDefault attributes show the type in dashboards but forbid creating, editing and
    /// deleting it in generated views. DeferredDeletion(false) makes a delete remove the row
    /// instead of marking it as deleted.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile", Justification = "Reviewed")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [ModelDefault("AllowDelete", "False")]
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    [DeferredDeletion(false)]
    public sealed class WorkflowTransitionRecord : ElrivioBaseObject, IInt32RootObject, IWorkflowModule {
        /// <summary>
        /// Backing field for the insert timestamp, stored in column DateInsert. It is written only
        /// in OnSavingInternal, and only while the object is new; DateInsert exposes it read-only.
        /// </summary>
        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Can not be marked as readonly")]
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Backing field for the update timestamp, stored in column DateUpdate and overwritten in
        /// OnSavingInternal on every save.
        /// </summary>
        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Can not be marked as readonly")]
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// Read-only alias over dateInsert, hidden from detail, list and lookup views and excluded
        /// from cloning. It has no setter, so the value can only change through the field in
        /// OnSavingInternal.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"),
        ModelDefault(ModelDefaultProperty.EditMask, "G"),
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        NonCloneable,
        PersistentAlias("dateInsert"),
        ReadOnlyPersistentProperty]
        public DateTime DateInsert => dateInsert;

        /// <summary>
        /// Read-only alias over dateUpdate, hidden from all views and excluded from cloning.
        /// OnSavingInternal sets it on each save.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"),
        ModelDefault(ModelDefaultProperty.EditMask, "G"),
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        IgnoreSystemObjectValidation,
        LockingDisabled,
        NonCloneable,
        PersistentAlias("dateUpdate"),
        ReadOnlyPersistentProperty]
        public DateTime DateUpdate => dateUpdate;

        /// <summary>
        /// Start time of the stay in the source status, kept already passed through
        /// DateTimeUtils.FloorToSecond.
        /// </summary>
        private DateTime from;
        public const string FromPropertyName = "From";

        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"),
        ModelDefault(ModelDefaultProperty.EditMask, "G"),
        ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime From {
            get {
                return from;
            }
            // The setter runs the value through FloorToSecond before SetPropertyValue, so the
            // stored value and the change check both use the processed time. A change also reaches
            // OnChangedCore and re-requests TimeInSourceStatus.
            set {
                SetPropertyValue(FromPropertyName, ref from, DateTimeUtils.FloorToSecond(value));
            }
        }

        /// <summary>
        /// Identity value assigned at construction from ElrivioObjectMetadata.SessionIdentificator.
        /// </summary>
        private Guid guid;
        public const string GuidPropertyName = "Guid";

        [ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        NonCloneable,
        Indexed(Unique = true)]
        public Guid Guid {
            get {
                return guid;
            }
            set {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }

        /// <summary>
        /// Primary key field; Key(true) lets the persistence layer generate the value on insert.
        /// </summary>
        private int id;
        public const string IdPropertyName = "Id";

        [Key(true),
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##"),
        ModelDefault(ModelDefaultProperty.EditMask, "")]
        public int Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }

        /// <summary>
        /// Alternate identifier with a unique index and a size limit of IdOriginalPropertySize
        /// characters. It is set to the Guid text at construction and set again in OnSavingInternal
        /// if it is blank or whitespace at save time.
        /// </summary>
        [ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        LocalizableData(false),
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False),
        NonCloneable,
        Size(IdOriginalPropertySize),
        Indexed(Unique = true)]
        public string IdOriginal {
            get {
                return idOriginal;
            }
            // The incoming value is passed through TrimToEmptyString before it is stored.
            set {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
            }
        }
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// The field starts as an empty string, not null, until AfterConstructionInternal fills it.
        /// </summary>
        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Can not be marked as readonly")]
        private string idOriginal = string.Empty;

        /// <summary>
        /// Name of the user behind the latest save, at most ObjectLastUpdateAuthorNamePropertySize
        /// characters. OnSavingInternal overwrites it on every save, so any value assigned by hand
        /// is lost at the next save.
        /// </summary>
        [LockingDisabled,
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        IgnoreSystemObjectValidation,
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False),
        NonCloneable,
        Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName {
            get {
                return objectLastUpdateAuthorName;
            }
            set {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
            }
        }
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Can not be marked as readonly")]
        private string objectLastUpdateAuthorName = string.Empty;

        /// <summary>
        /// Id of the auditable user who created the record. It stays null when no such user is
        /// found at construction.
        /// </summary>
        private int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        [LockingDisabled,
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False),
        ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##"),
        ModelDefault(ModelDefaultProperty.EditMask, ""),
        NonCloneable]
        public int? ObjectOwnerId {
            get { 
                return objectOwnerId;
            }
            set {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

        /// <summary>
        /// Name of the creating user, at most ObjectOwnerNamePropertySize characters, or empty when
        /// no user is found. It is read-only in generated views.
        /// </summary>
        [LockingDisabled,
        ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False),
        NonCloneable,
        Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName {
            get {
                return objectOwnerName;
            }
            set {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
            }
        }
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Can not be marked as readonly")]
        private string objectOwnerName = string.Empty;

        /// <summary>
        /// Key of the object this record belongs to. It is read together with OwnerType, and the
        /// non-unique index allows many records for one owner.
        /// </summary>
        private int ownerId;
        public const string OwnerIdPropertyName = "OwnerId";

        [ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        Indexed(Unique = false),
        ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##"),
        ModelDefault(ModelDefaultProperty.EditMask, "")]
        public int OwnerId {
            get {
                return ownerId;
            }
            set {
                SetPropertyValue(OwnerIdPropertyName, ref ownerId, value);
            }
        }

        /// <summary>
        /// Type of the owning object, stored through BusinessModelTypeValueConverter. The
        /// OwnerTypeFullName alias matches it against TypeObject.Id.
        /// </summary>
        private BusinessModelType ownerType;
        public const string OwnerTypePropertyName = "OwnerType";

        [ElrivioVisibleInDetailView(false),
        ElrivioVisibleInListView(false),
        ElrivioVisibleInLookupListView(false),
        ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType OwnerType {
            get {
                return ownerType;
            }
            set {
                SetPropertyValue(OwnerTypePropertyName, ref ownerType, value);
            }
        }

        /// <summary>
        /// End time of the stay in the source status, floored the same way as From.
        /// </summary>
        private DateTime to;
        public const string ToPropertyName = "To";

        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"),
        ModelDefault(ModelDefaultProperty.EditMask, "G"),
        ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime To {
            get {
                return to;
            }
            // As with From, the value is floored before it is stored, and a change re-requests
            // TimeInSourceStatus.
            set {
                SetPropertyValue(ToPropertyName, ref to, DateTimeUtils.FloorToSecond(value));
            }
        }

        /// <summary>
        /// Backing field for the calculated hours, persisted in column TimeInSourceStatus so the
        /// value can be queried without recomputing it.
        /// </summary>
        [SuppressMessage("Style", "IDE0044: Nur Leseberechtigung hinzufügen", Justification = "Methode muss 'nicht gesetzt'")]
        [Persistent("TimeInSourceStatus")]
        private double timeInSourceStatus;
        /// <summary>
        /// The getter reads through GetCalculatedPropertyValue with the backing field. The
        /// calculation itself is the UpdateAction installed in InitializePropertyCalculation. The
        /// editor shows the hours as days, hours and minutes, with a 24-hour day.
        /// </summary>
        [PersistentAlias("timeInSourceStatus")]
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor"), TimeSpanEditorOptions((int)(24 * 1.0), TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
        public double TimeInSourceStatus =>
            this.GetCalculatedPropertyValue<double>(TimeInSourceStatusPropertyName, ref timeInSourceStatus);
        /// <summary>
        /// Turns the stored hours into a TimeSpan; for example, 2.5 becomes 2 hours 30 minutes.
        /// </summary>
        public TimeSpan TimeInSourceStatusAsTimeSpan() => TimeSpan.FromHours(TimeInSourceStatus);

        public const string TimeInSourceStatusPropertyName = "TimeInSourceStatus";

        /// <summary>
        /// Name under which the alias is registered in RegisterEntity.
        /// </summary>
        public const string OwnerTypeFullNamePropertyName = "OwnerTypeFullName";

        /// <summary>
        /// The query form looks up the TypeObject whose Id equals the outer record's OwnerType
        /// ([^.OwnerType]) and returns its FullName. The in-memory form is the same expression.
        /// </summary>
        public const string OwnerTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        public const string OwnerTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        /// <summary>
        /// In code, the getter returns OwnerType's full name, or null when OwnerType is null,
        /// without running the alias expression.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(OwnerTypeFullNameAliasExpression)]
        public string OwnerTypeFullName => OwnerType?.GetFullName();

        /// <summary>
        /// Status the transition leaves. Its association name must match the one passed in
        /// RegisterEntity.
        /// </summary>
        private WorkflowStatus sourceStatus;
        public const string SourceStatusPropertyName = "SourceStatus";

        /// <summary>
        /// ImmediatePostData sends changes to the server as soon as they are made. In generated
        /// views, the property is read-only.
        /// </summary>
        [Association("OutputTransitionRecords-SourceStatus"),
        ImmediatePostData,
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        public WorkflowStatus SourceStatus {
            get {
                return sourceStatus;
            }
            set {
                SetPropertyValue(SourceStatusPropertyName, ref sourceStatus, value);
            }
        }

        /// <summary>
        /// Exposes SourceStatus as a nullable key: the getter returns the status Id, or null when
        /// no status is set.
        /// </summary>
        [Browsable(false),
        NonCloneable,
        PersistentAlias("SourceStatus.Id"),
        RefId]
        public int? SourceStatusRefId {
            get {
                WorkflowStatus result = SourceStatus;
                return result?.Id;
            }
            // While the object is loading, assignments are ignored. Null clears SourceStatus. Any
            // other key is looked up in the current session, and a missing record throws
            // InvalidOperationException; for example, a key of 42 with no WorkflowStatus 42 throws
            // instead of clearing the reference.
            set {
                if (IsLoading) {
                    return;
                }
                if (!value.HasValue) {
                    SourceStatus = null;
                    return;
                }
                WorkflowStatus result = ElrivioSession.GetObjectByKey<WorkflowStatus>(value.Value);
                SourceStatus = result ?? throw new InvalidOperationException($"The record of type 'WorkflowStatus' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Status the transition enters, tied to the InputTransitionRecords-TargetStatus
        /// association.
        /// </summary>
        private WorkflowStatus targetStatus;
        public const string TargetStatusPropertyName = "TargetStatus";

        [Association("InputTransitionRecords-TargetStatus"),
        ImmediatePostData,
        ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        public WorkflowStatus TargetStatus {
            get {
                return targetStatus;
            }
            set {
                SetPropertyValue(TargetStatusPropertyName, ref targetStatus, value);
            }
        }

        /// <summary>
        /// Key form of TargetStatus, with the same getter and setter rules as SourceStatusRefId.
        /// </summary>
        [Browsable(false),
        NonCloneable,
        PersistentAlias("TargetStatus.Id"),
        RefId]
        public int? TargetStatusRefId {
            get {
                WorkflowStatus result = TargetStatus;
                return result?.Id;
            }
            // Ignored while loading; null clears TargetStatus; an unknown key throws
            // InvalidOperationException.
            set {
                if (IsLoading) {
                    return;
                }
                if (!value.HasValue) {
                    TargetStatus = null;
                    return;
                }
                WorkflowStatus result = ElrivioSession.GetObjectByKey<WorkflowStatus>(value.Value);
                TargetStatus = result ?? throw new InvalidOperationException($"The record of type 'WorkflowStatus' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// User who performed the transition, linked through the WorkflowTransitionRecords-User
        /// association.
        /// </summary>
        private PermissionPolicyUser user;
        public const string UserPropertyName = "User";

        [Association("WorkflowTransitionRecords-User"),
        ImmediatePostData]
        public PermissionPolicyUser User {
            get {
                return user;
            }
            set {
                SetPropertyValue(UserPropertyName, ref user, value);
            }
        }

        /// <summary>
        /// Key form of User: the getter returns User.Id or null.
        /// </summary>
        [Browsable(false),
        NonCloneable,
        PersistentAlias("User.Id"),
        RefId]
        public int? UserRefId {
            get {
                PermissionPolicyUser result = User;
                return result?.Id;
            }
            // Same setter rules as the status keys: ignored while loading, null clears the
            // reference, and an unknown PermissionPolicyUser key throws.
            set {
                if (IsLoading) {
                    return;
                }
                if (!value.HasValue) {
                    User = null;
                    return;
                }
                PermissionPolicyUser result = ElrivioSession.GetObjectByKey<PermissionPolicyUser>(value.Value);
                User = result ?? throw new InvalidOperationException($"The record of type 'PermissionPolicyUser' with the key '{value}' was not found!");
            }
        }

        public WorkflowTransitionRecord(Session session) : base(session) {
        }

        /// <summary>
        /// Sets starting values for a new record.
        /// </summary>
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();

            // Guid must be set before IdOriginal, because IdOriginal is built from its text.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // If the security layer yields no auditable user, the owner is explicitly reset to a
            // null Id and an empty name.
            var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (currentUser != null) {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            } else {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // Requests a first calculation of TimeInSourceStatus, so a new record gets a value
            // even if From and To never change afterwards.
            RegisterPropertyUpdateRequest(TimeInSourceStatusPropertyName);
        }

        protected override void OnLoading() {
            base.OnLoading();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
        }

        /// <summary>
        /// Lets the base class handle the change first, then runs this type's own reaction.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Only changes to To or From affect the hours. Every other property change leaves
        /// TimeInSourceStatus alone.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            // The chain starts from false so that each condition sits on its own line and new ones
            // can be added with one more "||" line.
            var changed =
                false
                || (propertyName == ToPropertyName)
                || (propertyName == FromPropertyName)
            ;

            if (changed) {
                RegisterPropertyUpdateRequest(TimeInSourceStatusPropertyName);
            }
        }

        /// <summary>
        /// Runs before each save: it fills IdOriginal if needed, sets the author, then stamps the
        /// times.
        /// </summary>
        protected override void OnSavingInternal() {
            base.OnSavingInternal();

            // Restores IdOriginal from the Guid if it was cleared or filled with whitespace after
            // construction.
            if (string.IsNullOrWhiteSpace(IdOriginal)) {
                IdOriginal = Guid.ToString();
            }

            // With no auditable user the null name goes to the setter, which stores the
            // TrimToEmptyString result.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // Reading the clock once gives a new record the same insert and update time.
            var now = DateTimeProvider.Now;

            // Both timestamps are written through their fields, because DateInsert and DateUpdate
            // have no setters. The insert time is written only on the first save.
            if (IsNewObject) {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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
        /// Installs the base class's calculations first, then this type's calculation for
        /// TimeInSourceStatus.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
            InitializePropertyCalculation(property);
        }

        /// <summary>
        /// Only the TimeInSourceStatus property gets an UpdateAction; other properties are left as
        /// the base configured them.
        /// </summary>
        private void InitializePropertyCalculation(CalculatedProperty property) {
            if (property.PropertyName == TimeInSourceStatusPropertyName) {
                // Both times are converted to UTC before subtracting, so the time kinds agree. The
                // difference is rounded with TimeSpanUtils.Round and returned as TotalHours. For
                // example, From 08:00 and To 10:30 give 2.5, and a To earlier than From gives a
                // negative number.
                property.UpdateAction = () => {
                    return TimeSpanUtils.Round(To.ToUniversalTime() - From.ToUniversalTime(), TimeSpanRoundSegments.None, MidpointRounding.AwayFromZero).TotalHours;
                };
            }
        }

        protected override void CheckModel() {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the type with the model builder in its own table, with physical deletion,
        /// optimistic locking, auditing, notifications and a fixed TypeId. Objects are created
        /// through the session constructor, and the model is taken from code attributes.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Interface", "VSTHRD200:Asynchronous method names should end with 'Async'", Justification = "This is not an async method")]
        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<WorkflowTransitionRecord> entityBuilder = modelBuilder.Entity<WorkflowTransitionRecord>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("f2aabd51-5c0c-4b87-9d68-431c6103f3f7"));
            entityBuilder.Constructor(x => new WorkflowTransitionRecord(x.Session));
            entityBuilder.ModelSource(XpoModelSource.CodeAttribute);
            // The two audit timestamps are registered with a getter only and are neither audited
            // nor notified, so their change on every save causes no audit entries.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // From and To are registered with setters that go through the properties, so values
            // set through the model are floored as well.
            entityBuilder.Property<DateTime>(FromPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.From)
                .Setter((obj, value) => obj.From = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(true)
                .IsNotifiable(true);
            // Guid and IdOriginal are audited but send no notifications.
            entityBuilder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // Id is marked as the key and is neither audited nor notified.
            entityBuilder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // The owner and last-author fields are persistent but non-cloneable, and they are
            // neither audited nor notified.
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // OwnerId and OwnerType are audited and notified. OwnerType uses the same value
            // converter as its attribute.
            entityBuilder.Property<int>(OwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerId)
                .Setter((obj, value) => obj.OwnerId = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<BusinessModelType>(OwnerTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerType)
                .Setter((obj, value) => obj.OwnerType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(true)
                .IsNotifiable(true);
            // Registers OwnerTypeFullName as a persistent alias with both the query and in-memory
            // expressions, and without a setter.
            entityBuilder.Property<string>(OwnerTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.OwnerTypeFullName)
                .PersistentAlias(OwnerTypeFullNameAliasExpression, OwnerTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false);
            // TimeInSourceStatus is registered as calculated-persistent with a getter only; its
            // value comes from the UpdateAction.
            entityBuilder.Property<double>(TimeInSourceStatusPropertyName)
                .MemberType(ElrivioMemberType.CalculatedPersistent)
                .Getter(x => x.TimeInSourceStatus)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<DateTime>(ToPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.To)
                .Setter((obj, value) => obj.To = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(true)
                .IsNotifiable(true);
            // The status and user references repeat the association names from their attributes,
            // so a rename has to change both places.
            entityBuilder.Property<WorkflowStatus>(SourceStatusPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.SourceStatus)
                .Setter((obj, value) => obj.SourceStatus = value)
                .Association("OutputTransitionRecords-SourceStatus")
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<WorkflowStatus>(TargetStatusPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.TargetStatus)
                .Setter((obj, value) => obj.TargetStatus = value)
                .Association("InputTransitionRecords-TargetStatus")
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<PermissionPolicyUser>(UserPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.User)
                .Setter((obj, value) => obj.User = value)
                .Association("WorkflowTransitionRecords-User")
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
