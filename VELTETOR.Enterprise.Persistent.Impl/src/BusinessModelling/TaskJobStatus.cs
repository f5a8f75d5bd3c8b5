/*
 * Stores one status row per job type for a scheduler, keyed by a 32-bit Id and unique by trimmed
 * JobType among rows not marked deleted, with the current State, a short description and the next
 * planned run. It links to TaskJobExecution in two independent ways: the TaskJobExecutions
 * collection holds every run that points back through TaskJobExecution.TaskJobStatus, while
 * LastExecution is a single reference whose reverse is TaskJobExecution.TaskJobStatuses. Each
 * property is described twice, by attributes on the class and again in RegisterEntity, and the two
 * descriptions must agree. Setters go through the base SetPropertyValue, and the lifecycle
 * overrides only forward to the base class.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// One record per job type holding its current state and next planned run; the UI shows it
/// read-only. JobType is its display name.
/// </summary>
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowNew", "False")]
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("IsVisibleInDashboards", "True")]
[DevExpress.ExpressApp.DC.XafDefaultProperty("JobType")]
[DevExpress.Xpo.OptimisticLockingAttribute(false)]
[DevExpress.Xpo.DeferredDeletionAttribute(true)]
public sealed class TaskJobStatus : ElrivioBaseObject, IInt32IdentifiedObject
{
    /// <summary>
    /// Called for new objects and for rows loaded from the database; RegisterEntity wires the same
    /// call into the model as the entity's constructor.
    /// </summary>
    public TaskJobStatus(DevExpress.Xpo.Session session)
        : base(session)
    {
    }

    /// <summary>
    /// This and the lifecycle overrides below only call the base; any logic added to them should
    /// keep the base call so that whatever the base class does there still runs.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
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

    #region Property Definition

    #region Id
    public const string IdPropertyName = "Id";
    /// <summary>
    /// Key(true) lets XPO generate the value on first save. The setter writes the field directly,
    /// so setting Id raises no property change.
    /// </summary>
    private int id;
    [DevExpress.Xpo.Key(true)]
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
    public int Id
    {
        get => id;
        set => id = value;
    }
    #endregion
    #region JobType
    public const string JobTypePropertyName = "JobType";
    public const int JobTypePropertySize = 255;
    /// <summary>
    /// Starts as an empty string, never null; an empty JobType fails the required-field rule when
    /// the object is saved.
    /// </summary>
    private string jobType = string.Empty;
    /// <summary>
    /// The index pairs JobType with the deferred-deletion column GCRecord, so a row marked deleted
    /// keeps its name without blocking a new live row with the same JobType; the two validation
    /// rules report duplicates and blanks on Save before the database index is reached.
    /// </summary>
    [DevExpress.Persistent.Validation.RuleRequiredField("VR_TaskJobStatus_JobType_RequiredField", "Save")]
    [DevExpress.Persistent.Validation.RuleUniqueValue("VR_TaskJobStatus_JobType_Unique", "Save")]
    [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
    [DevExpress.Xpo.Size(JobTypePropertySize)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableData(false)]
    public string JobType
    {
        get => jobType;
        // Trimmed before storage, so values that differ only in surrounding spaces count as
        // duplicates under the unique rule.
        set => SetPropertyValue(JobTypePropertyName, ref jobType, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
    }
    #endregion
    #region NextExecution
    public const string NextExecutionPropertyName = "NextExecution";
    /// <summary>
    /// Null means no next run is planned.
    /// </summary>
    private DateTime? nextExecution;
    /// <summary>
    /// Displayed and edited with the general 'G' pattern, short date plus long time, and stored
    /// through the same converter as the execution dates.
    /// </summary>
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
    [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    public DateTime? NextExecution
    {
        get => nextExecution;
        set => SetPropertyValue(NextExecutionPropertyName, ref nextExecution, value);
    }
    #endregion
    #region State
    public const string StatePropertyName = "State";
    private TaskJobState state;
    /// <summary>
    /// ImmediatePostData makes an XAF editor write a changed State to the object at once instead of
    /// waiting for focus to leave the editor.
    /// </summary>
    [DevExpress.Persistent.Base.ImmediatePostData]
    public TaskJobState State
    {
        get => state;
        set => SetPropertyValue(StatePropertyName, ref state, value);
    }
    #endregion
    #region StateDescription
    public const string StateDescriptionPropertyName = "StateDescription";
    public const int StateDescriptionPropertySize = 255;
    /// <summary>
    /// Like JobType, set through TrimToEmptyString, so null is stored as an empty string; the
    /// column allows at most 255 characters.
    /// </summary>
    private string stateDescription = string.Empty;
    [DevExpress.Xpo.Size(StateDescriptionPropertySize)]
    public string StateDescription
    {
        get => stateDescription;
        set => SetPropertyValue(StateDescriptionPropertyName, ref stateDescription, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
    }
    #endregion
    #region LastExecution
    public const string LastExecutionPropertyName = "LastExecution";
    /// <summary>
    /// Points to the latest run. It is kept in its own association, separate from
    /// TaskJobExecutions, so changing it never moves a run to another status.
    /// </summary>
    private TaskJobExecution lastExecution;
    /// <summary>
    /// Assigning this through SetPropertyValue also updates the reverse
    /// TaskJobExecution.TaskJobStatuses collection, because both ends share the association name
    /// "TaskJobStatuses-LastExecution".
    /// </summary>
    [DevExpress.Persistent.Base.ImmediatePostData]
    [DevExpress.Xpo.Association("TaskJobStatuses-LastExecution")]
    public TaskJobExecution LastExecution
    {
        get => lastExecution;
        set => SetPropertyValue(LastExecutionPropertyName, ref lastExecution, value);
    }
    #endregion
    #region LastExecutionRefId
    [System.ComponentModel.Browsable(false)]
    [DevExpress.Persistent.Base.NonCloneable()]
    [DevExpress.Xpo.PersistentAlias("LastExecution.Id")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.RefId()]
    public long? LastExecutionRefId
    {
        // Reads the Id of the referenced run, or null when none is set; the PersistentAlias lets
        // queries filter on LastExecution.Id without loading the run. Example: setting 42 outside
        // loading fetches execution 42 from the session and assigns it.
        get => LastExecution?.Id;
        set
        {
            // Skipped during loading so that restoring the row does not trigger a lookup by key.
            if (IsLoading)
            {
                return;
            }

            if (!value.HasValue)
            {
                // Null clears the reference instead of looking up a key.
                LastExecution = null;
            }
            else
            {
                // An unknown execution key throws rather than leaving LastExecution null.
                LastExecution = ((VELTETOR.Enterprise.Xpo.IElrivioDataAccessor)ElrivioSession).GetObjectByKey<TaskJobExecution>(value.Value, false) ?? throw new InvalidOperationException("The record of type 'TaskJobExecution' with the key '" + value + "' was not found!");
            }
        }
    }
    #endregion
    #region TaskJobExecutions
    public const string TaskJobExecutionsPropertyName = "TaskJobExecutions";
    /// <summary>
    /// All runs of this job type. The reverse side is TaskJobExecution.TaskJobStatus.
    /// </summary>
    [DevExpress.Xpo.Association("TaskJobExecutions-TaskJobStatus")]
    public DevExpress.Xpo.XPCollection<TaskJobExecution> TaskJobExecutions
    {
        get
        {
            // GetCollection returns the association collection for this status; adding a run to it
            // sets that run's TaskJobStatus to this record, and removing a run clears it.
            return GetCollection<TaskJobExecution>(TaskJobExecutionsPropertyName);
        }
    }
    #endregion

    #endregion


    #region Model Configuration

    #region Model Definition

    /// <summary>
    /// Keep these settings in step with the attributes above, in particular the JobType size and
    /// both association names shared with TaskJobExecution.
    /// </summary>
    public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
    {
        // Type-level settings mirror the class attributes: own table, deferred deletion and
        // optimistic locking off; auditing and notification are turned off for the type and again
        // for each property below. The Guid gives the type a fixed identifier and should stay
        // unchanged.
        var entity = modelBuilder.Entity<TaskJobStatus>()
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(false)
            .IsAuditable(false)
            .XafDefaultProperty(JobTypePropertyName)
            .IsNotifiable(false)
            .TypeId(new Guid("23594051-da1f-46fd-95e3-4a2952795535"));
        // Lets the model builder create instances bound to a session, using the same constructor
        // as XPO.
        entity.Constructor(x => new TaskJobStatus(x.Session));
        entity.ModelSource(VELTETOR.Enterprise.Xpo.Model.XpoModelSource.Model);
        // Key(true) here must match the Key attribute on Id, or the model and the attributes would
        // disagree on key generation.
        entity.Property<int>(IdPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // The size comes from JobTypePropertySize, so the column length and the attribute stay in
        // step from a single constant.
        entity.Property<string>(JobTypePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.JobType)
            .Setter((obj, value) => obj.JobType = value)
            .Size(TaskJobStatus.JobTypePropertySize)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<DateTime?>(NextExecutionPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.NextExecution)
            .Setter((obj, value) => obj.NextExecution = value)
            .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<string>(StateDescriptionPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.StateDescription)
            .Setter((obj, value) => obj.StateDescription = value)
            .Size(TaskJobStatus.StateDescriptionPropertySize)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Registers LastExecution as the Master side of "TaskJobStatuses-LastExecution";
        // TaskJobExecution registers TaskJobStatuses as the Collection side under the same name.
        entity.Property<TaskJobExecution>(LastExecutionPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Association("TaskJobStatuses-LastExecution", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Master)
            .Getter(x => x.LastExecution)
            .Setter((obj, value) => obj.LastExecution = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<TaskJobState>(StatePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.State)
            .Setter((obj, value) => obj.State = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Collection side of "TaskJobExecutions-TaskJobStatus", paired with the Master side that
        // TaskJobExecution registers for its TaskJobStatus property.
        entity.Property<DevExpress.Xpo.XPCollection<TaskJobExecution>>(TaskJobExecutionsPropertyName)
            .Association("TaskJobExecutions-TaskJobStatus", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Collection)
            .Getter(x => x.TaskJobExecutions);
    }

    #endregion

    #endregion

    #region Code Generation

    #region Fields

    #endregion

    #endregion
}
