/*
 * Starts local devices on loopback and reads them through the connectors. The first test takes
 * every connector from the repositories that ConnectorRepositorySetup.Init registers and reads one
 * value each from Modbus, S7, SNMP, OPC UA, MTConnect and Zapsi servers, then checks Ping against
 * a live port and a closed one. The cancellation tests first take the connector's private
 * semaphore, so a read has to wait. They then cancel that read and check that it did not give back
 * a slot it never held.
 */
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FluentModbus;
using LibUA;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Pipeline;
using Sharp7;
using VELTETOR.BOMES.Interoperability.BomesConnector;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using Xunit;

namespace VELTETOR.BOMES.Interoperability.Tests;

/// <summary>The six polled connectors, each through the repository ConnectorRepositorySetup.Init registers.</summary>
public class ConnectorTests
{
    /// <summary>
    /// One timestamp is passed to every read that takes a time argument.
    /// </summary>
    private static readonly DateTime Now = DateTime.UtcNow;

    [Fact]
    public async Task EachPolledConnectorReadsItsDevice_AndPingReportsAnUnreachableOne()
    {
        // This must run before any GetXxxConnectorRepository call below.
        ConnectorRepositorySetup.Init();
        var manager = new DataSourceAvailabilityManager("test", 0, null);
        // Port 0 lets each server pick a free port, which is read back through LocalEndPoint.
        var loopback = new IPEndPoint(IPAddress.Loopback, 0);

        // Modbus TCP: a holding register of the stand-in device.
        using var modbus = new ModbusTcpServer();
        modbus.HoldingRegisters[10] = 1234;
        modbus.Start(loopback);
        // These parameters are kept so that the Ping check at the end reuses the live device.
        var modbusDevice = new ModbusParameters(1, "127.0.0.1", modbus.LocalEndPoint!.Port, DeviceEndianness.Big, false);
        var modbusValues = await ConnectorRepository.GetModbusConnectorRepository().GetConnector(modbusDevice)
            .ReadAsync(Now, ModbusIOType.HoldingRegister, ModbusDataType.UInt16, 1, 10, manager);
        Assert.Equal(1234, Single(modbusValues));

        // S7: a REAL in data block 5 at byte 4.
        using var plc = new S7Server();
        var block = new byte[8];
        // The float sits at byte offset 4 of the 8-byte block, in big-endian order. The read below
        // asks for block 5, byte 4.
        BinaryPrimitives.WriteSingleBigEndian(block.AsSpan(4), 21.5f);
        plc.DataBlocks[5] = block;
        plc.Start(loopback);
        var s7Values = await ConnectorRepository.GetSnap7ConnectorRepository().GetConnector(new Snap7Parameters(2, "127.0.0.1", plc.LocalEndPoint!.Port, 0, 1, false))
            .ReadAsync(Now, 5, 4, Snap7FieldType.Real, manager);
        Assert.Equal(21.5, Single(s7Values));

        // SNMP v2c: one object by get, one by the walk of its table column (an object after the column ends the walk).
        using var agent = new SnmpAgent("public");
        agent.Objects[new ObjectIdentifier("1.3.6.1.2.1.1.3.0")] = new TimeTicks(4200);
        agent.Objects[new ObjectIdentifier("1.3.6.1.2.1.2.2.1.10.1")] = new Counter32(5);
        agent.Objects[new ObjectIdentifier("1.3.6.1.2.1.2.2.1.10.2")] = new Counter32(7);
        agent.Objects[new ObjectIdentifier("1.3.6.1.2.1.2.2.1.16.1")] = new Counter32(9);
        agent.Start(loopback);
        var snmp = ConnectorRepository.GetSnmpConnectorRepository()
            .GetConnector(new SnmpParameters(3, "127.0.0.1", agent.LocalEndPoint!.Port, TimeSpan.FromSeconds(5), SnmpVersion.V2));
        Assert.Equal(4200, Single(await snmp.ReadAsync(Now, 0, "1.3.6.1.2.1.1.3.0", "public", manager)));
        // The result is 7, the value of row .10.2, and not the 5 of row .10.1.
        Assert.Equal(7, Single(await snmp.ReadAsync(Now, 2, "1.3.6.1.2.1.2.2.1.10", "public", manager)));

        // OPC UA: a node of the in-process server, anonymous login without security.
        var opcUrl = $"opc.tcp://127.0.0.1:{FreePort()}/";
        using var opcServer = new InProcessServer(opcUrl);
        var sourceTime = new DateTime(2024, 3, 5, 7, 4, 9, DateTimeKind.Utc);
        opcServer.SetValue("ns=2;s=Temperature", 36.6, sourceTime);
        opcServer.Start();
        var opcValue = await ConnectorRepository.GetOpcUaConnectorRepository().GetConnector(new OpcUaParameters(4, opcUrl, null, null, null, null,
                OpcUaMessageSecurityMode.None, OpcUaSecurityPolicy.None, OpcUaUserIdentityAlgorithm.None, TimeSpan.FromSeconds(5), false))
            .ReadAsync(manager, "ns=2;s=Temperature");
        // The value keeps the source timestamp set on the server, not the time of the read.
        Assert.Equal((sourceTime, 36.6), (opcValue!.Timestamp, opcValue.Value));

        // MTConnect: the agent's current document; Zapsi: the analog log as 008's simulator serves it (and deletes it).
        var httpPort = FreePort();
        var deviceUrl = $"http://127.0.0.1:{httpPort}";
        var deleted = new List<string>();
        // One listener serves both the MTConnect and the Zapsi paths on the same port.
        // HttpListener prefixes must end with "/".
        using var http = Serve(deviceUrl, ["/current/", "/log/analog.txt/"], request =>
        {
            if (request.HttpMethod == "DELETE")
            {
                deleted.Add(request.Url!.AbsolutePath);
                return "";
            }
            // The log line holds semicolon-separated fields with 12.5 second, then the date and
            // time. The fff format writes millisecond 12 as .012.
            return request.Url!.AbsolutePath.EndsWith("analog.txt")
                ? "0;12.5;0;0;0;0;" + new DateTime(2024, 3, 5, 7, 4, 9, 12).ToString("d.M.yyyy;H:m:s.fff")
                : """
                  <MTConnectStreams xmlns="urn:mtconnect.org:MTConnectStreams:1.3"><Streams><DeviceStream name="Mill" uuid="m1"><ComponentStream component="Axes">
                  <Samples><Position dataItemId="Xpos" timestamp="2024-03-05T07:04:09Z">104.25</Position></Samples>
                  <Events><Execution dataItemId="exec" timestamp="2024-03-05T07:04:09Z">UNAVAILABLE</Execution></Events>
                  </ComponentStream></DeviceStream></Streams></MTConnectStreams>
                  """;
        });
        // Only the Position sample has dataItemId Xpos. The Execution entry is an event, so the
        // Sample category leaves it out.
        var mtValues = await ConnectorRepository.GetMTConnectConnectorRepository().GetConnector(new MTConnectParameters(5, deviceUrl))
            .ReadAsync(MTConnectDataItemCategory.Sample, MTConnectDataItemPropery.DataItemId, "Xpos", manager);
        Assert.Equal(104.25, Single(mtValues));

        var zapsiValues = await ConnectorRepository.GetZapsiConnectorRepository().GetConnector(new ZapsiParameters(6, deviceUrl, "analog.txt", "digital.txt"))
            .ReadAsync(ZapsiDataType.Analog, 2, manager);
        // The key carries the 12 ms from the log line, so it is parsed from the line and not taken
        // from the time of the read.
        Assert.Equal(new DateTime(2024, 3, 5, 7, 4, 9, 12), zapsiValues.Keys.Single());
        Assert.Equal(12.5, Single(zapsiValues));
        Assert.Single(deleted);

        // Ping: the live Modbus device answers, a port nobody listens on does not.
        var closedPort = FreePort();
        Assert.True(await ConnectorRepository.GetModbusConnectorRepository().PingAsync(modbusDevice));
        Assert.False(await ConnectorRepository.GetModbusConnectorRepository().PingAsync(new ModbusParameters(7, "127.0.0.1", closedPort, DeviceEndianness.Big, false)));
        Assert.False(await ConnectorRepository.GetZapsiConnectorRepository().PingAsync(new ZapsiParameters(8, $"http://127.0.0.1:{closedPort}", "a.txt", "d.txt")));
    }

    [Fact]
    public async Task ModbusReadCancelledWhileWaitingLeavesTheOtherHolderTheSemaphore()
    {
        // No server listens on this port, but the read never gets that far: it waits on the
        // semaphore held below.
        using var connector = new VELTETOR.BOMES.Interoperability.BomesConnector.Modbus.ModbusConnector(new ModbusParameters(9, "127.0.0.1", FreePort(), DeviceEndianness.Big, false));
        var semaphore = HeldSemaphore(connector);
        using var cancel = new CancellationTokenSource();
        var read = connector.ReadAsync(Now, ModbusIOType.HoldingRegister, ModbusDataType.UInt16, 1, 10, new DataSourceAvailabilityManager("test", 0, null), cancel.Token);
        // The read is already waiting on the held semaphore, so cancelling it ends the wait with
        // OperationCanceledException.
        cancel.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => read);
        // A count of 0 means the cancelled read released nothing. A release would have raised the
        // count to 1 while the test still holds the semaphore.
        Assert.Equal(0, semaphore.CurrentCount);
    }

    [Fact]
    public async Task ZapsiReadCancelledWhileWaitingLeavesTheOtherHolderTheSemaphore()
    {
        using var connector = new VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.ZapsiConnector(new ZapsiParameters(10, $"http://127.0.0.1:{FreePort()}", "analog.txt", "digital.txt"));
        var semaphore = HeldSemaphore(connector);
        using var cancel = new CancellationTokenSource();
        var read = connector.ReadAnalogAsync(2, new DataSourceAvailabilityManager("test", 0, null), cancel.Token);
        cancel.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => read);
        Assert.Equal(0, semaphore.CurrentCount);
        // The test gives back the slot it took in HeldSemaphore.
        semaphore.Release();
    }

    /// <summary>Takes the connector's semaphore as another running operation would.</summary>
    private static SemaphoreSlim HeldSemaphore(object connector)
    {
        // Wait is taken synchronously, so the semaphore is held before the read starts. The
        // callers expect CurrentCount 0 afterwards, which holds when it had one free slot.
        var semaphore = (SemaphoreSlim)connector.GetType().GetField("_semaphore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(connector)!;
        semaphore.Wait();
        return semaphore;
    }

    /// <summary>
    /// Asserts that there is exactly one entry and returns its signal value as a double.
    /// </summary>
    private static double Single(SortedList<DateTime, ISignalValue> values) => Assert.Single(values).Value.Value;

    internal static int FreePort()
    {
        // Port 0 makes the system choose a port. Stopping the listener frees it for the caller to
        // bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>A local HTTP device answering each request with the text the handler gives.</summary>
    private static HttpListener Serve(string url, string[] paths, Func<HttpListenerRequest, string> answer)
    {
        var listener = new HttpListener();
        foreach (var path in paths)
            listener.Prefixes.Add(url + path);
        listener.Start();
        // The loop runs in the background while the listener is listening; disposing the returned
        // listener stops it.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // The body is the handler's text as ASCII, and its byte count is set as the
                // content length before it is written.
                var data = Encoding.ASCII.GetBytes(answer(context.Request));
                context.Response.ContentLength64 = data.Length;
                await context.Response.OutputStream.WriteAsync(data);
                context.Response.Close();
            }
        });
        return listener;
    }
}
