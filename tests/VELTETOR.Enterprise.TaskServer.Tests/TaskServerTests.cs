using System.Diagnostics;
using DevExpress.Xpo;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using Xunit;

// The server keeps its data layer, job listener map and schedulers in statics: one host at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Tests;

/// <summary>The task server of a program (007's TaskServerApp), over the test's database.</summary>
public sealed class TestTaskServer(ILogger<TaskServerServiceImpl> logger, IConfiguration configuration,
    IHostApplicationLifetime applicationLifetime, ISchedulerFactory schedulerFactory)
    : TaskServerServiceImpl(logger, configuration, applicationLifetime, schedulerFactory)
{
    protected override Task<IElrivioDataLayerFactory> InitDataLayerCoreAsync(CancellationToken cancellationToken = default)
        => Task.FromResult<IElrivioDataLayerFactory>(ElrivioDataLayerFactory.Create<TestDataLayerFactory>(new ElrivioDataLayerFactoryOptions()));

    protected override Task OnUnitOfWorkFactoryCreated(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
    {
        unitOfWorkFactory.EnableScripting();
        return Task.CompletedTask;
    }
}

/// <summary>A test database built as RecreateDatabase builds it, and a task server host started over it.</summary>
public abstract class TaskServerTestBase : IDisposable
{
    protected TestDatabase Database { get; } = new();

    protected IHost? Host { get; private set; }

    protected IUnitOfWorkFactory Factory => TaskServerServiceImpl.UnitOfWorkFactory;

    protected IScheduler Scheduler => Host!.Services.GetRequiredService<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult();

    /// <summary>Builds the database and fills it in a unit of work of the system user before the server starts.</summary>
    protected void Prepare(Action<IElrivioUnitOfWork> fill)
    {
        using var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var factory = Database.Build(dataLayer.CreateUnitOfWorkFactory());
        factory.LoginSystemUser();
        using var uow = factory.CreateUnitOfWork();
        fill(uow);
        uow.CommitChanges();
    }

    protected async Task StartAsync()
    {
        Host = new HostBuilder()
            .UseElrivioAppConfiguration(options => options.Builder.AddInMemoryCollection(TestDatabase.Settings.Concat(new Dictionary<string, string?>
            {
                ["Quartz:quartz.scheduler.instanceName"] = "EnterpriseTaskServer-" + Guid.NewGuid().ToString("N"),
            })))
            .ConfigureServices(services =>
            {
                services.AddElrivioQuartz(o => o.IsQuartzLoggingEnabled = false);
                services.AddHostedService<TestTaskServer>();
            })
            .Build();
        await Host.StartAsync();
    }

    /// <summary>
    /// Adds job rows linked to one simple trigger row, as an administrator configures them: fired once at once, or
    /// every second.
    /// </summary>
    protected static void AddJobs(IElrivioUnitOfWork uow, bool everySecond, params string[] jobTypes)
    {
        var session = uow.Session;
        var trigger = new TaskJobTrigger(session) { Name = everySecond ? "EverySecond" : "Once", Type = TaskJobTriggerType.Simple, IsEnabled = true };
        (trigger.RepeatCount, trigger.RepeatInterval) = everySecond ? (-1, 1 / 3600d) : (1, 1);
        foreach (var jobType in jobTypes)
        {
            var job = new TaskJob(session) { Name = jobType, JobType = jobType, IsEnabled = true, StatisticsEnabled = true };
            new TaskJobToTriggerLink(session) { Job = job, Trigger = trigger, IsEnabled = true };
        }
    }

    protected static async Task WaitUntilAsync(Func<bool> condition, int seconds = 30)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(seconds))
            await Task.Delay(100);
        Assert.True(condition(), "timed out");
    }

    /// <summary>Reads through a new unit of work of the server's factory.</summary>
    protected T Read<T>(Func<IElrivioUnitOfWork, T> read)
    {
        using var uow = Factory.CreateUnitOfWork();
        return read(uow);
    }

    /// <summary>Waits for the job's run to be recorded by the server's job listener as a success and returns it.</summary>
    protected async Task<TaskJobExecution> WaitForRunAsync(string jobType)
    {
        TaskJobExecution? Find() => Read(uow => uow.Query<TaskJobExecution>().FirstOrDefault(x => x.TaskJobStatus.JobType == jobType && x.EndDate != null));
        await WaitUntilAsync(() => Find() != null);
        var run = Find()!;
        Assert.True(run.Result == TaskJobExecutionState.Success, jobType + ": " + run.Message);
        return run;
    }

    public void Dispose()
    {
        if (Host != null)
        {
            Host.StopAsync().GetAwaiter().GetResult();
            Host.Dispose();
            Quartz.Logging.LogProvider.SetCurrentLogProvider(null!);
        }

        Database.Dispose();
    }
}

public class TaskServerTests : TaskServerTestBase
{
    [Fact]
    public async Task Server_logs_in_schedules_the_database_jobs_and_records_their_runs()
    {
        Prepare(uow =>
        {
            AddJobs(uow, false, TaskJob.JOB_SYNCHRONIZE_TAGS);
            new Tag(uow.Session) { Name = "unused" };
        });

        await StartAsync();

        Assert.Equal("system", Factory.GetCurrentUsername());
        Assert.NotNull(await Scheduler.GetTrigger(new TriggerKey("DatabaseQuartzManagerJob_Trigger", "Internal")));
        Assert.Contains(nameof(NotificationProcessingJob), Read(uow => uow.Query<TaskJobStatus>().Select(x => x.JobType).ToArray()));
        var run = await WaitForRunAsync(TaskJob.JOB_SYNCHRONIZE_TAGS);
        // The job did its work: a tag that no object uses is gone.
        Assert.Equal(0, Read(uow => uow.Query<Tag>().Count()));
        Assert.Equal("[S:RC=1;RI=1h]", run.Trigger);
        Assert.Equal(run.Id, Read(uow => uow.Query<TaskJobStatus>().Single(x => x.JobType == TaskJob.JOB_SYNCHRONIZE_TAGS).LastExecution?.Id));

        // A disabled link takes the job out of the scheduler at the next pass.
        using (var uow = Factory.CreateUnitOfWork())
        {
            uow.Query<TaskJobToTriggerLink>().Single().IsEnabled = false;
            uow.CommitChanges();
        }
        using (var session = Factory.CreateSession())
            await TaskServerSchedulerJob.ExecuteCoreAsync(session, Scheduler, false);
        Assert.Null(await Scheduler.GetJobDetail(new JobKey(TaskJob.JOB_SYNCHRONIZE_TAGS)));
    }
}
