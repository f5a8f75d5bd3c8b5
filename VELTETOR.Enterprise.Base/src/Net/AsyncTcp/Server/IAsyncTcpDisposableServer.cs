using System.Net.Sockets;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Server
{
    /// <summary>
    /// Asynchronous TCP listener that keeps the list of connected clients and closes those idle
    /// longer than ClientConnectionTimeout.
    /// </summary>
    public interface IAsyncTcpDisposableServer : IDisposable
    {
        DateTime ServerStart { get; }
        System.Text.Encoding Encoding { get; }
        TcpListener TcpListener { get; }
        /// <summary>
        /// Shared list that the server adds to and removes from; enumerate it with care while
        /// clients connect or drop.
        /// </summary>
        List<IAsyncServerSideTcpDisposableClient> ConnectedClients { get; }
        /// <summary>
        /// Concrete type the server creates for each accepted connection; it must implement
        /// IAsyncServerSideTcpDisposableClient.
        /// </summary>
        Type TypeOfAsyncTCPClient { get; }
        /// <summary>
        /// Brief: Gets the time since last client activity for AbsServer to disconnect all the timeout clients.
        /// </summary>
        TimeSpan ClientConnectionTimeout { get; }
        /// <summary>
        /// Brief: Gets the time interval to verify the connection status of each client.
        /// </summary>
        TimeSpan CheckConnectionClientInterval { get; }
        /// <summary>
        /// Local port the TcpListener binds to.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Brief: Closes the TCP connection of an AbsServer client.
        /// </summary>
        /// <param name="tcpClient">Client whose TCP connection will be closed.</param>
        void CloseClientConnection(IAsyncServerSideTcpDisposableClient tcpClient);

        /// <summary>
        /// Brief: Sends data asynchronously over the established connection from the AbsServer
        /// </summary>
        /// <param name="tcpClient">client to write to.</param>
        /// <param name="data">data to be sended</param>
        /// <param name="throwException">indicates whether the exception must be thrown when the sending was unsuccefully</param>
        void Write(IAsyncServerSideTcpDisposableClient tcpClient, string data, bool throwException);

        /// <summary>
        /// Brief: Sends data asynchronously over the established connection from the AbsServer
        /// </summary>
        /// <param name="tcpClient">client to write to.</param>
        /// <param name="bytes">bytes to be sended</param>
        /// <param name="throwException">indicates whether the exception must be thrown when the sending was unsuccefully</param>
        void Write(IAsyncServerSideTcpDisposableClient tcpClient, byte[] bytes, bool throwException);
    }
}
