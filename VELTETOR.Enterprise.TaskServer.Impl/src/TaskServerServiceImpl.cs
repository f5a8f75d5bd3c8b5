/*
 * Hosts the task server on Quartz and a shared data layer. InitDataLayerAsync builds the static
 * data-layer and unit-of-work factories. BeforeStartAsync uses them to log in, check the clock
 * against the database and run TaskServerSchedulerJob once at startup, then schedules that job to
 * repeat every minute. AfterStopAsync disposes both factories. Subclasses provide the data layer
 * through InitDataLayerCoreAsync and can hook into OnUnitOfWorkFactoryCreated,
 * CheckDatabaseAvailability and LoginTaskServerUser, while HandleLanguageAsync picks the
 * application language from a configured culture or from the database.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization;
using VELTETOR.TaskServer;
using VELTETOR.TaskServer.Triggers;
using VELTETOR.Utils;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Spi;

namespace VELTETOR.Enterprise.TaskServer.Impl
{
  public abstract class TaskServerServiceImpl : TaskServerService
  {
    protected TaskServerServiceImpl(
      ILogger<TaskServerServiceImpl> logger,
      IConfiguration configuration,
      IHostApplicationLifetime applicationLifetime,
      ISchedulerFactory schedulerFactory)
      : base(logger, configuration, applicationLifetime, schedulerFactory)
    {
    }

    protected virtual string DefaultLanguageWhenConfigurationEmpty => "en";

    protected virtual bool LoginTaskServerUserOnStart => true;

    /// <summary>
    /// Static, so the factories are shared process-wide; within this class only InitDataLayerAsync
    /// assigns them.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IUnitOfWorkFactory UnitOfWorkFactory { get; private set; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IElrivioDataLayerFactory DataLayerFactory { get; private set; }

    [SuppressMessage("Roslynator", "RCS1046:Asynchronous method name should end with 'Async'.", Justification = "Approved interface.")]
    protected override async Task BeforeStartAsync(CancellationToken cancellationToken)
    {
      await base.BeforeStartAsync(cancellationToken);

      // Login happens before the hook and before any session is opened here; BeforeStartAsync
      // reads UnitOfWorkFactory, so InitDataLayerAsync must have run first or it is null.
      if (LoginTaskServerUserOnStart)
      {
        LoginTaskServerUser();
      }

      await OnUnitOfWorkFactoryCreated(UnitOfWorkFactory, cancellationToken);

      // The time guard runs before the startup scheduling pass, so a clock mismatch aborts startup
      // without running the job; the session is disposed after that pass.
      using (var session = UnitOfWorkFactory.CreateSession())
      {
        await GuardTimeDifferenceAsync(session);

        // Passes true for the startup flag, unlike the repeating runs scheduled below.
        await TaskServerSchedulerJob.ExecuteCoreAsync(session, Scheduler, true, cancellationToken);
      }

      // First fire is now plus 1 minute 10 seconds, e.g. UtcNow 12:00:00 gives 12:01:10, then
      // every minute; a repeat count of -1 matches Quartz's indefinite-repeat value.
      ElrivioSimpleTrigger elrivioSimpleTrigger = new ElrivioSimpleTrigger
      {
        TriggerName = "DatabaseQuartzManagerJob_Trigger",
        TriggerGroup = "Internal",
        StartTimeUtc = DateTimeProvider.UtcNow.AddMinutes(1).AddSeconds(10),
        RepeatCount = -1,
        RepeatInterval = TimeSpan.FromMinutes(1)
      };
      // The job must exist before a trigger that refers to its key is scheduled.
      await Scheduler.EnsureJobAsync(TaskServerSchedulerJob.CronObjectJobKey, typeof(TaskServerSchedulerJob));
      await Scheduler.ScheduleJob(elrivioSimpleTrigger.ToQuartzTrigger(TaskServerSchedulerJob.CronObjectJobKey), cancellationToken);
    }

    protected sealed override async Task InitDataLayerAsync(CancellationToken cancellationToken = default)
    {
      // The data layer comes first because the unit-of-work factory is created from it, and the
      // availability check then gets a ready factory.
      DataLayerFactory = await InitDataLayerCoreAsync(cancellationToken);
      UnitOfWorkFactory = DataLayerFactory.CreateUnitOfWorkFactory();

      await CheckDatabaseAvailability(UnitOfWorkFactory, cancellationToken);
    }

    protected virtual Task OnUnitOfWorkFactoryCreated(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
    {
      return Task.CompletedTask;
    }
    protected virtual Task CheckDatabaseAvailability(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken)
    {
      return Task.CompletedTask;
    }

    protected abstract Task<IElrivioDataLayerFactory> InitDataLayerCoreAsync(CancellationToken cancellationToken = default);
    protected override Task BeforeStopAsync()
    {
      return base.BeforeStopAsync();
    }

    [SuppressMessage("Style", "IDE0072:Add missing cases", Justification = "<Pending>")]
    protected override Task AfterStopAsync()
    {
      // Disposes in reverse order of creation; the static properties still hold the disposed
      // instances afterwards.
      UnitOfWorkFactory.Dispose();
      DataLayerFactory.Dispose();

      return base.AfterStopAsync();
    }


    protected override JobListener CreateDefaultJobListener()
    {
      return new ElrivioTaskServerJobListener();
    }

    protected override SchedulerListener CreateDefaultSchedulerListener(IScheduler scheduler)
    {
      return new ElrivioTaskServerSchedulerListener(scheduler);
    }

    /// <inheritdoc />
    [SuppressMessage("Roslynator", "RCS1047:Non-asynchronous method name should not end with 'Async'.", Justification = "Approved interface.")]
    protected override Task HandleLanguageAsync(CancellationToken cancellationToken = default)
    {
      CultureInfo customCultureInfo = GetCustomCultureInfo();

      // No custom culture means the language is read from the database instead.
      if (customCultureInfo == null)
      {
        GlobalizationManager.SetLanguageFromDatabaseByDirectQuery();
      }
      else
      {
        ElrivioLanguage language = customCultureInfo.ToElrivioLanguage();
        // Global and application language are both set from the same culture, with the same
        // regional format.
        GlobalizationManager.SetGlobalApplicationLanguage(language, customCultureInfo.ToElrivioRegionalFormat());
        GlobalizationManager.SetApplicationLanguage(language, customCultureInfo.ToElrivioRegionalFormat());
      }

      // Uses the global culture produced by whichever branch ran.
      JobCultureManager.Instance.Initialize(XpoCache.Localization.GlobalLanguageCulture);

      if (Logger.IsEnabled(LogLevel.Trace))
      {
        Logger.LogTrace("Language of the TaskServer application was set to [{TwoLetterISOLanguageName}].", XpoCache.Localization.GlobalLanguageCulture);
      }

      return Task.CompletedTask;
    }

    protected virtual void LoginTaskServerUser()
    {
      Logger.LogTrace("Logging System user ...");
      UnitOfWorkFactory.LoginSystemUser(DifferentUserLoggedAction.MarkTransactionAsWrongAndCloseSession);
      Logger.LogTrace("System user was logged successfully.");
    }

    /// <summary>
    /// Add mechanism to guard time difference between server with database and with TaskServer
    ///  
    /// Special mechanism to test client and database time <br/>
    /// It will throw an exception in case client and database time are different. <br/>
    /// Can be turned off by <see cref="GeneralSetupElement.IsClientAndDatabaseTimeCompareEnabled"/>
    /// </summary>
    [SuppressMessage("Style", "IDE0072:Add missing cases", Justification = "Pending")]
    private async Task GuardTimeDifferenceAsync(IElrivioSession session)
    {
      IClientAndDatabaseTimeCompareConfiguration compareConfiguration = await SystemSetup.GetConfigurationAsync(session);

      // The && chain short-circuits, so a null or disabled configuration means no time comparison
      // is made.
      if (compareConfiguration != null && compareConfiguration.IsClientAndDatabaseTimeCompareEnabled && DiffClientAndDatabaseTime.IsClientTimeDiffrentThanDatabase(session, compareConfiguration))
      {
        // The exception propagates out of BeforeStartAsync, so neither the startup run nor the
        // repeating trigger is set up.
        throw new InvalidOperationException("Cas na databazovem serveru a na serveru kde bezi TaskServer se lisi. Opravte prosim tento rozdil.");
      }
    }
    /// <summary>
    /// Flag indicates that all tasks are be scheduled only from database configuration used by <see cref="TaskServerSchedulerJob"/> and jos from from <see cref="BusinessModelTypesFinder.GetTypeForJob"/>
    /// </summary>
    public static bool JobsAreConfiguredOnlyFromDatabase 
    {
      get;
      set;
    } = true;
  }
}
