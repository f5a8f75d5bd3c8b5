/*
 * Keeps a Quartz scheduler in line with a job definition and its trigger.
 * RescheduleElrivioTriggerAsync compares the stored job by type, recovery flag, description and
 * data map (through DataMapEquals) and replaces the job only when one of them differs. It then
 * compares the stored trigger by its simple or cron settings and schedules a missing trigger, or
 * reschedules a changed one, returning the key that is in effect. UnscheduleElrivioTriggerAsync
 * removes a trigger by name and group when it exists. Debug messages are built only when that log
 * level is enabled.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl.Matchers;
using Quartz.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise;

///<summary>Extending the Scheduler</summary>
public static class SchedulerImplExtension
{
    /// <summary>
    /// Null maps count as empty, and values are compared as text. For example, a Quartz entry "a" =
    /// 1 matches the string entry "a" = "1" because 1.ToString() is "1", and a null Quartz value
    /// matches only a null string value.
    /// </summary>
    private static bool DataMapEquals(JobDataMap? dataMap, Dictionary<string, string>? elrivioMap)
    {
        dataMap ??= new JobDataMap();
        elrivioMap ??= new Dictionary<string, string>();
      
        if (dataMap.Count != elrivioMap.Count)
            return false;

        // When both counts are zero, the maps are equal and the loops are skipped.
        if (dataMap.Count > 0)
        {
            foreach (var q in dataMap)
            {
                if (!elrivioMap.TryGetValue(q.Key, out var elrivioVal))
                    return false;

                if (elrivioVal != q.Value?.ToString())
                    return false;
            }

            // Checks keys from the string map's side too, so a key is only accepted if the Quartz
            // map can find it as well.
            foreach (var kv in elrivioMap)
            {
                if (!dataMap.TryGetValue(kv.Key, out var quartzVal))
                    return false;

                if (quartzVal?.ToString() != kv.Value)
                    return false;
            }
        }

        return true;
    }

    ///<summary>Reschedule the ELRIVIO-Trigger based on schedule configuration</summary>
    ///<param name="scheduler">Scheduler</param>
    ///<param name="elrivioTrigger">Elrivio-Trigger to rescheduled</param>
    ///<param name="elrivioJobDetail">Job of the ELRIVIO-Trigger</param>
    ///<param name="jobDataInfo">Data to create the log entry for the triggered job</param>
    ///<param name="cancellationToken">Cancellation Token</param>
    public static async Task<TriggerKey> RescheduleElrivioTriggerAsync(this IScheduler scheduler, VELTETOR.TaskServer.Triggers.IElrivioTrigger elrivioTrigger, VELTETOR.TaskServer.Jobs.IElrivioJobDetail elrivioJobDetail, JobDataMapInfo jobDataInfo = null, CancellationToken cancellationToken = default)
    {
        try
        {
            JobKey jobKey = elrivioJobDetail.GetJobKey();
            TriggerKey triggerKey = elrivioTrigger.GetTriggerKey();
            IJobDetail quartzJobDetail = await scheduler.GetJobDetail(jobKey, cancellationToken);

            // A null detail means the job is not stored yet. Any differing field rebuilds the
            // whole job, because a stored Quartz job is replaced as a unit.
            if (quartzJobDetail == null || quartzJobDetail.JobType != elrivioJobDetail.JobType 
                || quartzJobDetail.RequestsRecovery != elrivioJobDetail.RequestsRecovery || quartzJobDetail.Description != elrivioJobDetail.Description 
                || !DataMapEquals(quartzJobDetail.JobDataMap, elrivioJobDetail.JobDataMap))
            {
                // Quartz refuses to add a non-durable job that has no trigger, so the job must be
                // durable to be stored before its trigger exists.
                var jobBuilder = JobBuilder.Create(elrivioJobDetail.JobType).WithIdentity(jobKey).StoreDurably(true);

                if (elrivioJobDetail.RequestsRecovery)
                {
                    jobBuilder = jobBuilder.RequestRecovery();
                }

                if (elrivioJobDetail.Description != null)
                {
                    jobBuilder = jobBuilder.WithDescription(elrivioJobDetail.Description);
                }

                if(elrivioJobDetail.JobDataMap?.Count > 0)
                {
                    // Values are stored as strings, which is the same form DataMapEquals compares
                    // on the next call, so an unchanged map is not rebuilt again.
                    foreach (var kv in elrivioJobDetail.JobDataMap)
                        jobBuilder.UsingJobData(kv.Key, kv.Value);
                }

                quartzJobDetail = jobBuilder.Build();

                await scheduler.AddJob(quartzJobDetail, replace: true, cancellationToken: cancellationToken);
            }

            // Runs whether or not the job was replaced above.
            await scheduler.EnsureJobAsync(jobKey, elrivioJobDetail.JobType);

            var quartzTrigger = await scheduler.GetTrigger(triggerKey, cancellationToken);
            ITrigger changedTrigger = null;

            var isNew = false;
            // A missing trigger is built fresh and later passed to ScheduleJob instead of
            // RescheduleJob.
            if (quartzTrigger == null)
            {
                isNew = true;
                changedTrigger = elrivioTrigger.ToQuartzTrigger(jobKey);
            }
            else
            {
                // If the stored trigger is of another kind, for example a cron trigger where a
                // simple one is now configured, the type test fails and the trigger is rebuilt. A
                // trigger that is neither simple nor cron is never rebuilt here.
                if (elrivioTrigger is VELTETOR.TaskServer.Triggers.IElrivioSimpleTrigger elrivioSimpleTrigger)
                {
                    if (quartzTrigger is not ISimpleTrigger quartzSimpleTrigger
                        || elrivioSimpleTrigger.RepeatCount != quartzSimpleTrigger.RepeatCount || elrivioSimpleTrigger.RepeatInterval != quartzSimpleTrigger.RepeatInterval 
                        || elrivioSimpleTrigger.EndTimeUtc != quartzSimpleTrigger.EndTimeUtc || elrivioSimpleTrigger.Priority != quartzSimpleTrigger.Priority)
                    {
                        changedTrigger = elrivioTrigger.ToQuartzTrigger(jobKey);
                    }
                }
                else if (elrivioTrigger is VELTETOR.TaskServer.Triggers.IElrivioCronTrigger elrivioCronTrigger)
                {
                    if (quartzTrigger is not ICronTrigger quartzCronTrigger
                        || elrivioCronTrigger.CronExpression != quartzCronTrigger.CronExpressionString || elrivioCronTrigger.TimeZone?.Id != quartzCronTrigger.TimeZone?.Id 
                        || elrivioCronTrigger.EndTimeUtc != quartzCronTrigger.EndTimeUtc || elrivioCronTrigger.Priority != quartzCronTrigger.Priority)
                    {
                        changedTrigger = elrivioTrigger.ToQuartzTrigger(jobKey);
                    }
                }
            }

            if (changedTrigger != null)
            {
                if (jobDataInfo != null)
                {
                    // The log data is attached only to a new or changed trigger, so an unchanged
                    // trigger keeps the map it was stored with.
                    changedTrigger.JobDataMap["JobDataMapInfo"] = jobDataInfo;
                }

                if (isNew)
                {
                    await scheduler.ScheduleJob(changedTrigger, cancellationToken);
                }
                else
                {
                    // Replaces the stored trigger that has this key with the rebuilt one.
                    await scheduler.RescheduleJob(triggerKey, changedTrigger, cancellationToken);
                }

                if (ElrivioLogger.IsLoggingEnabled(LogLevel.Debug))
                {
                    if (isNew)
                    {
                        ElrivioLogger.Get(typeof(SchedulerImplExtension)).LogDebug($"Scheduled new '{elrivioJobDetail.JobName}' with trigger '{changedTrigger.Key.Name}'");
                    }
                    else
                    {
                        ElrivioLogger.Get(typeof(SchedulerImplExtension)).LogDebug($"Rescheduled '{elrivioJobDetail.JobName}' with trigger '{changedTrigger.Key.Name}'");
                    }
                }

                // Returns the key of the trigger just stored, which comes from ToQuartzTrigger
                // rather than from the lookup key.
                return changedTrigger.Key;
            }

            return triggerKey;
        }
        catch (Exception e)
        {
            // Every failure is wrapped, cancellation included, so callers see an
            // InvalidOperationException with the original exception as its inner exception.
            throw new InvalidOperationException($"Error during automatic scheduling of trigger {elrivioTrigger} with job {elrivioJobDetail}!", e);
        }
    }

    /// <summary>Removes the trigger from the scheduler.</summary>
    /// <param name="scheduler">Scheduler</param>
    /// <param name="elrivioTrigger">Trigger to be removed</param>
    /// <param name="throwExceptionIfJobNotFound"> Decides whether to throw an exception when the specified job is not found.</param>
    public static async Task UnscheduleElrivioTriggerAsync(this IScheduler scheduler, VELTETOR.TaskServer.Triggers.IElrivioTrigger elrivioTrigger, bool throwExceptionIfJobNotFound = false)
    {
        ElrivioArgumentException.ThrowIfNull(scheduler, nameof(scheduler));
        ElrivioArgumentException.ThrowIfNull(elrivioTrigger, nameof(elrivioTrigger));

        // The key is built from the trigger's name and group. None of these scheduler calls take a
        // cancellation token.
        TriggerKey triggerKey = new(elrivioTrigger.TriggerName, elrivioTrigger.TriggerGroup);

        // The trigger is looked up first, so a missing trigger can be ignored or reported as the
        // caller chooses.
        if (await scheduler.GetTrigger(triggerKey) != null)
        {
            await scheduler.UnscheduleJob(triggerKey);

            if (ElrivioLogger.IsLoggingEnabled(LogLevel.Debug))
            {
                ILogger logger = ElrivioLogger.Get(typeof(SchedulerImplExtension));
                logger.LogDebug($"Unscheduled job {elrivioTrigger.Job?.JobName} ({elrivioTrigger.Job?.JobGroup}) with trigger {elrivioTrigger.TriggerName} ({elrivioTrigger.TriggerGroup})");
            }
        }
        else if (throwExceptionIfJobNotFound)
        {
            // Thrown only when the caller asked for it; otherwise a missing trigger is a silent
            // no-op.
            throw new InvalidOperationException($"Job {elrivioTrigger.Job?.JobName} ({elrivioTrigger.Job?.JobGroup}) with trigger {elrivioTrigger.TriggerName} ({elrivioTrigger.TriggerGroup}) cannot be unscheduled! This job is not scheduled.");
        }
    }
}
