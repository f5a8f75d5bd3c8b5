/*
 * Brings the Quartz schedule in line with work configured in the database. Both a periodic run of
 * this job and a startup call to ExecuteCoreAsync schedule jobs from the database when that option
 * is enabled, and then run the script, scheduled-notification and report-delivery cron schedulers
 * against one session and scheduler. A startup call also rebuilds the TaskJobStatus rows from the
 * job types found in loaded assemblies, and marks every execution that has no end date as stopped
 * by the server. At the end it records each status row's next Quartz fire time. The scheduler
 * instances and the map of job types are static, created lazily, and shared by all runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Scheduling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using JetBrains.Annotations;
using Quartz;
using Quartz.Impl.Matchers;
using Quartz.Util;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class TaskServerSchedulerJob : TaskServerJob
    {
        /// <summary>
        /// The static key that names this job in the "Internal" group.
        /// </summary>
        public static readonly JobKey CronObjectJobKey = new JobKey(nameof(TaskServerSchedulerJob), "Internal");

        /// <summary>
        /// Maps each job's simple class name to its type. It is filled on first use by
        /// LoadAllJobTypes and then reused.
        /// </summary>
        private static Dictionary<string, Type>? _allJobTypes = null;

        /// <summary>
        /// This property only forwards to TaskServerServiceImpl's static flag, so a value set here
        /// and a value set there are the same value.
        /// </summary>
        public static bool ScheduledJobsFromDatabase { get => TaskServerServiceImpl.JobsAreConfiguredOnlyFromDatabase; set => TaskServerServiceImpl.JobsAreConfiguredOnlyFromDatabase = value; }

        /// <summary>
        /// Each of these three schedulers is created on the first ExecuteCoreAsync call and reused
        /// by every later call.
        /// </summary>
        private static ScriptJobScheduler?                   _scriptJobScheduler                   = null;
        private static ScheduledNotificationJobScheduler?    _scheduledNotificationJobScheduler    = null;
        private static ReportDeliveryJobScheduler?           _reportDeliveryJobScheduler           = null;

        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            // Periodic runs pass isStartup as false, so the status reconciliation and
            // next-fire-time steps are skipped and only the schedulers run.
            using (var session = (IElrivioSession)uowFactory.CreateSession())
            {
                await ExecuteCoreAsync(session, Context.Scheduler, false, cancellationToken);
            }
        }

        /// <summary>
        /// Startup order matters. Status rows are reconciled first, then open executions are
        /// closed, then scheduling runs, and next fire times are read last, once all triggers
        /// exist.
        /// </summary>
        public static async Task ExecuteCoreAsync(IElrivioSession session, IScheduler scheduler, bool isStartup, CancellationToken cancellationToken = default)
        {
            // A token that is already cancelled throws before any scheduler is created or any data
            // is touched.
            cancellationToken.ThrowIfCancellationRequested();

            if (_scriptJobScheduler == null)
            {
                _scriptJobScheduler = new ScriptJobScheduler();
            }

            if (_scheduledNotificationJobScheduler == null)
            {
                _scheduledNotificationJobScheduler = new ScheduledNotificationJobScheduler();
            }

            if (_reportDeliveryJobScheduler == null)
            {
                _reportDeliveryJobScheduler = new ReportDeliveryJobScheduler();
            }

            var logger = ElrivioLogger.Get(typeof(TaskServerSchedulerJob));

            if (isStartup)
            {
                await EnsureTaskJobStatusesAsync(session, cancellationToken);
                await CloseRunningTaskExecutionsEnsureTaskJobStatusesAsync(session, cancellationToken);
            }

            // Jobs defined in the database are scheduled only when the shared flag says jobs are
            // configured only from the database.
            if (ScheduledJobsFromDatabase)
            {
                await DatabaseJobScheduler.ScheduleJobsAsync(session, scheduler, isStartup, cancellationToken);
            }

            await _scriptJobScheduler.ScheduleJobsAsync(session, scheduler, isStartup, cancellationToken);
            await _scheduledNotificationJobScheduler.ScheduleJobsAsync(session, scheduler, isStartup, cancellationToken);
            await _reportDeliveryJobScheduler.ScheduleJobsAsync(session, scheduler, isStartup, cancellationToken);

            if (isStartup)
            {
                // This runs after all schedulers have registered their triggers, so the stored
                // next executions reflect the schedule that was just built.
                await EnsureTaskJobStatusNextFireTimeAsync(session, scheduler, cancellationToken);
            }
        }

        /// <summary>
        /// Sets EndDate to the current time and Result to ServerStopped on every TaskJobExecution
        /// whose EndDate is null. It does this with one direct update statement instead of loading
        /// the objects.
        /// </summary>
        private static async Task CloseRunningTaskExecutionsEnsureTaskJobStatusesAsync(IElrivioSession session, CancellationToken cancellationToken = default)
        {
            var executionTime = DateTimeProvider.UtcNow;
            var classInfo     = session.GetClassInfo<TaskJobExecution>();

            XpoLogger.Enabled = true;

            // The open executions are counted first. A count of zero skips the update, and a
            // nonzero count is passed to WithRecordsAffected.
            var count = await session.Query<TaskJobExecution>()
                                     .CountAsync(x => x.EndDate == null, cancellationToken)
                                     .ConfigureAwait(false);

            if (count > 0)
            {
                var updateStatement = ElrivioUpdateStatement.Create(classInfo)
                                                        .WithRecordsAffected(count)
                                                        .WithProperty("EndDate", (DateTime?)executionTime)
                                                        .WithProperty("Result", TaskJobExecutionState.ServerStopped);

                // The update matches the same EndDate IS NULL rows that were counted above.
                updateStatement.Condition = new NullOperator(new QueryOperand("EndDate", null, DBColumnType.DateTime));

                await session.DataLayer.ModifyDataAsync(updateStatement);
            }
        }

        /// <summary>
        /// Reconciles TaskJobStatus rows with the job types that are present. Rows for unknown
        /// types, and the row for this scheduler job, are deleted. Other rows are reset to Stopped
        /// with no next execution. A Stopped row is added for each job type that has none. The
        /// changes are committed, and the listener's JobType-to-Id map is then rebuilt from the
        /// rows that survive.
        /// </summary>
        private static async Task EnsureTaskJobStatusesAsync(IElrivioSession session, CancellationToken cancellationToken = default)
        {
            var allJobs = GetAllJobTypes();

            using (var uow = session.UnitOfWorkFactory.CreateUnitOfWork())
            {
                var existingTaskJobStatuses = await uow.Query<TaskJobStatus>().ToDictionaryAsync(x => x.JobType, cancellationToken);

                foreach (var taskJobStatus in existingTaskJobStatuses)
                {
                    // For example, a row left over for a job class that is no longer loaded is
                    // deleted here.
                    if (!allJobs.ContainsKey(taskJobStatus.Key) || taskJobStatus.Key == nameof(TaskServerSchedulerJob))
                    {
                        taskJobStatus.Value.Delete();
                    }
                    else
                    {
                        taskJobStatus.Value.NextExecution = null;
                        taskJobStatus.Value.State         = TaskJobState.Stopped;
                    }
                }

                foreach (var job in allJobs)
                {
                    // The scheduler job never gets a status row, which matches its deletion above.
                    if (!existingTaskJobStatuses.ContainsKey(job.Key) && job.Value != typeof(TaskServerSchedulerJob))
                    {
                        var result = new TaskJobStatus(uow.Session);
                        result.JobType       = job.Key;
                        result.NextExecution = null;
                        result.State         = TaskJobState.Stopped;

                        // New rows are added to the dictionary so that the listener map built
                        // below includes them.
                        existingTaskJobStatuses[result.JobType] = result;
                    }
                }

                // The commit happens before any Id is read, so new rows are saved before their ids
                // go into the listener map.
                uow.CommitChanges();

                // Fill the job status ids for status tracking job
                ElrivioTaskServerJobListener.TaskJobStatuses.Clear();

                foreach (var jobStatus in existingTaskJobStatuses.Values)
                {
                    // Rows deleted above are left out of the map.
                    if (!jobStatus.IsDeleted)
                    {
                        ElrivioTaskServerJobListener.TaskJobStatuses[jobStatus.JobType] = jobStatus.Id;
                    }
                }
            }
        }

        /// <summary>
        /// For each status row, finds the Quartz job named by JobType and stores the earliest
        /// upcoming fire time among its triggers. A row with no matching job gets null.
        /// </summary>
        private static async Task EnsureTaskJobStatusNextFireTimeAsync(IElrivioSession session, IScheduler scheduler, CancellationToken cancellationToken = default)
        {
            var allJobs = GetAllJobTypes();

            using (var uow = session.UnitOfWorkFactory.CreateUnitOfWork())
            {
                var existingTaskJobStatuses = await uow.Query<TaskJobStatus>().ToArrayAsync(cancellationToken);

                foreach (var taskJobStatus in existingTaskJobStatuses)
                {
                    var jobDetail = await scheduler.GetJobDetailAsync(taskJobStatus.JobType);

                    if (jobDetail != null)
                    {
                        // Triggers with no next fire time are filtered out, and the rest are
                        // sorted ascending. For triggers due at 10:00 and 09:30 UTC, 09:30 is
                        // kept. A job with no pending triggers gives null.
                        var nextExecution = (await scheduler.GetTriggersOfJob(jobDetail.Key, cancellationToken))
                                        .Where(x => x.GetNextFireTimeUtc() != null)
                                        .Select(x => x.GetNextFireTimeUtc()?.UtcDateTime)
                                        .OrderBy(x => x)
                                        .FirstOrDefault();

                        // Quartz reports the time in UTC, and it is stored here in local time.
                        taskJobStatus.NextExecution = nextExecution?.ToLocalTime();
                    }
                    else
                    {
                        taskJobStatus.NextExecution = null;
                    }
                }

                // All status rows are saved in one commit.
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// Returns the map from name to job type, loading it on the first call.
        /// </summary>
        public static Dictionary<string, Type> GetAllJobTypes()
        {
            LoadAllJobTypes();

            return _allJobTypes!;
        }

        /// <summary>
        /// Scans the loaded assemblies once. Every concrete subclass of BaseJob is keyed by its
        /// simple class name, because that name is what TaskJobStatus.JobType is matched against.
        /// </summary>
        private static void LoadAllJobTypes()
        {
            if (_allJobTypes == null)
            {
                _allJobTypes = new Dictionary<string, Type>(100);

                foreach (var type in AppDomainUtils.GetTypesFromLoadedAssemblies(AssemblySource.Notifications))
                {
                    if (type.Name != null && typeof(BaseJob).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        // Two job classes with the same simple name but in different namespaces
                        // would collide on the key, so loading throws and shows both full names.
                        if (_allJobTypes.TryGetValue(type.Name, out var jobType))
                        {
                            throw new InvalidOperationException($"Multiple task server job types with the same name '{type.Name}'! Full name: {type.FullName} vs {jobType.FullName}");
                        }

                        _allJobTypes[type.Name] = type;
                    }
                }
            }
        }
    }
}
