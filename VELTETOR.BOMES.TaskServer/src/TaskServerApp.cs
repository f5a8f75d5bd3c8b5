/*
 * Hosted service that runs the BOMES task server by filling in the hooks of a generic task server
 * base. When the unit-of-work factory is created, it builds the MQTT wrapper and metric storage,
 * and database availability is polled until a query succeeds. After start, it registers MQTT
 * actions, starts the broker, starts the assigned monitoring boards and schedules two recurring
 * Quartz jobs. On stop, it shuts the boards down and disposes metric storage and connectors. A
 * static Instance exposes the scheduler to the monitoring board job code.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Interoperability.BomesConnector;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.BOMES.TaskServer.Jobs;
using VELTETOR.BOMES.TaskServer.MQTT;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MQTTnet.Server;
using Quartz;
using Quartz.Impl.AdoJobStore;
using System;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using static Quartz.MisfireInstruction;

namespace VELTETOR.BOMES.TaskServer;

/// <summary>
/// Provides a background service application that manages scheduled tasks, MQTT integration, and interoperability
/// with monitoring and task server systems.
/// </summary>
/// <remarks>TaskServerApp extends a generic background task server implementation to support BOMES-specific
/// workflows, including scheduled job management, MQTT message exchange, and connector interoperability. It is intended for
/// use as an application service, not for direct instantiation or manual lifecycle management. All schedule and job
/// operations are performed through the configured Quartz scheduler, and integration with related monitoring
/// components occurs automatically during service startup and shutdown.</remarks>
public class TaskServerApp : TaskServerServiceImpl
{
    /// <summary>
    /// Gets the singleton instance of the TaskServerApp.
    /// </summary>
    public static TaskServerApp Instance { get; private set; }

    /// <summary>
    /// Set only in OnUnitOfWorkFactoryCreated; AfterStartAsync depends on that having run first,
    /// since it registers actions on this object and starts it.
    /// </summary>
    public Mqtt4TaskServer Mqtt4TaskServer { get; private set; }

    /// <summary>
    /// Pause between database connection attempts in CheckDatabaseAvailability, also shown in the
    /// retry message.
    /// </summary>
    public TimeSpan DbWaitTimeout { get; } = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Initializes a new instance of the TaskServerApp class with the specified logger, configuration, application
    /// lifetime manager, and scheduler factory.
    /// </summary>
    /// <param name="logger">The logger used to record diagnostic and operational messages for the task server.</param>
    /// <param name="configuration">The application configuration settings used to control task server behavior.</param>
    /// <param name="applicationLifetime">The host application lifetime manager that coordinates application startup and shutdown events.</param>
    /// <param name="schedulerFactory">The factory responsible for creating and managing task schedulers.</param>
    public TaskServerApp(
        ILogger<TaskServerApp> logger,
        IConfiguration configuration,
        IHostApplicationLifetime applicationLifetime,
        ISchedulerFactory schedulerFactory)
        : base(logger, configuration, applicationLifetime, schedulerFactory)
    {
        // Installs the delegate that reschedules monitoring board jobs; the delegate reaches this
        // object through Instance, which is set right after.
        Mqtt4TaskServerExtensions.RegisterMonitoringBoardUpdateJobs();

        // The last constructed instance wins; Mqtt4TaskServerExtensions reads it to get the
        // scheduler.
        Instance = this;
    }

    #region Mqtt
    private Task InitMqtt4TaskServerAsync()
    {
        // Actions must be in place before the broker starts, because every publish is dispatched
        // against the registered filters.
        TaskServerToMqttMessageMapping.RegisterAllActions(Mqtt4TaskServer);

        return Mqtt4TaskServer.StartMqttServiceAsync();
    }

    #endregion

    /// <summary>
    /// Exposes the base class's Scheduler to Mqtt4TaskServerExtensions.
    /// </summary>
    public IScheduler GetScheduler() => Scheduler;

    protected override Task BeforeStartAsync(CancellationToken cancellationToken)
    {
        // Connector setup runs before the base start logic.
        ConnectorRepositorySetup.Init();

        return base.BeforeStartAsync(cancellationToken);
    }

    /// <summary>
    /// Performs additional initialization after the component has started, including MQTT setup, monitoring board
    /// startup, and status check job creation.
    /// </summary>
    /// <remarks>This method is typically called automatically after the component's main Start logic
    /// completes. Override this method in derived classes to add custom post-start initialization logic, ensuring to
    /// call the base implementation to preserve standard startup behavior.</remarks>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the post-start operations.</param>
    /// <returns>A task that represents the asynchronous post-start operation.</returns>
    protected override async Task AfterStartAsync(CancellationToken cancellationToken)
    {
        // The three steps run in sequence, so a failure in any of them skips the later ones.
        await InitMqtt4TaskServerAsync();

        // start of all active monitoring boards
        await MonitoringBoardRunner.Instance.StartAllAssignedBoardsAsync(cancellationToken);

        await InitMonitoringBoardStatusCheckJobAsync(cancellationToken);
    }

    #region Monitoring bords

    private async Task InitMonitoringBoardStatusCheckJobAsync(CancellationToken cancellationToken)
    {
        var scheduler = GetScheduler();

        {
            // Jobs are stored durably because Quartz rejects AddJob for a job without a trigger
            // unless it is durable; passing true for replace lets a restart overwrite the stored
            // definition.
            var jobKey = new JobKey("MonitoringBoardStatusCheckJob");
            var job = JobBuilder.Create<MonitoringBoardStatusCheckJob>()
                .WithIdentity(jobKey)
                .StoreDurably(true)
                .Build();
            await scheduler.AddJob(job, true, cancellationToken);


            // Checks monitoring board status every 3 minutes, starting immediately and repeating
            // until unscheduled.
            var trigger = TriggerBuilder.Create()
                .WithIdentity("MonitoringBoardStatusCheckJob")
                .ForJob(jobKey)
                .WithSimpleSchedule(i => i.WithIntervalInMinutes(3).RepeatForever())
                .Build();

            await scheduler.ScheduleJob(trigger, cancellationToken);
        }
        {

            // Same pattern for the ping job, fired every 30 seconds.
            var jobKey = new JobKey("TaskServerPingJob");
            var job = JobBuilder.Create<TaskServerPingJob>()
                .WithIdentity(jobKey)
                .StoreDurably(true)
                .Build();
            await scheduler.AddJob(job, true, cancellationToken);

            var trigger = TriggerBuilder.Create()
                .WithIdentity("TaskServerPingJob")
                .ForJob(jobKey)
                .WithSimpleSchedule(i => i.WithIntervalInSeconds(30).RepeatForever())
                .Build();

            await scheduler.ScheduleJob(trigger, cancellationToken);
        }
    }

    #endregion

    protected override async Task BeforeStopAsync()
    {
        // If ShutdownAsync throws, the finally block still releases resources and the exception
        // propagates, so base.BeforeStopAsync runs only after a clean shutdown.
        try
        {
            // stop all active monitoring boards
            await MonitoringBoardRunner.Instance.ShutdownAsync();
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            // release all resources
            try
            {
                // Disposal failures are swallowed so they cannot replace an exception coming from
                // the board shutdown.
                MetricStorage.Instance.Dispose();
                ConnectorRepository.DisposeAllConnectors();
            }
            catch
            {
                // Ignored for good measure
            }
        }

        await base.BeforeStopAsync();
    }


    protected override Task OnUnitOfWorkFactoryCreated(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
    {
        // Creates the wrapper only; the broker itself is built and started later in
        // AfterStartAsync.
        Mqtt4TaskServer = new Mqtt4TaskServer(unitOfWorkFactory);

        MetricStorage.UpdateInstanceWhenNeeded(unitOfWorkFactory, false);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Holds up startup until the database answers. Each pass opens a session and asks whether any
    /// User exists, a query that needs a working connection. Only DbException is retried, every 15
    /// seconds. Other exceptions and cancellation, checked before each attempt and during the
    /// delay, end the loop by propagating. For a database that comes up 40 seconds in, attempts run
    /// at about 0, 15, 30 and 45 seconds, and the last one succeeds.
    /// </summary>
    protected override async Task CheckDatabaseAvailability(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken)
    {
        var done = false;

        do
        {
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                using (var session = unitOfWorkFactory.CreateSession())
                {
                    await session.Query<User>().AnyAsync(cancellationToken);
                }

                done = true;
            }
            catch (DbException ex)
            {
                var waitTime = DbWaitTimeout.ToTimeSpanExpression();
                var message = $"Unable to establish a connection to the database. Retrying in {waitTime} ... ";

                // Only way how to safely InstallService; the event log exists on Windows only.
                if (OperatingSystem.IsWindows())
                {
                    // The event log entry is written only on Windows; the logger gets the same
                    // message, with the exception, on every platform.
                    EventLog.WriteEntry("BOMES-TaskServer", message, EventLogEntryType.Error);
                }
                Logger.LogError(ex, message);

                done = false;

                await Task.Delay(DbWaitTimeout, cancellationToken);
            }

        } while (done == false);
    }

    /// <summary>
    /// Creation is synchronous, so the factory is wrapped in an already completed task.
    /// </summary>
    protected override Task<IElrivioDataLayerFactory> InitDataLayerCoreAsync(CancellationToken cancellationToken = default)
    {
        return Task.FromResult<IElrivioDataLayerFactory>(
            ElrivioDataLayerFactory.Create<Persitent.DataLayerFactory>(
                new ElrivioDataLayerFactoryOptions()));
    }
}
