/*
 * Records the start and end of each Quartz run of a TaskServerJob subclass in the database,
 * skipping jobs whose type name equals that of TaskServerSchedulerJob. Before a run, it fetches or
 * creates a JobDataMapInfo kept in the trigger's JobDataMap and looks up the job's status row id
 * in TaskJobStatuses by job type name. It then may insert a TaskJobExecution row and marks the
 * status row Running. After the run, it reuses the ids left on that same JobDataMapInfo to finish
 * the execution row and set the status to Idle or Error, so it relies on the start callback having
 * run for the same trigger. Database failures go to SchedulerErrorLogQueue, and other failures are
 * logged and caught inside each callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Spi;

namespace VELTETOR.Enterprise.TaskServer.Impl
{
    public class ElrivioTaskServerJobListener : JobListener
    {
        /// <summary>
        /// Resolved on each access from TaskServerServiceImpl's static factory, so every write
        /// below uses whatever factory is current at that moment.
        /// </summary>
        private static IUnitOfWorkFactory UnitOfWorkFactory => TaskServerServiceImpl.UnitOfWorkFactory;

        /// <summary>
        /// Needed for the future mapping of scheduled job runtimes. When saving the task job execution, we must get the id from the TaskJobStatus
        /// </summary>
        public static Dictionary<string, int> TaskJobStatuses { get; } = new Dictionary<string, int>(50);

        /// <summary>
        /// XPO class metadata for TaskJobStatus. It stays null until one of the callbacks first
        /// fills it, and is then reused by both.
        /// </summary>
        private static XPClassInfo _taskJobStatusClassInfo = null;
        /// <summary>
        /// Same lazy cache for the TaskJobExecution metadata, used to build both the insert and the
        /// update statements.
        /// </summary>
        private static XPClassInfo _taskJobExecutionClassInfo = null;
        /// <summary>
        /// Only the simple type name is compared, so both callbacks skip any job type with this
        /// name, whatever its namespace.
        /// </summary>
        static readonly string _ignoredName = typeof(TaskServerSchedulerJob).Name;

        /// <summary>
        /// Runs before a job starts. Writes happen only when the job type name is a key in
        /// TaskJobStatuses, and the ids obtained are left on the JobDataMapInfo for
        /// JobWasExecutedCoreAsync.
        /// </summary>
        protected override async Task JobToBeExecutedCoreAsync(IJobExecutionContext context, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                if (context.JobDetail.JobType.Name != _ignoredName
                    && typeof(TaskServerJob).IsAssignableFrom(context.JobDetail.JobType))
                {
                    await base.JobToBeExecutedCoreAsync(context, cancellationToken);
                    JobDataMapInfo info = GetJobDataMapInfo(context);

                    // A job type missing from TaskJobStatuses still gets its JobDataMapInfo built
                    // and stored, but nothing is written and TaskJobStatusId is not set here.
                    if (TaskJobStatuses.TryGetValue(info.JobType.Name, out int taskJobStatusId))
                    {
                        try
                        {
                            // Stored first so the end callback can update the status row even if
                            // the execution insert below fails.
                            info.TaskJobStatusId = taskJobStatusId;

                            if (_taskJobExecutionClassInfo == null)
                            {
                                _taskJobExecutionClassInfo = XpoCache.FindTypeInfo<TaskJobExecution>().XPClassInfo;
                            }

                            if (_taskJobStatusClassInfo == null)
                            {
                                _taskJobStatusClassInfo = XpoCache.FindTypeInfo<TaskJobStatus>().XPClassInfo;
                            }

                            // The flag defaults to true when the trigger map has no
                            // StatisticsEnabled value (see GetJobDataMapInfo). When false, no
                            // execution row is inserted and only the status row is updated.
                            if (info.StatisticsEnabled)
                            {
                                TimeSpan startDelay = TimeSpan.Zero;

                                if (context.ScheduledFireTimeUtc.HasValue)
                                {
                                    // The raw difference is negative when the job fires late. For
                                    // example, scheduled 10:00:00 and fired 10:00:03 gives -3 s,
                                    // which ToPositive adjusts before it is stored in seconds.
                                    startDelay = (context.ScheduledFireTimeUtc.Value - context.FireTimeUtc).ToPositive();
                                }

                                // Create and save the TaskJobExecution record
                                TaskJobTriggerType triggerType = context.Trigger is ICronTrigger ? TaskJobTriggerType.Cron : TaskJobTriggerType.Simple;

                                // Result starts at 0 and is overwritten by JobWasExecutedCoreAsync
                                // with the Success or Error value. ScheduledStartDate is null when
                                // Quartz supplies no scheduled fire time.
                                var stmt = ElrivioInsertStatement.Create(_taskJobExecutionClassInfo)
                                    .WithProperty("StartDate", context.FireTimeUtc.UtcDateTime)
                                    .WithProperty("ScheduledStartDate", context.ScheduledFireTimeUtc?.UtcDateTime)
                                    .WithProperty("StartDelay", startDelay.TotalSeconds)
                                    .WithProperty("Trigger", info.TriggerCode)
                                    .WithProperty("TaskJobStatus", taskJobStatusId)
                                    .WithProperty("TaskJobTriggerType", (byte)triggerType)
                                    .WithProperty("Result", (byte)0);

                                // The identity property will be "Id" if not set. This statement moves the identity property from "OID" to "Id"
                                stmt.IdentityColumnType = DBColumnType.Int64;
                                stmt.IdentityColumn = "Id";
                                // The empty parameter receives the generated key, which
                                // ModifyDataAsync returns in the result's Identities.
                                stmt.IdentityParameter = new DevExpress.Xpo.DB.ParameterValue();
                                var r = await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(stmt);

                                // The id is taken only when exactly one identity comes back;
                                // otherwise TaskJobExecutionId is not changed here.
                                if (r.Identities?.Length == 1)
                                {
                                    var taskJobExecutionId = r.Identities[0].Value;
                                    info.TaskJobExecutionId = Convert.ToInt64(taskJobExecutionId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Queued rather than rethrown, so the status update below still runs.
                            SchedulerErrorLogQueue.Enqueue($"Error occurred in ElrivioTaskServerJobListener while saving task job {nameof(TaskJobExecution)}", ex);
                        }

                        // Update the status of the current job in the database
                        try
                        {
                            // Modify the state to Running and the next execution date
                            var stmt = ElrivioUpdateStatement.Create(_taskJobStatusClassInfo)
                            .WithId(taskJobStatusId, "Id")
                            .WithProperty("State", (byte)TaskJobState.Running)
                            .WithProperty("NextExecution", context.NextFireTimeUtc?.UtcDateTime);

                            // Links the status row to this run's execution row only when an
                            // execution id is present on the info.
                            if (info.TaskJobExecutionId.HasValue)
                            {
                                stmt = stmt.WithProperty("LastExecution", info.TaskJobExecutionId.Value);
                            }

                            await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(stmt);
                        }
                        catch (Exception ex)
                        {
                            SchedulerErrorLogQueue.Enqueue($"Error occurred in ElrivioTaskServerJobListener while saving task job {nameof(TaskJobStatus)}", ex);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches anything the inner blocks do not, including failures in the base call
                // and in GetJobDataMapInfo, and logs it so that it is not thrown out of the
                // listener.
                Logger.LogError(exception, "Unexpected exception in the ElrivioTaskServerJobListener class");
            }
        }

        /// <summary>
        /// Runs after a job finishes. executedDateUtc becomes the execution row's EndDate, and a
        /// null jobException selects the success values.
        /// </summary>
        protected override async Task JobWasExecutedCoreAsync(
            IJobExecutionContext context,
            JobExecutionException jobException,
            DateTime executedDateUtc,
            System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                if (context.JobDetail.JobType.Name != _ignoredName
                    && typeof(TaskServerJob).IsAssignableFrom(context.JobDetail.JobType))
                {
                    await base.JobWasExecutedCoreAsync(context, jobException, executedDateUtc, cancellationToken);
                    JobDataMapInfo info = GetJobDataMapInfo(context);

                    try
                    {
                        // Repeated here because the start callback fills these caches only for
                        // jobs found in TaskJobStatuses.
                        if (_taskJobExecutionClassInfo == null)
                        {
                            _taskJobExecutionClassInfo = XpoCache.FindTypeInfo<TaskJobExecution>().XPClassInfo;
                        }

                        if (_taskJobStatusClassInfo == null)
                        {
                            _taskJobStatusClassInfo = XpoCache.FindTypeInfo<TaskJobStatus>().XPClassInfo;
                        }

                        // Nothing is written to TaskJobExecution unless an execution id is present
                        // on the info.
                        if (info.TaskJobExecutionId is long taskJobExecutionId)
                        {
                            TimeSpan startDelay = TimeSpan.Zero;

                            if (context.ScheduledFireTimeUtc.HasValue)
                            {
                                startDelay = (context.ScheduledFireTimeUtc.Value - context.FireTimeUtc).ToPositive();
                            }

                            TaskJobExecutionState result = jobException == null ? TaskJobExecutionState.Success : TaskJobExecutionState.Error;
                            // The inner exception's text is preferred over the wrapper's. For
                            // example, a JobExecutionException wrapping an
                            // InvalidOperationException stores the latter's ToString(). Successful
                            // runs store an empty string, and the text is cut with Truncate(512).
                            string jobExceptionMessage = jobException != null ? jobException.InnerException?.ToString() ?? jobException.ToString() : "";

                            var stmt = ElrivioUpdateStatement.Create(_taskJobExecutionClassInfo)
                                .WithId(taskJobExecutionId, "Id")
                                .WithProperty("Result", (byte)result)
                                .WithProperty("Message", jobExceptionMessage.Truncate(512))
                                .WithProperty("EndDate", executedDateUtc)
                                .WithProperty("Duration", context.JobRunTime.TotalSeconds);

                            await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(stmt);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Queued rather than rethrown, so the status row below is still updated.
                        SchedulerErrorLogQueue.Enqueue($"Error occurred in ElrivioTaskServerJobListener while saving task job {nameof(TaskJobExecution)}", ex);
                    }

                    // Update the status of the current job in the database.
                    try
                    {
                        // Uses the status id stored by the start callback; without it the status
                        // row is left untouched.
                        if (info.TaskJobStatusId is int taskJobStatusId)
                        {
                            // Modify the state to Idle or Error and the next execution date
                            var stmt = ElrivioUpdateStatement.Create(_taskJobStatusClassInfo)
                            .WithId(taskJobStatusId, "Id")
                            .WithProperty("State", (byte)(jobException == null ? TaskJobState.Idle : TaskJobState.Error))
                            .WithProperty("NextExecution", context.NextFireTimeUtc?.UtcDateTime);

                            await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(stmt);
                        }
                    }
                    catch (Exception ex)
                    {
                        SchedulerErrorLogQueue.Enqueue($"Error occurred in ElrivioTaskServerJobListener while saving task job {nameof(TaskJobStatus)}", ex);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Unexpected exception in the ElrivioTaskServerJobListener class");
            }
        }

        /// <summary>
        /// Returns the JobDataMapInfo shared by both callbacks. An info already in the trigger map
        /// is reused as is; otherwise a new one is created, stored on the trigger under the same
        /// key the lookup reads, and returned.
        /// </summary>
        private JobDataMapInfo GetJobDataMapInfo(IJobExecutionContext context)
        {
            JobDataMapInfo info = context.GetDataFromTriggerMap<JobDataMapInfo>("JobDataMapInfo", null);

            if (info == null)
            {
                info = new JobDataMapInfo()
                {
                    JobType = context.JobDetail.JobType,
                    JobName = context.JobDetail.JobType?.Name
                };

                context.Trigger.JobDataMap["JobDataMapInfo"] = info;
                // StatisticsEnabled is read from the trigger map only when the info is first
                // created, defaulting to true; later runs keep the stored value.
                info.StatisticsEnabled = context.GetDataFromTriggerMap(nameof(info.StatisticsEnabled), true);
            }

            // The signature is computed once and kept on the info, so later runs reuse it.
            if (string.IsNullOrWhiteSpace(info.TriggerCode))
            {
                info.TriggerCode = GetTriggerSignature(context.Trigger);
            }

            return info;
        }

        /// <summary>
        /// Builds the text saved in the execution row's Trigger column. A cron trigger with
        /// expression "0 0/5 * * * ?" gives "[C:0 0/5 * * * ?]". A trigger that is neither simple
        /// nor cron gives "[TypeName:KeyName]" from its runtime type and key name.
        /// </summary>
        public static string GetTriggerSignature(ITrigger trigger)
        {
            if (trigger is ISimpleTrigger simpleTrigger)
            {
                return GetTriggerSignature(simpleTrigger);
            }
            else if (trigger is ICronTrigger cronTrigger)
            {
                return GetTriggerSignature(cronTrigger);
            }
            else
            {
                return $"[{trigger.GetType().Name}:{trigger.Key.Name}]";
            }
        }

        public static string GetTriggerSignature(ICronTrigger trigger) => GetTriggerSignature(trigger.CronExpressionString);
        public static string GetTriggerSignature(string cronExpression) => $"[C:{cronExpression}]";
        public static string GetTriggerSignature(ISimpleTrigger trigger) => GetTriggerSignature(trigger.RepeatCount, trigger.RepeatInterval);
        /// <summary>
        /// For example, a Quartz simple trigger repeating indefinitely has repeat count -1 and
        /// gives "[S:RC=-1;RI=...]", with the interval part produced by ToTimeSpanExpression.
        /// </summary>
        public static string GetTriggerSignature(int repeatCount, TimeSpan repeatInterval)
        {
            return $"[S:RC={repeatCount};RI={repeatInterval.ToTimeSpanExpression()}]";
        }
    }
}
