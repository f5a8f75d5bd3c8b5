using System.Net.Sockets;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Server
{
    /// <summary>
    /// One accepted connection as seen by the server, identified by Id and tracked for idle time
    /// through LastCommunication.
    /// </summary>
    public interface IAsyncServerSideTcpDisposableClient : IDisposable
    {
        TcpClient TcpClient { get; }
        /// <summary>
        /// Brief: Contains the buffer received.
        /// </summary>
        byte[] ReceivedBuffer { get; }
        /// <summary>
        /// Brief: Contains the lenght of the buffer received. System.Int32.
        /// </summary>
        int ReceivedLenght { get; set; }
        /// <summary>
        /// Brief: Returns the time the lastest connection is performed. System.DateTime
        /// </summary>
        DateTime LastCommunication { get; set; }
        /// <summary>
        /// Brief: Returns the connection started time. System.DateTime.
        /// </summary>
        DateTime ConnectionStart { get; }
        /// <summary>
        /// Brief: Returns whether this client is connected.
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// Brief: Returns the IP Address of this connected client.
        /// </summary>
        string IpAddress { get; }
        /// <summary>
        /// Stream of the underlying TcpClient, used for reads and writes to this peer.
        /// </summary>
        NetworkStream NetworkStream { get; }
        /// <summary>
        /// Brief: A unique GUID associated to each connected client.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Brief: Processes the data received from the client.
        /// </summary>
        byte[] ProcessReceivedData();

        /// <summary>
        /// Lets the implementation decide, after processing data, that the server should close this
        /// connection.
        /// </summary>
        bool IsClientConnectionToClose();
    }
}
