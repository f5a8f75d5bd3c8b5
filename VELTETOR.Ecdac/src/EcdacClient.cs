using VELTETOR.Ecdac.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;

namespace VELTETOR.Ecdac
{
    /// <summary>
    /// Singleton static class the handles creation and management of ECDAC connections as well as setup of ECDAC instance.
    /// 
    /// </summary>
    public static class EcdacClient
    {
        /// <summary>
        /// Serializes native setup, teardown and the rebuilding of the connection bag, which are
        /// not atomic on their own.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// TCP mode that defines the role of ECDAC (TCP client or server)
        /// </summary>
        /// <remarks>Change the TCP mode BEFORE creating the first connection. The ECDAC library assumes only one TCP mode.</remarks>
        public static TcpMode TcpMode { get; set; } = TcpMode.Active;
        /// <summary>
        /// ConcurrentBag has no removal of a given item, so RemoveConnection rebuilds the bag under
        /// the lock.
        /// </summary>
        private static ConcurrentBag<EcdacConnection> Connections { get; } = new ConcurrentBag<EcdacConnection>();
        /// <summary>
        /// IntPtr.Zero means the native library has not been loaded yet; once loaded it is never
        /// reset here.
        /// </summary>
        private static IntPtr LibraryHandle { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Null means logging is off; every call site uses the null-conditional operator.
        /// </summary>
        internal static Logging.EcdacLogger Logger { get; set; }
        /// <summary>
        /// Number of active connections
        /// </summary>
        public static int ConnectionCount { get { return Connections.Count; } }

        /// <summary>
        /// This flag is never read or set in this class; start state follows the connection count.
        /// </summary>
        private static bool IsStarted { get; set; }

        /// <summary>
        /// Retrieves an array of all current connections.
        /// </summary>
        /// <returns>An array of <see cref="EcdacConnection"/> instances representing all active connections.
        /// Returns an empty array if there are no connections.</returns>
        public static EcdacConnection[] GetConnections()
        {
            // Returns a snapshot, so connections added or removed later do not affect the array.
            return Connections.ToArray();
        }

        /// <summary>
        /// Sets the action to be executed when a log event occurs.
        /// </summary>
        /// <remarks>This method allows you to specify a custom action to handle log events. The action
        /// will receive an <see cref="EcdacLog"/> object, which contains details about the log event.</remarks>
        /// <param name="action">The action to execute when a log event is triggered. This parameter, once executed, will then receive an <see cref="EcdacLog"/> object 
        /// containing details about the log message.</param>
        public static void SetupLogging(Action<EcdacLog> action)
        {
            // Passing null switches logging off for all later calls.
            if (action != null)
            {
                Logger = new EcdacLogger(action);
            }
            else
            {
                Logger = null;
            }
        }
        /// <summary>
        /// Creates and configures a new ECDAC connection.
        /// </summary>
        /// <remarks>When the first connection is created, the <see cref="TcpMode"/> (specified in <see cref="EcdacClient"/>) is applied
        /// to control the role of the library (TCP client or TCP server) for all created connections.
        /// The library assumes only one <see cref="TcpMode"/> for all connections and will apply it for all connections, not just the first one.</remarks>
        /// <param name="localAddress">The local network address to bind the connection to. If <see langword="null"/>, the default address is
        /// used.</param>
        /// <param name="localAddress2">An optional secondary local network address to bind the connection to.</param>
        /// <param name="enableLogging">A value indicating whether logging is enabled for the connection. If <see langword="true"/>, connection-related
        /// events will be logged.</param>
        /// <param name="endPointType">The type of endpoint to create for the connection. Determines whether the client behaves as a TCP server
        /// or client.</param>
        /// <returns>An <see cref="EcdacConnection"/> instance representing the configured connection.</returns>
        /// <exception cref="InvalidOperationException">Thrown if a connection with the same local address already exists.</exception>
        public static EcdacConnection CreateConnection(HostAddress localAddress = null, HostAddress localAddress2 = null, bool enableLogging = false, EndPointType endPointType = EndPointType.EP_TYPE_TCP_CLIENT)
        {
            // The lock covers the whole sequence, from the duplicate check to adding the
            // connection, so two callers cannot register the same local address.
            lock (_lock)
            {
                var localAddressString = localAddress?.FullName ?? "Default";
                Logger?.Log(LoggingLevel.Debug, $"Creating connection (localAddress: {localAddressString})", null, null, LoggingSource.ELRIVIO);

                // The DLL is loaded only on the first call.
                if(LibraryHandle == IntPtr.Zero)
                {
                    var loadDllMessage = "Loading c++ libecdac.dll";
                    Logger?.Log(LoggingLevel.Debug, loadDllMessage, null, null, LoggingSource.ELRIVIO);
                    
                    LibraryHandle = NativeMethods.LoadEcdacDll();

                    Logger?.Log(LoggingLevel.Debug, "Starting ECDAC", null, null, LoggingSource.ELRIVIO);
                    
                }
                // Start is called on every creation, not only after the load.
                NativeMethods.Start();

                // Only non-null addresses are compared, so any number of default-address
                // connections may exist.
                if (localAddress != null && Connections.Any(x => x.LocalAddress?.FullName == localAddress.FullName))
                {
                    // Native state has already been started at this point; throwing here does not
                    // undo it.
                    throw new InvalidOperationException($"Connection with local address ({localAddress.FullName}) already exists!");
                }

                Logger?.Log(LoggingLevel.Debug, $"Setting TcpMode to {TcpMode}", null, null, LoggingSource.ELRIVIO);
                // The current TcpMode is applied on every creation, so changing it between
                // connections changes the mode for all of them.
                NativeMethods.SetMode(TcpMode);

                Logger?.Log(LoggingLevel.Debug, $"Activating connections", null, null, LoggingSource.ELRIVIO);
                NativeMethods.Activate();

                Logger?.Log(LoggingLevel.Debug, $"Adding local end point ({localAddressString})", null, null, LoggingSource.ELRIVIO);
                // Null addresses are passed to the native side as empty strings.
                var connectionHandle = NativeMethods.AddLocalEndPoint(endPointType, localAddress?.FullName ?? "", localAddress2?.FullName ?? "", enableLogging, true);
                var connection = new EcdacConnection(connectionHandle, localAddress)
                {
                    LoggingEnabled = enableLogging,
                    ConnectionType = endPointType,
                    LocalAddress2 = localAddress2
                };

                
                // The connection is registered only after the native endpoint exists, so a failed
                // native call leaves no entry behind.
                Connections.Add(connection);

                Logger?.Log(LoggingLevel.Debug, $"ECDAC connection was sucessfully created", null, null, LoggingSource.ELRIVIO);

                return connection;
            }
        }

        /// <summary>
        /// Removes all established ECDAC connections.
        /// </summary>
        /// <remarks>This method attempts to remove all connections currently tracked by
        /// the ECDAC client. If the method is called when no connections exist, it has no effect.</remarks>
        public static void RemoveAllConnections()
        {
            // Iterates over a snapshot because RemoveConnection rebuilds the bag while the loop
            // runs.
            Logger?.Log(LoggingLevel.Debug, $"Removing all connections", null, null, LoggingSource.ELRIVIO);
            foreach (var connection in Connections.ToArray())
            {
                // When the last connection goes, this call also deactivates and stops the native
                // library.
                RemoveConnection(connection);
            }
        }

        /// <summary>
        /// Removes the specified connection from the active connection list and releases associated resources.
        /// </summary>
        /// <remarks>After removing the specified connection, if no connections remain, the method
        /// deactivates the ECDAC client. This ensures resources are released when all connections are removed. This
        /// method should be called to properly clean up ECDAC connections when they are no longer needed.</remarks>
        /// <param name="connection">The ECDAC connection to remove. Must not be null.</param>
        public static void RemoveConnection(EcdacConnection connection)
        {
            // This log runs outside the lock, so it may appear before a concurrent operation
            // finishes.
            Logger?.Log(LoggingLevel.Debug, $"Removing {connection}", null, null, LoggingSource.ELRIVIO);
            lock (_lock)
            {
                // If no connections exist, the call does nothing, so Deactivate and Stop are not
                // repeated.
                if (Connections.Count > 0)
                {
                    var remainingConnections = Connections.ToArray();

                    // Because the bag is emptied and refilled with every item except the target,
                    // removal is by reference.
                    Connections.Clear();

                    foreach (var item in remainingConnections)
                    {
                        if (item != connection)
                        {
                            Connections.Add(item);
                        }
                        else
                        {
                            Logger?.Log(LoggingLevel.Debug, $"Deleting local end point for {connection}", null, null, LoggingSource.ELRIVIO);
                            // Only a connection found in the bag has its native endpoint deleted;
                            // an unknown connection is ignored.
                            NativeMethods.deleteLocalEndPoint(connection.ConnectionHandle);
                        }
                    }
                    // Also true when the removed connection was not tracked and the bag held only
                    // itself, so the check follows the rebuilt bag.
                    if (Connections.Count == 0)
                    {
                        Logger?.Log(LoggingLevel.Debug, "Deactivating ECDAC", null, null, LoggingSource.ELRIVIO);
                        // The library is deactivated before it is stopped; the next
                        // CreateConnection starts and activates it again.
                        NativeMethods.Deactivate();

                        Logger?.Log(LoggingLevel.Debug, "Stopping ECDAC", null, null, LoggingSource.ELRIVIO);
                        NativeMethods.Stop();
                    }
                }
            }
        }
    }
}
