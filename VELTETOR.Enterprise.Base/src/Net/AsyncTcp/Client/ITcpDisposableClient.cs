using System.Net.Sockets;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Client
{
    /// <summary>
    /// Client side of an asynchronous TCP connection that owns its TcpClient and stream.
    /// </summary>
    public interface ITcpDisposableClient : IDisposable
    {
        /// <summary>
        /// Used to turn the string overload of WriteAsync into bytes.
        /// </summary>
        System.Text.Encoding Encoding { get; set; }
        int Port { get; }
        string HostName { get; }
        TcpClient TcpClient { get; }
        bool IsConnected { get; }
        /// <summary>
        /// TimeSpan values are mapped by implementations onto the socket's millisecond timeouts.
        /// </summary>
        TimeSpan SendTimeout { get; set; }
        TimeSpan ReceiveTimeout { get; set; }
        byte[] ReceiveBuffer { get; }
        /// <summary>
        /// Number of valid bytes at the start of ReceiveBuffer; bytes past it are stale.
        /// </summary>
        int ReceivedBufferLength { get; }
        /// <summary>
        /// Valid only while connected; reading it after Disconnect or Dispose is not expected to
        /// work.
        /// </summary>
        NetworkStream NetworkStream { get; }

        /// <summary>
        /// Brief: Performs an asynchronous socket connection request to the specified host using the specified port.
        /// </summary>
        void AsyncConnect();

        /// <summary>
        /// Brief: Closes the current TCP connection of the AbsTCP client.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Brief: Sends data asynchronously over the established connection from the AbsTCP client
        /// </summary>
        /// <param name="data">data to be written</param>
        void WriteAsync(string data);

        /// <summary>
        /// Brief: Sends data asynchronously over the established connection from the AbsTCP client
        /// </summary>
        /// <param name="bytes">bytes to be written</param>
        void WriteAsync(byte[] bytes);
    }
}
