/*
 * Keeps one Quartz job in step with a set of objects that carry cron expressions. Each distinct
 * expression gets its own trigger on the job named by JobKey, and that trigger's JobDataMap holds
 * the objects sharing the expression. Subclasses supply the objects through LoadDataCoreAsync and
 * their model type through GetModelType, and LoadDataAsync groups them by expression.
 * ScheduleJobsAsync first unschedules triggers this instance recorded whose expression has
 * disappeared, then creates, reschedules or leaves each remaining trigger depending on whether its
 * stored object list changed. _scheduledTriggers carries state between calls, so stale triggers
 * are removed only when the same instance is reused.
 */
using Microsoft.Extensions.Logging;
using Quartz.Util;
using Quartz;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl.Scheduling
{
  public abstract class CronObjectScheduler<T> where T : TaskServerJob
  {
    /// <summary>
    /// Returns the raw objects; entries with a blank CronExpression are dropped later, and
    /// ObjectType is overwritten with GetModelType().
    /// </summary>
    protected abstract Task<InMemoryCronObject[]> LoadDataCoreAsync(IElrivioSession session, CancellationToken cancellationToken = default);
    protected abstract BusinessModelType GetModelType();

    public JobKey JobKey { get; }

    /// <summary>
    /// Trigger keys this instance has scheduled across calls; the unschedule pass iterates only
    /// this set, so triggers scheduled by another instance are never removed here.
    /// </summary>
    private readonly HashSet<TriggerKey> _scheduledTriggers = new HashSet<TriggerKey>(30);
    protected Type JobType { get; }

    public CronObjectScheduler()
    {
      JobType = typeof(T);
      // The job name comes from the type name in group "Internal", so every instance for the same
      // T shares one job key.
      JobKey = new JobKey(JobType.Name, "Internal");
    }

    public async Task ScheduleJobsAsync(IElrivioSession session, IScheduler scheduler, bool isStartup, CancellationToken cancellationToken)
    {
      ILogger logger = ElrivioLogger.Get(this);
      ElrivioJobDetail elrivioDetail = new ElrivioJobDetail()
      {
        JobName = JobKey.Name,
        JobGroup = JobKey.Group,
        Durable = true,
        JobType = JobType
      };

      // The job has to exist before triggers that point at JobKey can be scheduled against it.
      await scheduler.EnsureJobAsync(JobKey, JobType);

      Dictionary<string, List<InMemoryCronObject>> cronObjects = await LoadDataAsync(session, cancellationToken);

      TriggerKey triggerKey;
      // Iterates a copy because Remove changes the set inside the loop, and changing a HashSet
      // while enumerating it throws InvalidOperationException.
      foreach (TriggerKey staleKey in new List<TriggerKey>(_scheduledTriggers))
      {
        triggerKey = staleKey;

        try
        {
          // A trigger is unscheduled only if this instance recorded it, and only for expressions
          // no longer present in the loaded data.
          if (!cronObjects.ContainsKey(triggerKey.Name) && _scheduledTriggers.Remove(triggerKey))
          {
            await scheduler.UnscheduleJob(triggerKey, cancellationToken);
            if (logger.IsEnabled(LogLevel.Debug))
            {
              logger.LogDebug($"Unscheduled trigger '{triggerKey.Name}' for job '{JobKey.Name}'");
            }
          }
        }
        catch (Exception exception)
        {
          // Errors are logged per trigger, so the remaining stale keys are still processed.
          string message = "Error occurred while unscheduling job '" + JobKey.Name + "'";
          logger.LogError(exception, message);
        }
      }

      foreach (KeyValuePair<string, List<InMemoryCronObject>> pair in cronObjects)
      {
        // The trigger name is the cron expression itself, which is why the stale check above
        // compares trigger names with dictionary keys.
        triggerKey = CreateTriggerKey(pair.Key);
        // Adding a key that is already recorded leaves the HashSet unchanged.
        _scheduledTriggers.Add(triggerKey);
        ElrivioCronTrigger elrivioTrigger = new ElrivioCronTrigger
        {
          CronExpression = pair.Key,
          TriggerName = triggerKey.Name, TriggerGroup = triggerKey.Group
        };

        ICronTrigger quartzTrigger = await scheduler.GetTrigger(triggerKey, cancellationToken) as ICronTrigger;
        ICronTrigger changedTrigger = null;
        bool triggerNotExists = false;
        if (quartzTrigger == null)
        {
          changedTrigger = elrivioTrigger.ToQuartzCronTrigger(JobKey);
          triggerNotExists = true;
        }
        else
        {
          // check for new
          if (quartzTrigger.JobDataMap.TryGetValue("Objects", out object value) && value is List<InMemoryCronObject> list && list.Count == pair.Value.Count)
          {
            // The comparison is positional by guid, type and name, so the same objects in a new
            // order count as a change: stored [A,B] against loaded [B,A] mismatches at i=0 and
            // rebuilds the trigger. If every position matches, changedTrigger stays null and the
            // trigger is left alone.
            for (int i = 0; i < pair.Value.Count; i++)
            {
              InMemoryCronObject newObject = pair.Value[i];
              InMemoryCronObject oldObject = list[i];

              if (newObject.ObjectGuid != oldObject.ObjectGuid ||
                  newObject.ObjectType != oldObject.ObjectType ||
                  newObject.ObjectName != oldObject.ObjectName)
              {
                changedTrigger = elrivioTrigger.ToQuartzCronTrigger(JobKey);
                break;
              }
            }
          }
          else
          {
            // Reached when no list is stored or the counts differ, for example 2 stored objects
            // against 3 loaded ones.
            changedTrigger = elrivioTrigger.ToQuartzCronTrigger(JobKey);
          }
        }

        if (changedTrigger != null)
        {
          // Storing the current list lets the next run compare against it.
          changedTrigger.JobDataMap["Objects"] = pair.Value;

          if (triggerNotExists)
          {
            await scheduler.ScheduleJob(changedTrigger, cancellationToken);
            if (logger.IsEnabled(LogLevel.Debug))
            {
              logger.LogDebug($"Scheduled new {elrivioDetail} with trigger {changedTrigger}");
            }
          }
          else
          {
            // Replaces the existing trigger under the same key.
            await scheduler.RescheduleJob(triggerKey, changedTrigger, cancellationToken);

            if (logger.IsEnabled(LogLevel.Debug))
            {
              logger.LogDebug($"Rescheduled new {elrivioDetail} with trigger {changedTrigger}");
            }
          }
        }

        changedTrigger = null;
      }
    }

    private async Task<Dictionary<string, List<InMemoryCronObject>>> LoadDataAsync(IElrivioSession session, CancellationToken cancellationToken = default)
    {
      BusinessModelType type = GetModelType();
      InMemoryCronObject[] objects = await LoadDataCoreAsync(session, cancellationToken);
      Dictionary<string, List<InMemoryCronObject>> dict = new Dictionary<string, List<InMemoryCronObject>>();

      foreach (InMemoryCronObject obj in objects)
      {
        // Objects without an expression get no trigger.
        if (!string.IsNullOrWhiteSpace(obj.CronExpression))
        {
          if (!dict.TryGetValue(obj.CronExpression, out List<InMemoryCronObject> oldList))
          {
            oldList = new List<InMemoryCronObject>(1);
            dict[obj.CronExpression] = oldList;
          }

          // Setting ObjectType here means the ObjectType comparison in ScheduleJobsAsync always
          // sees this scheduler's model type.
          obj.ObjectType = type;
          oldList.Add(obj);
        }
      }

      return dict;
    }

    /// <summary>
    /// Grouping by job type keeps keys distinct when different schedulers use the same expression.
    /// </summary>
    protected TriggerKey CreateTriggerKey(string cronExpression) => new TriggerKey(cronExpression, JobType.Name + "_Internal");
  }
}
