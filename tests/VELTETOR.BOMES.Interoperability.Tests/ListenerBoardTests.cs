/*
 * Starts a monitoring board on an in-memory database and checks its two listening connectors end
 * to end. A sine provider's value is published as JSON through a local MQTT broker and read back
 * by an MQTT listener. A set point written to an IEC 104 device is read back by the IEC 104
 * listener. TestDataBuilder prepares the database with a minimal configuration and the system
 * users. Each node's output goes into a SignalStorage whose metric code is kept, and WaitForValues
 * polls those stored values.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using MQTTnet.Server;
using VELTETOR.BOMES.Interoperability.BomesConnector;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Ecdac;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using Xunit;
using IEC104Device = VELTETOR.BOMES.Persistent.IEC104Device;
using TimeZone = VELTETOR.BOMES.Persistent.TimeZone;
using ValueType = VELTETOR.Ecdac.ValueType;

// The runner, the connector repositories, the Ecdac library and the XPO defaults are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.BOMES.Interoperability.Tests;

/// <summary>The data builder of the BOMES programs (009 in the product): the configuration and the system users.</summary>
public sealed class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    /// <summary>
    /// Creates and commits the application setup record with a mail address, a JWT issuer and a
    /// currency symbol.
    /// </summary>
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<ApplicationSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "bomes@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    /// <summary>
    /// Ignores the assembly and language and only creates the system users and roles, with the
    /// system admin when asked.
    /// </summary>
    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>The two listening connectors, MQTT and IEC 104, feeding a board the runner started.</summary>
public class ListenerBoardTests
{
    [Fact]
    public async Task MqttPublisherAndListenerExchangeJson_AndIec104ListenerStoresTheDevicesValue()
    {
        // Ecdac loads Ecdac/libecdac.dll relative to the working directory.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        var factory = CreateServer();
        ConnectorRepositorySetup.Init();
        var brokerPort = ConnectorTests.FreePort();
        // The broker listens on a free port on the default endpoint, and the MqttBroker record
        // below points at the same port.
        using var broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(brokerPort).Build());
        await broker.StartAsync();

        using (var uow = factory.CreateUnitOfWork())
        {
            // The default monitoring service is created and committed in its own unit of work,
            // before the board objects.
            new MonitoringService(uow.Session) { Code = MonitoringService.DEFAULT_SERVICE_CODE, Name = "Default" };
            uow.CommitChanges();
        }

        int instanceId;
        var metrics = new Dictionary<string, string>();
        using (var uow = factory.CreateUnitOfWork())
        {
            var session = uow.Session;
            var resource = Resource.GetUndefinedResource(uow);
            var mqttBroker = new MqttBroker(session) { Code = "BROKER", Name = "Broker", Host = "127.0.0.1", Port = brokerPort };
            // Port 2404 and address 1 are what the write below uses to find this device's link and
            // device.
            var rtu = new IEC104Device(session) { Code = "RTU", Name = "RTU", Host = "127.0.0.1", Port = 2404, Address = 1, TimeZone = new TimeZone(session) { Name = "UTC", TimeZoneId = "UTC" } };
            var board = new MonitoringBoard(session) { Name = "Listeners" };

            // The cron template fires every second, but the test runs the provider once by hand
            // below.
            var sine = new SineSignalProvider(session) { MonitoringBoard = board, Code = "SINE", ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *") };
            // Each storage gets a metric under its own code. That metric code is kept by node
            // code, so the node's values can be looked up later.
            var sineStorage = sine.AttachOutputProcessingNode<SignalStorage>(out _);
            sineStorage.EnsureMetric(sineStorage.Code, sineStorage.Resource);
            sineStorage.MonitoringBoard = board;
            metrics[sine.Code] = sineStorage.Metric.Code;
            var publisher = sine.AttachOutputProcessingNode<MqttPublisher>();
            publisher.Code = "PUB";
            publisher.MonitoringBoard = board;
            publisher.MqttBroker = mqttBroker;
            publisher.Topic = "plant/line1";
            // The template fills ${Value} and ${Timestamp}, and the listener reads the same two
            // JSON fields back through ValuePath and TimestampPath.
            publisher.MessageTemplate = """{"value": ${Value}, "ts": ${Timestamp}}""";

            // The wildcard topic plant/# takes in the publisher's plant/line1.
            var mqttListener = new MqttListener(session) { MonitoringBoard = board, Code = "MQL", Resource = resource, MqttBroker = mqttBroker, Topic = "plant/#", Mode = MqttListenerMode.JSON, ValuePath = "value", TimestampPath = "ts" };
            // IoAddress 100 is the address the set point below is written to.
            var iecListener = new IEC104Listener(session) { MonitoringBoard = board, Code = "IEC", Resource = resource, IEC104Device = rtu, IoAddress = 100 };
            foreach (var listener in new ProcessingNode[] { mqttListener, iecListener })
            {
                var storage = listener.AttachOutputProcessingNode<SignalStorage>(out _);
                storage.EnsureMetric(storage.Code, storage.Resource);
                storage.MonitoringBoard = board;
                metrics[listener.Code] = storage.Metric.Code;
            }
            // The nodes are committed before EnsureInstance, and the instance is committed again
            // so it has the Id the board is started with.
            uow.CommitChanges();
            var instance = board.EnsureInstance();
            uow.CommitChanges();
            instanceId = instance.Id;
        }

        var runner = MonitoringBoardRunner.Instance;
        Assert.Equal(MonitoringBoardTransitionResultType.Successful, (await runner.StartMonitoringBoardAsync(instanceId)).ResultType);
        try
        {
            // The sine value goes out as JSON through the publisher and comes back through the listener into its storage.
            var provider = runner.GetRunningProcessingNodes().OfType<SineSignalProvider>().Single();
            // Executes the running provider once, producing the single value that travels through
            // MQTT.
            await runner.ExecuteLoadedProcessingNodeAsync(provider.Id, provider.Code);
            var sent = await WaitForValues(factory, metrics["SINE"]);
            var received = await WaitForValues(factory, metrics["MQL"]);
            Assert.Equal(sent.Single().Value, received.Single().Value);
            // The timestamp must survive the JSON round trip to within 1 ms.
            Assert.Equal(sent[0].Timestamp, received[0].Timestamp, TimeSpan.FromMilliseconds(1));

            // A set point written to the RTU comes back as its measured value at the listener's IO address.
            var connection = Assert.Single(EcdacClient.GetConnections());
            var rtuDevice = connection.FindLink("127.0.0.1", 2404)!.FindDevice(1)!;
            // C_SE_FL is the short-float set-point command, and the device must confirm the write.
            Assert.Equal(WriteResult.Confirmed, await connection.EnqueueWriteAsync(rtuDevice, 100, ValueType.C_SE_FL, 42.5f, ValueFlag.None));
            Assert.Equal(42.5, (await WaitForValues(factory, metrics["IEC"])).Single().Value);
        }
        finally
        {
            // Stopping in finally keeps the process-wide runner from carrying a running board into
            // another test.
            await runner.StopMonitoringBoardAsync(instanceId);
        }
    }

    /// <summary>The stored values of the metric, once there are any (at most 5 s).</summary>
    private static async Task<(DateTime Timestamp, double Value)[]> WaitForValues(IUnitOfWorkFactory factory, string metricCode)
    {
        (DateTime, double)[] values = [];
        // Up to 100 tries 50 ms apart, 5 s in all, ending as soon as any value is found.
        for (var i = 0; i < 100 && values.Length == 0; i++)
        {
            await Task.Delay(50);
            // A fresh session on each try sees what the runner committed since the last one.
            using var session = factory.CreateSession();
            // All metric values are loaded, then filtered in memory by metric code.
            values = new ElrivioXPQuery<MetricValue>(session).ToArray()
                .Where(v => v.Metric.Code == metricCode)
                .Select(v => (v.Timestamp, v.Value)).ToArray();
        }
        return values;
    }

    private static IUnitOfWorkFactory CreateServer()
    {
        // The settings turn off connection-string encryption, point the app data folder at a fresh
        // temp folder named with 8 random hex characters, and select the in-memory XPO data store.
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_interop_" + Guid.NewGuid().ToString("N").Substring(0, 8)),
            ["ConnectionString:ConnectionString"] = "XpoProvider=ElrivioInMemoryDataStoreProvider;",
            ["ConnectionString:ProviderName"] = "InMemoryDataStore",
        }));
        var factory = ElrivioDataLayerFactory.Create<DataLayerFactory>().CreateUnitOfWorkFactory();
        var builder = new TestDataBuilder(factory);
        // The database is dropped and recreated, then filled with initial data in English with US
        // formats and a system admin.
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        // Later units of work run as the system user.
        factory.LoginSystemUser();
        return factory;
    }
}
