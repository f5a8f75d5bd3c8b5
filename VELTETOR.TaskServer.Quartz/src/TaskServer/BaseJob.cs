/*
 * Abstract base for Quartz jobs. Quartz calls the explicit IJob.Execute, which routes into
 * ExecuteJobAsync. That wrapper switches the thread culture, stores the execution context, checks
 * the IsEnabled job-data flag and only then runs the subclass's ExecuteAsync. When the flag is
 * false it marks the trigger's JobDataMap, and JobListener reads that mark to log the run as
 * disabled. Exceptions are converted by an overridable hook and rethrown, and the culture is
 * restored in finally.
 */
using VELTETOR.TaskServer.Core;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using Quartz;
using System.Text;

namespace VELTETOR.TaskServer;

// Includes:
// Simple infrastructure for simple and standard jobs.
// Provides:
// - Async execution (Task)
// - ILogger
// - Disablement
// - Standard job detail
// - Standard job-exception (can also be customised with overriding.)
// - Thread with the correct CultureInfo
// - Parallel running count
// - Job identity and description
public abstract class BaseJob : IJob
{
    /// <summary>
    /// Label column width for the detail text: "Name: " is padded with spaces to 43 characters
    /// before the value is appended, so values line up.
    /// </summary>
    private const int DEFAULT_DETAIL_INFO_RIGHT_PAD_COUNT = 43;

    private const string KEY_IS_ENABLED = "IsEnabled";
    /// <summary>
    /// Internal so JobListener can test for it; the listener checks only whether the key exists,
    /// not its value.
    /// </summary>
    internal const string KEY_DISABLED_BY_ENABLED_FALSE = "DisabledIsEnabledFalse";

    /// <summary>
    /// Shared placeholder so Context is not null before the first execution assigns the real
    /// context.
    /// </summary>
    private static readonly EmptyContext _emptyContext = new ();
    private ILogger? _logger;

    protected abstract Task ExecuteAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Overriding this to false skips both the switch before execution and the restore in finally.
    /// </summary>
    protected virtual bool SwitchThreadCultureContext => true;

    public virtual string Name { get; }

    public Type Type { get; }

    protected IScheduler Scheduler => Context.Scheduler;

    protected IJobExecutionContext Context { get; private set; } = _emptyContext;

    /// <summary>
    /// Created on first use and cached, using the runtime job type rather than BaseJob.
    /// </summary>
    protected ILogger Logger => _logger ??= Utils.Logging.ElrivioLogger.Get(Type);

    protected BaseJob()
    {
        var type = GetType();
        this.Name = type.Name;
        Type = type;
    }

    private async Task ExecuteJobAsync(IJobExecutionContext context)
    {
        try
        {
            if (SwitchThreadCultureContext)
            {
                JobCultureManager.Instance.SwitchToJobExecutingCulture();
            }

            // Set before the enabled check so the job body, Scheduler and the detail helpers see
            // this execution's context; it is not cleared afterwards.
            Context = context;

            // The flag is read from the job data with true passed as the default value.
            if (Context.GetDataFromJobMap(KEY_IS_ENABLED, true))
            {
                await ExecuteAsync(context.CancellationToken);
            }
            else
            {
                // A disabled run completes without error; this marker is how
                // JobListener.JobWasExecuted tells it apart from a real completion.
                Context.Trigger.JobDataMap[KEY_DISABLED_BY_ENABLED_FALSE] = true;
            }
        }
        catch (Exception jobExecutionException)
        {
            // Failures from the culture switch, the enabled check or the job body all land here.
            // The default hook wraps the original as the inner exception, which JobListener
            // unwraps for logging.
            var result = await OnJobExceptionOccurredAsync(jobExecutionException);

            throw result;
        }
        finally
        {
            if (SwitchThreadCultureContext)
            {
                JobCultureManager.Instance.SwitchToInitialCulture();
            }
        }
    }

    protected virtual Task<JobExecutionException> OnJobExceptionOccurredAsync(Exception e)
    {
        return Task.FromResult(new JobExecutionException(e));
    }

    public Task<int> GetJobTypeParallelExecutionCountAsync()
    {
        return Scheduler.GetCountOfJobTypeCurrentlyRunningAsync(Type, CancellationToken.None);
    }

    /// <summary>
    /// Report layout: separator, padded name, an Allowed line that always prints True, the current
    /// parallel count, then the data-map sections from GetCustomDetail.
    /// </summary>
    public async Task<string> GetJobDetailAsync()
    {
        var result = new StringBuilder();

        result.Append(Environment.NewLine);
        result.Append("-------------------------------------------------------------------------------");
        result.Append(Environment.NewLine);
        result.Append(Environment.NewLine);

        result.Append(("Name: ").PadRight(DEFAULT_DETAIL_INFO_RIGHT_PAD_COUNT, ' ') + Name);
        result.Append(Environment.NewLine);
        result.Append(("Allowed:").PadRight(DEFAULT_DETAIL_INFO_RIGHT_PAD_COUNT, ' ') + true);
        result.Append(Environment.NewLine);

        var count = await GetJobTypeParallelExecutionCountAsync();
        result.Append(("Number of parallel tasks (current):").PadRight(DEFAULT_DETAIL_INFO_RIGHT_PAD_COUNT, ' ') + count);
        result.Append(Environment.NewLine);

        result.Append(GetCustomDetail());

        result.Append("-------------------------------------------------------------------------------");

        return result.ToString();
    }

    /// <summary>
    /// Prints up to three sections (job detail, trigger and merged data maps). Null or empty maps
    /// are skipped, and a blank line goes only between printed sections. Errors are written into
    /// the text instead of thrown.
    /// </summary>
    public string GetCustomDetail()
    {
        void AppendProperties(StringBuilder builder, JobDataMap map)
        {
            foreach (var item in map)
            {
                var key = item.Key + ":";
                builder.Append(key.PadRight(DEFAULT_DETAIL_INFO_RIGHT_PAD_COUNT, ' ') + item.Value);
                builder.Append(Environment.NewLine);
            }
        }

        var result = new StringBuilder();

        try
        {
            var isAppended = false;
            var jobDetailDataMap = Context?.JobDetail?.JobDataMap;
            if (jobDetailDataMap is { Count: > 0 })
            {
                result.AppendLine("IDetailJob.JobDataMap");
                AppendProperties(result, jobDetailDataMap);
                isAppended = true;
            }

            var triggerDataMap = Context?.Trigger?.JobDataMap;
            if (triggerDataMap is { Count: > 0 })
            {
                if (isAppended) { result.AppendLine(); }

                result.AppendLine("ITrigger.JobDataMap");
                AppendProperties(result, triggerDataMap);
                isAppended = true;
            }

            var mergedJobDataMap = Context?.MergedJobDataMap;
            if (mergedJobDataMap is { Count: > 0 })
            {
                if (isAppended) { result.AppendLine(); }

                result.AppendLine(nameof(Context.MergedJobDataMap));
                AppendProperties(result, mergedJobDataMap);
            }
        }
        catch (Exception e)
        {
            var message = "Error in CustomDetail: " + e.ToFullString();
            result.AppendLine(message);
        }

        return result.ToString();
    }

    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Explicit implementation, so Quartz's entry point goes through the wrapper and subclasses
    /// only supply ExecuteAsync.
    /// </summary>
    Task IJob.Execute(IJobExecutionContext context) => ExecuteJobAsync(context);
}
