using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Scripting;
using System.Text;
using System.Linq.Expressions;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Value of a metric at a specific point in time.
/// </summary>
[DeferredDeletion(false)]
[ModelDefault("AllowEdit", "False")]
[ModelDefault("IsVisibleInDashboards", "True")]
[AppearanceRule("CA: Variant values with light-gray background", AppearanceItemType.ViewItem, Criteria = "IsValid=False", TargetItems = "*", Context = "ListView", BackColor = "#FF8282")]
[RuleCombinationOfPropertiesIsUnique("VR_MetricValue_Metric_And_Timestamp_Unique", DefaultContexts.Save, "Metric, Timestamp", Name = "Metric_And_Timestamp_Unique")]
public sealed class MetricValue : BaseMetricValue, IBaseMetricValue, IMetricsProvider, IBaseSafeDeleting
{
    #region Properties

    private bool isUserChange;
    public const string IsUserChangePropertyName = "IsUserChange";
    /// <summary>
    /// Gets or sets a value indicating whether the user changed the value manually or if it was changed by automatic logic.
    /// </summary>
    /// <value>
    /// A value indicating whether the user changed the value manually or if it was changed by automatic logic.
    /// The default value is <see langword="false"/>.
    /// </value>
    [ImmediatePostData]
    [ModelDefault("AllowEdit", "False")]
    public bool IsUserChange
    {
        get => isUserChange;
        set => SetPropertyValue(IsUserChangePropertyName, ref isUserChange, value);
    }

    private bool isValid;
    public const string IsValidPropertyName = "IsValid";
    /// <summary>
    /// Gets or sets a value indicating whether this instance is valid.
    /// </summary>
    /// <value>
    /// A value indicating whether this instance is valid.
    /// The default value is <see langword="true"/>.
    /// </value>
    [ImmediatePostData]
    public bool IsValid
    {
        get => isValid;
        set => SetPropertyValue(IsValidPropertyName, ref isValid, value);
    }

    public const string DateSafelyDeletedPropertyName = "DateSafelyDeleted";
    /// <summary>
    /// The in-memory expression and the database alias are the same path, so the safe-deletion date
    /// always comes from the parent Metric.
    /// </summary>
    public const string DateSafelyDeletedAliasExpression = "Metric.DateSafelyDeleted";
    public const string DateSafelyDeletedAliasExpressionInMemory = "Metric.DateSafelyDeleted";

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [PersistentAlias(DateSafelyDeletedAliasExpression)]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime? DateSafelyDeleted => (DateTime?)Evaluate(DateSafelyDeletedAliasExpression);

    private Metric metric;
    public const string MetricPropertyName = "Metric";
    /// <summary>
    /// Gets or sets what kind of value this is.
    /// </summary>
    /// <value>
    /// What kind of value this is.
    /// </value>
    [Association("MetricValues-Metric")]
    [ImmediatePostData]
    [RuleRequiredField("VR_MetricValue_Metric_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite")]
    [Indexed(nameof(BaseMetricValue.Timestamp), Unique = true)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    public Metric Metric
    {
        get => metric;
        set => SetPropertyValue(MetricPropertyName, ref metric, value);
    }

    [PersistentAlias("Metric.Id")]
    [Browsable(false)]
    [NonCloneable]
    [RefId]
    public int? MetricRefId
    {
        get => Metric?.Id;
        set
        {
            // This guard stops alias-driven sets during load from triggering a session lookup and
            // change tracking.
            if (IsLoading)
                return;

            // A key that does not exist throws instead of silently clearing Metric, and null
            // clears it. While the object is loading, assignments are ignored because XPO sets the
            // Metric reference itself.
            Metric = value.HasValue ? ElrivioSession.GetObjectByKey<Metric>(value.Value) ?? throw new InvalidOperationException($"The record of type 'Metric' with the key '{value}' was not found!") : null;
        }
    }

    /// <summary>
    /// This yields the single associated metric. Whether it also works when Metric is null depends
    /// on ToEnumerable.
    /// </summary>
    IEnumerable<Metric> IMetricsProvider.Metrics => this.Metric.ToEnumerable();

    #endregion

    #region Object states

    /// <summary>
    /// Initializes a new instance of the <see cref="MetricValue"/> class.
    /// </summary>
    /// <param name="session">The session.</param>
    public MetricValue(Session session)
        : base(session)
    {

    }

    #region Events

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        if (ElrivioUnitOfWork is { } elrivioUnitOfWork)
        {
            // New values register modifications so that aggregation runs even when the object is
            // created on the client side.
            elrivioUnitOfWork.RegisterMetricValueModifications();
        }

        // New values default to valid. Loaded objects keep their stored flag, because this runs
        // only on construction.
        IsValid = true;
    }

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

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        //The async aggregation rules are not executed if the changes are done on client side, therefore we neeed to register MetricValueModifications
        if (ElrivioUnitOfWork is not { } elrivioUnitOfWork)
        {
            return;
        }
        // Each property change registers again, and the registration is assumed to tolerate
        // repeated calls.
        elrivioUnitOfWork.RegisterMetricValueModifications();
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        OnSavingCore();
    }

    private void OnSavingCore()
    {
        //The async aggregation rules are not executed if the changes are done on client side, therefore we neeed to register MetricValueModifications
        if (ElrivioUnitOfWork is not { } elrivioUnitOfWork)
        {
            return;
        }
        elrivioUnitOfWork.RegisterMetricValueModifications();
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

    #endregion

    #endregion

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
        // The type is mapped into the BaseMetricValue parent table, and it is neither audited nor
        // notified, which keeps high-volume value imports light.
        EntityBuilder<MetricValue> entity = modelBuilder.Entity<MetricValue>().Parent(modelBuilder.Entity<BaseMetricValue>()).MapInheritance(MapInheritanceType.ParentTable).DeferredDeletion(false).OptimisticLocking(true).IsAuditable(false).IsNotifiable(false).TypeId(new Guid("1538ebc3-a317-486f-9815-611859a8552b"));
        entity.Constructor(x => new MetricValue(x.Session!));
        entity.Property<bool>(IsUserChangePropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.IsUserChange).Setter((obj, value) => obj.IsUserChange = value).IsAuditable(false).IsNotifiable(false);
        entity.Property<bool>(IsValidPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.IsValid).Setter((obj, value) => obj.IsValid = value).IsAuditable(false).IsNotifiable(false);
        // This is calculated from the Metric alias and has no setter, so it is never stored on
        // MetricValue itself.
        entity.Property<DateTime?>(DateSafelyDeletedPropertyName).MemberType(ElrivioMemberType.Calculated).Getter(x => x.DateSafelyDeleted).PersistentAlias(DateSafelyDeletedAliasExpression, DateSafelyDeletedAliasExpressionInMemory).ValueConverter(typeof(GeneralDateTimeConverter)).IsAuditable(false).IsNotifiable(false);
        entity.Property<Metric>(MetricPropertyName).MemberType(ElrivioMemberType.Regular).Association("MetricValues-Metric", AssociationType.Association).Getter(x => x.Metric).Setter((obj, value) => obj.Metric = value).IsAuditable(false).IsNotifiable(false);
    }

    /// <summary>
    /// The executor of SQL commands to optimize the import of metric values.
    /// </summary>
    private abstract class MetricValueExecutor
    {
        #region Properties

        /// <summary>
        /// Gets the value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// A value indicating whether this instance is empty.
        /// </value>
        public bool IsEmpty => StatementCount == 0;

        /// <summary>
        /// Gets a value indicating whether this instance is full.
        /// </summary>
        /// <value>
        /// A value indicating whether this instance is full.
        /// </value>
        public bool IsFull => StatementCount >= 900;

        protected int StatementCount { get; set; }

        protected IElrivioSession Session { get; }

        protected int MetricId { get; }

        #endregion

        #region Object State

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricValueExecutor"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="metricId">The Id of the metric.</param>
        public MetricValueExecutor(IElrivioSession session, int metricId)
        {
            Session = session;
            MetricId = metricId;

            // Reinit is virtual and is called from the base constructor, so a derived override
            // runs before that derived constructor's body. The SQL builders are property
            // initializers, which run before the base constructor, so they already exist at that
            // point.
            Reinit();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes all the added statements and reinits the internal state of the executor.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            await ExecuteCoreAsync(cancellationToken);

            // The state is reset only after a successful execution. If the execution throws, the
            // buffered statements stay and a retry would send them again.
            Reinit();
        }

        /// <summary>
        /// Adds an updateInsert statement.
        /// </summary>
        /// <param name="signalValue">The signal value.</param>
        /// <param name="dateRecorded">The date the value was recorded.</param>
        public void AddUpdateInsert(ISignalValue signalValue, DateTime dateRecorded)
        {
            AddUpdateInsertCore(signalValue, dateRecorded);
            // The count is raised only after the Core call returns, so a statement that fails to
            // build is not counted.
            StatementCount++;
        }

        /// <summary>
        /// Adds an updateInsert statement for LastMetricValueExecutor.
        /// </summary>
        /// <param name="signalValue">The signal value.</param>
        /// <param name="dateRecorded">The date the value was recorded.</param>
        public void AddUpdateInsertLastValue(ISignalValue signalValue, DateTime dateRecorded)
        {
            AddUpdateInsertLastValueCore(signalValue, dateRecorded);
            StatementCount++;
        }

        protected abstract void AddUpdateInsertCore(ISignalValue signalValue, DateTime dateRecorded);

        protected abstract void AddUpdateInsertLastValueCore(ISignalValue signalValue, DateTime dateRecorded);

        protected abstract Task ExecuteCoreAsync(CancellationToken cancellationToken);

        protected virtual void Reinit()
        {
            StatementCount = 0;
        }

        /// <summary>
        /// Every timestamp is written in UTC as text with millisecond precision, so two values that
        /// differ only below a millisecond map to the same row. Example: a local time of
        /// 10:15:30.1234 at UTC+2 becomes '08:15:30.123'. Any kind other than Utc, including
        /// Unspecified, goes through ToUniversalTime, so the value is treated as local time.
        /// </summary>
        protected string GetSqlDate(DateTime dateTime)
            => dateTime.Kind == DateTimeKind.Utc ? $"{dateTime:yyyy-MM-dd HH:mm:ss.fff}" : $"{dateTime.ToUniversalTime():yyyy-MM-dd HH:mm:ss.fff}";

        #endregion

    }

    /// <summary>
    /// The <see cref="MetricValue"/> specific implementation of <see cref="MetricValueExecutor"/> for MSSQL.
    /// </summary>
    /// <seealso cref="MetricValueExecutor" />
    private sealed class MetricValueExecutorMSSQL : MetricValueExecutor
    {
        #region Properties

        private StringBuilder SQLBuilder { get; } = new();

        #endregion

        #region Object State

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricValueExecutorMSSQL"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="metricId">The Id of the metric.</param>
        public MetricValueExecutorMSSQL(IElrivioSession session, int metricId)
            : base(session, metricId)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an updateInsert statement.
        /// </summary>
        /// <param name="signalValue">The signal value.</param>
        /// <param name="dateRecorded">The date the value was recorded.</param>
        protected override void AddUpdateInsertCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            var dateRecordedString = GetSqlDate(dateRecorded);
            var timestampString = GetSqlDate(signalValue.Timestamp);
            // The value is formatted with the current culture and then given a '.' separator so
            // SQL reads it as a number. Example: 12,5 under a German culture becomes 12.5.
            var valueString = StringUtils.CorrectNumberDecimalSeparator(signalValue.Value.ToString()!, '.');
            // The UPDATE runs first and the INSERT only runs when no row matched, so a repeated
            // Metric and Timestamp pair overwrites DateRecorded and Value instead of adding a
            // second row. This keeps the unique Metric plus Timestamp rule and index intact.
            var sql = $$"""
                UPDATE [MetricValue]
                SET [DateRecorded] = '{{dateRecordedString}}', [Value] = {{valueString}}
                WHERE [Timestamp] = '{{timestampString}}' AND [Metric] = {{MetricId}};

                IF @@ROWCOUNT = 0
                BEGIN
                    INSERT INTO [MetricValue] ([Timestamp], [DateRecorded], [Value], [Metric])
                    VALUES ('{{timestampString}}', '{{dateRecordedString}}', {{valueString}}, {{MetricId}});
                END
                """;
            SQLBuilder.AppendLine();
            SQLBuilder.AppendLine(sql);
            SQLBuilder.AppendLine();
        }

        protected override void AddUpdateInsertLastValueCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            var dateRecordedString = GetSqlDate(dateRecorded);
            var timestampString = GetSqlDate(signalValue.Timestamp);
            var valueString = StringUtils.CorrectNumberDecimalSeparator(signalValue.Value.ToString()!, '.');
            // The last value moves only forward in time. The row is updated only when the stored
            // timestamp is not later than the incoming one, so an older value that arrives late
            // leaves it unchanged. No row is inserted here; a metric without a LastMetricValue row
            // stays without one.
            var sql = $$"""
                UPDATE [LastMetricValue]
                SET [Timestamp] = '{{timestampString}}', [DateRecorded] = '{{dateRecordedString}}', [Value] = {{valueString}}
                WHERE [Metric] = {{MetricId}} AND [Timestamp] <= '{{timestampString}}';
                """;
            SQLBuilder.AppendLine();
            SQLBuilder.AppendLine(sql);
            SQLBuilder.AppendLine();
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // This closes the BEGIN TRANSACTION that Reinit placed at the start of the buffer, so
            // the whole batch of statements commits as one unit.
            SQLBuilder.AppendLine("COMMIT TRANSACTION;");
            var sql = SQLBuilder.ToString();
            return Session.ExecuteNonQueryAsync(sql, cancellationToken);
        }

        protected override void Reinit()
        {
            base.Reinit();

            SQLBuilder.Clear();
            // Every batch has to open with the transaction, because ExecuteCoreAsync always
            // appends the matching COMMIT. Base Reinit runs first, so the count and the buffer are
            // reset together.
            SQLBuilder.AppendLine("BEGIN TRANSACTION;");
        }

        #endregion

    }
    /// <summary>
    /// The <see cref="MetricValue"/> specific implementation of <see cref="MetricValueExecutor"/> for PGSQL.
    /// </summary>
    /// <seealso cref="MetricValueExecutor" />
    private sealed class MetricValueExecutorPGSQL : MetricValueExecutor
    {
        #region Properties

        private StringBuilder SQLBuilder { get; } = new();

        #endregion

        #region Object State

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricValueExecutorPGSQL"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="metricId">The Id of the metric.</param>
        public MetricValueExecutorPGSQL(IElrivioSession session, int metricId)
            : base(session, metricId)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an updateInsert statement.
        /// </summary>
        /// <param name="signalValue">The signal value.</param>
        /// <param name="dateRecorded">The date the value was recorded.</param>
        protected override void AddUpdateInsertCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            var dateRecordedString = GetSqlDate(dateRecorded);
            var timestampString = GetSqlDate(signalValue.Timestamp);
            var valueString = StringUtils.CorrectNumberDecimalSeparator(signalValue.Value.ToString()!, '.');
            // In PostgreSQL, IF NOT FOUND is valid only inside PL/pgSQL, which is why the
            // statements are wrapped in the DO block that Reinit opens.
            var sql = $$"""
                UPDATE "MetricValue"
                SET "DateRecorded" = '{{dateRecordedString}}', "Value" = {{valueString}}
                WHERE "Timestamp" = '{{timestampString}}' AND "Metric" = {{MetricId}};

                IF NOT FOUND THEN
                    INSERT INTO "MetricValue" ("Timestamp", "DateRecorded", "Value", "Metric")
                    VALUES ('{{timestampString}}', '{{dateRecordedString}}', {{valueString}}, {{MetricId}});
                END IF;
                """;
            SQLBuilder.AppendLine();
            SQLBuilder.AppendLine(sql);
            SQLBuilder.AppendLine();
        }

        protected override void AddUpdateInsertLastValueCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            var dateRecordedString = GetSqlDate(dateRecorded);
            var timestampString = GetSqlDate(signalValue.Timestamp);
            var valueString = StringUtils.CorrectNumberDecimalSeparator(signalValue.Value.ToString()!, '.');
            var sql = $$"""
                UPDATE "LastMetricValue"
                SET "Timestamp" = '{{timestampString}}', "DateRecorded" = '{{dateRecordedString}}', "Value" = {{valueString}}
                WHERE "Metric" = {{MetricId}} AND "Timestamp" <= '{{timestampString}}';
                """;
            SQLBuilder.AppendLine();
            SQLBuilder.AppendLine(sql);
            SQLBuilder.AppendLine();
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // This closes the BEGIN and the $$ body opened in Reinit. Without both lines the
            // anonymous block would not parse.
            SQLBuilder.AppendLine("END;");
            SQLBuilder.AppendLine("$$;");
            var sql = SQLBuilder.ToString();
            return Session.ExecuteNonQueryAsync(sql, cancellationToken);
        }

        protected override void Reinit()
        {
            base.Reinit();

            SQLBuilder.Clear();
            // The DO block lets the conditional insert run as one server-side statement for the
            // whole batch.
            SQLBuilder.AppendLine("DO $$");
            SQLBuilder.AppendLine("BEGIN");
        }

        #endregion

    }

    /// <summary>
    /// The <see cref="MetricValue"/> specific implementation of <see cref="MetricValueExecutor"/> for Xpo in-memory database.
    /// </summary>
    /// <seealso cref="MetricValueExecutor" />
    private sealed class MetricValueExecutorInMemory : MetricValueExecutor
    {
        #region Properties

        private XPClassInfo MetricValueClassInfo { get; }

        private XPClassInfo LastMetricValueClassInfo { get; }

        private List<ModificationStatement> Statements { get; } = new();

        #endregion

        #region Object State

        /// <summary>
        /// Initializes a new instance of the <see cref="MetricValueExecutorInMemory"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="metricId">The Id of the metric.</param>
        public MetricValueExecutorInMemory(IElrivioSession session, int metricId)
            : base(session, metricId)
        {
            MetricValueClassInfo = session.GetClassInfo<MetricValue>();
            LastMetricValueClassInfo = session.GetClassInfo<LastMetricValue>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an updateInsert statement.
        /// </summary>
        /// <param name="signalValue">The signal value.</param>
        /// <param name="dateRecorded">The date the value was recorded.</param>
        protected override void AddUpdateInsertCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            // Inserts and updates are decided here, when the statement is added, by querying the
            // session. Two additions for the same timestamp inside one unexecuted batch both see
            // the same count, so both can become inserts.
            var recordsAffected = Session.Query<MetricValue>().Count(x => x.Metric.Id == MetricId && x.Timestamp == signalValue.Timestamp.ToUniversalTime());
            ModificationStatement modificationStatement = null;
            if (recordsAffected == 0)
            {
                //Insert
                modificationStatement = signalValue.CreateMetricValueInsertStatement(MetricValueClassInfo, MetricId, dateRecorded);
            }
            else
            {
                //Update
                modificationStatement = signalValue.CreateMetricValueUpdateStatement(recordsAffected, MetricValueClassInfo, MetricId, dateRecorded);
            }

            Statements.Add(modificationStatement);
        }

        protected override void AddUpdateInsertLastValueCore(ISignalValue signalValue, DateTime dateRecorded)
        {
            // This mirrors the SQL path: the last value is updated only when it is not newer than
            // the incoming one, and no row is created when none exists. When nothing is added,
            // StatementCount is still incremented by the caller.
            var recordsAffected = Session.Query<LastMetricValue>().Count(x => x.Metric.Id == MetricId && x.Timestamp <= signalValue.Timestamp);
            if (recordsAffected > 0)
            {
                //Update
                var updateStatement = ElrivioUpdateStatement.Create(LastMetricValueClassInfo)
                    .WithId(MetricId, nameof(MetricValue.Metric))
                    .WithRecordsAffected(recordsAffected)
                    .WithProperty(nameof(MetricValue.Timestamp), signalValue.Timestamp)
                    .WithProperty(nameof(MetricValue.DateRecorded), dateRecorded)
                    .WithProperty(nameof(MetricValue.Value), signalValue.Value);

                Statements.Add(updateStatement);
            }
        }

        protected override Task ExecuteCoreAsync(CancellationToken cancellationToken)
        {
            // The cancellation token is not passed on, so an in-memory batch runs to completion
            // once it starts.
            return Session.DataLayer.ModifyDataAsync(Statements);
        }

        protected override void Reinit()
        {
            base.Reinit();

            Statements.Clear();
        }

        #endregion

    }

}
