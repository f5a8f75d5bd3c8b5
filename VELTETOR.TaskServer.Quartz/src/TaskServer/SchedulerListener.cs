/*
 * Do-nothing base implementation of Quartz's ISchedulerListener. Every callback is virtual and
 * returns an already completed task, so a subclass overrides only the scheduler, job and trigger
 * events it cares about and inherits no-ops for the rest. The scheduler handed to the constructor
 * is kept for overrides that need to query or act on it; nothing in this class reads it.
 */
using Quartz;

namespace VELTETOR.TaskServer;

public class SchedulerListener : ISchedulerListener
{
    public IScheduler Scheduler { get; }

    public SchedulerListener(IScheduler scheduler)
    {
        Scheduler = scheduler;
    }

    /// <summary>
    /// Job events receive the job detail, key or group; these defaults ignore them.
    /// </summary>
    public virtual Task JobAdded(IJobDetail jobDetail, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobDeleted(JobKey jobKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobInterrupted(JobKey jobKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobPaused(JobKey jobKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobResumed(JobKey jobKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobScheduled(ITrigger trigger, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobsPaused(string jobGroup, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobsResumed(string jobGroup, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task JobUnscheduled(TriggerKey triggerKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Quartz reports scheduler failures here with a message and the SchedulerException. The
    /// default discards both, so errors surface through this listener only if a subclass overrides
    /// it.
    /// </summary>
    public virtual Task SchedulerError(string msg, SchedulerException cause, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task SchedulerInStandbyMode(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task SchedulerShutdown(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Quartz raises this when shutdown begins, before SchedulerShutdown.
    /// </summary>
    public virtual Task SchedulerShuttingdown(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task SchedulerStarted(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task SchedulerStarting(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task SchedulingDataCleared(CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Raised once a trigger will never fire again; override to react to a schedule ending.
    /// </summary>
    public virtual Task TriggerFinalized(ITrigger trigger, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task TriggerPaused(TriggerKey triggerKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task TriggerResumed(TriggerKey triggerKey, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task TriggersPaused(string triggerGroup, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }

    public virtual Task TriggersResumed(string triggerGroup, CancellationToken cancellationToken = new ())
    {
        return Task.CompletedTask;
    }
}
