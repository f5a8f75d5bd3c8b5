/*
 * Stores one post function of a workflow transition as a persistent object: a criteria string
 * checked against the workflow's target type, a required expression and property name, and an
 * order index, plus identity and audit fields. AfterConstructionInternal stamps Guid, IdOriginal
 * and the owner on a new object. When WorkflowTransition changes, that transition's collection is
 * asked to place this object in order. Saving refills IdOriginal if it is blank, records the last
 * author and sets the insert and update dates. RegisterEntity describes the same members to a
 * ModelBuilder and reuses the size constants declared at the top, so attribute metadata and
 * registered metadata agree.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// DeferredDeletion(false) here matches the .DeferredDeletion(false) call in RegisterEntity, so
    /// the two settings have to change together.
    /// </summary>
    [DeferredDeletion(false)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class WorkflowPostFunction : ElrivioBaseObject, IInt32RootObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, IInt32IdentifiedObject, IIntIdentifiedObject, ISortable, IWorkflowModule
    {
        /// <summary>
        /// Name of the computed target-type property, handed to CriteriaOptions on Criteria so the
        /// criteria editor and its validation rule know which type the criteria is written against.
        /// </summary>
        public const string WorkflowTargetTypePropertyName = nameof(WorkflowTargetType);
        public const string CriteriaPropertyName = nameof(Criteria);
        /// <summary>
        /// Maximum stored length of Criteria, shared by the Size attribute and the .Size call in
        /// RegisterEntity.
        /// </summary>
        public const int CriteriaPropertySize = 2000;
        /// <summary>
        /// Backing field stored in the DateInsert column; DateInsert exposes it read-only, so
        /// OnSavingInternal writes it through SetPropertyValue on the field itself.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = nameof(DateInsert);
        /// <summary>
        /// Backing field for DateUpdate, written on every save by OnSavingInternal.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        public const string ExpressionPropertyName = nameof(Expression);
        public const int ExpressionPropertySize = 255;
        public const string GuidPropertyName = nameof(Guid);
        public const string IdPropertyName = nameof(Id);
        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;
        /// <summary>
        /// Backing field of OrderIndex; OnChangedCore asks the owning transition's collection to
        /// assign it whenever WorkflowTransition changes.
        /// </summary>
        private int orderIndex;
        public const string OrderIndexPropertyName = nameof(OrderIndex);
        public const string PropertyNamePropertyName = nameof(PropertyName);
        public const int PropertyNamePropertySize = 255;
        private WorkflowTransition? workflowTransition;
        public const string WorkflowTransitionPropertyName = nameof(WorkflowTransition);

        /// <summary>
        /// Walks transition, workflow and target type with null propagation, so it yields null
        /// whenever any link is missing, for example on a new object whose WorkflowTransition is
        /// not set yet.
        /// </summary>
        public Type? WorkflowTargetType => WorkflowTransition?.Workflow?.TargetType?.SystemType;

        string criteria = String.Empty;

        /// <summary>
        /// Checked on Save against the type named by CriteriaOptions, which is WorkflowTargetType;
        /// because SkipNullOrEmptyValues is false, an empty criteria is also run through the rule
        /// instead of being skipped.
        /// </summary>
        [RuleValidCriteria("VR_WorkflowPostFunction_RuleValidCriteria", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.CriteriaOptions)]
        [EditorAlias("PopupCriteriaPropertyEditor")]
        [Size(CriteriaPropertySize)]
        [CriteriaOptions(WorkflowTargetTypePropertyName)]
        public string Criteria
        {
            get => criteria;
            // Every incoming value passes through StringUtils.TrimToEmptyString before it reaches
            // SetPropertyValue and the field.
            set => SetPropertyValue(CriteriaPropertyName, ref criteria, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Read-only alias of the dateInsert field, hidden from every view and excluded from
        /// cloning because OnSavingInternal fills it from the clock.
        /// </summary>
        [PersistentAlias("dateInsert")]
        [NonCloneable]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        public DateTime DateInsert => dateInsert;

        [PersistentAlias("dateUpdate")]
        [IgnoreSystemObjectValidation]
        [NonCloneable]
        [ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [LockingDisabled]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        public DateTime DateUpdate => dateUpdate;

        string expression = String.Empty;

        /// <summary>
        /// Required on Save; since SkipNullOrEmptyValues is false, the rule also checks the empty
        /// string that the field starts with.
        /// </summary>
        [RuleRequiredField("VR_WorkflowPostFunction_Expression_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(ExpressionPropertySize)]
        public string Expression
        {
            get => expression;
            set => SetPropertyValue(ExpressionPropertyName, ref expression, StringUtils.TrimToEmptyString(value));
        }

        Guid guid;

        /// <summary>
        /// Unique index; the value is assigned in AfterConstructionInternal and excluded from
        /// cloning.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }

        /// <summary>
        /// Key(true) lets XPO generate the key on insert; the public setter is used by the
        /// persistence layer and by the setter registered in RegisterEntity.
        /// </summary>
        [Key(true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id { get; set; }

        string idOriginal = String.Empty;

        /// <summary>
        /// Unique index; it starts as the text form of Guid, and OnSavingInternal restores that
        /// text if the value becomes blank or whitespace before a save.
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
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
        }

        string objectLastUpdateAuthorName = String.Empty;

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
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }

        int? objectOwnerId;

        /// <summary>
        /// Nullable, so an object created while no auditable user is available has no owner id;
        /// AfterConstructionInternal sets it together with ObjectOwnerName.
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
            get => objectOwnerId;
            set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }

        string objectOwnerName = String.Empty;

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int OrderIndex
        {
            get => orderIndex;
            set => SetPropertyValue(OrderIndexPropertyName, ref orderIndex, value);
        }

        string propertyName = String.Empty;

        [RuleRequiredField("VR_WorkflowPostFunction_PropertyName_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(PropertyNamePropertySize)]
        public string PropertyName
        {
            get => propertyName;
            set => SetPropertyValue(PropertyNamePropertyName, ref propertyName, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Required on Save. ImmediatePostData makes the UI post a new value at once, so
        /// WorkflowTargetType and the criteria editor that depends on it refresh right away. The
        /// association name must equal the one used in RegisterEntity.
        /// </summary>
        [RuleRequiredField("VR_WorkflowPostFunction_WorkflowTransition_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData]
        [Association("WorkflowPostFunctions-WorkflowTransition")]
        public WorkflowTransition? WorkflowTransition
        {
            get => workflowTransition;
            set => SetPropertyValue(WorkflowTransitionPropertyName, ref workflowTransition, value);
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("WorkflowTransition.Id")]
        [RefId]
        public int? WorkflowTransitionRefId
        {
            // Reads the key from the referenced transition, matching the PersistentAlias
            // expression WorkflowTransition.Id.
            get => WorkflowTransition?.Id;
            set
            {
                // While the object is loading, the reference comes from the association itself, so
                // the setter ignores the value rather than triggering a lookup.
                if (IsLoading)
                {
                    return;
                }
                // A null id clears the reference instead of looking anything up.
                if (value == null)
                {
                    WorkflowTransition = null;
                    return;
                }
                // Looks the transition up by key through the session cast to IElrivioDataAccessor.
                // A missing record fails loudly: a value of 42 with no such row throws
                // InvalidOperationException ending in "with the key '42' was not found!".
                WorkflowTransition = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<WorkflowTransition>((int)value, false)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(WorkflowTransition)}' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowPostFunction"/>.
        /// </summary>
        /// <param name="session">The session.</param>
        public WorkflowPostFunction(Session session) : base(session)
        {
        }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // Guid is set first so that IdOriginal can copy its text on the next line.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            // The session is cast to ICurrentUserProvider, and the cast throws
            // InvalidCastException if the session does not implement it; a null user leads to the
            // else branch.
            var currentUser = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (currentUser != null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                // Without a user, the owner fields are reset explicitly, leaving the name empty
                // rather than null.
                ObjectOwnerId = null;
                ObjectOwnerName = String.Empty;
            }
        }

        /// <summary>
        /// OnLoading, OnLoaded, OnSavedInternal, OnDeletingInternal, OnDeletedInternal,
        /// InitializePersistentPropertyCalculations and CheckModel only forward to their base
        /// implementations and add no behavior of their own.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue)
        {
            // The base runs first, so its handling of the change finishes before OnChangedCore
            // reacts to it.
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue)
        {
            // Only a change of WorkflowTransition matters here. Setting it to null skips the call
            // through the null-conditional operator. Setting it to a transition asks that
            // transition's WorkflowPostFunctions collection to assign an order index for this
            // object, passing 10.
            if (propertyName == WorkflowTransitionPropertyName)
            {
                WorkflowTransition?.WorkflowPostFunctions.TryAssignOrderIndex(this, 10);
            }
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // Restores IdOriginal from Guid if it was cleared, so this save does not write a blank
            // value into the unique IdOriginal column.
            if (String.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            // The null-conditional yields null when no auditable user is found, and the setter
            // still passes that through TrimToEmptyString.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;
            // A single clock read serves both dates, so a new object gets identical DateInsert and
            // DateUpdate values.
            var now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                // The backing field is written through SetPropertyValue because DateInsert has no
                // setter; this happens only while the object is not yet stored.
                SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
            }
            SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);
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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Entity-level settings: its own table, no deferred deletion, optimistic locking,
            // auditing and notifications switched on, and a fixed type id.
            var entity = modelBuilder.Entity<WorkflowPostFunction>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking()
                .IsAuditable()
                .IsNotifiable()
                .TypeId(new Guid("746f2c3a-6d06-44a3-8601-7db3690a31aa"));
            // Lets the model builder create instances through the constructor that takes a
            // session.
            entity.Constructor(x => new WorkflowPostFunction(x.Session));
            entity.ModelSource(XpoModelSource.Code);
            // Each Property call mirrors one public property, giving its member kind, accessors,
            // size and whether its changes are audited and notified.
            entity.Property<string>(nameof(Criteria))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.Criteria)
                        .Setter((obj, value) => obj.Criteria = value)
                        .Size(CriteriaPropertySize)
                        .IsAuditable()
                        .IsNotifiable();
            // The date aliases register a getter but no setter, matching their read-only
            // properties, and both are excluded from auditing and notifications.
            entity.Property<DateTime>(nameof(DateInsert))
                        .MemberType(ElrivioMemberType.PersistentAlias)
                        .Getter(x => x.DateInsert)
                        .ValueConverter(typeof(GeneralDateTimeConverter))
                        .NonCloneable()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            entity.Property<DateTime>(nameof(DateUpdate))
                        .MemberType(ElrivioMemberType.PersistentAlias)
                        .Getter(x => x.DateUpdate)
                        .ValueConverter(typeof(GeneralDateTimeConverter))
                        .NonCloneable()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            entity.Property<string>(nameof(Expression))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.Expression)
                        .Setter((obj, value) => obj.Expression = value)
                        .Size(ExpressionPropertySize)
                        .IsAuditable()
                        .IsNotifiable();
            // Guid changes are audited but produce no notification.
            entity.Property<Guid>(nameof(Guid))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.Guid)
                        .Setter((obj, value) => obj.Guid = value)
                        .NonCloneable()
                        .IsAuditable()
                        .IsNotifiable(false);
            // Marked as key, and neither audited nor notified.
            entity.Property<int>(nameof(Id))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.Id)
                        .Setter((obj, value) => obj.Id = value)
                        .Key()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            entity.Property<string>(nameof(IdOriginal))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.IdOriginal)
                        .Setter((obj, value) => obj.IdOriginal = value)
                        .Size(IdOriginalPropertySize)
                        .NonCloneable()
                        .IsAuditable()
                        .IsNotifiable(false);
            // The owner and last-author fields are bookkeeping: excluded from cloning and from
            // both auditing and notifications.
            entity.Property<string>(nameof(ObjectLastUpdateAuthorName))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.ObjectLastUpdateAuthorName)
                        .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                        .Size(ObjectLastUpdateAuthorNamePropertySize)
                        .NonCloneable()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            entity.Property<int?>(nameof(ObjectOwnerId))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.ObjectOwnerId)
                        .Setter((obj, value) => obj.ObjectOwnerId = value)
                        .NonCloneable()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            entity.Property<string>(nameof(ObjectOwnerName))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.ObjectOwnerName)
                        .Setter((obj, value) => obj.ObjectOwnerName = value)
                        .Size(ObjectOwnerNamePropertySize)
                        .NonCloneable()
                        .IsAuditable(false)
                        .IsNotifiable(false);
            // Unlike the owner and date fields, OrderIndex is audited and notified, so reordering
            // is recorded.
            entity.Property<int>(nameof(OrderIndex))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.OrderIndex)
                        .Setter((obj, value) => obj.OrderIndex = value)
                        .IsAuditable()
                        .IsNotifiable();
            entity.Property<string>(nameof(PropertyName))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Getter(x => x.PropertyName)
                        .Setter((obj, value) => obj.PropertyName = value)
                        .Size(PropertyNamePropertySize)
                        .IsAuditable()
                        .IsNotifiable();
            // This association name must be identical to the Association attribute on the
            // WorkflowTransition property above.
            entity.Property<WorkflowTransition>(nameof(WorkflowTransition))
                        .MemberType(ElrivioMemberType.Persistent)
                        .Association("WorkflowPostFunctions-WorkflowTransition")
                        .Getter(x => x.WorkflowTransition)
                        .Setter((obj, value) => obj.WorkflowTransition = value)
                        .IsAuditable()
                        .IsNotifiable();
        }
    }
}
