/*
 * Brings the Quartz scheduler in line with the job and trigger setup stored in the database.
 * ScheduleJobsAsync loads the enabled job-trigger links and groups them into one job detail per
 * JobKey. It deletes tracked jobs that are no longer in the database, then creates or refreshes
 * each remaining job and its triggers. The static _scheduledJobs dictionary records what was last
 * pushed to the scheduler, lasts across calls and is the baseline every run compares against.
 * Failures are queued to SchedulerErrorLogQueue per job instead of thrown, so the remaining jobs
 * are still processed.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Scheduling;

/// <summary>
/// Helper class for scheduling jobs from database configuration
/// </summary>
internal static class DatabaseJobScheduler
{
    /// <summary>
    /// Holds jobs as last applied to the scheduler, keyed by JobKey, and is changed only after the
    /// matching scheduler call succeeds. The capacity of 50 is only an initial size.
    /// </summary>
    private static readonly Dictionary<JobKey, InMemoryDatabaseJobDetail> _scheduledJobs = new(50);

    /// <summary>
    /// Schedules jobs from database configuration
    /// </summary>
    public static async Task ScheduleJobsAsync(IElrivioSession session, IScheduler scheduler, bool isStartup, CancellationToken cancellationToken)
    {
        ILogger logger = ElrivioLogger.Get(typeof(DatabaseJobScheduler));
        // Builds a fresh snapshot on each call; it is compared against _scheduledJobs rather than
        // stored directly.
        Dictionary<JobKey, InMemoryDatabaseJobDetail> databaseJobs = await LoadJobsFromDatabaseAsync(session, logger, cancellationToken);
        // ToJobDetail uses this map to resolve each job's stored type into jobDetail.JobType.
        Dictionary<string, Type> allJobTypes = TaskServerSchedulerJob.GetAllJobTypes();

        // Unschedule all invalid jobs
        foreach (InMemoryDatabaseJobDetail scheduledJob in _scheduledJobs.Values.Where(x => !databaseJobs.ContainsKey(x.GetJobKey())).ToArray())
        {
            try
            {
                // The ToArray above is needed because this call removes entries from
                // _scheduledJobs while the loop runs.
                await UnScheduleJobAsync(scheduler, scheduledJob, logger, cancellationToken);
            }
            catch (Exception e)
            {
                SchedulerErrorLogQueue.Enqueue($"Error occurred while unscheduling job '{scheduledJob.JobName}'", e);
            }
        }

        foreach (InMemoryDatabaseJobDetail databaseJob in databaseJobs.Values)
        {
            // A job with no triggers is deleted if it is tracked and skipped if it is not, so it
            // is never left registered without triggers.
            if (databaseJob.Triggers.Count == 0)
            {
                try
                {
                    if (_scheduledJobs.TryGetValue(databaseJob.GetJobKey(), out InMemoryDatabaseJobDetail? scheduledJob))
                    {
                        await UnScheduleJobAsync(scheduler, scheduledJob, logger, cancellationToken);
                    }

                    continue;
                }
                catch (Exception e)
                {
                    SchedulerErrorLogQueue.Enqueue($"Error occurred while unscheduling job '{databaseJob.JobName}'", e);
                    continue;
                }
            }

            try
            {
                // If the tracked settings differ, the whole job is deleted and untracked, so the
                // lookup below misses and the job is rebuilt with all its triggers.
                if (_scheduledJobs.TryGetValue(databaseJob.GetJobKey(), out InMemoryDatabaseJobDetail? scheduledJob) && scheduledJob.NeedToReschedule(databaseJob))
                {
                    await UnScheduleJobAsync(scheduler, scheduledJob, logger, cancellationToken);
                }

                ElrivioJobDetail jobDetail;
                if (!_scheduledJobs.TryGetValue(databaseJob.GetJobKey(), out scheduledJob))
                {
                    // Triggers is not copied from databaseJob; the loop below adds each trigger
                    // here only once it has been scheduled.
                    scheduledJob = new InMemoryDatabaseJobDetail
                    {
                        JobName = databaseJob.JobName,
                        Parameters = databaseJob.Parameters,
                        JobType = databaseJob.JobType,
                        StatisticsEnabled = databaseJob.StatisticsEnabled,
                        ExecuteOnStartup = databaseJob.ExecuteOnStartup
                    };
                    jobDetail = scheduledJob.ToJobDetail(allJobTypes);
                    // The job is registered before it is tracked, so if this throws nothing is
                    // recorded and the next run tries again.
                    await scheduler.EnsureJobAsync(scheduledJob.GetJobKey(), jobDetail.JobType);
                    _scheduledJobs[scheduledJob.GetJobKey()] = scheduledJob;
                }
                else
                {
                    jobDetail = scheduledJob.ToJobDetail(allJobTypes);
                }

                // Removes tracked triggers that are gone from the database; ToArray is required
                // because Remove changes the dictionary being enumerated.
                foreach (InMemoryJobTrigger trigger in scheduledJob.Triggers.Values.Where(x => !databaseJob.Triggers.ContainsKey(x.GetTriggerKey())).ToArray())
                {
                    await scheduler.UnscheduleJob(trigger.GetTriggerKey(), cancellationToken);
                    scheduledJob.Triggers.Remove(trigger.GetTriggerKey());
                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug($"Unscheduled trigger '{trigger.TriggerName}' for job '{scheduledJob.JobName}'");
                    }
                }

                foreach (KeyValuePair<TriggerKey, InMemoryJobTrigger> triggerPair in databaseJob.Triggers)
                {
                    // Built for each trigger so the trigger's own Code travels with the shared job
                    // name, type and statistics flag.
                    JobDataMapInfo jobDataMapInfo = new()
                    {
                        StatisticsEnabled = scheduledJob.StatisticsEnabled,
                        JobName = scheduledJob.JobName,
                        JobType = jobDetail.JobType,
                        TriggerCode = triggerPair.Value.Code
                    };
                    InMemoryJobTrigger trigger = triggerPair.Value;
                    // Only new or changed triggers are rescheduled; unchanged ones keep their
                    // current Quartz state. The tracked copy is replaced only after rescheduling
                    // succeeds.
                    if (!scheduledJob.Triggers.TryGetValue(triggerPair.Key, out InMemoryJobTrigger? trackedTrigger) || trackedTrigger.NeedToReschedule(trigger))
                    {
                        var elrivioTrigger = trigger.ToElrivioTrigger(scheduledJob.GetJobKey());
                        await scheduler.RescheduleElrivioTriggerAsync(elrivioTrigger, jobDetail, jobDataMapInfo, cancellationToken);
                        scheduledJob.Triggers[triggerPair.Key] = trigger;
                    }
                }

                // Runs only on the startup pass and adds a one-off trigger that starts five
                // seconds from now. If JobType is null, the name becomes just
                // "_ExecuteOnStartup_Trigger".
                if (isStartup && scheduledJob.ExecuteOnStartup)
                {
                    var elrivioTrigger = new ElrivioSimpleTrigger
                    {
                        TriggerName = jobDetail.JobType?.Name + "_ExecuteOnStartup_Trigger",
                        TriggerGroup = "Internal",
                        StartTimeUtc = DateTimeProvider.UtcNow.AddSeconds(5),
                        RepeatCount = 1,
                        RepeatInterval = TimeSpan.Zero
                    };
                    await scheduler.ScheduleJob(elrivioTrigger.ToQuartzTrigger(scheduledJob.GetJobKey()), cancellationToken);
                }
            }
            catch (Exception e)
            {
                SchedulerErrorLogQueue.Enqueue($"Error occurred while scheduling job '{databaseJob.JobName}'", e);
            }
        }
    }

    /// <summary>
    /// Loads job configurations from database
    /// </summary>
    private static async Task<Dictionary<JobKey, InMemoryDatabaseJobDetail>> LoadJobsFromDatabaseAsync(IElrivioSession session, ILogger logger, CancellationToken cancellationToken)
    {
        // Returns one row per enabled link whose job and trigger are also enabled, so a job with n
        // triggers comes back as n separate job objects.
        var jobTriggerLinks = await session.Query<BusinessModelling.TaskJobToTriggerLink>()
            .Where(x => x.IsEnabled && x.Job.IsEnabled && x.Trigger.IsEnabled)
            .Select(x => new
            {
                Job = new InMemoryDatabaseJobDetail
                {
                    JobName = x.Job.Name,
                    Parameters = x.Job.Parameters,
                    JobType = x.Job.JobType,
                    StatisticsEnabled = x.Job.StatisticsEnabled,
                    ExecuteOnStartup = x.Job.ExecuteOnStartup,
                },
                Trigger = new InMemoryJobTrigger
                {
                    CalendarName = x.CalendarName,
                    TriggerName = x.Trigger.Name,
                    CronExpression = x.Trigger.CronExpression,
                    Parameters = x.Parameters,
                    Priority = x.Priority,
                    RepeatCount = x.Trigger.RepeatCount,
                    RepeatIntervalDoubleSetter = x.Trigger.RepeatInterval,
                    TriggerType = x.Trigger.Type,
                    Code = x.Trigger.Code,
                }
            }).ToArrayAsync(cancellationToken);

        // An empty result gives an empty dictionary, which makes the caller unschedule every
        // tracked job.
        var databaseJobs = new Dictionary<JobKey, InMemoryDatabaseJobDetail>(jobTriggerLinks.Length);
        if (jobTriggerLinks.Length == 0)
        {
            return databaseJobs;
        }

        // Merges rows by JobKey, and the first row's job object becomes the entry. For example,
        // rows (A,T1), (A,T2), (B,T1) give A with {T1,T2} and B with {T1}. Job fields in later
        // rows for the same key are ignored.
        foreach (var link in jobTriggerLinks)
        {
            try
            {
                var key = link.Job.GetJobKey();
                if (!databaseJobs.TryGetValue(key, out InMemoryDatabaseJobDetail? jobDetail))
                {
                    jobDetail = link.Job;
                    databaseJobs[key] = jobDetail;
                }

                // If two rows share a trigger key, the later row's trigger replaces the earlier
                // one.
                jobDetail.Triggers[link.Trigger.GetTriggerKey()] = link.Trigger;
            }
            catch (Exception e)
            {
                // Only this link is dropped. A job added here before the failure can have no
                // triggers, which the caller handles as the empty-trigger case.
                SchedulerErrorLogQueue.Enqueue($"Error occurred while loading configuration for job '{link.Job.JobName}' with trigger '{link.Trigger.TriggerName}' from database", e);
            }
        }

        return databaseJobs;
    }

    /// <summary>
    /// Unschedules a job and removes it from tracking
    /// </summary>
    private static async Task UnScheduleJobAsync(IScheduler scheduler, InMemoryDatabaseJobDetail scheduledJob, ILogger logger, CancellationToken cancellationToken = default)
    {
        // Quartz DeleteJob also removes the job's triggers. Tracking is cleared only afterwards,
        // so if this throws the entry stays tracked and is retried on the next run.
        await scheduler.DeleteJob(scheduledJob.GetJobKey(), cancellationToken);
        _scheduledJobs.Remove(scheduledJob.GetJobKey());
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug($"Unscheduled job '{scheduledJob.JobName}'");
        }
    }
}
