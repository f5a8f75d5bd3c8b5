/*
 * Wraps a System.Net.Sockets.TcpClient for one host and port and sends and receives bytes, either
 * blocking or through Begin/End callbacks, reporting progress through events. Connect or
 * AsyncConnect must run first, because they create the client that NetworkStream, ReceiveBuffer
 * and the send and receive methods depend on. AsyncConnect's callback raises AsyncConnected and
 * then starts a read loop. In that loop each completed read stores its byte count in
 * receivedBufferLength, raises AsyncDataReceived with that many bytes of the shared ReceiveBuffer,
 * and issues the next read. Exceptions inside the callbacks are caught and reported through
 * LogMessage, so they do not reach a caller.
 */
using VELTETOR.Enterprise.Net.AsyncTcp.EventArguments;
using System.Net.Sockets;
using VELTETOR.Enterprise.Localization;
using System.Text;

namespace VELTETOR.Enterprise.Net.AsyncTcp.Client
{
    /// <summary>
    /// Holds the connection state (client, lazily fetched stream, receive buffer, last read length)
    /// that the connect, send and receive paths all share, so all of them act on whichever client
    /// the latest Connect or AsyncConnect created.
    /// </summary>
    public abstract class BaseTcpClient : ITcpDisposableClient
    {
        public delegate void AsyncTcpClient_LogMessageHandler(object sender, LogMessageArgs logMessageArgs);
        public delegate void TcpClient_AsyncConnectedHandler(object sender, ClientConnectionArgs clientConnectionArgs);
        public delegate void TcpClient_AsyncDataReceivedHandler(object sender, ReceivedDataArgs receivedDataArgs);
        public delegate void TcpClient_AsyncDataSentHandler(object sender, ClientConnectionArgs clientConnectionArgs);
        public delegate void TcpClient_BeforeDisconnectClientHandler(object sender, ClientConnectionArgs e);
        public delegate void TcpClient_IsNotConnectedHandler(object sender);
        public event TcpClient_AsyncDataReceivedHandler AsyncDataReceived;
        public event AsyncTcpClient_LogMessageHandler LogMessage;
        public event TcpClient_BeforeDisconnectClientHandler BeforeDisconnectClient;
        public event TcpClient_AsyncConnectedHandler AsyncConnected;
        public event TcpClient_AsyncDataSentHandler AsyncDataSent;
        public event TcpClient_IsNotConnectedHandler IsNotConnected;
        private NetworkStream? networkStream;
        /// <summary>
        /// Fetched from the client on first access and cached. Disconnect resets the cache, so the
        /// next connection gets the stream of its new client. Returns null while no client exists.
        /// </summary>
        public NetworkStream? NetworkStream
        {
            get
            {
                if (networkStream == null && TcpClient != null)
                {
                    networkStream = TcpClient.GetStream();
                }
                return networkStream;
            }
        }
        private string hostName;
        public string HostName
        {
            get
            {
                return hostName;
            }
        }
        private int port;
        public int Port
        {
            get
            {
                return port;
            }
        }
        /// <summary>
        /// Converts strings in Write and WriteAsync and is passed to ReceivedDataArgs. Changing it
        /// affects only calls made afterwards.
        /// </summary>
        private Encoding encoding = Encoding.Default;
        public Encoding Encoding
        {
            get
            {
                return encoding;
            }
            set
            {
                encoding = value;
            }
        }
        private TcpClient? tcpClient;
        public TcpClient? TcpClient
        {
            get
            {
                return tcpClient;
            }
        }
        /// <summary>
        /// Reading this property has a side effect: each time it evaluates to false it raises
        /// IsNotConnected. Every guarded send, receive and callback path therefore fires that event
        /// when the client is missing or closed.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool isConnected = ((TcpClient != null) && (TcpClient.Connected));
                if (!isConnected)
                {
                    IsNotConnected?.Invoke(this);
                }
                return isConnected;
            }
        }
        /// <summary>
        /// Zero by default. Connect copies it to the socket as whole milliseconds, where zero means
        /// no timeout. AsyncConnect never applies it, and a value set after connecting does not
        /// reach the current socket.
        /// </summary>
        private TimeSpan receiveTimeout = TimeSpan.FromSeconds(0);
        public TimeSpan ReceiveTimeout
        {
            get
            {
                return receiveTimeout;
            }
            set
            {
                if (value.TotalMilliseconds < 0)
                {
                    throw new ArgumentOutOfRangeException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_ReceiveTimeout_TimeoutLessThanZero);
                }
                receiveTimeout = value;
            }
        }
        private TimeSpan sendTimeout = TimeSpan.FromSeconds(0);
        public TimeSpan SendTimeout
        {
            get
            {
                return sendTimeout;
            }
            set
            {
                if (value.TotalMilliseconds < 0)
                {
                    throw new ArgumentOutOfRangeException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_SendTimeout_TimeoutLessThanZero);
                }
                sendTimeout = value;
            }
        }
        private byte[]? receiveBuffer;
        /// <summary>
        /// Created on first use with the size of the client's ReceiveBufferSize, so it needs an
        /// existing client. It is reused for every read, and Disconnect keeps it, so a later
        /// connection reuses the same array. Only Dispose releases it.
        /// </summary>
        public byte[] ReceiveBuffer
        {
            get
            {
                if (receiveBuffer == null)
                {
                    receiveBuffer = new byte[this.TcpClient!.ReceiveBufferSize];
                }
                return receiveBuffer;
            }
        }
        private int receivedBufferLength;
        /// <summary>
        /// Byte count of the most recent completed read in ReadCallback. Only the first this-many
        /// bytes of ReceiveBuffer are valid data.
        /// </summary>
        public int ReceivedBufferLength
        {
            get
            {
                return receivedBufferLength;
            }
        }
        private bool isCloseClientConnectionOnEmptyRead;
        public bool IsCloseClientConnectionOnEmptyRead
        {
            get { return isCloseClientConnectionOnEmptyRead; }
        }

        /// <summary>
        /// Validates the arguments in order: host name, port, receive timeout, send timeout. The
        /// first failing check throws. A port of 0 passes, since only negative values are rejected.
        /// No connection is made here.
        /// </summary>
        public BaseTcpClient(string hostName, int port, TimeSpan receiveTimeout, TimeSpan sendTimeout)
        {
            if (string.IsNullOrWhiteSpace(hostName))
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_HostNameUndefined);
            }
            if (port < 0)
            {
                throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_PortLessThanZero);
            }
            if (receiveTimeout.TotalMilliseconds < 0)
            {
                throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_RecTimeoutLessThanZero);
            }
            if (sendTimeout.TotalMilliseconds < 0)
            {
                throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_SendTimeoutLessThanZero);
            }
            this.hostName = hostName;
            this.port = port;
            this.receiveTimeout = receiveTimeout;
            this.sendTimeout = sendTimeout;
        }

        /// <summary>
        /// The finalizer goes through the public Dispose, which also suppresses further
        /// finalization of this instance.
        /// </summary>
        ~BaseTcpClient()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the stream before the client and clears each field so a repeated call finds
        /// nothing to close. The flag is not consulted, so the same steps run from the finalizer
        /// and from Dispose().
        /// </summary>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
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
            if (receiveBuffer != null)
            {
                receiveBuffer = null;
            }
        }

        /// <summary>
        /// Hands out only the valid part of the shared buffer. For example, after a read of 5
        /// bytes, ReceivedBufferLength is 5 and Take yields buffer bytes 0 through 4.
        /// </summary>
        private void OnAsyncDataReceived()
        {
            OnAsyncDataReceived(new ReceivedDataArgs(this.TcpClient!, ReceiveBuffer.Take(ReceivedBufferLength), Encoding));
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread. When called from ReadCallback, an
        /// exception from a handler is caught there and logged.
        /// </summary>
        protected virtual void OnAsyncDataReceived(ReceivedDataArgs receivedDataArgs)
        {
            if (receivedDataArgs == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncDataReceived_UndefiendArguments);
            }
            if (AsyncDataReceived != null)
            {
                AsyncDataReceived.Invoke(this, receivedDataArgs);
            }
        }

        protected void OnLogMessage(Types.LogType logType, Exception? e)
        {
            OnLogMessage(new LogMessageArgs(logType, e));
        }

        protected void OnLogMessage(Types.LogType logType, string customMessage)
        {
            OnLogMessage(new LogMessageArgs(logType, customMessage));
        }

        protected void OnLogMessage(Types.LogType logType, Exception? e, string customMessage)
        {
            OnLogMessage(new LogMessageArgs(logType, e, customMessage));
        }

        protected void OnLogMessage(Types.LogType logType, Exception? e, string customMessage, params object[] customMessageArgs)
        {
            OnLogMessage(new LogMessageArgs(logType, e, customMessage, customMessageArgs));
        }

        /// <summary>
        /// All the OnLogMessage overloads end here. Callers of the protected overloads thus reach
        /// LogMessage subscribers through one path that subclasses can override.
        /// </summary>
        protected virtual void OnLogMessage(LogMessageArgs logMessageArgs)
        {
            if (logMessageArgs == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnLogMessage_UndefiendArguments);
            }
            if (LogMessage != null)
            {
                LogMessage.Invoke(this, logMessageArgs);
            }
        }

        protected virtual void OnAsyncClientConnected(ClientConnectionArgs clientConnectionArgs)
        {
            if (clientConnectionArgs == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncClientConnected_UndefiendArguments);
            }
            if (AsyncConnected != null)
            {
                AsyncConnected.Invoke(this, clientConnectionArgs);
            }
        }

        protected virtual void OnBeforeDisconnectClient(ClientConnectionArgs clientConnectionArgs)
        {
            if (clientConnectionArgs == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnBeforeDisconnectClient_UndefiendArguments);
            }
            if (BeforeDisconnectClient != null)
            {
                BeforeDisconnectClient.Invoke(this, clientConnectionArgs);
            }
        }

        protected virtual void OnIsNotConnected()
        {
            if (IsNotConnected != null)
            {
                IsNotConnected.Invoke(this);
            }
        }

        /// <summary>
        /// Creates a fresh client and starts a non-blocking connect. The outcome arrives only
        /// through ConnectCallback, as AsyncConnected or a logged error, not as a return value or
        /// exception.
        /// </summary>
        public void AsyncConnect()
        {
            OnLogMessage(Types.LogType.Info, null, string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_AsyncConnect_EsablishingConnection, HostName, Port));
            this.tcpClient = new TcpClient();
            this.TcpClient!.BeginConnect(HostName, Port, new AsyncCallback(ConnectCallback), null);
        }

        /// <summary>
        /// Blocking connect. Timeouts are copied to the new client before connecting, and
        /// connection failures propagate to the caller as exceptions.
        /// </summary>
        public void Connect()
        {
            OnLogMessage(Types.LogType.Info, null, string.Format(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_Connect_EsablishingConnection, HostName, Port));
            this.tcpClient = new TcpClient();
            this.TcpClient!.ReceiveTimeout = (int)ReceiveTimeout.TotalMilliseconds;
            this.TcpClient!.SendTimeout = (int)SendTimeout.TotalMilliseconds;
            this.TcpClient!.Connect(HostName, Port);
        }

        /// <summary>
        /// Raises BeforeDisconnectClient before closing, so handlers still see the open client.
        /// Afterwards tcpClient and the cached stream are cleared, so IsConnected reports false
        /// until the next connect. Calling it with no client does nothing.
        /// </summary>
        public void Disconnect()
        {
            if (TcpClient != null)
            {
                OnBeforeDisconnectClient(new ClientConnectionArgs(TcpClient));
                this.TcpClient!.Close();
                this.tcpClient = null;
                this.networkStream = null;
                OnLogMessage(Types.LogType.Info, LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Disconnect_ClientDisconnected);
            }
        }

        /// <summary>
        /// Encodes with the current Encoding and sends through the byte overload, so it also does
        /// nothing when not connected.
        /// </summary>
        public void Write(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedData);
            }
            var sendBytes = Encoding.GetBytes(data);
            Write(sendBytes);
        }

        /// <summary>
        /// Blocking send of the whole array. When not connected the data is dropped without an
        /// exception, apart from the IsNotConnected event that IsConnected raises.
        /// </summary>
        public void Write(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedBytes);
            }
            if (IsConnected)
            {
                this.NetworkStream!.Write(bytes, 0, bytes.Length);
            }
        }

        public void WriteAsync(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedData);
            }
            var sendBytes = Encoding.GetBytes(data);
            WriteAsync(sendBytes);
        }

        /// <summary>
        /// Starts a non-blocking send of the whole array. Completion is reported by WriteCallback
        /// through AsyncDataSent, and errors go to LogMessage.
        /// </summary>
        public void WriteAsync(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedBytes);
            }
            if (IsConnected)
            {
                this.NetworkStream!.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(WriteCallback), null);
            }
        }

        /// <summary>
        /// Blocks on one socket receive into the shared buffer and returns a new array of exactly
        /// the bytes read. For example, a 3-byte read yields a 3-element copy. It returns null when
        /// not connected or when the receive returns 0 bytes.
        /// </summary>
        public byte[]? Receive()
        {
            byte[] readData = default!;
            if (IsConnected)
            {
                int bytesRead = this.TcpClient!.Client.Receive(ReceiveBuffer);
                if (bytesRead > 0)
                {
                    readData = new byte[bytesRead];
                    Array.Copy(ReceiveBuffer, 0, readData, 0, bytesRead);
                }
            }
            return readData;
        }

        /// <summary>
        /// Starts a receive on the underlying socket into the shared buffer with ReadCallback as
        /// its completion handler. It does nothing when not connected.
        /// </summary>
        public void ReceiveAsync()
        {
            if (IsConnected)
            {
                this.TcpClient!.Client.BeginReceive(ReceiveBuffer, 0, ReceiveBuffer.Length, SocketFlags.None, new AsyncCallback(ReadCallback), null);
            }
        }

        /// <summary>
        /// Completes the connect begun by AsyncConnect. It raises AsyncConnected and then issues
        /// the first read with ReadCallback as completion. An exception from an AsyncConnected
        /// handler is logged on its own, so the read is still started.
        /// </summary>
        private void ConnectCallback(IAsyncResult result)
        {
            try
            {
                if (IsConnected)
                {
                    this.TcpClient!.EndConnect(result);
                    try
                    {
                        OnAsyncClientConnected(new ClientConnectionArgs(this.TcpClient!));
                    }
                    catch (Exception ex)
                    {
                        OnLogMessage(Types.LogType.Error, ex);
                    }
                    // Starts the receive loop that ReadCallback keeps going.
                    this.NetworkStream!.BeginRead(ReceiveBuffer, 0, ReceiveBuffer.Length, new AsyncCallback(ReadCallback), null);
                }
            }
            catch (Exception ex)
            {
                OnLogMessage(Types.LogType.Error, ex);
            }
        }

        /// <summary>
        /// Finishes a send started by WriteAsync. AsyncDataSent is raised only after EndWrite
        /// returns without throwing.
        /// </summary>
        private void WriteCallback(IAsyncResult result)
        {
            try
            {
                if (IsConnected)
                {
                    this.NetworkStream!.EndWrite(result);
                    AsyncDataSent?.Invoke(this, new ClientConnectionArgs(this.TcpClient!));
                }
            }
            catch (Exception ex)
            {
                OnLogMessage(Types.LogType.Error, ex);
            }
        }

        /// <summary>
        /// One step of the receive loop. It stores the byte count, raises AsyncDataReceived, then
        /// decides whether to close the connection or read again. The next read is issued only
        /// after the handlers return, so the shared buffer is not overwritten while a handler is
        /// still reading it.
        /// </summary>
        private void ReadCallback(IAsyncResult result)
        {
            try
            {
                if (IsConnected)
                {
                    // EndRead gives the byte count of this read, and from here on the rest of the
                    // class reads it through ReceivedBufferLength.
                    this.receivedBufferLength = this.NetworkStream!.EndRead(result);
                    try
                    {
                        OnAsyncDataReceived();
                    }
                    catch (Exception ex)
                    {
                        OnLogMessage(Types.LogType.Error, ex);
                    }
                    // A read of 0 bytes means the remote side closed its end. Unless the flag is
                    // set, the loop stops without closing the connection.
                    if (IsCloseClientConnectionOnEmptyRead && receivedBufferLength == 0)
                    {
                        // Disconnect runs before the closing log message, so
                        // BeforeDisconnectClient handlers still receive the client.
                        Disconnect();
                        OnLogMessage(Types.LogType.Info, null, LocalizationResource.VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_ReadCallback_ConnectionClosed);
                    }
                    else if (receivedBufferLength > 0)
                    {
                        // Re-arms the loop with the same buffer and callback. Each positive-length
                        // read leads to exactly one further read.
                        NetworkStream!.BeginRead(ReceiveBuffer, 0, ReceiveBuffer.Length, new AsyncCallback(ReadCallback), null);
                    }
                }
            }
            catch (Exception ex)
            {
                OnLogMessage(Types.LogType.Error, ex);
            }
        }
    }
}
