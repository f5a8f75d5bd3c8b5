/*
 * Tests for the static EcdacClient, which talks IEC 104 to a native library on loopback.
 * Connections live in static state, so parallel runs are disabled for the assembly, and Dispose
 * stops and removes every connection after each test. Each test uses its own remote port so that a
 * link left from another test cannot be found. Results arrive on background loops through
 * handlers, logging and channel events. The tests collect them in concurrent queues and poll with
 * WaitUntil before asserting.
 */
using System.Collections.Concurrent;
using VELTETOR.Ecdac;
using VELTETOR.Ecdac.Logging;
using Xunit;
using ValueType = VELTETOR.Ecdac.ValueType;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Ecdac.Tests;

/// <summary>
/// EcdacClient against the native stand-in (stubs/Ecdac). EcdacClient is static, so the tests of
/// this class run one after another and each removes its connections.
/// </summary>
public class EcdacClientTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one.
    /// </summary>
    public EcdacClientTests()
    {
        // LoadEcdacDll loads Ecdac/libecdac.dll under the application base, whatever the
        // working directory is.
        Environment.CurrentDirectory = Path.GetTempPath();
    }

    /// <summary>
    /// Communication is stopped before the connections are removed, and logging is reset to null so
    /// that later tests do not log into this test's queue.
    /// </summary>
    public void Dispose()
    {
        foreach (var connection in EcdacClient.GetConnections())
            connection.StopCommunication();
        EcdacClient.RemoveAllConnections();
        EcdacClient.SetupLogging(null);
    }

    [Fact]
    public async Task CreateConnection_AddsLinkDeviceAndChangeHandler_AndRemovesThemAgain()
    {
        var logs = new ConcurrentQueue<EcdacLog>();
        EcdacClient.SetupLogging(logs.Enqueue);
        var changes = new ConcurrentQueue<(ValueType Type, ChangeCategory Category, uint IoAddress, double Value)>();
        var channelStates = new ConcurrentQueue<ChannelState>();

        // Logging is enabled for this connection; the test later expects at least one entry whose
        // source is NativeLibrary.
        var connection = EcdacClient.CreateConnection(enableLogging: true);
        connection.ChannelStateChanged += (_, e) => channelStates.Enqueue(e.ChannelState);
        // Port 2404 is the usual IEC 104 port; the device is at common address 1 and its times are
        // taken as UTC.
        var link = connection.Add104Link(IEC104LinkOptions.Default, new HostAddress("127.0.0.1", 2404));
        var device = link.AddDevice(1, TimeZoneInfo.Utc);
        // Registered under the name test so that RemoveChangeHandler can remove it by that name at
        // the end.
        connection.RegisterChangeHandler("test", (change, _) =>
        {
            changes.Enqueue((change.Type, change.Category, change.IOAddress, change.Value));
            return Task.CompletedTask;
        });
        connection.StartCommunication();

        // A single command (C_SC) with value 1 to IO address 100; the result is awaited before the
        // change check.
        var result = await connection.EnqueueWriteAsync(device, 100, ValueType.C_SC, 1u, ValueFlag.None);
        // The device answers the command with a single-point change (M_SP) at the same address,
        // classed as Digital with value 1.
        await WaitUntil(() => changes.Any(x => x.Type == ValueType.M_SP));

        Assert.Equal(WriteResult.Confirmed, result);
        // Starting communication must raise exactly one channel state event, Open.
        Assert.Equal(ChannelState.Open, Assert.Single(channelStates));
        Assert.Contains((ValueType.M_SP, ChangeCategory.Digital, 100u, 1d), changes);
        Assert.Contains(logs, x => x.Source == LoggingSource.NativeLibrary);
        Assert.Same(link, connection.FindLink("127.0.0.1", 2404));
        Assert.Same(device, link.FindDevice(1));

        // Teardown order is handler, device, link, then stopping and removing the connection; the
        // asserts after it check that each collection is empty.
        connection.RemoveChangeHandler("test");
        Assert.True(link.DeleteDevice(1));
        Assert.True(connection.Delete104Link(link));
        connection.StopCommunication();
        EcdacClient.RemoveConnection(connection);

        Assert.Equal(0, connection.ChangeHandlersCount);
        Assert.False(link.HasDevice());
        Assert.False(connection.HasIEC104Link());
        Assert.Equal(0, EcdacClient.ConnectionCount);
    }

    /// <summary>
    /// A command is confirmed by the device; a monitor-direction type is refused with a negative
    /// confirmation, which the read loop turns into Error.
    /// </summary>
    [Theory]
    [InlineData(ValueType.C_DC, 2u, WriteResult.Confirmed)]
    [InlineData(ValueType.M_SP, 1u, WriteResult.Error)]
    public async Task EnqueueWrite_CompletesWithTheDevicesAnswer(ValueType type, uint value, WriteResult expected)
    {
        // Connect uses a distinct port per test and leaves communication to be started by the
        // caller.
        var (connection, device) = Connect(2405);
        connection.StartCommunication();

        // Results follow the data rows: command type C_DC with value 2 is confirmed, while the
        // monitor type M_SP is refused and ends as Error.
        var result = await connection.EnqueueWriteAsync(device, 7, type, value, ValueFlag.None, timeout: TimeSpan.FromSeconds(5));

        Assert.Equal(expected, result);
    }

    [Fact]
    public async Task EnqueueWrite_SameValueWhileFirstIsPending_IsDuplicity()
    {
        var (connection, device) = Connect(2406);
        // A one-second read interval keeps the first write pending, so the identical second write
        // is answered Duplicity while the first is still confirmed later.
        connection.ReadInterval = TimeSpan.FromSeconds(1);
        connection.StartCommunication();

        var first = connection.EnqueueWriteAsync(device, 5, ValueType.C_SC, 1u, ValueFlag.None);
        var second = connection.EnqueueWriteAsync(device, 5, ValueType.C_SC, 1u, ValueFlag.None);

        Assert.Equal(WriteResult.Duplicity, await second);
        Assert.Equal(WriteResult.Confirmed, await first);
    }

    [Fact]
    public async Task RulesOfConnectionLinkAndHandler_AreEnforced()
    {
        var local = new HostAddress("127.0.0.1", 2500);
        // This connection claims local endpoint 2500, so a second connection on the same local
        // address is refused.
        var connection = EcdacClient.CreateConnection(local);
        var link = connection.Add104Link(IEC104LinkOptions.Default, new HostAddress("127.0.0.1", 2407));
        var device = link.AddDevice(3, TimeZoneInfo.Utc);
        connection.RegisterChangeHandler((_, _) => Task.CompletedTask);

        Assert.Throws<InvalidOperationException>(() => EcdacClient.CreateConnection(new HostAddress("127.0.0.1", 2500)));
        // A duplicate link throws only when throwExceptionIfAlreadyExists is set; otherwise the
        // existing link is returned.
        Assert.Throws<InvalidOperationException>(() => connection.Add104Link(IEC104LinkOptions.Default, new HostAddress("127.0.0.1", 2407), throwExceptionIfAlreadyExists: true));
        Assert.Same(link, connection.Add104Link(IEC104LinkOptions.Default, new HostAddress("127.0.0.1", 2407)));
        Assert.Throws<InvalidOperationException>(() => link.AddDevice(3, TimeZoneInfo.Utc));
        // A second handler without a name is refused, and a blank name is an argument error.
        Assert.Throws<InvalidOperationException>(() => connection.RegisterChangeHandler((_, _) => Task.CompletedTask));
        Assert.Throws<ArgumentException>(() => connection.RegisterChangeHandler(" ", (_, _) => Task.CompletedTask));
        Assert.Throws<InvalidOperationException>(() => connection.RemoveChangeHandler("unknown", throwExceptionIfNotExists: true));
        // Writing before StartCommunication throws, even though the link and device exist.
        await Assert.ThrowsAsync<InvalidOperationException>(() => connection.EnqueueWriteAsync(device, 1, ValueType.C_SC, 1u, ValueFlag.None));

        connection.StartCommunication();
        // With TIME_FLAG, a timestamp in 1999 is refused as an argument error.
        await Assert.ThrowsAsync<ArgumentException>(() => connection.EnqueueWriteAsync(device, 1, ValueType.C_SC, 1u, ValueFlag.TIME_FLAG, new DateTime(1999, 12, 31)));
    }

    /// <summary>
    /// A file handler that throws is logged; the read loop goes on and still completes writes.
    /// </summary>
    [Fact]
    public async Task ThrowingFileHandler_IsLogged_AndTheReadLoopGoesOn()
    {
        var logs = new ConcurrentQueue<EcdacLog>();
        EcdacClient.SetupLogging(logs.Enqueue);
        var handled = new ConcurrentQueue<EcdacFile>();
        var (connection, device) = Connect(2408);
        // The handler records the file and then throws, so the test sees both the delivery and the
        // logged failure.
        connection.RegisterFileToDownload("failing", device, 200, 1, file =>
        {
            handled.Enqueue(file);
            throw new InvalidOperationException("handler failed");
        });
        connection.StartCommunication();

        await WaitUntil(() => logs.Any(x => x.Exception is InvalidOperationException));

        // The first file handed to the handler is empty.
        Assert.True(handled.First().IsEmpty);
        Assert.Contains(logs, x => x.Level == LoggingLevel.Error && x.Exception?.Message == "handler failed");
        // The same loop must still confirm a write after the handler has thrown.
        Assert.Equal(WriteResult.Confirmed, await connection.EnqueueWriteAsync(device, 9, ValueType.C_SC, 1u, ValueFlag.None, timeout: TimeSpan.FromSeconds(5)));
    }

    private static (EcdacConnection Connection, IEC104Device Device) Connect(int port)
    {
        var connection = EcdacClient.CreateConnection();
        var link = connection.Add104Link(IEC104LinkOptions.Default, new HostAddress("127.0.0.1", port));
        return (connection, link.AddDevice(1, TimeZoneInfo.Utc));
    }

    /// <summary>
    /// Polls at most 100 times 50 ms, about five seconds, and returns without failing; the
    /// assertions that follow decide the result.
    /// </summary>
    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(50);
    }
}
