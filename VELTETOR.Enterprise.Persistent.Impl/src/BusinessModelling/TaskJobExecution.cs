/*
 * Stores one run of a scheduled task job as an XPO persistent record: when it was scheduled, when
 * it started and ended, any start delay, how long it took, its outcome, a message and what
 * triggered it. Durations and delays are kept as nullable seconds in doubles, and helper methods
 * convert them to and from TimeSpan. DurationAlias uses the stored Duration when present and
 * otherwise derives a value from StartDate and EndDate, with the current time standing in for a
 * missing end. Each run links to one TaskJobStatus and also exposes the statuses tied to it
 * through a second association. RegisterEntity declares the same table, flags and properties to
 * the model builder that the attributes declare.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// The model defaults stop the UI from creating or editing records by default. Deferred deletion
/// makes XPO mark deleted rows instead of removing them physically. With optimistic locking off,
/// concurrent saves are not checked for conflicts.
/// </summary>
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowNew", "False")]
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
[DevExpress.ExpressApp.Model.ModelDefaultAttribute("IsVisibleInDashboards", "True")]
[DevExpress.Xpo.OptimisticLockingAttribute(false)]
[DevExpress.Xpo.DeferredDeletionAttribute(true)]
public sealed class TaskJobExecution : ElrivioBaseObject, IInt64IdentifiedObject
{
    /// <summary>
    /// Every instance belongs to the XPO session passed in here. RegisterEntity uses this
    /// constructor through its Constructor lambda.
    /// </summary>
    public TaskJobExecution(DevExpress.Xpo.Session session)
        : base(session)
    {
    }

    /// <summary>
    /// This and every other lifecycle override below only forward to ElrivioBaseObject, so loading,
    /// change, save, delete, calculation and model-check behaviour is exactly that of the base
    /// class.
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

    #region Duration
    public const string DurationPropertyName = "Duration";
    /// <summary>
    /// Holds seconds. It is hidden from the UI by Browsable(false), while the editor options still
    /// describe it as a time span in seconds between 0h and 10000000d.
    /// </summary>
    private double? duration;
    [System.ComponentModel.Browsable(false)]
    [DevExpress.Persistent.Base.EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.TimeSpanEditorOptions(timeSpanUnit: VELTETOR.Utils.Converters.TimeSpanUnit.Second, maxValue: "10000000d", minValue: "0h", inputFormat: "d|h|m", emptyNotNullValue: "0s", useCeilingToFullDayForTimeEditor: false)]
    public double? Duration
    {
        get => duration;
        // XPO's SetPropertyValue assigns the field and raises change notification only when the
        // new value differs from the old.
        set => SetPropertyValue(DurationPropertyName, ref duration, value);
    }
    /// <summary>
    /// A null Duration stays null. Otherwise the seconds become a TimeSpan, so 90.5 gives
    /// 00:01:30.5.
    /// </summary>
    public TimeSpan? DurationAsTimeSpan()
    {
        if (!Duration.HasValue)
        {
            return null;
        }

        return TimeSpan.FromSeconds(Duration.Value);
    }
    public void SetDuration(TimeSpan? value)
    {
        // A null argument clears Duration. One hour thirty minutes is stored as 5400.
        Duration = value?.TotalSeconds;
    }
    #endregion
    #region EndDate
    public const string EndDatePropertyName = "EndDate";
    /// <summary>
    /// A null EndDate is read by the DurationAlias expressions as the current time.
    /// </summary>
    private DateTime? endDate;
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
    [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    public DateTime? EndDate
    {
        get => endDate;
        set => SetPropertyValue(EndDatePropertyName, ref endDate, value);
    }
    #endregion
    #region Id
    public const string IdPropertyName = "Id";
    /// <summary>
    /// Key(true) makes XPO generate the key. The setter writes the field directly, so assigning Id
    /// raises no change notification.
    /// </summary>
    private long id;
    [DevExpress.Xpo.Key(true)]
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
    public long Id
    {
        get => id;
        set => id = value;
    }
    #endregion
    #region Message
    public const string MessagePropertyName = "Message";
    /// <summary>
    /// Both the Size attribute and RegisterEntity use this value to cap the column at 512
    /// characters.
    /// </summary>
    public const int MessagePropertySize = 512;
    private string message = string.Empty;
    [DevExpress.Xpo.Size(MessagePropertySize)]
    public string Message
    {
        get => message;
        // The value goes through StringUtils.TrimToEmptyString before SetPropertyValue, so the
        // change check and the stored text both use the normalised form.
        set => SetPropertyValue(MessagePropertyName, ref message, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
    }
    #endregion
    #region Result
    public const string ResultPropertyName = "Result";
    private TaskJobExecutionState result;
    /// <summary>
    /// ImmediatePostData makes the UI post a new value as soon as it changes, so anything depending
    /// on Result updates without leaving the editor.
    /// </summary>
    [DevExpress.Persistent.Base.ImmediatePostData]
    public TaskJobExecutionState Result
    {
        get => result;
        set => SetPropertyValue(ResultPropertyName, ref result, value);
    }
    #endregion
    #region ScheduledStartDate
    public const string ScheduledStartDatePropertyName = "ScheduledStartDate";
    /// <summary>
    /// Unlike EndDate, ScheduledStartDate and StartDate are non-nullable, so an unset value is
    /// DateTime's default rather than null.
    /// </summary>
    private DateTime scheduledStartDate;
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
    [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    public DateTime ScheduledStartDate
    {
        get => scheduledStartDate;
        set => SetPropertyValue(ScheduledStartDatePropertyName, ref scheduledStartDate, value);
    }
    #endregion
    #region StartDate
    public const string StartDatePropertyName = "StartDate";
    private DateTime startDate;
    [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
    [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
    [DevExpress.Xpo.Indexed(Unique = false)]
    [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    public DateTime StartDate
    {
        get => startDate;
        set => SetPropertyValue(StartDatePropertyName, ref startDate, value);
    }
    #endregion
    #region StartDelay
    public const string StartDelayPropertyName = "StartDelay";
    /// <summary>
    /// Holds seconds like Duration and uses the same editor options, but it stays visible in the
    /// UI.
    /// </summary>
    private double? startDelay;
    [DevExpress.Persistent.Base.EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.TimeSpanEditorOptions(timeSpanUnit: VELTETOR.Utils.Converters.TimeSpanUnit.Second, maxValue: "10000000d", minValue: "0h", inputFormat: "d|h|m", emptyNotNullValue: "0s", useCeilingToFullDayForTimeEditor: false)]
    public double? StartDelay
    {
        get => startDelay;
        set => SetPropertyValue(StartDelayPropertyName, ref startDelay, value);
    }
    /// <summary>
    /// Returns null when StartDelay is unset, and otherwise converts it the same way
    /// DurationAsTimeSpan converts Duration.
    /// </summary>
    public TimeSpan? StartDelayAsTimeSpan()
    {
        if (!StartDelay.HasValue)
        {
            return null;
        }

        return TimeSpan.FromSeconds(StartDelay.Value);
    }
    public void SetStartDelay(TimeSpan? value)
    {
        // Clearing with null and converting through TotalSeconds work as in SetDuration. For
        // example, 30 seconds is stored as 30.
        StartDelay = value?.TotalSeconds;
    }
    #endregion
    #region TaskJobTriggerType
    public const string TaskJobTriggerTypePropertyName = "TaskJobTriggerType";
    private TaskJobTriggerType taskJobTriggerType;
    [DevExpress.Persistent.Base.ImmediatePostData]
    public TaskJobTriggerType TaskJobTriggerType
    {
        get => taskJobTriggerType;
        set => SetPropertyValue(TaskJobTriggerTypePropertyName, ref taskJobTriggerType, value);
    }
    #endregion
    #region Trigger
    public const string TriggerPropertyName = "Trigger";
    public const int TriggerPropertySize = 50;
    /// <summary>
    /// The column is capped at 50 characters and indexed without uniqueness, so many runs can share
    /// one trigger value. LocalizableData(false) marks the text as not subject to localisation.
    /// </summary>
    private string trigger = string.Empty;
    [DevExpress.Xpo.Indexed(Unique = false)]
    [DevExpress.Xpo.Size(TriggerPropertySize)]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableData(false)]
    public string Trigger
    {
        get => trigger;
        set => SetPropertyValue(TriggerPropertyName, ref trigger, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
    }
    #endregion
    #region DurationAlias
    public const string DurationAliasPropertyName = "DurationAlias";
    /// <summary>
    /// The database form returns Duration when it is not null. Otherwise it returns the second
    /// difference computed between StartDate and the end time, taking EndDate converted to UTC, or
    /// UtcNow() when EndDate is null. When Duration is 42, the result is 42 whatever the dates are.
    /// </summary>
    public const string DurationAliasAliasExpression = "IsNull([Duration], ToDouble(DateDiffSecond(IsNull(ToUtc([EndDate]), UtcNow()), [StartDate])))";
    /// <summary>
    /// The in-memory form matches the database form except that Now() replaces UtcNow(). So for a
    /// run with no EndDate, a value computed in memory and one computed in a query take the current
    /// time from different clocks.
    /// </summary>
    public const string DurationAliasAliasExpressionInMemory = "IsNull([Duration], ToDouble(DateDiffSecond(IsNull(ToUtc([EndDate]), Now()), [StartDate])))";
    [DevExpress.Xpo.PersistentAlias(DurationAliasAliasExpression)]
    [DevExpress.Persistent.Base.EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.TimeSpanEditorOptions(timeSpanUnit: VELTETOR.Utils.Converters.TimeSpanUnit.Second, maxValue: "10000000d", minValue: "0h", inputFormat: "d|h|m", emptyNotNullValue: "0s", useCeilingToFullDayForTimeEditor: false)]
    public double DurationAlias
    {
        // Always evaluates the in-memory expression on this object, so it reflects the current
        // field values rather than the value last read from the database. The double cast relies
        // on IsNull always yielding a number.
        get => (double)Evaluate(DurationAliasAliasExpressionInMemory);
    }
    /// <summary>
    /// Unlike the other converters, this one never returns null, because DurationAlias always has a
    /// value.
    /// </summary>
    public TimeSpan DurationAliasAsTimeSpan()
    {
        return TimeSpan.FromSeconds(DurationAlias);
    }
    #endregion
    #region TaskJobStatus
    public const string TaskJobStatusPropertyName = "TaskJobStatus";
    /// <summary>
    /// This is the single-reference side of the "TaskJobExecutions-TaskJobStatus" association.
    /// RegisterEntity declares this side as Master.
    /// </summary>
    private TaskJobStatus taskJobStatus;
    [DevExpress.Persistent.Base.ImmediatePostData]
    [DevExpress.Xpo.Association("TaskJobExecutions-TaskJobStatus")]
    public TaskJobStatus TaskJobStatus
    {
        get => taskJobStatus;
        set => SetPropertyValue(TaskJobStatusPropertyName, ref taskJobStatus, value);
    }
    #endregion
    #region TaskJobStatusRefId
    [System.ComponentModel.Browsable(false)]
    [DevExpress.Persistent.Base.NonCloneable()]
    [DevExpress.Xpo.PersistentAlias("TaskJobStatus.Id")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.RefId()]
    public int? TaskJobStatusRefId
    {
        // Returns null when no status is linked, otherwise the linked status's Id.
        get => TaskJobStatus?.Id;
        set
        {
            // While XPO materialises the object, the reference itself is loaded, so the alias
            // setter must not trigger a lookup then.
            if (IsLoading)
            {
                return;
            }

            // A null value clears the link.
            if (!value.HasValue)
            {
                TaskJobStatus = null;
            }
            else
            {
                // The status is looked up by key through the session's data accessor. If no record
                // exists, the setter throws, so a value of 7 with no such row fails with "...with
                // the key '7' was not found!".
                TaskJobStatus = ((VELTETOR.Enterprise.Xpo.IElrivioDataAccessor)ElrivioSession).GetObjectByKey<TaskJobStatus>(value.Value, false) ?? throw new InvalidOperationException("The record of type 'TaskJobStatus' with the key '" + value + "' was not found!");
            }
        }
    }
    #endregion
    #region TaskJobStatuses
    public const string TaskJobStatusesPropertyName = "TaskJobStatuses";
    /// <summary>
    /// Hidden from the UI. It is the collection side of the "TaskJobStatuses-LastExecution"
    /// association, which is a separate link from TaskJobStatus.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [DevExpress.Xpo.Association("TaskJobStatuses-LastExecution")]
    public DevExpress.Xpo.XPCollection<TaskJobStatus> TaskJobStatuses
    {
        get
        {
            // GetCollection returns the XPO-managed collection for the named association. The
            // property has no setter, so callers change membership through the collection itself.
            return GetCollection<TaskJobStatus>(TaskJobStatusesPropertyName);
        }
    }
    #endregion

    #endregion


    #region Model Configuration

    #region Model Definition

    /// <summary>
    /// Declares the entity with its own table, deferred deletion, no optimistic locking, no
    /// auditing or notification, and a fixed TypeId. Each persisted member is then declared with
    /// its name, getter and setter lambdas and the same sizes, converters and key settings as its
    /// attributes. TaskJobStatusRefId is not declared here.
    /// </summary>
    public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<TaskJobExecution>()
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(false)
            .IsAuditable(false)
            .IsNotifiable(false)
            .TypeId(new Guid("e2e8c2c6-acbc-4c49-af5d-26e85f33314a"));
        // Supplies the factory the builder uses to create instances in a given session.
        entity.Constructor(x => new TaskJobExecution(x.Session));
        entity.ModelSource(VELTETOR.Enterprise.Xpo.Model.XpoModelSource.Model);
        entity.Property<double?>(DurationPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Duration)
            .Setter((obj, value) => obj.Duration = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Registered with only a getter and with both expression forms: the first for queries, the
        // second for in-memory evaluation.
        entity.Property<double>(DurationAliasPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.PersistentAlias)
            .Getter(x => x.DurationAlias)
            .PersistentAlias(DurationAliasAliasExpression, DurationAliasAliasExpressionInMemory)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<DateTime?>(EndDatePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.EndDate)
            .Setter((obj, value) => obj.EndDate = value)
            .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .IsAuditable(false)
            .IsNotifiable(false);
        // Key(true) here matches the Key(true) attribute, so both sources agree that Id is
        // generated.
        entity.Property<long>(IdPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<string>(MessagePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Message)
            .Setter((obj, value) => obj.Message = value)
            .Size(TaskJobExecution.MessagePropertySize)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<DateTime>(ScheduledStartDatePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.ScheduledStartDate)
            .Setter((obj, value) => obj.ScheduledStartDate = value)
            .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<DateTime>(StartDatePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.StartDate)
            .Setter((obj, value) => obj.StartDate = value)
            .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<double?>(StartDelayPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.StartDelay)
            .Setter((obj, value) => obj.StartDelay = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<string>(TriggerPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Trigger)
            .Setter((obj, value) => obj.Trigger = value)
            .Size(TaskJobExecution.TriggerPropertySize)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<TaskJobExecutionState>(ResultPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.Result)
            .Setter((obj, value) => obj.Result = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Declares this reference as the Master end of the association named in the attribute.
        entity.Property<TaskJobStatus>(TaskJobStatusPropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Association("TaskJobExecutions-TaskJobStatus", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Master)
            .Getter(x => x.TaskJobStatus)
            .Setter((obj, value) => obj.TaskJobStatus = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Only the association and the getter are declared. There is no member type, setter or
        // auditing flags, unlike the scalar properties.
        entity.Property<DevExpress.Xpo.XPCollection<TaskJobStatus>>(TaskJobStatusesPropertyName)
            .Association("TaskJobStatuses-LastExecution", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Collection)
            .Getter(x => x.TaskJobStatuses);
        entity.Property<TaskJobTriggerType>(TaskJobTriggerTypePropertyName)
            .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Default)
            .Getter(x => x.TaskJobTriggerType)
            .Setter((obj, value) => obj.TaskJobTriggerType = value)
            .IsAuditable(false)
            .IsNotifiable(false);
    }

    #endregion

    #endregion

    #region Code Generation

    #region Fields

    #endregion

    #endregion
}
