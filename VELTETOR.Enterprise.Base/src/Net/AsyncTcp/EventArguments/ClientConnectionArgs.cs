using System;
using System.Net.Sockets;

namespace VELTETOR.Enterprise.Net.AsyncTcp.EventArguments
{
    /// <summary>
    /// Arguments of the client-side connection events (connected, data sent, before disconnect).
    /// </summary>
    public class ClientConnectionArgs : EventArgs
    {
        /// <summary>
        /// The client's connection.
        /// </summary>
        public TcpClient TcpClient { get; }

        public ClientConnectionArgs(TcpClient tcpClient)
        {
            TcpClient = tcpClient;
        }
    }
}
