using System.Net;
using System.Net.Sockets;
using FluentModbus;
using MQTTnet;
using Npgsql;
using Sharp7;
using VELTETOR.BOMES.Interoperability.BomesConnector;
using VELTETOR.BOMES.Interoperability.BomesConnector.Modbus;
using VELTETOR.BOMES.Interoperability.BomesConnector.Snap7;
using VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands;
using VELTETOR.Enterprise.Xpo;
using Xunit;

// Each test class points the console at its own database through the same machine-local configuration file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.BOMES.Tools.Tests;

/// <summary>
/// The device simulators of the Tools console, each started as its Main runs it (they run until the process ends),
/// serving a constant signal expression that 004's connectors (MQTT: a board's listener node) read on 127.0.0.1.
/// The devices and nodes come from boards imported by the console, on a PostgreSQL database of the test's own.
/// </summary>
public sealed class SimulatorTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_simulators_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppContext.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");
    private readonly string boardFile = Path.Combine(Path.GetTempPath(), $"vt_simulators_{Guid.NewGuid():N}.json");

    public SimulatorTests()
    {
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }} }}");
    }

    public void Dispose()
    {
        File.Delete(localConfiguration);
        File.Delete(boardFile);
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection($"{Server};Database=postgres");
        connection.Open();
        foreach (var name in new[] { database, database + "_dms" })
            new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection).ExecuteNonQuery();
    }

    private static int Run(params string[] arguments)
        => (int)typeof(CreateBoardCommand).Assembly.EntryPoint!.Invoke(null, [arguments])!;

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Reads until the connector gives the simulated value (at most 10 s); the last value read otherwise.</summary>
    private static async Task<double?> ReadServedValue(Func<Task<SortedList<DateTime, ISignalValue>>> read)
    {
        double? value = null;
        for (var i = 0; i < 100 && value != 21.5; i++)
        {
            try
            {
                value = Assert.Single(await read()).Value.Value;
            }
            catch (Exception) when (i < 99)
            {
                // not served yet
            }
            await Task.Delay(100);
        }
        return value;
    }

    [Fact]
    public async Task Simulators_serve_the_signal_expression_to_the_connectors()
    {
        Assert.Equal(0, Run("RecreateDatabase", "-m=DropDatabase", "-l=en"));

        // the devices that the Modbus and S7 simulators write to stay up as long as the simulators
        var loopback = new IPEndPoint(IPAddress.Loopback, 0);
        var modbus = new ModbusTcpServer();
        modbus.Start(loopback);
        var plc = new S7Server();
        plc.DataBlocks[5] = new byte[8];
        plc.Start(loopback);
        var zapsiUrl = $"http://127.0.0.1:{FreePort()}";
        File.WriteAllText(boardFile, $$"""
            {
              "Name": "Simulated devices",
              "DataSources": [
                { "__ObjectType": "{{typeof(ModbusDevice).FullName}}", "Code": "MB", "Name": "Modbus", "Host": "127.0.0.1", "Port": {{modbus.LocalEndPoint!.Port}}, "KeepConnection": false },
                { "__ObjectType": "{{typeof(Snap7Device).FullName}}", "Code": "PLC", "Name": "PLC", "Host": "127.0.0.1", "Port": {{plc.LocalEndPoint!.Port}}, "Rack": 0, "Slot": 1 },
                { "__ObjectType": "{{typeof(ZapsiDevice).FullName}}", "Code": "ZAPSI", "Name": "Zapsi", "DeviceUrl": "{{zapsiUrl}}",
                  "AnalogDataFile": "analog.txt", "DigitalDataFile": "digital.txt", "RS232DataFile": "rs232.txt", "UIValueDataFile": "ui_value.txt" }
              ],
              "ProcessingNodes": [
                { "Code": "MBR", "Name": "Register", "ProcessingNodeType": "ModbusReader", "ModbusDevice": "MB", "UnitIdentifier": 1, "StartAddress": 10, "ModbusIOType": "HoldingRegister", "ModbusDataType": "Float" },
                { "Code": "S7R", "Name": "Real", "ProcessingNodeType": "Snap7Reader", "Snap7Device": "PLC", "DBNumber": 5, "StartByte": 4, "Snap7FieldType": "Real" },
                { "Code": "ZR", "Name": "Analog", "ProcessingNodeType": "ZapsiReader", "ZapsiDevice": "ZAPSI", "PinNumber": 2, "DataType": "Analog" }
              ],
              "ProcessingFlows": []
            }
            """);
        Assert.Equal(0, Run("ImportMonitoringBoard", $"-p={boardFile}"));
        var manager = new DataSourceAvailabilityManager("test", 0, null);

        // Modbus: the simulator writes the holding register of the device that the connector reads.
        _ = Task.Run(() => Run("RunModbusSimulator", "-s=MBR", "-se=21.5", "-sr=0.1"));
        using var modbusConnector = new ModbusConnector(new ModbusParameters(1, "127.0.0.1", modbus.LocalEndPoint.Port, DeviceEndianness.Big, false));
        Assert.Equal(21.5, await ReadServedValue(() => modbusConnector.ReadAsync(DateTime.Now, ModbusIOType.HoldingRegister, ModbusDataType.Float, 1, 10, manager)));

        // S7: the simulator writes the REAL into the data block of the PLC.
        _ = Task.Run(() => Run("RunSnap7Simulator", "-s=S7R", "-se=21.5", "-sr=0.1"));
        using var s7Connector = new S7Connector(new Snap7Parameters(2, "127.0.0.1", plc.LocalEndPoint.Port, 0, 1, false));
        Assert.Equal(21.5, await ReadServedValue(() => s7Connector.ReadAsync(DateTime.Now, 5, 4, Snap7FieldType.Real, manager)));

        // Zapsi: the simulator is the device, serving its analog log over HTTP.
        _ = Task.Run(() => Run("RunZapsiSimulator", "-d=ZAPSI", "-se=21.5", "-sr=0.1"));
        using var zapsiConnector = new ZapsiConnector(new ZapsiParameters(3, zapsiUrl, "analog.txt", "digital.txt"));
        Assert.Equal(21.5, await ReadServedValue(() => zapsiConnector.ReadAsync(ZapsiDataType.Analog, 2, manager)));

        // MQTT: the simulated broker passes a published value to the listener node of a running board, which stores it.
        var brokerPort = FreePort();
        File.WriteAllText(boardFile, $$"""
            {
              "Name": "MQTT",
              "DataSources": [ { "__ObjectType": "{{typeof(MqttBroker).FullName}}", "Code": "BROKER", "Name": "Broker", "Host": "127.0.0.1", "Port": {{brokerPort}} } ],
              "Metrics": [ { "Code": "MQTT", "Name": "MQTT" } ],
              "ProcessingNodes": [
                { "Code": "MQL", "Name": "Listener", "ProcessingNodeType": "MqttListener", "MqttBroker": "BROKER", "Topic": "plant/#", "Mode": "JSON", "ValuePath": "value" },
                { "Code": "MQTT", "Name": "Storage", "ProcessingNodeType": "SignalStorage", "Metric": "MQTT" }
              ],
              "ProcessingFlows": [ { "FlowType": "Push", "ProcessingFlowOutput": { "OutputFromNode": "MQL", "Code": "OUT", "Priority": 0 }, "ProcessingFlowInput": { "InputToNode": "MQTT" } } ]
            }
            """);
        Assert.Equal(0, Run("ImportMonitoringBoard", $"-p={boardFile}"));
        Assert.Equal(0, Run("DeployMonitoringBoards"));
        _ = Task.Run(() => Run("RunMqttBrokerSimulator", "-l=Tcp", $"-p={brokerPort}"));
        for (var i = 0; i < 100 && !await Accepts(brokerPort); i++)
            await Task.Delay(100);

        ConnectorRepositorySetup.Init();
        var runner = MonitoringBoardRunner.Instance;
        int instanceId;
        using (var session = runner.UnitOfWorkFactory.CreateSession())
            instanceId = new ElrivioXPQuery<MonitoringBoardInstance>(session).ToArray().Single(i => i.MonitoringBoard.Name == "MQTT").Id;
        Assert.Equal(MonitoringBoardTransitionResultType.Successful, (await runner.StartMonitoringBoardAsync(instanceId)).ResultType);
        try
        {
            // published again on each poll: the listener's subscription reaches the broker a moment after the start
            using var publisher = new MqttClientFactory().CreateMqttClient();
            await publisher.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", brokerPort).Build());
            double[] stored = [];
            for (var i = 0; i < 100 && stored.Length == 0; i++)
            {
                await publisher.PublishStringAsync("plant/line1", "{\"value\": 21.5}");
                await Task.Delay(100);
                using var session = runner.UnitOfWorkFactory.CreateSession();
                stored = new ElrivioXPQuery<MetricValue>(session).ToArray().Where(v => v.Metric.Code == "MQTT").Select(v => v.Value).ToArray();
            }
            Assert.Equal(21.5, stored.FirstOrDefault());
        }
        finally
        {
            await runner.StopMonitoringBoardAsync(instanceId);
        }
    }

    private static async Task<bool> Accepts(int port)
    {
        using var client = new TcpClient();
        try
        {
            await client.ConnectAsync(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}
