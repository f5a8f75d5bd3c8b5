/*
 * Persistent abstract base for processing nodes that run work, stored in its parent's table and
 * deleted in deferred mode. ExecuteAsync wraps the subclass's ExecuteAsyncCore with runner
 * counters, diagnostics and monitoring logging, and a per-instance semaphore that lets one run at
 * a time on the same object. An optional ExecutionRecurrence with a cron expression marks the node
 * as scheduled; it is written to JSON as that expression and found again by it on load. Changes to
 * the recurrence or the error text register monitoring board versioning, and RegisterEntity
 * declares the same members to the model builder.
 */
using System.Text;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Xpo;
using System.Text.Json.Nodes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils;
using ExecutionContext = VELTETOR.BOMES.Persistent.FactoryData.ExecutionContext;
using System.Linq.Expressions;
using System.Text.Json;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlTypes;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;


namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Shows the ExecutionError item in the detail view when the error is empty or the node is
    /// active. The third rule paints every list view cell red with white text for inactive nodes
    /// that have an error.
    /// </summary>
    [AppearanceRule("CA: ExecutableNode_is_active_or_ExecutionError_is_empty_in_DetailView",
        AppearanceItemType.ViewItem,
        Criteria = "IsNullOrEmpty(ExecutionError) OR IsActive=True",
        TargetItems = "ExecutionError",
        Context = "DetailView",
        Visibility = ViewItemVisibility.Show
    )]
    [AppearanceRule("CA: ExecutableNode_is_active_or_ExecutionError_is_empty_in_DetailView_layout",
        AppearanceItemType.LayoutItem,
        Criteria = "IsNullOrEmpty(ExecutionError) OR IsActive=True",
        TargetItems = "CHI_8;CHT_ExecutionError",
        Context = "DetailView",
        Visibility = ViewItemVisibility.Show
    )]
    [AppearanceRule("CA: ExecutableNode_is_not_active_and_ExecutionError_is_not_empty_in_ListView",
        AppearanceItemType.ViewItem,
        Criteria = "NOT IsNullOrEmpty(ExecutionError) AND IsActive=False",
        TargetItems = "*",
        Context = "ListView",
        BackColor = "Red",
        FontColor = "White"
    )]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public abstract class ExecutableNode : ProcessingNode, IProcessingNodeJobObject, IExtraSubscribers
    {
        public const long   StartSignalValueId = -1;

        public const string ExecutionErrorPropertyName = "ExecutionError";
        /// <summary>
        /// Used by both the Size attribute and RegisterEntity, so the column length is declared
        /// once.
        /// </summary>
        public const int    ExecutionErrorPropertySize = 2048;

        public const string IsScheduledAsJobPropertyName = "IsScheduledAsJob";
        /// <summary>
        /// The database and in-memory forms are identical; RegisterEntity passes both, and the
        /// property getter evaluates the first.
        /// </summary>
        public const string IsScheduledAsJobAliasExpression = "ExecutionRecurrence IS NOT NULL";
        public const string IsScheduledAsJobAliasExpressionInMemory = "ExecutionRecurrence IS NOT NULL";

        public const string ExecutionRecurrencePropertyName = "ExecutionRecurrence";

        /// <summary>
        /// Called only by ExecuteAsync while the semaphore is held; anything it throws is logged
        /// there and not rethrown to the caller.
        /// </summary>
        protected abstract Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default);

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        public virtual bool HasAnyActiveInput => InputFlows.Any(i => i.ProcessingFlow.IsActive);

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        public virtual bool HasAnyActiveOutput => OutputFlows.Any(i => i.ProcessingFlow.IsActive);

        #region Overrides

        protected override void CreateTooltipContentInternal(StringBuilder builder)
        {
            base.CreateTooltipContentInternal(builder);
            // Covers both a missing recurrence and one that is marked deleted, so a deleted
            // schedule is shown as no recurrence.
            if (ExecutionRecurrence.IsNullOrDeleted())
            {
                builder.AppendLine($"<b>{LocalizationResource.Tooltip_NoRecurrence}</b>");
            }
            else
            {
                builder.AppendLine($"<b>{LocalizationResource.Tooltip_Recurrence}</b> {ExecutionRecurrence.Name}");
            }
        }

        public override JsonObject ToJsonObject()
        {
            var json = base.ToJsonObject();
            // A node without a recurrence writes an explicit JSON null under this key.
            json[ExecutionRecurrencePropertyName] = ExecutionRecurrence?.CronExpression;

            return json;
        }

        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);
            // Only a present, non-null value gets past the pattern; a missing or null key leaves
            // the current recurrence untouched, so loading never clears it.
            if (jsonNode[ExecutionRecurrencePropertyName]?.GetValue<string>() is {} cronExpression)
            {
                // Looks the recurrence up by matching cron expression within the current
                // transaction; the result is assigned with the null-forgiving operator.
                ExecutionRecurrence = ElrivioUnitOfWork.FindObjectInTransaction<ExecutionRecurrence>(
                    i => i.CronExpression == cronExpression,
                    cronExpression
                )!;
            }
        }

        #endregion

        /// <summary>
        /// Initial count 1 and no maximum: concurrent ExecuteAsync calls on this instance queue up,
        /// but each Release must match a successful wait or two runs could overlap.
        /// </summary>
        private SemaphoreSlim _semaphore = new(1);

        /// <summary>
        /// Errors from the run, including cancellation while waiting, are caught and logged, so the
        /// returned task completes normally. Errors from creating the context or from saving
        /// diagnostics are not caught here and reach the caller.
        /// </summary>
        public async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // Paired with the decrement in the outer finally; when NodeRunner is null both
                // calls are skipped.
                NodeRunner?.IncrementExecutingCounter();
                var context = CreateExecuteContext();
                var acquired = false;
                
                try
                {
                    context.Diagnostics.LogBegin();
                    // Runs before the semaphore wait, so a failure here is logged without
                    // acquiring the semaphore.
                    this.CheckMonitoringBoardStatus();
                    // If cancelled here, OperationCanceledException goes to the catch below with
                    // acquired still false, so Release is skipped.
                    await _semaphore.WaitAsync(cancellationToken);
                    acquired = true;
                    await ExecuteAsyncCore(context, cancellationToken);
                    context.Diagnostics.LogEnd();
                }
                catch (Exception ex)
                {
                    // Records the node Id and the full exception text, then closes the diagnostics
                    // with the exception instead of the normal end.
                    await context.MonitoringLogger.LogAsync(MonitoringLogType.Error, Id, ex.ToFullString()).ConfigureAwait(false);
                    context.Diagnostics.LogEnd(ex);
                }
                finally
                {
                    if (acquired)
                    {
                        _semaphore.Release();
                    }
                }

                // Runs after the semaphore is released, so saving diagnostics does not hold up the
                // next queued run on this node.
                if (context.Diagnostics.IsDiagnosticEnabled)
                {
                    await context.Diagnostics.SaveChangesToDataStoreAsync(cancellationToken);
                }
            }
            finally
            {
                // In the outer finally so the counter drops even if context creation or the
                // diagnostics save throws.
                NodeRunner?.DecrementExecutingCounter();
            }
        }

        /// <summary>
        /// Both the diagnostics and the monitoring logger are created for the Execute event type,
        /// so each run's records share that type.
        /// </summary>
        private NodeExecutionContext CreateExecuteContext()
        {
            var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Execute);
            var monitoringLogger = CreateMonitoringLogger(ProcessingNodeEventType.Execute);
            return new NodeExecutionContext(diagnostics, monitoringLogger);
        }

       
        public virtual string ComposeName()
        {
            return "XXX";
        }
         
        protected virtual void ValidateReferences()
        {
             
        }

        /// <summary>
        /// A null token or one not cancelled returns quietly; a cancelled token throws
        /// OperationCanceledException.
        /// </summary>
        public static void DetectCancellationToken(CancellationToken? cancellationToken)
        {
            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    cancellationToken.Value.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// Unscheduled nodes expose an empty string, not null, to the job scheduling interface.
        /// </summary>
        string IProcessingNodeJobObject.CronExpression => ExecutionRecurrence?.CronExpression ?? string.Empty;

        public void FillExtraSubscribers(HashSet<Guid> collection, string code)
        {
                 
        }





        private ExecutionRecurrence executionRecurrence;

        public ExecutableNode(Session session)
            : base(session)
        {
        }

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

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only these two property names trigger versioning; other changes still reach the base
            // handling above.
            if (propertyName is ExecutionRecurrencePropertyName or ExecutionErrorPropertyName)
            {
                this.TryRegisterMonitoringBoardVersioning();
            }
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
            InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property)
        {
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        [Size(ExecutionErrorPropertySize)]
        [ModelDefault("AllowEdit", "False")]
        public string ExecutionError
        {
            get => executionError;
            set
            {
                // The value passes through TrimToEmptyString before storage; together with the
                // string.Empty initializer below, the field starts as an empty string rather than
                // null.
                SetPropertyValue(ExecutionErrorPropertyName, ref executionError, value.TrimToEmptyString());
            }
        }
        private string executionError = string.Empty;


        [PersistentAlias(IsScheduledAsJobAliasExpression)]
        [ElrivioVisibleInDetailView(false)]
        public bool IsScheduledAsJob => (bool)Evaluate(IsScheduledAsJobAliasExpression);

        [ImmediatePostData]
        [Association("ExecutableNodes-ExecutionRecurrence")]
        public ExecutionRecurrence ExecutionRecurrence
        {
            get => executionRecurrence;
            // ImmediatePostData posts a change at once, so the alias-driven IsScheduledAsJob and
            // the change handler above see the new recurrence right away.
            set => SetPropertyValue(ExecutionRecurrencePropertyName, ref executionRecurrence, value);
        }

        /// <summary>
        /// Key-based access to the recurrence; the getter yields null when none is set.
        /// </summary>
        [Browsable(false)]
        [RefId]
        [PersistentAlias("ExecutionRecurrence.Id")]
        [NonCloneable]
        public int? ExecutionRecurrenceRefId
        {
            get => ExecutionRecurrence?.Id;
            set
            {
                // Ignored while loading, as the object itself is loaded through
                // ExecutionRecurrence and this alias must not overwrite it.
                if (IsLoading)
                {
                    return;
                }

                // A null key clears the recurrence; a key with no matching record throws
                // InvalidOperationException, leaving the current value in place.
                ExecutionRecurrence = value != null
                    ? ElrivioSession.GetObjectByKey<ExecutionRecurrence>(value, false) ??
                      throw new InvalidOperationException(
                          $"The record of type 'ExecutionRecurrence' with the key '{value}' was not found!")
                    : null;
            }

        }




        /// <summary>
        /// Repeats the attribute metadata (parent-table inheritance, deferred deletion) and adds
        /// optimistic locking, auditing, notification and a fixed type Guid; the type is registered
        /// as abstract.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {

            var executableNodeType    = modelBuilder.Entity<ExecutableNode>()
                                                    .Parent(modelBuilder.Entity<ProcessingNode>())
                                                    .MapInheritance(MapInheritanceType.ParentTable)
                                                    .DeferredDeletion(true)
                                                    .OptimisticLocking(true)
                                                    .IsAuditable(true)
                                                    .IsNotifiable(true)
                                                    .TypeId(new Guid("4503824c-406c-4441-a0b8-5bf3d9250965"));

            executableNodeType.IsAbstract(true);

            _ = executableNodeType.Property<string>(ExecutionErrorPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ExecutionError)
                .Setter((obj, value) => obj.ExecutionError = value)
                .Size(ExecutionErrorPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The alias is registered read-only, with no setter, and is left out of auditing and
            // notifications, unlike the two stored properties.
            _ = executableNodeType.Property<bool>(IsScheduledAsJobPropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.IsScheduledAsJob)
                .PersistentAlias(IsScheduledAsJobAliasExpression, IsScheduledAsJobAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Declared many-to-one under the same association name as the property attribute, so
            // the two descriptions of the link agree.
            _ = executableNodeType.Property<ExecutionRecurrence>(ExecutionRecurrencePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("ExecutableNodes-ExecutionRecurrence", AssociationType.ManyToOne)
                .Getter(x => x.ExecutionRecurrence)
                .Setter((obj, value) => obj.ExecutionRecurrence = value)
                .IsAuditable(true)
                .IsNotifiable(true);

        }
    }

}
