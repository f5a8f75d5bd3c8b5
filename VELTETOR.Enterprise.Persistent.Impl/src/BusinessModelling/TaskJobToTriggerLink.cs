/*
 * Defines a persistent link record that ties one TaskJob to one TaskJobTrigger and carries
 * per-link settings: a calendar name, a parameter string and a priority. The entity is described
 * twice, once by attributes on its properties and once by the fluent RegisterEntity method, so
 * names, sizes and associations must agree across both. A new instance gets its identity, owner
 * and enabled state in AfterConstructionInternal, and each save then refreshes the audit fields in
 * OnSavingInternal. A Job and Trigger pair must be unique, which a save-time validation rule and a
 * composite unique index both enforce. Both references are required only while the link is
 * enabled.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    //-------------------------------------------

    [DeferredDeletion(false)]
    [RuleCombinationOfPropertiesIsUnique(
        "VR_TaskJobToTriggerLink_Unique_Job_Trigger",
        DefaultContexts.Save,
        "Job, Trigger",
        ResultType = ValidationResultType.Error,
        Name = "Unique_Job_Trigger"
    )]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class TaskJobToTriggerLink : ElrivioBaseObject, IEnableDisable, IInt32IdentifiedObject
    {
        /// <summary>
        /// Each property has a name constant, used both by SetPropertyValue in its setter and by
        /// RegisterEntity. String properties also have a size constant shared by the Size attribute
        /// and the registration, so renaming or resizing should go through these constants to keep
        /// both descriptions identical.
        /// </summary>
        public const string CalendarNamePropertyName = "CalendarName";
        public const Int32 CalendarNamePropertySize = 255;
        private string calendarName = String.Empty;

        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Stored under the column name given here. The public DateInsert property reaches it only
        /// through a PersistentAlias and has no setter, so the field changes only in
        /// OnSavingInternal.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const string DateUpdatePropertyName = "DateUpdate";
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const string GuidPropertyName = "Guid";
        private Guid guid;

        public const string IdPropertyName = "Id";
        /// <summary>
        /// Primary key, declared both by the Key attribute on Id and by Key(true) in
        /// RegisterEntity.
        /// </summary>
        private Int32 id;

        public const string IdOriginalPropertyName = "IdOriginal";
        public const Int32 IdOriginalPropertySize = 255;
        /// <summary>
        /// Starts as an empty string and is filled with the text form of Guid on construction, or
        /// again on save if it has become blank.
        /// </summary>
        private string idOriginal = String.Empty;

        public const string IsEnabledPropertyName = "IsEnabled";
        private Boolean isEnabled;

        public const string IsSystemObjectPropertyName = "IsSystemObject";
        private Boolean isSystemObject;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const Int32 ObjectLastUpdateAuthorNamePropertySize = 100;
        private string objectLastUpdateAuthorName = String.Empty;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        /// <summary>
        /// Nullable so that an object created when no auditable current user is available can
        /// record no owner.
        /// </summary>
        private Int32? objectOwnerId;

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const Int32 ObjectOwnerNamePropertySize = 100;
        private string objectOwnerName = String.Empty;

        public const string ParametersPropertyName = "Parameters";
        public const Int32 ParametersPropertySize = 2000;
        private string parameters = String.Empty;

        public const string PriorityPropertyName = "Priority";
        private Int32 priority;

        public const string JobPropertyName = "Job";
        private TaskJob job;

        public const string TriggerPropertyName = "Trigger";
        private TaskJobTrigger trigger;

        //-------------------------------------------
        // Constructors
        //-------------------------------------------
        public TaskJobToTriggerLink(Session session) : base(session)
        {
        }

        /// <summary>
        /// Calls the base initialisation first, then seeds identity, ownership and flag defaults
        /// for a new object.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // IdOriginal is derived from the Guid assigned here, so the order of these two lines
            // matters: swapping them would store the text of the Guid as it was before assignment.
            this.Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = this.Guid.ToString();
            // The session is cast to ICurrentUserProvider. When no auditable user is returned, the
            // owner fields are explicitly set to null and an empty string rather than left as they
            // were.
            IElrivioSecurityUser currentUser = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (currentUser != null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = String.Empty;
            }
            // New links start enabled, so the Job and Trigger required-field rules apply on the
            // first save unless IsEnabled is cleared before then.
            this.IsEnabled = true;
            this.IsSystemObject = false;
        }

        /// <summary>
        /// This override and the others up to CheckModel only call the base implementation.
        /// Loading, change handling, post-save, deletion, calculation setup and model checks
        /// therefore behave exactly as in ElrivioBaseObject.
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

        protected override void OnSavingInternal()
        {
            // The base save logic runs before the audit fields below are set.
            base.OnSavingInternal();

            // Restores IdOriginal from Guid when it is null, empty or whitespace. The property
            // carries a unique index, so several links left blank would break that uniqueness.
            if (String.IsNullOrWhiteSpace(IdOriginal))
                IdOriginal = this.Guid.ToString();

            // Recorded on every save, including the first. If no auditable user is available, the
            // null-conditional passes null to the setter.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // A single timestamp is read, so on the first save DateInsert and DateUpdate receive
            // the identical value.
            DateTime now = DateTimeProvider.Now;
            // IsNewObject limits DateInsert to the first save, so later saves leave the creation
            // time untouched. For example, a link created and saved at 10:00 and then edited at
            // 11:00 has DateInsert 10:00 and DateUpdate 11:00.
            if (IsNewObject)
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            // Written through SetPropertyValue with the name constant, because the public
            // DateInsert and DateUpdate properties have no setters.
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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

        //-------------------------------------------
        // Model registration
        //-------------------------------------------
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            //-------------------------------------------
            EntityBuilder<TaskJobToTriggerLink> e =
                modelBuilder.Entity<TaskJobToTriggerLink>()
                    .MapInheritance(MapInheritanceType.OwnTable)
                    .DeferredDeletion(false)
                    .OptimisticLocking(true)
                    .IsAuditable(true)
                    .IsNotifiable(true)
                    .TypeId(new Guid(0x75a1f936, 0x9ba5, 0x4230, 0x9b, 0xbf, 0x56, 0x45, 0x88, 0x67, 0x89, 0x1a));

            // Gives the model a factory that creates instances bound to the session it is handed.
            e.Constructor(x => new TaskJobToTriggerLink(x.Session));

            e.ModelSource(XpoModelSource.Assembly);

            // Each registration below names the getter and setter the model uses to read and write
            // the value, and adds size, cloneability, audit and notification settings. Sizes and
            // cloneability repeat the attributes on the public properties, so both sides must
            // change together.
            e.Property<string>(CalendarNamePropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.CalendarName)
                .Setter((obj, value) => obj.CalendarName = value)
                .Size(CalendarNamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            // Registered as Calculated with a getter only, matching the read-only property whose
            // value OnSavingInternal supplies. The same holds for DateUpdate, and neither date is
            // audited or notified.
            e.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            e.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);
            e.Property<bool>(IsEnabledPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.IsEnabled)
                .Setter((obj, value) => obj.IsEnabled = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            e.Property<bool>(IsSystemObjectPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.IsSystemObject)
                .Setter((obj, value) => obj.IsSystemObject = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);
            e.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(ParametersPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.Parameters)
                .Setter((obj, value) => obj.Parameters = value)
                .Size(ParametersPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            e.Property<int>(PriorityPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Getter(x => x.Priority)
                .Setter((obj, value) => obj.Priority = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            // The association names must match the Association attributes on Job and Trigger. Both
            // are many-to-one, so many links can point at one job or one trigger, while the
            // uniqueness rule allows only one link per pair.
            e.Property<TaskJob>(JobPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Association("TaskJobToTriggerLinks-Job", AssociationType.ManyToOne)
                .Getter(x => x.Job)
                .Setter((obj, value) => obj.Job = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            e.Property<TaskJobTrigger>(TriggerPropertyName)
                .MemberType(ElrivioMemberType.Origin)
                .Association("TaskJobToTriggerLinks-Trigger", AssociationType.ManyToOne)
                .Getter(x => x.Trigger)
                .Setter((obj, value) => obj.Trigger = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            //-------------------------------------------
        }
        //-------------------------------------------

        [Size(CalendarNamePropertySize)]
        [LocalizableData(false)]
        public string CalendarName
        {
            get
            {
                return calendarName;
            }
            set
            {
                // Input passes through StringUtils.TrimToEmptyString before being stored, as in
                // the other string setters, and the Size attribute caps the stored length at 255.
                SetPropertyValue(CalendarNamePropertyName, ref calendarName, StringUtils.TrimToEmptyString(value));
            }
        }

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
            // Has no setter; the value is written to the backing field only by OnSavingInternal.
            get
            {
                return dateInsert;
            }
        }

        /// <summary>
        /// LockingDisabled and IgnoreSystemObjectValidation also appear on
        /// ObjectLastUpdateAuthorName, the other value rewritten on every save.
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
            get
            {
                return dateUpdate;
            }
        }

        /// <summary>
        /// The unique index stops two links with the same Guid from both being stored. The value is
        /// set in AfterConstructionInternal and is excluded from cloning.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(Unique = true)]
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

        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Int32 Id
        {
            get
            {
                return id;
            }
            // Assigns the field directly, bypassing SetPropertyValue, so no change is recorded or
            // notified for the key.
            set
            {
                id = value;
            }
        }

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
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// ImmediatePostData posts an edit to the object at once. This matters because the Job and
        /// Trigger required-field rules target only records with IsEnabled=True.
        /// </summary>
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public Boolean IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetPropertyValue(IsEnabledPropertyName, ref isEnabled, value);
            }
        }

        /// <summary>
        /// Initialised to false on construction and not copied when an object is cloned.
        /// </summary>
        [ImmediatePostData]
        [NonCloneable]
        public Boolean IsSystemObject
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
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                // Receives null from OnSavingInternal when no auditable user is found.
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public Int32? ObjectOwnerId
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

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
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

        [Size(ParametersPropertySize)]
        [LocalizableData(false)]
        public string Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                // Size 2000 caps the stored text. This class keeps the content as one string and
                // does not interpret it.
                SetPropertyValue(ParametersPropertyName, ref parameters, StringUtils.TrimToEmptyString(value));
            }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public Int32 Priority
        {
            get
            {
                return priority;
            }
            set
            {
                // Stored as given, with no range check in this class.
                SetPropertyValue(PriorityPropertyName, ref priority, value);
            }
        }

        /// <summary>
        /// Job is required on save only for enabled links, so a disabled link may be saved with no
        /// job. Indexed with Trigger creates a unique index over the Job and Trigger columns
        /// together, backing the RuleCombinationOfPropertiesIsUnique rule in storage.
        /// </summary>
        [RuleRequiredField("VR_TaskJobToTriggerLink_Job_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled=True", Name = "RequiredField - aggregated composite")]
        [ImmediatePostData]
        [Indexed("Trigger", Unique = true)]
        [Association("TaskJobToTriggerLinks-Job")]
        public TaskJob Job
        {
            get
            {
                return job;
            }
            set
            {
                // Assigning an associated reference through SetPropertyValue lets XPO keep the
                // matching collection on the TaskJob side in step.
                SetPropertyValue<TaskJob>(JobPropertyName, ref job, value);
            }
        }

        [Browsable(false)]
        [PersistentAlias("Job.Id")]
        [NonCloneable]
        [RefId]
        public int? JobRefId
        {
            // Exposes the job's key as a nullable int, null when no job is set. The
            // PersistentAlias on Job.Id lets criteria use it.
            get
            {
                return Job?.Id;
            }
            set
            {
                // Ignored while the object is loading, so loading cannot trigger a lookup or
                // overwrite Job.
                if (IsLoading) return;
                // A null key clears the reference.
                if (value == null) { Job = null; return; }
                // Any other key must resolve to an existing TaskJob through the session. For
                // example, setting 42 when no TaskJob has key 42 throws InvalidOperationException,
                // and because the throw happens before assignment, Job is left unchanged.
                Job = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<TaskJob>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'TaskJob' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Follows the same save-time rule as Job: required only while IsEnabled is true. Unlike
        /// Job, Trigger has no index attribute of its own, because the composite index is declared
        /// on Job.
        /// </summary>
        [RuleRequiredField("VR_TaskJobToTriggerLink_Trigger_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled=True", Name = "RequiredField - aggregated composite")]
        [ImmediatePostData]
        [Association("TaskJobToTriggerLinks-Trigger")]
        public TaskJobTrigger Trigger
        {
            get
            {
                return trigger;
            }
            set
            {
                SetPropertyValue<TaskJobTrigger>(TriggerPropertyName, ref trigger, value);
            }
        }

        [Browsable(false)]
        [PersistentAlias("Trigger.Id")]
        [NonCloneable]
        [RefId]
        public int? TriggerRefId
        {
            get
            {
                return Trigger?.Id;
            }
            set
            {
                // Mirrors JobRefId: it is skipped during loading, a null key clears Trigger, and
                // an unknown key throws InvalidOperationException before Trigger is changed.
                if (IsLoading) return;
                if (value == null) { Trigger = null; return; }
                Trigger = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<TaskJobTrigger>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'TaskJobTrigger' with the key '{value}' was not found!");
            }
        }
    }
}
