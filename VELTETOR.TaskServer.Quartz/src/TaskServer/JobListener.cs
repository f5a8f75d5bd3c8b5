/*
 * Quartz job listener that logs each job's start and end. Every public IJobListener callback
 * delegates to a protected virtual Core method, and JobWasExecuted first stamps the finish time.
 * Messages name the job type and a short trigger caption. They use the EventId registered for that
 * job type in LogSectionMap when there is one. Failed runs are logged at Error with the unwrapped
 * exception, runs skipped by BaseJob's IsEnabled flag are logged as disabled, and other runs are
 * logged as completed with their duration.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using Quartz;

namespace VELTETOR.TaskServer;

public class JobListener : IJobListener
{
    /// <summary>
    /// Maps a job type to the EventId its messages are logged under; types missing from the map are
    /// logged without one. It is public so callers can register entries.
    /// </summary>
    private readonly Dictionary<Type, EventId> _logSectionMap = new (5);

    /// <summary>
    /// Start, completion and disabled messages use this level; errors always use Error.
    /// </summary>
    protected virtual LogLevel DefaultLogLevel => LogLevel.Debug;
    public Dictionary<Type, EventId> LogSectionMap => _logSectionMap;

    protected ILogger Logger { get; }

    public string Name { get; } = "Default Job Listener";

    public JobListener()
    {
        Logger = ElrivioLogger.Get(this);
    }

    public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = new())
    {
        return JobExecutionVetoedCoreAsync(context, cancellationToken);
    }

    protected virtual Task JobExecutionVetoedCoreAsync(IJobExecutionContext context, CancellationToken cancellationToken = new())
    {
        return Task.CompletedTask;
    }

    public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = new())
    {
        return JobToBeExecutedCoreAsync(context, cancellationToken);
    }

    protected virtual Task JobToBeExecutedCoreAsync(IJobExecutionContext context, CancellationToken cancellationToken = new())
    {
        // The level check comes first so the message and trigger caption are built only when they
        // would be written.
        if (Logger.IsEnabled(DefaultLogLevel))
        {
            var message = $"Job [{context.JobDetail.JobType.Name}] was successfully triggered by {GetTriggerCaption(context)}";
            if (_logSectionMap.TryGetValue(context.JobDetail.JobType, out var value))
            {
                Logger.Log(DefaultLogLevel, value, message);
            }
            else
            {
                Logger.Log(DefaultLogLevel, message);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Cron is tested before simple triggers; any other trigger type falls back to its key name,
    /// e.g. [?:nightly].
    /// </summary>
    private string GetTriggerCaption(IJobExecutionContext context)
    {
        if (context.Trigger is ICronTrigger cronTrigger)
        {
            return GetTriggerCaption(cronTrigger);
        }

        if (context.Trigger is ISimpleTrigger simpleTrigger)
        {
            return GetTriggerCaption(simpleTrigger);
        }

        return $"[?:{context.Trigger.Key.Name}]";
    }

    private string GetTriggerCaption(ICronTrigger trigger)
    {
        return $"[C:{trigger.CronExpressionString}]";
    }

    private string GetTriggerCaption(ISimpleTrigger trigger)
    {
        // For example, a trigger repeating 3 times shows RC=3, followed by the interval in the
        // Utils time-span format.
        return $"[S:RC={trigger.RepeatCount};RI={trigger.RepeatInterval.ToTimeSpanExpression(24, "")}]";
    }

    public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException? jobException, CancellationToken cancellationToken = new())
    {
        // Taken before the virtual call, so overrides receive the same finish time used for the
        // duration.
        var executedDateUtc = DateTimeProvider.UtcNow;
        return JobWasExecutedCoreAsync(context, jobException, executedDateUtc, cancellationToken);
    }

    protected virtual Task JobWasExecutedCoreAsync(IJobExecutionContext context, JobExecutionException? jobException, DateTime executedDateUtc, CancellationToken cancellationToken = new())
    {
        if (jobException != null)
        {
            if (Logger.IsEnabled(LogLevel.Error))
            {
                // Finish time minus fire time: fired at 10:00:00 UTC and finished at 10:00:05 UTC
                // gives 5 seconds.
                var duration = executedDateUtc - context.FireTimeUtc.UtcDateTime;
                // BaseJob wraps the job's exception by default, so the inner exception is the one
                // thrown by the job body.
                var exception = jobException.InnerException ?? jobException;
                var txt = $"An error occurred while running job [{context.JobDetail.JobType.Name}] triggered by {GetTriggerCaption(context)}. Duration: {duration.ToTimeSpanExpression(24, "")}";

                if (_logSectionMap.TryGetValue(context.JobDetail.JobType, out var logSection))
                {
                    Logger.LogError(logSection, exception, txt);
                }
                else
                {
                    Logger.LogError(exception, txt);
                }
            }

            // Returns early so a failed run is not also logged as completed.
            return Task.CompletedTask;
        }

        if (Logger.IsEnabled(DefaultLogLevel))
        {
            var duration = executedDateUtc - context.FireTimeUtc.UtcDateTime;

            // Marker set by BaseJob when IsEnabled is false; its presence alone selects the
            // disabled message.
            if (context.Trigger.JobDataMap.ContainsKey(BaseJob.KEY_DISABLED_BY_ENABLED_FALSE))
            {
                var txt = $"Job [{context.JobDetail.JobType.Name}] triggered by {GetTriggerCaption(context)} was not started because it is disabled. ('IsEnable' parameter is set to false).";
                
                if (_logSectionMap.TryGetValue(context.JobDetail.JobType, out var logSection))
                {
                    Logger.Log(DefaultLogLevel, logSection, txt);
                }
                else
                {
                    Logger.Log(DefaultLogLevel, txt);
                }
            }
            else
            {
                var txt = $"Job [{context.JobDetail.JobType.Name}] triggered by {GetTriggerCaption(context)} has been successfully completed. Duration: {duration.ToTimeSpanExpression(24, "")}";
                if (_logSectionMap.TryGetValue(context.JobDetail.JobType, out var logSection))
                {
                    Logger.Log(DefaultLogLevel, logSection, txt);
                }
                else
                {
                    Logger.Log(DefaultLogLevel, txt);
                }
            }
        }

        return Task.CompletedTask;
    }
}
