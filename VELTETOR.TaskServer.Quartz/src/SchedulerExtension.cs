/*
 * Helpers on a Quartz scheduler for listing triggers; for looking up, creating and firing jobs by
 * key; for counting running instances; and for scheduling the library's own job and trigger
 * descriptions. The scheduling methods validate cron expressions first, then convert through the
 * ToQuartz extensions and hand the results to Quartz. Overloads taking a plain name default to the
 * "DEFAULT" group, which is also where a blank group ends up during conversion, so keys from
 * either path line up.
 */
using System.Diagnostics.CodeAnalysis;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using Quartz;
using Quartz.Impl.Matchers;

namespace VELTETOR;

public static class SchedulerExtension
{
    public static async Task<ICollection<ITrigger>> GetScheduledTriggersAsync(this IScheduler scheduler)
    {
        var result = new List<ITrigger>();

        // Keys from every group are listed first and each trigger is then fetched; a key whose
        // trigger comes back null makes the whole call throw instead of being skipped.
        var triggerKeys = await scheduler.GetTriggerKeys(GroupMatcher<TriggerKey>.AnyGroup());

        foreach (var triggerKey in triggerKeys)
        {
            var trigger = await scheduler.GetTrigger(triggerKey) ?? throw new InvalidOperationException($"Trigger from trigger key '{triggerKey}' was not created!");

            result.Add(trigger);
        }

        return result;
    }

    public static Task TriggerJobAsync(this IScheduler scheduler, string jobKey, string group = "DEFAULT")
    {
        return scheduler.TriggerJob(JobKey.Create(jobKey, group));
    }

    public static Task<IJobDetail?> GetJobDetailAsync(this IScheduler scheduler, string jobKey, string group = "DEFAULT")
    {
        return scheduler.GetJobDetail(JobKey.Create(jobKey, group));
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static Task<IJobDetail> EnsureJobAsync(this IScheduler scheduler, Type jobType)
    {
        // The job type's short name becomes the job name in the default group, so a class MyJob
        // gets the key DEFAULT.MyJob.
        return EnsureJobAsync(scheduler, new JobKey(jobType.Name), jobType);    
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static async Task<IJobDetail> EnsureJobAsync(this IScheduler scheduler, JobKey jobKey, Type jobType)
    {
        var job = await scheduler.GetJobDetail(jobKey);

        if (job == null)
        {
            // StoreDurably is needed because Quartz refuses to store a non-durable job without a
            // trigger. AddJob with replace set to true overwrites an entry that appeared after the
            // lookup instead of failing.
            job = JobBuilder.Create(jobType)
                .WithIdentity(jobKey)
                .StoreDurably()
                .Build();

            await scheduler.AddJob(job, true);
        }

        return job;
    }

    /// <summary>
    /// Gets the number of jobs from a given job type that is currently being executed.
    /// Use this method to check how many instances of a specific job type are running.
    /// </summary>
    /// <param name="scheduler">The current Quartz scheduler instance.</param>
    /// <param name="jobType">The type of the job to check for currently executing instances.</param>
    /// <param name="cancellationToken">Used to propagate notification that the operation should be canceled by any component involved.</param>
    /// <returns>Returns a <see cref="Task{TResult}"/> representing an asynchronous operation that contains the count of currently executing jobs of the specified type.</returns>
    public static async Task<int> GetCountOfJobTypeCurrentlyRunningAsync(this IScheduler scheduler, Type jobType, CancellationToken cancellationToken = default)
    {
        var resultCountOfJobTypeCurrentlyRunningInstance = 0;

        var jobsCurrentlyExecuting = await scheduler.GetCurrentlyExecutingJobs(cancellationToken);

        if (jobsCurrentlyExecuting is not null)
        {
            // Only an exact JobType match counts, so instances of a type derived from jobType are
            // excluded, as are entries without a JobDetail.
            resultCountOfJobTypeCurrentlyRunningInstance = jobsCurrentlyExecuting
                .OfType<IJobExecutionContext>()
                .Count(x => x.JobDetail is not null && x.JobDetail.JobType == jobType);
        }

        return resultCountOfJobTypeCurrentlyRunningInstance;
    }
    
    public static Task<bool> IsJobScheduledAsync(this IScheduler scheduler, string jobName, string jobGroup = "DEFAULT")
    {
        return IsJobScheduledAsync(scheduler, JobKey.Create(jobName, jobGroup));
    }
    
    public static async Task<bool> IsJobScheduledAsync(this IScheduler scheduler, JobKey key)
    {
        var isFound = false;

        // Walks every job group and its keys and stops at the first key with equal name and group;
        // true means the job is stored, whether or not any trigger points at it.
        var jobGroups = await scheduler.GetJobGroupNames();

        foreach (var jobGroup in jobGroups)
        {
            var jobKeys = await scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(jobGroup));

            foreach (var jobKey in jobKeys)
            {
                if (jobKey.CompareTo(key) == 0)
                {
                    isFound = true;
                    break;
                }
            }

            if (isFound) break;
        }

        return isFound;
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static Task ScheduleElrivioJobAsync(
        this IScheduler scheduler,
        IElrivioJobDetail jobDetail,
        bool replaceIfJobScheduled,
        CancellationToken cancellationToken = default)
    {
        if (jobDetail is null)
        {
            throw new InvalidOperationException($"Argument '{nameof(jobDetail)}' cannot be empty!");
        }

        // All cron triggers are checked before anything is converted, so an invalid expression
        // leaves the scheduler untouched; only the first invalid trigger is reported.
        var triggerWithInvalidCronExpression = jobDetail
            .Triggers.OfType<IElrivioCronTrigger>()
            .FirstOrDefault(x => !CronExpression.IsValidExpression(x.CronExpression));

        if (triggerWithInvalidCronExpression is not null)
        {
            throw new InvalidOperationException(
                $"Trigger doesn't have valid Cron Expression!" + Environment.NewLine +
                $"    - Job Name: {jobDetail.JobName}" + Environment.NewLine +
                $"    - Job Group: {jobDetail.JobGroup}" + Environment.NewLine +
                $"    - Trigger Name: {triggerWithInvalidCronExpression.TriggerName}" + Environment.NewLine +
                $"    - TriggerGroup{triggerWithInvalidCronExpression.TriggerGroup}" + Environment.NewLine +
                $"    - Cron Expression {triggerWithInvalidCronExpression.CronExpression}" + Environment.NewLine
            );
        }

        var quartzJob = jobDetail.ToQuartzJobDetail();
        // Each trigger is bound to quartzJob.Key, so it attaches to this job regardless of what
        // its own Job property holds.
        var quartzTriggers = jobDetail.Triggers.Select(x => x.ToQuartzTrigger(quartzJob.Key)).ToArray();

        // replaceIfJobScheduled becomes Quartz's replace flag; when true, a stored job and
        // triggers with the same keys are overwritten.
        return scheduler.ScheduleJob(quartzJob, quartzTriggers, replaceIfJobScheduled, cancellationToken);
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static async Task ScheduleJobByElrivioTriggerAsync(this IScheduler scheduler, IElrivioTrigger trigger, bool rescheduleIfJobScheduled)
    {
        // Required because both the conversion below and the reschedule path depend on the
        // trigger's own Job.
        if (trigger.Job is null)
        {
            throw new InvalidOperationException($"Trigger with key '{trigger.GetTriggerKey()}' does not have a Job!");
        }

        if (trigger is IElrivioCronTrigger cronTrigger && !CronExpression.IsValidExpression(cronTrigger.CronExpression))
        {
            throw new InvalidOperationException(
                $"Trigger doesn't have valid Cron Expression!" + Environment.NewLine +
                $"    - Job Name: {cronTrigger.Job?.JobName}" + Environment.NewLine +
                $"    - Job Group: {cronTrigger.Job?.JobGroup}" + Environment.NewLine +
                $"    - Trigger Name: {cronTrigger.TriggerName}" + Environment.NewLine +
                $"    - TriggerGroup{cronTrigger.TriggerGroup}" + Environment.NewLine +
                $"    - Cron Expression {cronTrigger.CronExpression}" + Environment.NewLine
            );
        }

        var quartzJob = trigger.Job.ToQuartzJobDetail();
        // No key is passed, so the trigger is bound to the key of trigger.Job, which
        // CreateTriggerBuilder converts again.
        var quartzTrigger = trigger.ToQuartzTrigger();

        if (rescheduleIfJobScheduled && await scheduler.IsJobScheduledAsync(quartzJob.Key))
        {
            // RescheduleJob swaps in the new trigger for the stored one with the same key and
            // returns null when no such trigger exists.
            var nextFireTime = await scheduler.RescheduleJob(quartzTrigger.Key, quartzTrigger);

            if (nextFireTime is null)
            {
                // In that case the trigger is added alone for the already stored job; rebuilding
                // it with ForJob pins it to quartzJob.Key.
                await scheduler.ScheduleJob(quartzTrigger.GetTriggerBuilder().ForJob(quartzJob.Key).Build());
            }
        }
        else
        {
            // Adds the job and trigger together; Quartz rejects this when either key already
            // exists.
            await scheduler.ScheduleJob(quartzJob, quartzTrigger);
        }
    }
}
