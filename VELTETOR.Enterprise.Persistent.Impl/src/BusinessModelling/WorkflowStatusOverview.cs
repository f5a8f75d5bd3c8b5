/*
 * A persistent business object that stores a duration in hours against a required workflow status,
 * together with an owner id and owner type. Its model defaults stop users from creating, editing
 * or deleting it through generated views. On construction it stamps a session-based Guid, copies
 * it into IdOriginal and records the current auditable user as object owner. Each save fills
 * IdOriginal again if it is blank, records the last update author and sets the insert and update
 * timestamps. RegisterEntity describes the same members to a ModelBuilder, with their auditing,
 * notification, cloning and key flags.
 */
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Model;
using System.Linq;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using VELTETOR.Utils.Converters;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;


namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Views built from the application model cannot create, delete or edit these records, and
    /// DeferredDeletion(false) makes deletion remove the row instead of marking it as deleted.
    /// </summary>
    [ModelDefault("AllowNew", "False"), 
    ModelDefault("AllowDelete", "False"), 
    ModelDefault("AllowEdit", "False"), 
    ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(false)]
    public sealed class WorkflowStatusOverview : ElrivioBaseObject, IInt32RootObject, VELTETOR.Enterprise.Xpo.IXpoPersistentObject, VELTETOR.Enterprise.BusinessModelling.General.IPersistentObjectBase, VELTETOR.Enterprise.Xpo.IElrivioUnitOfWorkProvider, DevExpress.Xpo.Helpers.IXPClassInfoProvider, DevExpress.Xpo.Metadata.Helpers.IXPDictionaryProvider, VELTETOR.Enterprise.BusinessModelling.General.IChangedProperties, DevExpress.Xpo.Helpers.ISessionProvider, DevExpress.Xpo.Helpers.IObjectLayerProvider, DevExpress.Xpo.Helpers.IDataLayerProvider, VELTETOR.Enterprise.Xpo.IElrivioObject, VELTETOR.Enterprise.Xpo.IElrivioSessionProvider, VELTETOR.Utils.Metadata.ICustomMetadataProvider, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, IInt32IdentifiedObject, IIntIdentifiedObject, IWorkflowModule
    {
        #region Fields
        /// <summary>
        /// The constant is used both by SetPropertyValue in OnSavingInternal and by RegisterEntity,
        /// so the property name is defined only here.
        /// </summary>
        public const string DateInsertPropertyName = nameof(DateInsert);
        /// <summary>
        /// The field itself is persisted under the DateInsert column through the converter; the
        /// public property has no setter, so only OnSavingInternal writes it, by reference to this
        /// field.
        /// </summary>
        [PersistentAttribute("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateInsert;
        /// <summary>
        /// PersistentAlias points this read-only property at the private field, so criteria on
        /// DateInsert resolve to the stored column.
        /// </summary>
        [ModelDefault("DisplayFormat", "G"), 
        ModelDefault("EditMask", "G"), 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        NonCloneable, 
        PersistentAlias("dateInsert"), 
        ReadOnlyPersistentProperty]
        public System.DateTime DateInsert
        {
            get { return dateInsert; }
        }

        /// <summary>
        /// Shared by OnSavingInternal and RegisterEntity in the same way as DateInsertPropertyName.
        /// </summary>
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        /// <summary>
        /// Unlike dateInsert, this field is overwritten on every save, not only on the first one.
        /// </summary>
        [PersistentAttribute("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private System.DateTime dateUpdate;
        [ModelDefault("DisplayFormat", "G"), 
        ModelDefault("EditMask", "G"), 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        LockingDisabled, 
        NonCloneable, 
        PersistentAlias("dateUpdate"), 
        ReadOnlyPersistentProperty]
        [IgnoreSystemObjectValidation]
        public System.DateTime DateUpdate
        {
            get { return dateUpdate; }
        }

        /// <summary>
        /// Duration is held as a count of hours in a double; the editor options treat a day as 24
        /// hours, with a minimum of 0h and an empty value shown as 0h.
        /// </summary>
        public const string DurationPropertyName = nameof(Duration);
        double duration;
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(
            numberOfHoursInOneDay: 24, 
            timeSpanUnit: TimeSpanUnit.H, 
            maxValue: "10000000d", 
            minValue: "0h", 
            inputFormat: "d|h|m", 
            emptyNotNullValue: "0h",
            useCeilingToFullDayForTimeEditor: false)]
        public double Duration
        {
            get
            {
                return this.duration;
            }
            set
            {
                SetPropertyValue<double>(DurationPropertyName, ref this.duration, value);
            }
        }

        /// <summary>
        /// Reads Duration as hours, so a stored 1.5 becomes a TimeSpan of 1 hour 30 minutes.
        /// </summary>
        public TimeSpan DurationAsTimeSpan()
        {
            return TimeSpan.FromHours(this.Duration);
        }

        /// <summary>
        /// Inverse of DurationAsTimeSpan: a span of 2 days stores 48. Going through the Duration
        /// setter keeps change tracking in place.
        /// </summary>
        public void SetDuration(TimeSpan value)
        {
            this.Duration = value.TotalHours;
        }

        public const string GuidPropertyName = nameof(Guid);
        /// <summary>
        /// Unique index; AfterConstructionInternal fills it from the session identificator, and
        /// IdOriginal falls back to its text form.
        /// </summary>
        System.Guid guid;
        [NonCloneable, 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        Indexed(Unique = true)]
        public System.Guid Guid
        {
            get
            {
                return this.guid;
            }
            set
            {
                SetPropertyValue<System.Guid>(GuidPropertyName, ref this.guid, value);
            }
        }

        public const string IdPropertyName = nameof(Id);
        /// <summary>
        /// Key(true) lets the persistence layer generate the integer key.
        /// </summary>
        int id;
        [
        Key(true), 
        ModelDefault("DisplayFormat", "#,0.##"), 
        ModelDefault("EditMask", ""), 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false)]
        public int Id
        {
            get
            {
                return this.id;
            }
            // Unlike the other setters, this one writes the field directly, without
            // SetPropertyValue, so assigning Id raises no change notification.
            set
            {
                this.id = value;
            }
        }

        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;
        /// <summary>
        /// Starts empty, but the unique index means each saved row needs a distinct value, which
        /// construction and OnSavingInternal supply from Guid.
        /// </summary>
        string idOriginal = string.Empty;
        [NonCloneable, 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ModelDefault("AllowEdit", "False"), 
        Indexed(Unique = true), 
        Size(255), 
        LocalizableData(false)]
        public string IdOriginal
        {
            get
            {
                return this.idOriginal;
            }
            set
            {
                // Every assignment passes through TrimToEmptyString before it is stored.
                SetPropertyValue<string>(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
            }
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        /// <summary>
        /// Overwritten on every save with the name of the current auditable user.
        /// </summary>
        string objectLastUpdateAuthorName = string.Empty;
        [NonCloneable, 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ModelDefault("AllowEdit", "False"), 
        Size(100), 
        LockingDisabled]
        [IgnoreSystemObjectValidation]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return this.objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue<string>(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
        /// <summary>
        /// Null when no auditable current user was found at construction time.
        /// </summary>
        int? objectOwnerId;
        [NonCloneable, 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ModelDefault("AllowEdit", "False"), 
        ModelDefault("DisplayFormat", "#,0.##"), 
        ModelDefault("EditMask", "")]
        public int? ObjectOwnerId
        {
            get
            {
                return this.objectOwnerId;
            }
            set
            {
                SetPropertyValue<int?>(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;
        string objectOwnerName = string.Empty;
        [NonCloneable, 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ModelDefault("AllowEdit", "False"), 
        Size(100)]
        public string ObjectOwnerName
        {
            get
            {
                return this.objectOwnerName;
            }
            set
            {
                SetPropertyValue<string>(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
            }
        }

        public const string OwnerIdPropertyName = nameof(OwnerId);
        /// <summary>
        /// The index is not unique, so many rows may share one OwnerId.
        /// </summary>
        int ownerId;
        [Indexed(Unique = false), 
        ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ModelDefault("DisplayFormat", "#,0.##"), 
        ModelDefault("EditMask", "")]
        public int OwnerId
        {
            get
            {
                return this.ownerId;
            }
            set
            {
                SetPropertyValue<int>(OwnerIdPropertyName, ref this.ownerId, value);
            }
        }

        public const string OwnerTypePropertyName = nameof(OwnerType);
        /// <summary>
        /// Stored through BusinessModelTypeValueConverter rather than as a plain column value.
        /// </summary>
        BusinessModelType ownerType;
        [ElrivioVisibleInDetailView(visible: false), 
        ElrivioVisibleInListView(visible: false), 
        ElrivioVisibleInLookupListView(visible: false), 
        ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType OwnerType
        {
            get
            {
                return this.ownerType;
            }
            set
            {
                SetPropertyValue<BusinessModelType>(OwnerTypePropertyName, ref ownerType, value);
            }
        }

        public const string OwnerTypeFullNamePropertyName = nameof(OwnerTypeFullName);
        /// <summary>
        /// In queries the alias finds the TypeObject whose Id equals this row's OwnerType, where ^
        /// refers to the outer object, and takes its FullName. The database and in-memory
        /// expressions are the same string.
        /// </summary>
        public const string OwnerTypeFullNameAliasExpression = @"[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        public const string OwnerTypeFullNameAliasExpressionInMemory = @"[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
        [PersistentAlias("[<TypeObject>][Id = [^.OwnerType]].Single([FullName])"), 
        Browsable(false)]
        public string OwnerTypeFullName
        {
            // In memory the getter ignores the alias and asks OwnerType directly; it yields null
            // when OwnerType is null.
            get
            {
                return OwnerType?.GetFullName();
            }
        }

        public const string WorkflowStatusPropertyName = nameof(WorkflowStatus);
        /// <summary>
        /// Required in the Save context, so saving with no status fails validation.
        /// ImmediatePostData sends each change right away instead of waiting for the editor to lose
        /// focus.
        /// </summary>
        WorkflowStatus workflowStatus;
        [Association("WorkflowStatusOverviews-WorkflowStatus"), 
        ModelDefault("AllowEdit", "False"), 
        RuleRequiredField("VR_WorkflowStatusOverview_WorkflowStatus_RequiredField", DefaultContexts.Save, 
            ResultType = ValidationResultType.Error, 
            InvertResult = false, 
            SkipNullOrEmptyValues = false, 
            Name = "RequiredField - aggregated composite", 
            CustomMessageTemplate = "")]
        [ImmediatePostData]
        public WorkflowStatus WorkflowStatus
        {
            get
            {
                return this.workflowStatus;
            }
            set
            {
                SetPropertyValue<WorkflowStatus>(WorkflowStatusPropertyName, ref workflowStatus, value);
            }
        }

        /// <summary>
        /// Exposes the related status's key as an alias over WorkflowStatus.Id. The getter returns
        /// null when no status is set.
        /// </summary>
        [Browsable(false), 
        NonCloneable, 
        PersistentAlias("WorkflowStatus.Id"), 
        RefId]
        public int? WorkflowStatusRefId
        {
            get
            {
                return this.WorkflowStatus?.Id;
            }
            set
            {
                // Values assigned while the object loads are ignored, so loading does not fetch or
                // replace the status by key.
                if (IsLoading)
                    return;

                // A null key clears the association instead of failing.
                if (!value.HasValue)
                {
                    this.WorkflowStatus = null;
                    return;
                }

                // Resolves the key through the session. For example, assigning 42 when no
                // WorkflowStatus with key 42 exists throws an InvalidOperationException naming
                // that key, and the current status stays unchanged.
                this.WorkflowStatus = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<WorkflowStatus>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'WorkflowStatus' with the key '{value}' was not found!");
            }
        }

        #endregion

        #region Constructors
        public WorkflowStatusOverview(Session session)
            :
            base(session)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Construction-time initialisation. Guid must be assigned before IdOriginal, because
        /// IdOriginal is copied from it.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            // Owner fields are set in both branches, so with no auditable user the object carries
            // a null id and an empty name.
            var objectOwner = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (objectOwner != null)
            {
                ObjectOwnerId = objectOwner.Id;
                ObjectOwnerName = objectOwner.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// This override and the hooks that follow up to OnChangedInternal only delegate to the
        /// base class.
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

        /// <summary>
        /// Base save logic runs first; then the audit fields are filled, so they hold their final
        /// values when the row is written.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // ensure that IdOriginal is always present
            if (string.IsNullOrWhiteSpace(IdOriginal))
                IdOriginal = Guid.ToString();

            // If there is no current auditable user, the null name is still passed through the
            // setter's TrimToEmptyString.
            ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // The time is read once, so on the first save DateInsert and DateUpdate get exactly
            // the same value.
            DateTime now = DateTimeProvider.Now;
            // IsNewObject limits the insert timestamp to the first save. Later saves move only
            // DateUpdate.
            if (IsNewObject)
                SetPropertyValue<System.DateTime>(DateInsertPropertyName, ref dateInsert, now);
            SetPropertyValue<System.DateTime>(DateUpdatePropertyName, ref dateUpdate, now);
        }

        /// <summary>
        /// The saved and deleting or deleted hooks below only delegate to the base class.
        /// </summary>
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

        /// <summary>
        /// No extra calculated-property setup; the base handles the property.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <summary>
        /// Adds no model checks beyond those of the base class.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        #endregion

        #region RegisterEntity
        /// <summary>
        /// Register entity <see cref="WorkflowStatusOverview"/>
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Stores the type in its parent's table, enables optimistic locking, auditing and
            // notification, and fixes the type's identity to the given Guid.
            var entity = modelBuilder.Entity<WorkflowStatusOverview>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(false)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("6cf387ae-b492-478a-86c2-8080e5116b6a"));
            // Factory the builder uses to create instances bound to a session.
            entity.Constructor(x => new WorkflowStatusOverview(x.Session));
            // The model for this type is taken from the database.
            entity.ModelSource(XpoModelSource.Database);
            // The timestamp members are registered with getters only, which matches properties
            // that only OnSavingInternal writes. They are flagged as neither auditable nor
            // notifiable.
            entity.Property<System.DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<System.DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Duration changes are both audited and notified.
            entity.Property<double>(DurationPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Duration)
                .Setter((obj, value) => obj.Duration = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            // Guid is audited but not notified and is never copied when the object is cloned.
            entity.Property<System.Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // Registers Id as the key and excludes it from auditing and notification.
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // The size comes from IdOriginalPropertySize, which matches the Size(255) attribute on
            // the property.
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            // Flagged as neither auditable nor notifiable.
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Owner id and owner name are flagged as neither auditable nor notifiable.
            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Both OwnerId and OwnerType are audited and notified.
            entity.Property<int>(OwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerId)
                .Setter((obj, value) => obj.OwnerId = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<BusinessModelType>(OwnerTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.OwnerType)
                .Setter((obj, value) => obj.OwnerType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(true)
                .IsNotifiable(true);
            // Registered as a calculated member with a getter only and the same alias string for
            // the database and in-memory evaluation.
            entity.Property<string>(OwnerTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.OwnerTypeFullName)
                .PersistentAlias(@"[<TypeObject>][Id = [^.OwnerType]].Single([FullName])", @"[<TypeObject>][Id = [^.OwnerType]].Single([FullName])")
                .IsAuditable(false)
                .IsNotifiable(false);
            // The association name matches the Association attribute on the property, and here it
            // is declared as a composition.
            entity.Property<WorkflowStatus>(WorkflowStatusPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("WorkflowStatusOverviews-WorkflowStatus", AssociationType.Composition)
                .Getter(x => x.WorkflowStatus)
                .Setter((obj, value) => obj.WorkflowStatus = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
        #endregion
    }
}
