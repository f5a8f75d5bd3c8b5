using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace VELTETOR.Enterprise.Net.AsyncTcp.EventArguments
{
    /// <summary>
    /// Arguments of the client-side AsyncDataReceived event.
    /// </summary>
    public class ReceivedDataArgs : EventArgs
    {
        /// <summary>
        /// The client's connection.
        /// </summary>
        public TcpClient TcpClient { get; }

        /// <summary>
        /// The received bytes, copied at construction, so the next read into the client's shared
        /// buffer does not change them.
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Encoding used to turn the received bytes into text.
        /// </summary>
        public Encoding Encoding { get; }

        public ReceivedDataArgs(TcpClient tcpClient, IEnumerable<byte> data, Encoding encoding)
        {
            TcpClient = tcpClient;
            Data = data?.ToArray() ?? Array.Empty<byte>();
            Encoding = encoding ?? Encoding.Default;
        }
    }
}
