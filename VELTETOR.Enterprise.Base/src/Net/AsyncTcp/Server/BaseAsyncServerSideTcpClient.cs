using VELTETOR.Enterprise.Localization;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Server
{
    /// <summary>
    /// Abstract Tcp client used in AsyncServer.
    /// </summary>
    public abstract class BaseAsyncServerSideTcpClient : IAsyncServerSideTcpDisposableClient, IDisposable
    {
        /// <summary>
        /// Set to null by Dispose, so it must not be read after disposal.
        /// </summary>
        private TcpClient tcpClient;
        /// <summary>
        /// Underlying tcp client.
        /// </summary>
        public TcpClient TcpClient
        {
            get { return tcpClient; }
        }

        private NetworkStream networkStream;
        /// <summary>
        /// The network stream of the underlying tcp client.
        /// </summary>
        public NetworkStream NetworkStream
        {
            get
            {
                // The stream is fetched once and cached. GetStream throws if the client is not
                // connected, and after Dispose this returns null.
                if ((networkStream == null) && (TcpClient != null))
                {
                    networkStream = TcpClient.GetStream();
                }
                return networkStream;
            }
        }

        /// <summary>
        /// The same array the server passed in is kept by reference, not copied.
        /// </summary>
        private byte[] receivedbuffer;
        /// <summary>
        /// Client's buffer used to asynchronously receive data.
        /// This buffer is constructed by the AsyncServer before accepting client connexion.
        /// </summary>
        public byte[] ReceivedBuffer
        {
            get { return receivedbuffer; }
        }

        /// <summary>
        /// Set by the server after each receive and not checked against the buffer length.
        /// </summary>
        private int receivedLenght;
        /// <summary>
        /// Lenght of the data received from the client.
        /// </summary>
        public int ReceivedLenght
        {
            get { return receivedLenght; }
            set { receivedLenght = value; }
        }

        /// <summary>
        /// Default constructor that initializes underlying tcp client, client's buffer and ip address.
        /// </summary>
        /// <param name="tcpClient">Connected tcp client from which we get NetworkStream, ip address</param>
        /// <param name="receivedBuffer">Buffer used to asynchronously receive client's data</param>
        public BaseAsyncServerSideTcpClient(TcpClient tcpClient, byte[] receivedBuffer)
            : this(tcpClient, receivedBuffer, Encoding.Default)
        {
        }

        /// <summary>
        /// Default constructor that initializes underlying tcp client, client's buffer and ip address.
        /// </summary>
        /// <param name="tcpClient">Connected tcp client from which we get NetworkStream, ip address</param>
        /// <param name="receivedBuffer">Buffer used to asynchronously receive client's data</param>
        /// <param name="encoding">Encoding used to convert received binary data in string</param>
        public BaseAsyncServerSideTcpClient(TcpClient tcpClient, byte[] receivedBuffer, Encoding encoding)
        {
            if (tcpClient == null)
            {
                // The single-string ArgumentNullException constructor takes this text as the
                // parameter name.
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_TcpClientUndefined);
            }
            if (receivedBuffer == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_RecivedBufferUndefined);
            }

            // The identity and start time come from the constructor; both are fixed for the
            // object's life and the time is in UTC.
            id = Guid.NewGuid();
            connectionStart = DateTime.UtcNow;

            this.tcpClient = tcpClient;
            receivedbuffer = receivedBuffer;
            // The address is read once here, so it stays available after disposal. A client that
            // is not connected has no RemoteEndPoint, and construction then fails.
            ipAddress = ((IPEndPoint)TcpClient.Client.RemoteEndPoint).Address.ToString();
            // Not null-checked. The two-argument constructor passes Encoding.Default, which is
            // UTF-8 on .NET 8.
            this.encoding = encoding;
        }

        /// <summary>
        /// The field initializer runs at construction, so a client that never sends shows its
        /// creation time until the server updates this.
        /// </summary>
        private DateTime lastCommunication = DateTime.UtcNow;
        /// <summary>
        /// Date of last communication with the client using this Tcp connexion.
        /// </summary>
        public DateTime LastCommunication
        {
            get { return lastCommunication; }
            set { lastCommunication = value; }
        }

        private DateTime connectionStart;
        /// <summary>
        /// Date of creation (start of) the Tcp connexion.
        /// </summary>
        public DateTime ConnectionStart
        {
            get { return connectionStart; }
        }

        private Encoding encoding;
        /// <summary>
        /// Encoding used to convert received binary data in string.
        /// </summary>
        public Encoding Encoding
        {
            get { return encoding; }
        }

        /// <summary>
        /// Returns true if the tcp client is connected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // TcpClient.Connected reflects the state at the last socket operation, not a live
                // check.
                if ((TcpClient != null) && (TcpClient.Connected))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Destructor.
        /// If the Dispose method was already called, this destructor will not be executed.
        /// If the Dispose method have not been call, the destructor will try to close
        /// TcpClient and NetworkStream.
        /// </summary>
        ~BaseAsyncServerSideTcpClient()
        {
            // Called by the destructor
            Dispose(false);
        }

        #region Non managed implementation of Dispose (IDisposable Member)

        private string ipAddress;
        /// <summary>
        /// Ip address of the client, in string type.
        /// </summary>
        public string IpAddress
        {
            get { return ipAddress; }
        }

        private Guid id;
        /// <summary>
        /// Unique identifier used to manage client.
        /// </summary>
        public Guid Id
        {
            get { return id; }
        }

        private bool disposed = false;
        /// <summary>
        /// Called by the user to dispose the object.
        /// This implementation use Finalize (tilde) in order to dispose the
        /// underlying TcpClient and NetworkStream. This is important to dispose
        /// those object because, if not, it will create memory leak in the application.
        /// The implementation of the "real" Dispose happens in a
        /// seperate method because the destructor need the "real" implementation of
        /// Dispose (that is closing TcpClient and NetworkStream) but without the
        /// call to GC.SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            // Called by user code
            Dispose(true);
            // Removes this object from the list of object to call
            // when garbage collector occurs.
            // Since we are disposing the object w/o the garbage collector
            // calling the object's destructor, we must remove it from
            // the garbage collector call's list.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the underlying tcp client and associated network stram.
        /// </summary>
        /// <param name="disposing">True if IDisposable.Dispose of Finalize was called</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls, and the finalizer after an explicit
            // Dispose, do nothing.
            if (!disposed)
            {
                // The disposing flag is not consulted, so the finalizer path also closes the
                // stream and client. The stream is closed before the client that owns its socket.
                if (networkStream != null)
                {
                    networkStream.Close();
                    networkStream = null;
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
                if (receivedbuffer != null)
                {
                    // Only this object's reference is dropped; the array's contents are left as
                    // they were for the server that created it.
                    receivedbuffer = null;
                }

                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Implement this method to process and construct, from receivedBuffer, the current object
        /// instance used to manage a tcp client.<br />
        /// This method must return received bytes when a complete data has been received.
        /// It should be the same data that are contained in the object instance.
        /// If no more data is receives from the client, this method will be called with an empty buffer.
        /// In this case, you have to return the last completely received bytes.<br />
        /// How this object instance is built, managed and how data are received, processed and replied
        /// is upto you to implement in objects descending from BaseAsyncServerSideTcpClient.<br />
        /// When a complete data has been transmited by the client, this method is call by the AsyncServer.
        /// The method implementation should fill up internal buffers and objects according to receivedBuffer.<br />
        /// The implementation should prepare next transmitBuffer to be send on the NetworkStream.
        /// </summary>
        /// <returns>Received bytes, in the same order as received.</returns>
        public abstract byte[] ProcessReceivedData();

        /// <summary>
        /// If this method returns true, AsyncServer will close TcpClient (so ending connexion with
        /// the client).
        /// This method is called after general testing (for example ip address ban) done by the
        /// AsyncServer and after client's buffer is filled and complete data received.
        /// This method should call IsComplete method.<br />
        /// Implement this method according to your needs.
        /// </summary>
        /// <returns>True if you want to close the client connexion.</returns>
        public virtual bool IsClientConnectionToClose()
        {
            // By default the connection is kept open.
            return false;
        }
    }
}
