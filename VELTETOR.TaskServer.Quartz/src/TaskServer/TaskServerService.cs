/*
 * Hosts a Quartz scheduler in the .NET generic host. StartAsync gets the scheduler from the
 * injected factory and runs overridable steps in a fixed order: data layer, culture, working
 * directory and start-up log. It then attaches the listeners, calls BeforeStartAsync, starts the
 * scheduler unless it is already started, and calls AfterStartAsync. StopAsync calls
 * BeforeStopAsync and arms a timer that ends the process if stopping takes too long. It then
 * interrupts running jobs, shuts the scheduler down while waiting for them, disarms the timer and
 * calls AfterStopAsync.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using System.Globalization;
using System.Text;

namespace VELTETOR.TaskServer
{
    public class TaskServerService : IHostedService
    {
        public static EventId DEFAULG_JOB_LOG_SECTION { get; } = ElrivioLogger.CreateLogSection("Undefined-Job");

        #region Protected properties
        /// <summary>
        /// StopAsync passes this through ToPositive, and if the result is not above zero, no forced
        /// exit is armed. With the default, the process is ended 30 seconds after StopAsync begins
        /// unless shutdown finishes first.
        /// </summary>
        protected virtual TimeSpan JobShutDownOnStopInterval => TimeSpan.FromSeconds(30);
        protected IConfiguration Configuration { get; }
        protected ILogger Logger { get; }
        /// <summary>
        /// This is null until StartAsync assigns it, so StopAsync, ShutdownAfterAsync and
        /// WriteInitialStartingInfo check it or use null-conditional access.
        /// </summary>
        protected IScheduler? Scheduler { get; set; }
        protected IHostApplicationLifetime ApplicationLifetime { get; }
        protected ISchedulerFactory SchedulerFactory { get; }
        #endregion Protected properties

        #region Constructors
        public TaskServerService(
            ILogger<TaskServerService> logger,
            IConfiguration configuration,
            IHostApplicationLifetime applicationLifetime,
            ISchedulerFactory schedulerFactory)
        {
            Configuration = configuration;
            Logger = logger;
            ApplicationLifetime = applicationLifetime;
            SchedulerFactory = schedulerFactory;
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// The null check means every later step can use Scheduler directly. SetCurrentDirectory
        /// runs after InitDataLayerAsync and HandleLanguageAsync, so those two still see the host's
        /// original working directory.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // Retrieve Scheduler from factory
            Scheduler = await SchedulerFactory.GetScheduler(cancellationToken).ConfigureAwait(false)
                ?? throw new InvalidOperationException($"Scheduler was not found!");

            // Start the global data provider
            await InitDataLayerAsync(cancellationToken).ConfigureAwait(false);

            //Task server language handling
            await HandleLanguageAsync(cancellationToken).ConfigureAwait(false);

            // Making sure that root directory is the application top-most directory
            SetCurrentDirectory();

            // Write initial (default) starting information to log
            WriteInitialStartingInfo();

            // Listeners are registered before Start, so they are in place for the first trigger
            // that fires; a null result from an overridden factory method is skipped.
            var jobListener = CreateDefaultJobListener();
            if (jobListener != null)
                Scheduler.ListenerManager.AddJobListener(jobListener);

            // Adding default Scheduler listener to Scheduler
            var schedulerListener = CreateDefaultSchedulerListener(Scheduler);
            if (schedulerListener != null)
                Scheduler.ListenerManager.AddSchedulerListener(schedulerListener);

            //Before the Scheduler has started
            await BeforeStartAsync(cancellationToken).ConfigureAwait(false);

            if (Logger.IsEnabled(LogLevel.Information))
                Logger.LogInformation("Starting Quartz server...");

            // Start the scheduler if it is not running
            if (Scheduler.IsStarted)
            {
                // Already running
                if (Logger.IsEnabled(LogLevel.Trace))
                    Logger.LogTrace("Quartz server already running.");
            }
            else
            {
                // Start the Scheduler
                await Scheduler.Start(cancellationToken).ConfigureAwait(false);

                // Debugging the details of Scheduler startup
                if (Logger.IsEnabled(LogLevel.Debug))
                {
                    var builder = new StringBuilder();
                    builder.AppendLine("Quartz server started successfully.");
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.AppendLine("Scheduled jobs (triggers):");
                    foreach (var trigger in await Scheduler.GetScheduledTriggersAsync().ConfigureAwait(false))
                    {
                        // Converts the UTC next fire time to local time. A trigger that will not
                        // fire again gives null, which the interpolation prints as empty, for
                        // example "Job [g.n] - next fire time: ".
                        DateTime? nextFireTime = trigger.GetNextFireTimeUtc()?.ToLocalTime().DateTime;
                        builder.AppendLine(
                            $"   Job [{trigger.JobKey.Group}.{trigger.JobKey.Name}] - " +
                            $"next fire time: {nextFireTime}");
                    }

                    //In case of deserialization problems of the stored triggers, Quartz wouldn't start - the Scheduler would wait forever for the user's response. In this case we have to push this debug message separately to get it printed to the debugger
                    Logger.LogDebug(builder.ToString());
                }
            }

            //After the scheduler has started (all jobs and trigger loaded from the storage)
            await AfterStartAsync(cancellationToken).ConfigureAwait(false);
        }

        #region Factory methods
        protected virtual SchedulerListener CreateDefaultSchedulerListener(IScheduler scheduler)
            => new(scheduler);
        protected virtual JobListener CreateDefaultJobListener()
            => new();
        #endregion Factory methods

        /// <summary>
        /// If ProcessUtils reports that the process is already shutting down, StopAsync returns at
        /// once. This also skips BeforeStopAsync, AfterStopAsync and the forced-exit timer.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Nothing to do when the process is already shutting down
            if (ProcessUtils.IsProcessShuttingDown)
                return;

            // Before the Scheduler has stopped
            await BeforeStopAsync().ConfigureAwait(false);

            // This source exists only to disarm the timer, and it is cancelled once shutdown
            // completes.
            var cancellationTokenSource = new CancellationTokenSource();
            var timeout = JobShutDownOnStopInterval.ToPositive();
            if (timeout > TimeSpan.Zero)
                ShutdownAfterAsync(timeout, cancellationTokenSource.Token);

            // Scheduler is null when StartAsync never ran or failed at the factory step;
            // IsShutdown covers a scheduler that has already been shut down.
            if (Scheduler == null || Scheduler.IsShutdown)
            {
                Logger.LogTrace("Quartz server is not running.");
            }
            else
            {
                if (Logger.IsEnabled(LogLevel.Information))
                    Logger.LogInformation($"Stopping the Quartz server (waiting for all running tasks to finish - {timeout.ToTimeSpanExpression()}) ...");

                // A scheduler that was created but never started skips interrupting and shutting
                // down.
                if (Scheduler.IsStarted)
                {
                    try
                    {
                        // Each running job is interrupted by its key before Shutdown waits for it.
                        // A failure to interrupt one job is ignored, so the remaining jobs and the
                        // shutdown still proceed.
                        var executingJobs = await Scheduler.GetCurrentlyExecutingJobs(cancellationToken);
                        if (executingJobs != null && executingJobs.Count > 0)
                        {
                            foreach (var job in executingJobs)
                            {
                                try
                                {
                                    await Scheduler.Interrupt(job.JobDetail.Key, cancellationToken);
                                }
                                catch
                                {
                                }
                            }
                        }
                        // Passing true makes Shutdown wait for running jobs to complete, which is
                        // why the forced-exit timer is needed.
                        await Scheduler.Shutdown(true, cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // The error is swallowed if the scheduler reached the shut-down state
                        // anyway. Otherwise it is logged and rethrown, and the timer stays armed.
                        if (!Scheduler.IsShutdown)
                        {
                            Logger.LogError(ex, "Error has occurred while shutting down the Quartz shceduler!");
                            throw;
                        }
                    }
                }

                // Cancelling here ends the pending Task.Delay in ShutdownAfterAsync early, so the
                // process is not terminated after a normal stop.
                await cancellationTokenSource.CancelAsync();

                // Logging after shutdown (it wouldn't log if before)
                Logger.LogInformation("Quartz server was stopped successfully.");
            }
            // After the Scheduler has stopped
            await AfterStopAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// StopAsync starts this without awaiting it. It waits the given interval and, unless
        /// cancelled by then, logs the still-running jobs and ends the process with exit code 0. A
        /// cancel during the delay makes Task.Delay throw TaskCanceledException, which ends this
        /// task.
        /// </summary>
        async Task ShutdownAfterAsync(TimeSpan time, CancellationToken cancellationToken)
        {
            //Scheduler can be null - it wouldn't get to this point without the scheduler being scheduled to perform on of the jobs (therefore we won't wait for it to execute)
            if (Scheduler != null)
            {
                await Task.Delay(time, cancellationToken);
                if (!cancellationToken.IsCancellationRequested)
                {
                    if (Logger.IsEnabled(LogLevel.Warning))
                    {
                        var logMessageBuilder = new StringBuilder();
                        logMessageBuilder.AppendLine($"Forcing the Quartz server to stop. Some jobs are still running after the {time.ToTimeSpanExpression()} waiting interval!");
                        logMessageBuilder.AppendLine($"Running Jobs:");
                        foreach (var job in await Scheduler.GetCurrentlyExecutingJobs(cancellationToken))
                            logMessageBuilder.AppendLine($"  - {job.JobDetail?.Key?.Name}");  
                        Logger.LogWarning(logMessageBuilder.ToString());
                    }

                    //For some reason the server wouldn't shutdown. Quit the server.
                    Environment.Exit(0);
                }
            }
        }
        #endregion Public methods

        #region Wiring methods
        protected virtual CultureInfo? GetCustomCultureInfo() => null;

        protected virtual Task InitDataLayerAsync(CancellationToken cancellationToken = default)
            => Task.CompletedTask;

        /// <summary>
        /// Uses the culture from GetCustomCultureInfo, or the thread's culture (for example de-DE)
        /// when that returns null. It hands the culture to the JobCultureManager singleton and logs
        /// its two-letter code, such as "de".
        /// </summary>
        protected virtual Task HandleLanguageAsync(CancellationToken cancellationToken = default)
        {
            var culture = GetCustomCultureInfo();
            culture ??= Thread.CurrentThread.CurrentCulture;

            JobCultureManager.Instance.Initialize(culture);

            if (Logger.IsEnabled(LogLevel.Trace))
            {
                var logMessage = $"Language of the TaskServer was set to [{culture.TwoLetterISOLanguageName}].";
                Logger.LogTrace(logMessage);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Relative paths used after this step resolve against AppContext.BaseDirectory rather than
        /// the directory the process was launched from.
        /// </summary>
        protected virtual void SetCurrentDirectory()
        {
            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.LogTrace("Setting the root folder to the application folder where it is installed ...");

            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.LogTrace($"The root folder is set to the folder where the application is installed. Directory: {Directory.GetCurrentDirectory()}");
        }

        /// <summary>
        /// AfterStartAsync runs even when the scheduler was already started. AfterStopAsync does
        /// not run when StopAsync returned early or rethrew a shutdown error.
        /// </summary>
        protected virtual Task AfterStartAsync(CancellationToken cancellationToken)
            => Task.CompletedTask;

        protected virtual Task AfterStopAsync()
            => Task.CompletedTask;

        protected virtual Task BeforeStartAsync(CancellationToken cancellationToken)
            => Task.CompletedTask;

        protected virtual Task BeforeSchedulerStartAsync()
            => Task.CompletedTask;

        /// <summary>
        /// This hook runs before the forced-exit timer is armed, so its time does not count toward
        /// JobShutDownOnStopInterval.
        /// </summary>
        protected virtual Task BeforeStopAsync()
            => Task.CompletedTask;

        protected virtual void WriteInitialStartingInfo()
        {
            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.LogTrace("Initializing system default components ...");

            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.LogTrace("Scheduler type: {FullName}", Scheduler?.GetType().FullName);
        }
        #endregion Wiring methods
    }
}
