using VELTETOR.Enterprise.Net.AsyncTcp.Server;
using System;

namespace VELTETOR.Enterprise.Net.AsyncTcp.EventArguments
{
    /// <summary>
    /// Arguments of the server-side events of one accepted client (connected, data received,
    /// before close).
    /// </summary>
    public class ClientConnectionServerSideArgs : EventArgs
    {
        /// <summary>
        /// The accepted client. After data arrived, its first ReceivedLenght bytes of
        /// ReceivedBuffer hold the data.
        /// </summary>
        public IAsyncServerSideTcpDisposableClient Client { get; }

        public ClientConnectionServerSideArgs(IAsyncServerSideTcpDisposableClient client)
        {
            Client = client;
        }
    }
}
