/*
 * Persists a named execution schedule: a cron expression, a QuartzInterval, a description, an
 * order index and a many-side link to ExecutableNode objects. The "Save" context checks the cron
 * expression with the IsValidCronExpression criterion and requires both CronExpression and Name. A
 * new object gets its Guid, IdOriginal and owner from the session's current security user when it
 * is constructed. Each save then records the last update author and stamps DateUpdate, and on the
 * first commit also DateInsert. String setters pass values through StringUtils.TrimToEmptyString
 * before SetPropertyValue, so the stored text is the normalised form, not the raw input.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.ComponentModel;

using DevExpress.ExpressApp.Model;

namespace VELTETOR.BOMES.Persistent
{
    [DevExpress.Persistent.Validation.RuleCriteria("VR_ExecutionRecurrence_CronExpression_Valid", "Save", "IsValidCronExpression(CronExpression)", Name = "CronExpression_Valid", CustomMessageTemplate = "Must be valid Cron expression.", UsedProperties = "CronExpression")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed partial class ExecutionRecurrence : ElrivioBaseObject, IInt16ApplicationObject
    {

        #region Members

        /// <summary>
        /// Each name constant is the string given to SetPropertyValue for change notification, and
        /// each size constant feeds the matching Size attribute that sets the column length.
        /// </summary>
        public const string CronExpressionPropertyName = "CronExpression";
    public const int CronExpressionPropertySize = 100;

        public const string DateInsertPropertyName = "DateInsert";

        public const string DateUpdatePropertyName = "DateUpdate";

        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;

        public const string GuidPropertyName = "Guid";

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

        public const string OrderIndexPropertyName = "OrderIndex";

        public const string QuartzIntervalPropertyName = "QuartzInterval";

        public const string ExecutableNodesPropertyName = "ExecutableNodes";

        #endregion

        #region Fields

        /// <summary>
        /// String fields start as string.Empty so a freshly constructed object returns empty text
        /// rather than null before any setter runs.
        /// </summary>
        private string cronExpression = string.Empty;

        private string description = string.Empty;

        private Guid guid;

        private int id;

        private string idOriginal = string.Empty;

        private string name = string.Empty;

        private string objectLastUpdateAuthorName = string.Empty;

        private Int32? objectOwnerId;

        private string objectOwnerName = string.Empty;

        private int orderIndex;

        private QuartzInterval quartzInterval;

        #endregion

        #region Constructors

        /// <summary>
        /// XPO requires this session constructor; the object belongs to the given session for
        /// loading and saving.
        /// </summary>
        public ExecutionRecurrence(Session session)
            : base(session)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The insert timestamp is stored in the "DateInsert" column through this private field;
        /// only OnSavingInternal writes it, and the public property below is read-only.
        /// </summary>
        [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// This per-field required rule runs in the same "Save" context as the class-level
        /// IsValidCronExpression rule, so an empty or malformed expression blocks the save.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_ExecutionRecurrence_CronExpression_RequiredField", "Save")]
        [EditorAlias("ELRIVIO CronExpressionTemplatePropertyEditor")]
        [Size(CronExpressionPropertySize)]
        [LocalizableData(false)]
        public string CronExpression
        {
            get => this.cronExpression;
            set =>
                this.SetPropertyValue(CronExpressionPropertyName, ref this.cronExpression, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// PersistentAlias maps DateInsert to the private field, so criteria and sorting on
        /// DateInsert work even though the property has no setter.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert => this.dateInsert;

        /// <summary>
        /// Backing field for the update timestamp, rewritten by OnSavingInternal on every save of
        /// this object.
        /// </summary>
        [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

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
        public DateTime DateUpdate => this.dateUpdate;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => this.description;
            set =>
                this.SetPropertyValue(DescriptionPropertyName, ref this.description, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Indexed with GCRecord as a unique pair, so a soft-deleted row (non-null GCRecord under
        /// deferred deletion) does not collide with a live row holding the same Guid.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get => this.guid;
            set =>
                this.SetPropertyValue(GuidPropertyName, ref this.guid, value);
        }

        /// <summary>
        /// Key(true) lets XPO generate the identifier; the setter writes the field directly, so a
        /// change to Id raises no property-changed notification.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => this.id;
            set =>
                this.id = value;
        }

        /// <summary>
        /// Same Guid-plus-GCRecord uniqueness scheme as Guid; it is filled from the Guid's string
        /// form at construction and again on save if blank.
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
            get => this.idOriginal;
            set =>
                this.SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Required on save; because the setter trims, a whitespace-only name is stored in its
        /// trimmed form before the check runs.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_ExecutionRecurrence_Name_RequiredField", "Save")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get => this.name;
            set =>
                this.SetPropertyValue(NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value));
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
            get => this.objectLastUpdateAuthorName;
            set =>
                this.SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Nullable because it stays null when no auditable security user is available at
        /// construction.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public Int32? ObjectOwnerId
        {
            get => this.objectOwnerId;
            set =>
                this.SetPropertyValue(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
        }

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => this.objectOwnerName;
            set =>
                this.SetPropertyValue(ObjectOwnerNamePropertyName, ref this.objectOwnerName, StringUtils.TrimToEmptyString(value));
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int OrderIndex
        {
            get => this.orderIndex;
            set =>
                this.SetPropertyValue(OrderIndexPropertyName, ref this.orderIndex, value);
        }

        /// <summary>
        /// ImmediatePostData makes the UI commit a new interval as soon as it is picked, so
        /// dependent parts of the view can react before the editor loses focus.
        /// </summary>
        [ImmediatePostData]
        public QuartzInterval QuartzInterval
        {
            get
            {
                return this.quartzInterval;
            }
            set
            {
                SetPropertyValue(QuartzIntervalPropertyName, ref this.quartzInterval, value);
            }
        }

        /// <summary>
        /// The association name must match the one on the ExecutableNode side for XPO to pair the
        /// two ends; GetCollection loads the related nodes by this property name.
        /// </summary>
        [Association("ExecutableNodes-ExecutionRecurrence")]
        public XPCollection<ExecutableNode> ExecutableNodes => GetCollection<ExecutableNode>(ExecutableNodesPropertyName);
        #endregion

        #region Methods

        /// <summary>
        /// AfterConstruction runs for newly created objects, not for objects loaded from the
        /// database, so these defaults are set once per new record.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // IdOriginal is the Guid's default string form, a 36-character value such as
            // "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx", which fits within IdOriginalPropertySize of
            // 255.
            this.Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            this.IdOriginal = this.Guid.ToString();

            // The session is cast to ICurrentUserProvider; a session not implementing it throws
            // InvalidCastException here. A null user leaves the owner id null and the owner name
            // empty.
            var securityUser = ((ICurrentUserProvider)this.ElrivioSession).GetAuditableCurrentUserFromSecurity();
            this.ObjectOwnerId = securityUser != null ? securityUser.Id : default(Int32?);
            this.ObjectOwnerName = securityUser != null ? securityUser.Name : string.Empty;
        }

        /// <summary>
        /// OnLoading, OnLoaded and OnChangedInternal only forward to the base class, so their
        /// behaviour is entirely ElrivioBaseObject's.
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
        /// Base saving logic runs first; the audit fields below are then set on top of whatever the
        /// base class has done.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Fills IdOriginal from Guid if it is still blank when saving.
            if (string.IsNullOrWhiteSpace(this.IdOriginal))
            {
                this.IdOriginal = this.Guid.ToString();
            }

            // Null-conditional access passes null to the setter when no auditable user is
            // available.
            this.ObjectLastUpdateAuthorName = ((ICurrentUserProvider)this.ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // One captured time is used for both stamps, so on a new object's first save
            // DateInsert and DateUpdate hold the same value.
            var now = DateTimeProvider.Now;
            // IsNewObject is true until the object's first commit, so later saves leave DateInsert
            // at its original value.
            if (this.IsNewObject)
            {
               this.SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, now);
            }

            this.SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, now);
        }

        /// <summary>
        /// The saved and deleting/deleted hooks only forward to the base; deferred deletion is
        /// handled by the DeferredDeletion attribute and the base class.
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
        /// Adds no calculations of its own; any persistent calculated property setup comes from the
        /// base implementation.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <summary>
        /// Model checking is left entirely to the base class.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

    }
}
