namespace VELTETOR.Enterprise.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VELTETOR.Enterprise.Localization.LocalizationResource", typeof(LocalizationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image cannot be bigger than {0} MB.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_ByteUtils_CheckImageByteArrayMaxSize_Image_bugger_than {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_ByteUtils_CheckImageByteArrayMaxSize_Image_bugger_than", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client disconnected.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Disconnect_ClientDisconnected {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Disconnect_ClientDisconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection was closed by the remote side.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_ReadCallback_ConnectionClosed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_ReadCallback_ConnectionClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bytes to send are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedBytes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data to send are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedData {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_WriteAsync_UndefinedData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bytes to send are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedBytes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data to send are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedData {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpCient_Write_UndefinedData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Establishing asynchronous connection to {0}:{1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_AsyncConnect_EsablishingConnection {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_AsyncConnect_EsablishingConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Host name is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_HostNameUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_HostNameUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_PortLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_PortLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receive timeout cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_RecTimeoutLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_RecTimeoutLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send timeout cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_SendTimeoutLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_BaseTcpClient_SendTimeoutLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Establishing connection to {0}:{1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_Connect_EsablishingConnection {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_Connect_EsablishingConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client connection arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncClientConnected_UndefiendArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncClientConnected_UndefiendArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Received data arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncDataReceived_UndefiendArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnAsyncDataReceived_UndefiendArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client disconnection arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnBeforeDisconnectClient_UndefiendArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnBeforeDisconnectClient_UndefiendArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log message arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnLogMessage_UndefiendArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_OnLogMessage_UndefiendArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receive timeout cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_ReceiveTimeout_TimeoutLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_ReceiveTimeout_TimeoutLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send timeout cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_SendTimeout_TimeoutLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Client_BaseTcpClient_SendTimeout_TimeoutLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receive buffer is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_RecivedBufferUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_RecivedBufferUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TCP client is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_TcpClientUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncServerSideTcpClient_BaseAsyncServerSideTcpClient_TcpClientUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client {0} connected.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnected {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connected clients: {0}, port: {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnectedTo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnectedTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client {0} is connecting.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnecting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_AcceptTcpClientCallback_ClientConnecting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client connection check interval cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_CheckConnectionLessZerro {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_CheckConnectionLessZerro", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client connection timeout cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_ClientConnectionNull {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_ClientConnectionNull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Local IP address is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_IpUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_IpUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port cannot be less than zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_PortLessThanZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_PortLessThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type of the server-side TCP client cannot be null.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_TcpCannotBeNull {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_BaseAsyncTcpServer_TcpCannotBeNull", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection of client {0} terminated after the timeout ({1}).
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CheckClientsConnection_ConnectionTerminated {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CheckClientsConnection_ConnectionTerminated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connection of client {0} closed ({1}).
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CloseClientConnection_ConnectionTerminated {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_CloseClientConnection_ConnectionTerminated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client IP address: {0}{1}
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_ClientIpAddress {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_ClientIpAddress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error: {0}{1}
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_Error {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Seconds since the last client communication: {0}{1}
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_LastClientCommunication {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_LastClientCommunication", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total connection length in seconds: {0}{1}
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_TotalConnectionLength {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_GetTcpClientErrorLog_TotalConnectionLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client to close is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnBeforeCloseClientConnection_UndefinedArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnBeforeCloseClientConnection_UndefinedArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client connection arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnClientConnected_UndefinedArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnClientConnected_UndefinedArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Received data arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnDataReceived_TcpClientUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnDataReceived_TcpClientUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log message arguments are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnLogMessage_UndefinedArguments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_OnLogMessage_UndefinedArguments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server started on {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Started {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Starting server on {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Starting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Start_Starting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server on {0} stopped.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopped {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopped", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stopping server on {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopping {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Stop_Stopping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TCP listener is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_TcpListener_UndefinedListener {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_TcpListener_UndefinedListener", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data to send are not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_BufferUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_BufferUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to TCP client is not defined.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_TcpClientUndefined {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Net_AsyncTcp_Server_BaseAsyncTcpServer_Write_TcpClientUndefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The property must be declared by an interface.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_PropertyInfoExtension_GetInterfacePropertyImplementation_ExceptionMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_PropertyInfoExtension_GetInterfacePropertyImplementation_ExceptionMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type '{0}' is not marked with the attribute '{1}'.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_ProxyObjectTypeExtension_GetProxyObjectMappingAttribute_ExceptionMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_ProxyObjectTypeExtension_GetProxyObjectMappingAttribute_ExceptionMessage", resourceCulture);
            }
        }
    }
}
