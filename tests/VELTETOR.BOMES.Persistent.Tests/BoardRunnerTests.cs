using System.Reflection;
using Microsoft.Extensions.Configuration;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using Xunit;

// The runner, the configuration and the XPO defaults are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.BOMES.Persistent.Tests;

/// <summary>The data builder of the BOMES programs (009 in the product): the configuration and the system users.</summary>
public sealed class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    // The product imports its configuration from a workbook; the test sets the values that saving requires.
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<ApplicationSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "bomes@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

public class BoardRunnerTests
{
    /// <summary>The server's data layer over the in-memory store or, given a connection string, over that database.</summary>
    internal static IUnitOfWorkFactory CreateServer(string? connectionString = null)
    {
        // The configuration caches each connection string by name for the process, so each database gets a name of its own.
        var name = connectionString == null ? "ConnectionString" : "ConnectionString_" + Guid.NewGuid().ToString("N");
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_bomes_" + Guid.NewGuid().ToString("N").Substring(0, 8)),
            [name + ":ConnectionString"] = connectionString ?? "XpoProvider=ElrivioInMemoryDataStoreProvider;",
            [name + ":ProviderName"] = connectionString == null ? "InMemoryDataStore" : "Npgsql",
        }));
        AppConfigManager.ChangeMainConnectionStringName(name);
        var factory = ElrivioDataLayerFactory.Create<DataLayerFactory>().CreateUnitOfWorkFactory();
        var builder = new TestDataBuilder(factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        factory.LoginSystemUser();
        // The metric storage is process-wide; each test has a data layer of its own.
        VELTETOR.BOMES.Persistent.FactoryData.Storage.MetricStorage.UpdateInstanceWhenNeeded(factory, true);
        return factory;
    }

    /// <summary>The board of the CreateBoard command with the given number of sine providers, deployed to the service.</summary>
    private static int DeployBoard(IUnitOfWorkFactory factory, int counterCount)
    {
        using var uow = factory.CreateUnitOfWork();
        var board = uow.CreateSinusBoard(counterCount);
        board.Name = "Sine " + counterCount;
        uow.CommitChanges();
        var instance = board.EnsureInstance();
        uow.CommitChanges();
        return instance.Id;
    }

    private static MonitoringBoardStatus StatusInDatabase(IUnitOfWorkFactory factory, int instanceId)
    {
        using var session = factory.CreateSession();
        return session.GetObjectByKey<MonitoringBoardInstance>(instanceId).MonitoringBoardInstanceInfo.MonitoringBoardStatus;
    }

    /// <summary>Progress made while the previous progress was being written stays pending and is not reset to the written state.</summary>
    [Fact]
    public void ProgressChangedWhileBeingWrittenStaysPending()
    {
        var factory = CreateServer();
        using var uow = factory.CreateUnitOfWork();
        var history = new ProcessingFlowHistory(new ProcessingFlow(uow.Session));
        var first = new DateTime(2026, 1, 1, 10, 0, 0);
        history.SetLastHandledDateRecorded(null, first, true);
        var state = history.GetLastProcessingInfoState(first, TimeSpan.Zero, true);
        history.SetLastHandledDateRecorded(first, first.AddHours(1), true);
        history.MarkLastProcessingValueAsWritten(state);
        Assert.Equal(first.AddHours(1), history.LastProcessingDateTo);
        Assert.True(history.GetLastProcessingInfoState(first, TimeSpan.Zero, true).IsChanged);
    }

    [Fact]
    public async Task DeployedBoardRunsWritesMetricValuesAndObeysTheNodeLicence()
    {
        var factory = CreateServer();
        using (var uow = factory.CreateUnitOfWork())
        {
            new MonitoringService(uow.Session) { Code = MonitoringService.DEFAULT_SERVICE_CODE, Name = "Default" };
            uow.CommitChanges();
        }

        var runner = MonitoringBoardRunner.Instance;
        int instanceId = DeployBoard(factory, 2);
        Assert.Equal(MonitoringBoardTransitionResultType.Successful, (await runner.StartMonitoringBoardAsync(instanceId)).ResultType);
        Assert.Equal(MonitoringBoardStatus.Started, StatusInDatabase(factory, instanceId));

        foreach (var provider in runner.GetRunningProcessingNodes().OfType<SineSignalProvider>().ToArray())
        {
            await runner.ExecuteLoadedProcessingNodeAsync(provider.Id, provider.Code);
        }

        // Each provider pushed one value through its push flow into its storage's metric.
        using (var session = factory.CreateSession())
        {
            var values = new ElrivioXPQuery<MetricValue>(session).ToArray();
            Assert.Equal(2, values.Length);
            Assert.All(values, v => Assert.Equal(v.Value, v.Metric.LastMetricValue.Value));
        }

        // 4 nodes run; the 8 nodes of a second board would pass the licensed node count.
        int secondInstanceId = DeployBoard(factory, 4);
        await Assert.ThrowsAsync<BomesManagedException>(() => runner.StartMonitoringBoardAsync(secondInstanceId));

        await runner.PauseMonitoringBoardAsync(instanceId);
        Assert.Equal(MonitoringBoardStatus.Paused, runner.GetMonitoringBoardStatusDetail(instanceId).MonitoringBoardStatus);
        Assert.Equal(MonitoringBoardStatus.Paused, StatusInDatabase(factory, instanceId));

        await runner.StopMonitoringBoardAsync(instanceId);
        Assert.Empty(runner.MonitoringBoards);
        Assert.Equal(MonitoringBoardStatus.Stopped, StatusInDatabase(factory, instanceId));
    }

    [Fact]
    public void EditedBoardGetsOneNewVersionPerRequest()
    {
        var factory = CreateServer();
        using var uow = factory.CreateUnitOfWork();
        var board = uow.CreateSinusBoard(1);
        board.Name = "Sine";
        uow.CommitChanges();
        var version = board.Version;

        // Changing the diagnostic setting asks for a new version; a later save in the same unit of work does not.
        board.EnableDiagnosticOnStartup = !board.EnableDiagnosticOnStartup;
        uow.CommitChanges();
        Assert.Equal(version + 1, board.Version);
        board.Name = "Sine renamed";
        uow.CommitChanges();
        Assert.Equal(version + 1, board.Version);
    }
}
