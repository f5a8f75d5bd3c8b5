/*
 * Keeps Quartz triggers in step with the processing nodes of monitoring boards and parses numeric
 * ids from MQTT topics. A delegate installed on MonitoringBoardInstance is called on each board
 * lifecycle event. It unschedules the triggers of the board's job nodes and interrupts their
 * running executions. Only when the board has started does it create fresh triggers from each
 * node's cron expression. All nodes share one Quartz job, ProcessingNodeExecutionJob, and are told
 * apart by their trigger key and by the node code and id stored in the trigger's data map.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.TaskServer;
using VELTETOR.BOMES.TaskServer.Jobs;
using VELTETOR.Utils;
using Quartz;
using Quartz.Impl.Matchers;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.BOMES;

/// <summary>
/// Extension methods for scheduling the processing node jobs of monitoring boards within the TaskServer application
/// and for reading values from MQTT topics.
/// </summary>
/// <remarks>This class registers the job update mechanism of monitoring boards and manages the Quartz jobs
/// of their processing nodes through the scheduler of the TaskServer application.</remarks>
public static class Mqtt4TaskServerExtensions
{
    /// <summary>
    /// Registers a delegate to update the Quartz jobs for monitoring board instances in task server.
    /// </summary>
    /// <remarks>This method sets up the mechanism to update scheduled jobs related to monitoring boards. Call
    /// this method during application initialization to ensure that job update logic is properly registered. The
    /// registration is required for monitoring board job updates to function as expected.</remarks>
    public static void RegisterMonitoringBoardUpdateJobs()
    {
        // The method group binds to the two-argument overload below, the one matching the delegate
        // type, not to this method.
        MonitoringBoardInstance.UpdateJobsDelegate = RegisterMonitoringBoardUpdateJobs;
    }

    /// <summary>
    /// Removes the scheduled jobs of the monitoring board and schedules them again when the board has been started.
    /// </summary>
    /// <param name="monitoringBoard">The monitoring board whose jobs are updated.</param>
    /// <param name="eventType">The lifecycle event of the monitoring board.</param>
    /// <returns>A task that represents the asynchronous update of the monitoring board jobs.</returns>
    public static async Task RegisterMonitoringBoardUpdateJobs(BaseMonitoringBoard monitoringBoard, MonitoringBoardLifecycleEvent eventType)
    {
        // TaskServerApp.Instance is set in the TaskServerApp constructor, so the delegate must not
        // fire before that.
        var scheduler = TaskServerApp.Instance.GetScheduler();

        // Triggers are always removed first, so for any event other than Started the board is left
        // with no scheduled nodes.
        await scheduler.InterruptMonitoringBoardJobsAsync(monitoringBoard);

        if (eventType == MonitoringBoardLifecycleEvent.Started)
        {
            await scheduler.StartMonitoringBoardJobs(monitoringBoard);
        }
    }

    /// <summary>
    /// Builds one trigger for each node whose IsScheduledAsJob is set, all pointing at the shared
    /// job key.
    /// </summary>
    private static async Task StartMonitoringBoardJobs(this IScheduler scheduler, BaseMonitoringBoard monitoringBoard)
    {
        // Retrieve job nodes that are scheduled as jobs
        var jobNodes = monitoringBoard.ProcessingNodes
            .Where(i =>
                i is IProcessingNodeJobObject jobObject &&
                jobObject.IsScheduledAsJob)
            .ToArray();

        // Create shared job definition
        var jobKey = new JobKey("ProcessingNodeExecutionJob");

        // The shared job is not durable, so Quartz deletes it once its last trigger is
        // unscheduled. It is therefore looked up on every call and, when missing, built here and
        // stored together with the first trigger created below.
        var jobDetail = await scheduler.GetJobDetail(jobKey);
        var registered = true;
        if (jobDetail == null)
        {
            registered = false;
            jobDetail = JobBuilder.Create<ProcessingNodeExecutionJob>()
                .WithIdentity(jobKey)
                .Build();
        }

        foreach (var jobNode in jobNodes)
        {
            // create trigger for each job node instance including its cron expression
            var triggerKey = jobNode.CreateTriggerKey();

            // Normally absent, because InterruptMonitoringBoardJobsAsync has just unscheduled this
            // key; an existing trigger is kept unchanged, including its cron expression.
            var trigger = await scheduler.GetTrigger(triggerKey, monitoringBoard.CancellationTokenSource.Token);
            if (trigger == null)
            {
                trigger = TriggerBuilder.Create()
                    .WithIdentity(triggerKey)
                    .ForJob(jobKey)
                    .WithCronSchedule(((IProcessingNodeJobObject)jobNode).CronExpression)
                    .Build();

                // These values reach each execution of the shared job through the trigger's data
                // map; InterruptMonitoringBoardJobsAsync finds running executions by the code
                // entry.
                trigger.JobDataMap["ProcessingNode.Code"] = jobNode.Code;
                trigger.JobDataMap["ProcessingNode.Id"] = jobNode.Id;

                if (registered)
                {
                    await scheduler.ScheduleJob(trigger);
                } else
                {
                    // The first new trigger stores job and trigger together; after that the job
                    // exists, and later triggers refer to it by key.
                    await scheduler.ScheduleJob(jobDetail, trigger);

                    registered = true;
                }
            }
        }
    }

    /// <summary>
    /// The key is the node code inside a group named by the board's Guid, so equal codes on
    /// different boards do not collide. Nodes that are not job objects, or that have no board, are
    /// rejected with ArgumentException.
    /// </summary>
    [SuppressMessage("Design", "MA0051:Method is too long", Justification = "<Pending>")]
    private static TriggerKey CreateTriggerKey(this ProcessingNode processingNode)
    {
        ElrivioArgumentException.ThrowIfNull(processingNode);

        // cannot do necessary operations on object, that does not implement the IProcessingNodeJobObject
        if (processingNode is not IProcessingNodeJobObject)
        {
            throw new ArgumentException(
                $"{nameof(ProcessingNode)} {processingNode} can not be " +
                $"used as argument of {nameof(CreateTriggerKey)} method. It does not implement " +
                $"the {nameof(IProcessingNodeJobObject)} interface.");
        }

        // cannot do necessary operations on object not assigned to monitoring board
        if (processingNode.MonitoringBoard is null)
        {
            throw new ArgumentException(
                $"{nameof(ProcessingNode)} {processingNode} can not be " +
                $"used as argument of {nameof(CreateTriggerKey)} method. It is not assigned to {nameof(BaseMonitoringBoard)}");
        }

        return new TriggerKey(processingNode.Code, processingNode.MonitoringBoard.Guid.ToString());
    }

    /// <summary>
    /// Asynchronously interrupts and unschedules all Quartz jobs associated with the specified monitoring board.
    /// </summary>
    /// <remarks>This method unschedules all jobs whose contexts are related to the provided monitoring board,
    /// ensuring no stale or obsolete job instances remain. It is typically called before updating or shutting down a
    /// monitoring board to avoid resource conflicts or missed state updates.</remarks>
    /// <param name="scheduler">The <see cref="IScheduler"/> instance managing all jobs for the task server</param>
    /// <param name="monitoringBoard">The monitoring board whose jobs should be interrupted and unscheduled.</param>
    /// <returns>A task that represents the asynchronous operation of interrupting and unscheduling the monitoring board jobs.</returns>
    private static async Task InterruptMonitoringBoardJobsAsync(this IScheduler scheduler, BaseMonitoringBoard monitoringBoard)
    {
        ElrivioArgumentException.ThrowIfNull(scheduler);
        ElrivioArgumentException.ThrowIfNull(monitoringBoard);

        // to interrupt the jobs, we need to check the session is still valid
        monitoringBoard.CheckSessionStatus();

        // Nodes are selected by the same rule as in StartMonitoringBoardJobs, so the triggers
        // removed here are the ones that method creates.
        var jobNodes = monitoringBoard.ProcessingNodes
            .Where(i =>
                i is IProcessingNodeJobObject jobObject &&
                jobObject.IsScheduledAsJob).ToArray();

        var jobNodeCodes = new HashSet<string>();

        // This task is intended to remove old scheduled jobs.
        // The method assure the proper scheduled job based on the current settings
        foreach (var jobNode in jobNodes)
        {
            jobNodeCodes.Add(jobNode.Code);

            // remove the trigger of each job node instance
            var triggerKey = jobNode.CreateTriggerKey();

            // UnscheduleJob returns false for a key with no trigger, so nodes that were never
            // scheduled pass through.
            await scheduler.UnscheduleJob(triggerKey);
        }

        // lets wait until the running instances are interrupted
        var interruptedFireInstanceIds = new HashSet<string>();

        var stopWatch = new Stopwatch();
        stopWatch.Start();
        IJobExecutionContext[] jobs;
        // Polls running executions every 100 ms, matching them by node code alone, and interrupts
        // each fire instance once, tracked in interruptedFireInstanceIds. The loop ends when a
        // poll finds none or after about 5000 ms, and returns without error even if executions are
        // still running. Example: an execution that stops 250 ms after the first interrupt is
        // found by the polls at 0, about 100 and about 200 ms. The loop then ends after the empty
        // poll at about 300 ms and its final 100 ms delay.
        do
        {
            var currentJobs = await scheduler.GetCurrentlyExecutingJobs();

            jobs = currentJobs.Where(i => 
                i.Trigger.JobDataMap.ContainsKey("ProcessingNode.Code")
                    && i.Trigger.JobDataMap["ProcessingNode.Code"] is string code
                    && jobNodeCodes.Contains(code)).ToArray();

            foreach (var job in jobs)
            {
                if (interruptedFireInstanceIds.Add(job.FireInstanceId))
                {
                    await scheduler.Interrupt(job.FireInstanceId, monitoringBoard.CancellationTokenSource.Token);
                }
            }

            await Task.Delay(100);

        } while (jobs.Length > 0 && stopWatch.ElapsedMilliseconds < 5000);
    }

    /// <summary>
    /// Splits the topic on '/' and parses the zero-based part at itemPosition as an int. For
    /// machines/12/status, position 1 gives 12. Position 0 fails to parse and position 3 is past
    /// the last part, and both throw ArgumentException. A negative position passes the bounds check
    /// and fails on the array index.
    /// </summary>
    public static int GetItemFromTopic(string topic, int itemPosition)
    {
        var parts = topic.Split('/');
        if (parts.Length -1 >= itemPosition)
        {
            if (!int.TryParse(parts[itemPosition], out var id))
            {
                throw new ArgumentException(
                    $"Unable to parse Int32 id value " +
                    $"from position {itemPosition} ({parts[itemPosition]}) topic: {topic}. ");
            }

            return id;
        }
        
        throw new ArgumentException(
            $"Unable to parse Int32 id value " +
            $"from position {itemPosition} of topic: {topic}. There is no such a position.");
    }
}
