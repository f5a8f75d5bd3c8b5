/*
 * Exercises the asynchronous TCP server and client over loopback, with small subclasses that
 * supply an echo reply, a fixed UTF-8 encoding and the port the operating system picked. Each fact
 * starts its own server, drives it through a subclass client or a raw TcpClient, and waits on
 * events or polls ConnectedClients with bounded delays, so a missing event fails the test instead
 * of hanging it. The timeout cases shorten the server's connection timeout and check interval to
 * fractions of a second. The theory checks which argument exceptions the client's constructor
 * throws for bad settings.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VELTETOR.Enterprise.Net.AsyncTcp.Client;
using VELTETOR.Enterprise.Net.AsyncTcp.EventArguments;
using VELTETOR.Enterprise.Net.AsyncTcp.Server;
using Xunit;

namespace VELTETOR.Enterprise.Base.Tests;

public class AsyncTcpTests
{
    /// <summary>
    /// Server side of one connection: answers every message with "ECHO:" and the message.
    /// </summary>
    public sealed class EchoServerSideClient : BaseAsyncServerSideTcpClient
    {
        public EchoServerSideClient(TcpClient tcpClient, byte[] receivedBuffer)
            : base(tcpClient, receivedBuffer, Encoding.UTF8)
        {
        }

        public override byte[] ProcessReceivedData()
        {
            // Only the first ReceivedLenght bytes belong to this message, so the buffer is not
            // decoded past them.
            var text = Encoding.GetString(ReceivedBuffer, 0, ReceivedLenght);
            // The returned bytes are what the client receives; the first test expects exactly
            // "ECHO:" followed by what it sent.
            return Encoding.GetBytes("ECHO:" + text);
        }
    }

    private sealed class EchoServer : BaseAsyncTcpServer
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port, which BoundPort then reads back
        /// from the listener.
        /// </summary>
        public EchoServer(TimeSpan clientConnectionTimeout, TimeSpan checkInterval)
            : base(IPAddress.Loopback, 0, typeof(EchoServerSideClient), clientConnectionTimeout, checkInterval, false)
        {
            Encoding = Encoding.UTF8;
        }

        public int BoundPort => ((IPEndPoint)TcpListener.LocalEndpoint).Port;
    }

    private sealed class Client : BaseTcpClient
    {
        public Client(int port)
            : base("127.0.0.1", port, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5))
        {
            Encoding = Encoding.UTF8;
        }
    }

    [Fact]
    public async Task Client_and_server_exchange_a_message_on_loopback()
    {
        using var server = new EchoServer(TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(1));
        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // the event; TrySetResult ignores any later events instead of throwing.
        var serverReceived = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        server.DataReceived += (_, e) => serverReceived.TrySetResult(Encoding.UTF8.GetString(e.Client.ReceivedBuffer, 0, e.Client.ReceivedLenght));
        server.Start();

        using var client = new Client(server.BoundPort);
        var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var reply = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        client.AsyncConnected += (_, _) => connected.TrySetResult(true);
        client.AsyncDataReceived += (_, e) => reply.TrySetResult(Encoding.UTF8.GetString(e.Data));
        client.AsyncConnect();
        // Writing before the connected event could go to a socket that is not yet open.
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));

        client.WriteAsync("hello");

        Assert.Equal("hello", await serverReceived.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal("ECHO:hello", await reply.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Single(server.ConnectedClients);

        client.Disconnect();
        server.Stop();
    }

    [Fact]
    public async Task Idle_client_is_closed_after_the_connection_timeout()
    {
        // A 200 ms timeout checked every 100 ms should close a silent connection within a few
        // hundred milliseconds, well under the 10 s read limit.
        using var server = new EchoServer(TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(100));
        server.Start();

        using var tcp = new TcpClient();
        tcp.Connect(IPAddress.Loopback, server.BoundPort);
        tcp.ReceiveTimeout = 10000;

        // The server closes the silent connection, so the read ends with 0 bytes.
        var read = await Task.Run(() => tcp.GetStream().Read(new byte[16], 0, 16)).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0, read);
        // Removal from ConnectedClients can trail the socket close, so the list is polled for up
        // to 50 × 20 ms = 1 s.
        for (int i = 0; i < 50 && server.ConnectedClients.Count > 0; i++)
        {
            await Task.Delay(20);
        }
        Assert.Empty(server.ConnectedClients);
        server.Stop();
    }

    [Fact]
    public async Task Client_that_closed_its_side_is_closed_after_the_connection_timeout()
    {
        using var server = new EchoServer(TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(100));
        server.Start();

        using var tcp = new TcpClient();
        tcp.Connect(IPAddress.Loopback, server.BoundPort);
        tcp.ReceiveTimeout = 10000;
        tcp.GetStream().Write(Encoding.UTF8.GetBytes("bye"), 0, 3);
        // The reply shows that the server has accepted the client and read its message.
        Assert.True(tcp.GetStream().Read(new byte[16], 0, 16) > 0);
        // Half-closing only the send direction leaves the socket open on this side, so the server
        // has to detect the closed peer itself.
        tcp.Client.Shutdown(SocketShutdown.Send);

        // Polled for up to 100 × 30 ms = 3 s.
        for (int i = 0; i < 100 && server.ConnectedClients.Count > 0; i++)
        {
            await Task.Delay(30);
        }
        Assert.Empty(server.ConnectedClients);
        server.Stop();
    }

    [Fact]
    public async Task Disposed_server_accepts_no_more_clients()
    {
        var server = new EchoServer(TimeSpan.FromMinutes(1), TimeSpan.FromSeconds(1));
        server.Start();
        int port = server.BoundPort;

        server.Dispose();
        // The pending accept completes after Dispose; it must not be started again.
        await Task.Delay(300);

        using var tcp = new TcpClient();
        // With the listener gone, the connection is refused and Connect throws.
        Assert.ThrowsAny<SocketException>(() => tcp.Connect(IPAddress.Loopback, port));
    }

    [Theory]
    [InlineData(" ", 1, 0, 0, typeof(ArgumentNullException))]
    [InlineData("localhost", -1, 0, 0, typeof(ArgumentException))]
    [InlineData("localhost", 1, -1, 0, typeof(ArgumentException))]
    [InlineData("localhost", 1, 0, -1, typeof(ArgumentException))]
    public void Client_rejects_invalid_settings(string host, int port, int receiveMs, int sendMs, Type expected)
    {
        // ThrowsAny also accepts derived types such as ArgumentNullException, so IsType then
        // checks the exact type for each case; a whitespace-only host counts as missing.
        var ex = Assert.ThrowsAny<ArgumentException>(() => new InvalidClient(host, port, receiveMs, sendMs));
        Assert.IsType(expected, ex);
        // The localized text comes from the part's resources.
        Assert.False(string.IsNullOrWhiteSpace(ex is ArgumentNullException ane ? ane.ParamName : ex.Message));
    }

    private sealed class InvalidClient : BaseTcpClient
    {
        /// <summary>
        /// The millisecond counts become TimeSpans, so -1 reaches the base constructor as a
        /// negative timeout.
        /// </summary>
        public InvalidClient(string host, int port, int receiveMs, int sendMs)
            : base(host, port, TimeSpan.FromMilliseconds(receiveMs), TimeSpan.FromMilliseconds(sendMs))
        {
        }
    }
}
