/*
 * Runs whole task-server hosts, each with its own Recorder, and checks what their jobs and
 * listeners record. BuildHost puts the Recorder into the container, and RecordingTaskServer gives
 * the Recorder's culture, listeners and scheduling callback to TaskServerService. Each test fills
 * Recorder.Schedule, starts the host and polls the Recorder with WaitUntilAsync until the expected
 * runs appear. It then stops the host, disposes it and checks the recorded events. The hosts touch
 * process-wide state, so each test uses its own scheduler name and resets the Quartz log provider
 * when it is done.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using VELTETOR.Utils;
using Xunit;

// The hosts share process-wide state (AppConfigManager, JobCultureManager, Quartz's scheduler repository).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.TaskServer.Tests;

/// <summary>What the jobs and listeners of one host saw, and what the host schedules before the scheduler starts.</summary>
public sealed class Recorder
{
    /// <summary>
    /// Concurrent queues are used because jobs and listeners run on Quartz worker threads while the
    /// test thread reads.
    /// </summary>
    public ConcurrentQueue<string> Events { get; } = new();
    public ConcurrentQueue<(string Trigger, string Culture)> Runs { get; } = new();
    /// <summary>
    /// The default does nothing, so a host whose test sets no callback starts with nothing
    /// scheduled.
    /// </summary>
    public Func<IScheduler, Task> Schedule { get; set; } = _ => Task.CompletedTask;
    public CultureInfo? Culture { get; set; }

    /// <summary>
    /// Counts the recorded runs of one trigger. The tests poll this value until it reaches the
    /// expected number.
    /// </summary>
    public int RunsOf(string trigger) => Runs.Count(r => r.Trigger == trigger);
}

/// <summary>
/// The job receives the Recorder from the container through its primary constructor. This works
/// only because BuildHost registers the Recorder as a singleton.
/// </summary>
public sealed class RecordingJob(Recorder recorder) : BaseJob
{
    protected override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        // Context is the execution context that BaseJob exposes during a run.
        recorder.Runs.Enqueue((Context.Trigger.Key.Name, CultureInfo.CurrentCulture.Name));
        return Task.CompletedTask;
    }
}

public sealed class FailingJob : BaseJob
{
    /// <summary>
    /// The exception reaches the job listener as the inner exception of a JobExecutionException.
    /// Its message "boom" becomes the outcome in the recorded event.
    /// </summary>
    protected override Task ExecuteAsync(CancellationToken cancellationToken) => throw new InvalidOperationException("boom");
}

public sealed class RecordingJobListener(Recorder recorder) : JobListener
{
    protected override Task JobToBeExecutedCoreAsync(IJobExecutionContext context, CancellationToken cancellationToken = default)
    {
        recorder.Events.Enqueue($"to-be-executed:{context.Trigger.Key.Name}");
        // Calls the base method after recording, so the base listener's own handling still runs.
        return base.JobToBeExecutedCoreAsync(context, cancellationToken);
    }

    protected override Task JobWasExecutedCoreAsync(IJobExecutionContext context, JobExecutionException? jobException, DateTime executedDateUtc, CancellationToken cancellationToken = default)
    {
        // Takes the failure message first. Otherwise it checks whether the trigger's map has the
        // "DisabledIsEnabledFalse" key, which the disabled-job test expects to be present for a
        // job whose IsEnabled is "false". Otherwise the outcome is "ok".
        var outcome = jobException?.InnerException?.Message
            ?? (context.Trigger.JobDataMap.ContainsKey("DisabledIsEnabledFalse") ? "disabled" : "ok");
        recorder.Events.Enqueue($"executed:{context.Trigger.Key.Name}:{outcome}");
        return base.JobWasExecutedCoreAsync(context, jobException, executedDateUtc, cancellationToken);
    }
}

/// <summary>
/// The scheduler is passed on to the base SchedulerListener constructor.
/// </summary>
public sealed class RecordingSchedulerListener(IScheduler scheduler, Recorder recorder) : SchedulerListener(scheduler)
{
    public override Task JobScheduled(ITrigger trigger, CancellationToken cancellationToken = default)
    {
        recorder.Events.Enqueue($"scheduled:{trigger.Key.Name}");
        return Task.CompletedTask;
    }

    public override Task SchedulerStarted(CancellationToken cancellationToken = default)
    {
        recorder.Events.Enqueue("started");
        return Task.CompletedTask;
    }

    public override Task SchedulerShutdown(CancellationToken cancellationToken = default)
    {
        recorder.Events.Enqueue("shutdown");
        return Task.CompletedTask;
    }
}

/// <summary>A task server as a program derives it: own listeners, own culture, jobs scheduled before the start.</summary>
public sealed class RecordingTaskServer(
    ILogger<TaskServerService> logger,
    IConfiguration configuration,
    IHostApplicationLifetime applicationLifetime,
    ISchedulerFactory schedulerFactory,
    Recorder recorder) : TaskServerService(logger, configuration, applicationLifetime, schedulerFactory)
{
    /// <summary>
    /// Null means the server sets no custom culture. The culture test sets cs-CZ.
    /// </summary>
    protected override CultureInfo? GetCustomCultureInfo() => recorder.Culture;
    protected override JobListener CreateDefaultJobListener() => new RecordingJobListener(recorder);
    protected override SchedulerListener CreateDefaultSchedulerListener(IScheduler scheduler) => new RecordingSchedulerListener(scheduler, recorder);
    /// <summary>
    /// Passes the server's scheduler to the test's callback. The null-forgiving operator depends on
    /// the scheduler already existing when BeforeStartAsync is called.
    /// </summary>
    protected override Task BeforeStartAsync(CancellationToken cancellationToken) => recorder.Schedule(Scheduler!);
}

public class TaskServerHostTests
{
    /// <summary>
    /// The keys under the "Quartz" section become scheduler properties. The instance name keeps
    /// each test's scheduler separate, and the pool allows 4 jobs to run at once.
    /// </summary>
    private static IHost BuildHost(Recorder recorder, string schedulerName) =>
        new HostBuilder()
            .UseElrivioAppConfiguration(options => options.Builder.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Quartz:quartz.scheduler.instanceName"] = schedulerName,
                ["Quartz:quartz.threadPool.maxConcurrency"] = "4",
            }))
            .ConfigureServices(services =>
            {
                services.AddSingleton(recorder);
                // Quartz's own logging is turned off for these tests.
                services.AddElrivioQuartz(o => o.IsQuartzLoggingEnabled = false);
                services.AddHostedService<RecordingTaskServer>();
            })
            .Build();

    /// <summary>
    /// Quartz keeps the logger factory of the host that built its scheduler factory in a static; a program has
    /// one host, these tests have several, so the next one must not reach the disposed factory.
    /// </summary>
    private static void DisposeHost(IHost host)
    {
        host.Dispose();
        // The summary above explains why the static log provider is cleared after the host is
        // disposed.
        Quartz.Logging.LogProvider.SetCurrentLogProvider(null!);
    }

    private static async Task WaitUntilAsync(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        // Checks the condition every 50 ms for up to 20 s. The final assertion checks it once
        // more, so a condition met just at the deadline still passes.
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
            await Task.Delay(50);
        Assert.True(condition(), "timed out");
    }

    [Fact]
    public async Task Host_runs_a_job_on_simple_and_cron_triggers_and_stops()
    {
        var recorder = new Recorder();
        recorder.Schedule = async scheduler =>
        {
            var job = new ElrivioJobDetail(typeof(RecordingJob)) { JobName = "simple-job", JobGroup = "Tests" };
            // A RepeatCount of 2 means two firings in total: Quartz repeats once, 300 ms after the
            // start. That is why the test waits for exactly 2 runs of "simple".
            job.Triggers.Add(new ElrivioSimpleTrigger(job)
            {
                TriggerName = "simple", StartTimeUtc = DateTimeOffset.UtcNow, RepeatCount = 2, RepeatInterval = TimeSpan.FromMilliseconds(300),
            });
            await scheduler.ScheduleElrivioJobAsync(job, replaceIfJobScheduled: true);

            var cron = new ElrivioCronTrigger(new ElrivioJobDetail(typeof(RecordingJob)) { JobName = "cron-job" })
            {
                // This expression fires every second, so at least one cron run happens within the
                // wait.
                TriggerName = "cron", CronExpression = "* * * * * ?",
            };
            // The job comes from the trigger itself, and false means this call does not reschedule
            // a job that is already scheduled.
            await scheduler.ScheduleJobByElrivioTriggerAsync(cron, rescheduleIfJobScheduled: false);
        };

        var host = BuildHost(recorder, "HostRunsJobs");
        await host.StartAsync();
        // The wait ends when the simple trigger is exhausted and the cron trigger has fired at
        // least once.
        await WaitUntilAsync(() => recorder.RunsOf("simple") == 2 && recorder.RunsOf("cron") >= 1);
        // The properties came from the configuration's "Quartz" section.
        var scheduler = await host.Services.GetRequiredService<ISchedulerFactory>().GetScheduler();
        Assert.Equal("HostRunsJobs", scheduler.SchedulerName);

        var watch = Stopwatch.StartNew();
        await host.StopAsync();
        // Stopping must finish well within the wait limit. This asserts that the running cron
        // trigger does not hold the host open.
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20));
        DisposeHost(host);

        var events = recorder.Events.ToArray();
        Assert.Contains("scheduled:simple", events);
        Assert.Contains("scheduled:cron", events);
        Assert.Contains("started", events);
        // Each of the two firings must reach the listener both before and after execution.
        Assert.Equal(2, events.Count(e => e == "to-be-executed:simple"));
        Assert.Equal(2, events.Count(e => e == "executed:simple:ok"));
        Assert.Contains("executed:cron:ok", events);
        // The shutdown event must be the very last one, coming after every job event.
        Assert.Equal("shutdown", events.Last());
    }

    [Fact]
    public async Task BaseJob_skips_disabled_jobs_hands_failures_to_listeners_and_runs_in_the_server_culture()
    {
        var recorder = new Recorder { Culture = new CultureInfo("cs-CZ") };
        recorder.Schedule = async scheduler =>
        {
            // Schedules one job with a single immediate firing. Each job gets its own name, and a
            // disabled job is marked through the string "false" in its job data.
            async Task Once(Type jobType, string name, bool enabled = true)
            {
                var job = new ElrivioJobDetail(jobType) { JobName = name + "-job" };
                if (!enabled)
                    job.JobDataMap["IsEnabled"] = "false";
                job.Triggers.Add(new ElrivioSimpleTrigger(job) { TriggerName = name, StartTimeUtc = DateTimeOffset.UtcNow });
                await scheduler.ScheduleElrivioJobAsync(job, replaceIfJobScheduled: true);
            }

            await Once(typeof(RecordingJob), "enabled");
            await Once(typeof(RecordingJob), "disabled", enabled: false);
            await Once(typeof(FailingJob), "failing");
        };

        var host = BuildHost(recorder, "BaseJobRules");
        await host.StartAsync();
        // The test waits for three "executed" events, one per job. This includes the skipped job
        // and the failing job, since both still reach the listener.
        await WaitUntilAsync(() => recorder.Events.Count(e => e.StartsWith("executed:")) == 3);
        await host.StopAsync();
        DisposeHost(host);

        var events = recorder.Events.ToArray();
        Assert.Contains("executed:enabled:ok", events);
        Assert.Contains("executed:disabled:disabled", events);
        Assert.Contains("executed:failing:boom", events);
        // Only the enabled job records a run: the disabled job is skipped before ExecuteAsync, and
        // FailingJob never records anything. The single entry also shows that the job ran in
        // cs-CZ.
        Assert.Equal([("enabled", "cs-CZ")], recorder.Runs.ToArray());
    }
}
