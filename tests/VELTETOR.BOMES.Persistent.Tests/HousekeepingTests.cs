/*
 * Checks four things: boards survive export to JSON and re-import, deleting boards takes their
 * processing nodes along, the three cleaners drop only rows older than their setting on a
 * PostgreSQL server, and a device and an SQL reader keep their settings through JSON. Each test
 * builds its data in one unit of work and commits it. It then checks through a second unit of work
 * or a fresh session, so the assertions read what was stored, not objects still held in memory.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.BOMES.Persistent.Tests;

/// <summary>Housekeeping and interop of the boards.</summary>
public class HousekeepingTests
{
    [Fact]
    public void BoardJsonExportImportRoundTrip()
    {
        var factory = BoardRunnerTests.CreateServer();
        string json;
        int originalId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = uow.CreateSinusBoard(2);
            board.Name = "Sine";
            uow.CommitChanges();
            // Exported after the commit, so the board and its nodes are stored and keyed;
            // originalId is kept to show that the copy is a new object and not the same row read
            // back.
            json = board.ToJsonString();
            originalId = board.Id;
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            var copy = uow.RestoreMonitoringBoardFromJson(json, "Sine copy");
            uow.CommitChanges();
            Assert.NotEqual(originalId, copy.Id);
            Assert.Equal("Sine copy", copy.Name);
            // A sine board made with 2 gives 4 nodes in all. The next line checks that 2 of them
            // are storages fed directly by a sine provider, so the links between nodes come back
            // as well as the nodes.
            Assert.Equal(4, copy.ProcessingNodes.Count);
            Assert.Equal(2, copy.ProcessingNodes.OfType<SignalStorage>().Count(s => s.GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode is SineSignalProvider));
        }
    }

    /// <summary>The output unit of a digital transformation and the window settings of a function input survive the board's JSON.</summary>
    [Fact]
    public void BoardJsonKeepsOutputUnitAndInputWindow()
    {
        var factory = BoardRunnerTests.CreateServer();
        string json;
        using (var uow = factory.CreateUnitOfWork())
        {
            // Built by hand so that the two settings under test sit on a known chain: forwarder,
            // storage, digital transformation, function node.
            var board = new MonitoringBoard(uow.Session) { Name = "Settings" };
            var forwarder = new SignalForwarder(uow.Session) { Resource = Resource.GetUndefinedResource(uow) };
            // Store gives the forwarder its code and a storage, and the transformation is attached
            // to that storage's output.
            var transformation = NodeKindsTests.Store(forwarder, "Digital", board).AttachOutputProcessingNode<DigitalSignalTransformation>();
            transformation.Code = "DST";
            transformation.MonitoringBoard = board;
            transformation.OutputDataType = DigitalSignalTransformationOutput.Minutes;
            var function = transformation.AttachOutputProcessingNode<FunctionNode>();
            function.Code = "Sum";
            function.MonitoringBoard = board;
            function.FunctionNodeMode = FunctionNodeMode.Sum;
            // The function node has exactly one input, the link from the transformation; Single
            // throws if attaching made none or several.
            var input = (FunctionNodeInput)function.GetInputs().Single();
            input.FloatingWindow = 2;
            input.ForcePrecedingValue = false;
            uow.CommitChanges();
            json = board.ToJsonString();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            var copy = uow.RestoreMonitoringBoardFromJson(json, "Settings copy");
            uow.CommitChanges();
            Assert.Equal(DigitalSignalTransformationOutput.Minutes, copy.ProcessingNodes.OfType<DigitalSignalTransformation>().Single().OutputDataType);
            var input = (FunctionNodeInput)copy.ProcessingNodes.OfType<FunctionNode>().Single().GetInputs().Single();
            Assert.Equal((2d, false), (input.FloatingWindow, input.ForcePrecedingValue));
        }
    }

    [Fact]
    public async Task DeletedBoardGoesWithItsNodes()
    {
        // the first step of the Tools console's TestBoardMemory: every board deleted in one unit of work
        var factory = BoardRunnerTests.CreateServer();
        using (var uow = factory.CreateUnitOfWork())
        {
            uow.CreateSinusBoard(2).Name = "Sine";
            uow.CommitChanges();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            // All boards are loaded and deleted together. The fresh session below then shows that
            // no processing node is left, so deleting a board removes its nodes too.
            await uow.DeleteAsync(uow.Query<BaseMonitoringBoard>().ToArray());
            uow.CommitChanges();
        }

        // A new session, so nothing held by the unit of work can hide rows still in the database.
        using var session = factory.CreateSession();
        Assert.Empty(new ElrivioXPQuery<BaseMonitoringBoard>(session));
        Assert.Empty(new ElrivioXPQuery<ProcessingNode>(session));
    }

    [Fact]
    public async Task CleanersDeleteWhatIsOlderThanTheirSettingOnPostgres()
    {
        using var server = new PostgresServer();
        var factory = server.Factory;
        NodeKindsTests.AddService(factory);
        // Rows dated 48 hours back are older than the 24 set below on each cleaner's setting,
        // while rows dated now are younger, so each table should keep exactly one row.
        var old = DateTime.Now.AddHours(-48);
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = uow.CreateSinusBoard(1);
            board.Name = "Sine";
            uow.CommitChanges();
            // The instance is made after the board is committed; the settings and rows below go to
            // the instance's own storage node and its metric.
            var instance = board.EnsureInstance();
            instance.DiagnosticDataCleanInterval = 24;
            var node = instance.ProcessingNodes.OfType<SignalStorage>().Single();
            node.Metric.CleanValuesOlderThan = 24;
            foreach (var date in new[] { old, DateTime.Now })
            {
                // Objects made in the session need no variable, since CommitChanges saves them.
                // Each pass writes one value, one log and one event, so every table gets one old
                // row and one current row.
                new MetricValue(uow.Session) { Metric = node.Metric, Timestamp = date, Value = 1 };
                new MonitoringLog(uow.Session) { ProcessingNode = node, DateOccured = date, Message = "log" };
                new ProcessingNodeEvent(uow.Session) { ProcessingNode = node, DateStarted = date, DateEnd = date, Message = "event" };
            }
            uow.CommitChanges();
        }

        await new MetricCleaner(factory).CleanOlderValuesAsync();
        await new MonitoringLogCleaner(factory).CleanOutdatedMonitringLogsAsync();
        await new ProcessingNodeEventCleaner(factory).CleanOutdatedDiagnosticDataAsync();
        foreach (var table in new[] { "MetricValue", "MonitoringLog", "ProcessingNodeEvent" })
        {
            // PostgreSQL returns COUNT(*) as a 64-bit integer, hence 1L. The table names are
            // quoted because they are stored in mixed case.
            Assert.Equal(1L, server.Scalar($"SELECT COUNT(*) FROM \"{table}\""));
        }
    }

    [Fact]
    public void DeviceAndReaderJsonKeepEndiannessAndUnit()
    {
        var factory = BoardRunnerTests.CreateServer();
        string deviceJson, readerJson;
        using (var uow = factory.CreateUnitOfWork())
        {
            // The reader links to this unit, so the test can see whether the reader's JSON brings
            // that link back.
            var unit = new MeasurementUnit(uow.Session) { Code = "kWh", Name = "kWh" };
            var device = new ModbusDevice(uow.Session) { Code = "PLC", Name = "PLC", Host = "127.0.0.1", DeviceEndianness = DeviceEndianness.Little };
            var source = new SqlDataSource(uow.Session) { Code = "DB", Name = "DB", UseCurrentApplicationConnection = true };
            var reader = new SqlReader(uow.Session)
            {
                MonitoringBoard = new MonitoringBoard(uow.Session) { Name = "Readers" }, Code = "Sql", Resource = Resource.GetUndefinedResource(uow),
                ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *"), SqlDataSource = source, MeasurementUnit = unit, SqlCommand = "SELECT 1",
            };
            // Committed before export, so the unit is in the database when the second unit of work
            // restores the reader.
            uow.CommitChanges();
            deviceJson = device.ToJsonString();
            readerJson = reader.ToJsonString();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            // JsonNode.Parse gives the tree that CreatePersistentObjectFromJsonNode turns back
            // into a persistent object of the type given.
            var device = (ModbusDevice)uow.CreatePersistentObjectFromJsonNode(System.Text.Json.Nodes.JsonNode.Parse(deviceJson)!, typeof(ModbusDevice));
            Assert.Equal(DeviceEndianness.Little, device.DeviceEndianness);
            var reader = (SqlReader)uow.CreatePersistentObjectFromJsonNode(System.Text.Json.Nodes.JsonNode.Parse(readerJson)!, typeof(SqlReader));
            // The ?. turns a lost link into a plain assertion failure instead of a
            // NullReferenceException.
            Assert.Equal("kWh", reader.MeasurementUnit?.Code);
        }
    }
}
