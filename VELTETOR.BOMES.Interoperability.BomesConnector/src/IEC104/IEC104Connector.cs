/*
 * Connects board listeners to IEC 104 data points through one ECDAC connection shared by every
 * instance in the process. Subscribing reuses or adds the link for the host and port and the
 * device for the station address, records the listener, marks the instance active, registers a
 * single shared change handler and calls StartCommunication. That handler passes each change to
 * every active connector, and each connector forwards sent data objects of its own device to its
 * active listeners, dropping listeners whose node is gone, disposed or inactive. Channel state
 * events become availability entries and diagnostics messages. Unsubscribing and disposal remove
 * the device, link, handler and connection only when no other active connector still uses them,
 * and all of these steps run under one static lock.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Ecdac;
using VELTETOR.Ecdac.Logging;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.IEC104
{
    public class IEC104Connector : IIEC104Connector
    {
        /// <summary>
        /// Key for the one change handler shared by all connectors; it is checked before
        /// registering and before removing, so at most one is registered.
        /// </summary>
        private const string CHANGE_HANDLER_ID = "BOMES";

        /// <summary>
        /// Static lock shared by all instances; it guards the static connection and the link and
        /// device bookkeeping across connectors.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Created on the first subscribe of any instance and cleared once the connection holds no
        /// IEC104 link.
        /// </summary>
        private static EcdacConnection? Connection { get; set; }
        /// <summary>
        /// Set after ECDAC logging is hooked up, so later constructions skip the setup.
        /// </summary>
        private static bool IsLoggingEnabled { get; set; }
        private static ILogger? EcdacLogger { get; set; }
        /// <summary>
        /// Used as a set, and every stored value is 0. It holds the connectors that have at least
        /// one listener; the shared change handler iterates it, and unsubscribing checks it to
        /// decide whether a device, link or handler is still in use.
        /// </summary>
        private static ConcurrentDictionary<IEC104Connector, byte> ActiveConnectors { get; } = new ConcurrentDictionary<IEC104Connector, byte>();

        private ILogger Logger { get; }

        public IEC104Parameters Parameters { get; }

        /// <summary>
        /// Set on subscribe and cleared when the last listener leaves; its handle decides which
        /// incoming changes belong to this instance.
        /// </summary>
        private VELTETOR.Ecdac.IEC104Device? Device { get; set; }

        /// <summary>
        /// Listener id mapped to the availability manager and diagnostics passed in on subscribe.
        /// </summary>
        private ConcurrentDictionary<int, ListenerInfo> SubscribedListeners { get; } = new ConcurrentDictionary<int, ListenerInfo>();

        public IEC104Connector(IEC104Parameters parameters)
        {
            Logger = ElrivioLogger.Get(this);

            IsDisposed = false;
            Parameters = parameters;

            if (IsLoggingEnabled == false)
            {
                if (EcdacLogger == null)
                {
                    EcdacLogger = ElrivioLogger.Get(typeof(EcdacClient));
                }

                EcdacClient.SetupLogging(log =>
                {
                    // Any ECDAC level other than the four known ones is logged as Debug.
                    var logLevel = log.Level switch
                    {
                        LoggingLevel.Debug => LogLevel.Debug,
                        LoggingLevel.Information => LogLevel.Information,
                        LoggingLevel.Warning => LogLevel.Warning,
                        LoggingLevel.Error => LogLevel.Error,
                        _ => LogLevel.Debug
                    };

                    EcdacLogger.Log(logLevel, LogSections.IEC104, log.Exception, log.Message);
                });

                IsLoggingEnabled = true;
            }
        }

        public Task SubscribeAsync(int listenerId, IBoardDiagnostics diagnostics, DataSourceAvailabilityManager manager)
        {
            // Taken here rather than inside Add104Link, so the connection, link, device and
            // handler setup runs as one step against other subscribes and unsubscribes.
            lock (_lock)
            {
                Add104Link(listenerId, diagnostics, manager);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unsubscribes from an IEC104 object.
        /// </summary>
        /// <returns>Task object representing this method</returns>
        public Task UnsubscribeAsync(int listenerId)
        {
            // With no shared connection there is nothing to release, so the call only completes.
            if (Connection is not null)
            {
                UnsubscribeCore(listenerId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the listener. When this instance has no listeners left, its device and link are
        /// deleted unless another active connector still uses them. When the shared connection has
        /// no IEC104 link left, it is removed and its event unhooked. Connection must be non-null
        /// on entry.
        /// </summary>
        private void UnsubscribeCore(int listenerId)
        {
            lock (_lock)
            {
                var link = Connection.FindLink(Parameters.Host, Parameters.Port);

                // An id that is not present (such as int.MinValue from Dispose) removes nothing,
                // but the checks below still run.
                SubscribedListeners.TryRemove(listenerId, out _);

                if (SubscribedListeners.IsEmpty)
                {
                    ActiveConnectors.TryRemove(this, out _);
                    // Once this instance has no listeners, it stops receiving channel state
                    // events.
                    Connection.ChannelStateChanged -= Connection_ChannelStateChanged;
                }

                if (link is not null && SubscribedListeners.IsEmpty)
                {
                    // The shared change handler is removed only when no connector at all remains
                    // active.
                    if (ActiveConnectors.IsEmpty && Connection.IsChangeHandlerRegistered(CHANGE_HANDLER_ID))
                    {
                        Connection.RemoveChangeHandler(CHANGE_HANDLER_ID, false);
                    }

                    // This instance was removed from ActiveConnectors above, so it is not in the
                    // result. Example: A (address 1) and B (address 2) on the same host and port;
                    // when A leaves, device 1 is deleted and the link stays for B.
                    var others = ActiveConnectors.Keys.Where(c => Equals(c.Parameters.Host, Parameters.Host) && Equals(c.Parameters.Port, Parameters.Port)).ToArray();
                    Device = null;
                    if (others.Any(c => Equals(c.Parameters.Address, Parameters.Address)) == false)
                    {
                        link.DeleteDevice(Parameters.Address);
                    }
                    if (others.Length == 0)
                    {
                        Connection.Delete104Link(link);
                    }
                }

                // Checked even when this instance deleted nothing, so the connection goes once the
                // last link anywhere is gone.
                if (Connection.HasIEC104Link() == false)
                {
                    EcdacClient.RemoveConnection(Connection);
                    Connection.ChannelStateChanged -= Connection_ChannelStateChanged;
                    Connection = null;
                }
            }
        }

        public Task<bool> PingAsync()
        {
            // The IEC 104 connector is explicitly async - ECDAC handles it.
            // So there is no point in ping'ing every time - we just say yes, it is connected.
            return Task.FromResult(true);
        }

        private void Add104Link(int listenerId, IBoardDiagnostics diagnostics, DataSourceAvailabilityManager availabilityManager)
        {
            if (Connection is null)
            {
                Connection = EcdacClient.CreateConnection();
            }
            // Detaching before attaching leaves exactly one subscription of this instance's
            // handler, even when it subscribes several times.
            Connection.ChannelStateChanged -= Connection_ChannelStateChanged;
            Connection.ChannelStateChanged += Connection_ChannelStateChanged;

            var options = new IEC104LinkOptions
            {
                K = Parameters.K,
                T1 = Parameters.T1,
                T2 = Parameters.T2,
                T3 = Parameters.T3,
                W = Parameters.W
            };

            var boardAddress = new HostAddress(Parameters.Host, Parameters.Port);
            var link = Connection.Add104Link(options, boardAddress);
            // A device already on the link for this address is reused, so connectors with the same
            // station address share it.
            Device = link.FindDevice(Parameters.Address);

            if (Device is null)
            {
                Device = link.AddDevice(
                    Parameters.Address,
                    Parameters.TimeZone,
                    31,
                    30,
                    0,
                    false);
            }

            // Subscribing again with the same id replaces its entry.
            SubscribedListeners[listenerId] = new ListenerInfo
            {
                AvailabilityManager = availabilityManager,
                BoardDiagnostics = diagnostics!
            };
            ActiveConnectors[this] = 0;

            // One handler serves every connector; HandleChangesForAllConnectorsAsync fans the
            // change out.
            if (Connection.IsChangeHandlerRegistered(CHANGE_HANDLER_ID) == false)
            {
                Connection.RegisterChangeHandler(CHANGE_HANDLER_ID, HandleChangesForAllConnectorsAsync);
            }

            Connection.StartCommunication();
        }

        private static async Task HandleChangesForAllConnectorsAsync(EcdacChange change, CancellationToken cancellationToken)
        {
            // The snapshot allows connectors to be removed while the loop runs. Awaiting each in
            // turn finishes one connector's listeners before the next starts.
            foreach (var connector in ActiveConnectors.Keys.ToArray())
            {
                await connector.HandleChangesForConnectionAsync(change, cancellationToken);
            }
        }

        private async Task HandleChangesForConnectionAsync(EcdacChange change, CancellationToken cancellationToken)
        {
            // Only sent data objects whose device handle matches this instance's device reach the
            // listeners.
            if (change.Category == ChangeCategory.DataObjectSent &&
                Device is not null &&
                change.Device is not null &&
                change.Device.DeviceHandle == Device.DeviceHandle &&
                SubscribedListeners.IsEmpty == false)
            {
                // We cannot enumerate the concurrent dictionary, we need a copy we can enumerate
                KeyValuePair<int, ListenerInfo>[] listeners = SubscribedListeners.ToArray();

                foreach (KeyValuePair<int, ListenerInfo> kvp in listeners)
                {
                    var iec104Listener = MonitoringBoardRunner.Instance.GetLoadedProcessingNode(kvp.Key) as IEC104Listener;
                    if (iec104Listener is null || iec104Listener.ElrivioSession.IsDisposed || iec104Listener.MonitoringBoard.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Inactive)
                    {
                        // A missing listener, a disposed session or an inactive board ends the
                        // subscription; if it was the last listener, this may also delete the
                        // device and link.
                        UnsubscribeCore(iec104Listener?.Id ?? kvp.Key);
                        continue;
                    }

                    // Boards in any other status are skipped but stay subscribed.
                    if (iec104Listener.MonitoringBoard.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Active)
                    {
                        // The change's own timestamp is preferred; the receive time is used only
                        // when it is missing.
                        var dateReceived = change.Timestamp ?? change.DateReceived;
                        // await execution, so the within an on-board sequence the order is right
                        if (iec104Listener.CanBeExecuted(dateReceived, change.IOAddress))
                        {
                            await iec104Listener.ExecuteAsync(dateReceived, change.Value, change.IsError, change.Flags.ToString(), cancellationToken);
                        }
                    }
                }
            }
        }

        private void Connection_ChannelStateChanged(object? sender, ChannelStateEventArgs e)
        {
            // We don't do anything if we are no longer subscribed
            if (SubscribedListeners.IsEmpty == false)
            {
                lock (_lock)
                {
                    // Only Open counts as available; every other state is treated as closed.
                    bool available = e.ChannelState switch
                    {
                        ChannelState.Open => true,
                        _ => false
                    };

                    // We cannot enumerate the concurrent dictionary, we need a copy we can enumerate
                    KeyValuePair<int, ListenerInfo>[] listeners = SubscribedListeners.ToArray();
                    // Availability is queued and logged once per event, from the first listener
                    // that has an availability manager, while diagnostics are written for every
                    // listener.
                    bool isFirstValue = true;

                    foreach (var kvp in listeners)
                    {
                        var info = kvp.Value;
                        // Falls back to the identifier composed from the parameters when the entry
                        // has no manager.
                        var dataSource = info?.AvailabilityManager.DataSource ?? Parameters.ComposeDataSourceIdentifier();
                        var logMessage = available ? $"DataSource '{dataSource}' is available (ChannelState = Open)" : $"[ERROR] DataSource '{dataSource}' is unavailable (ChannelState = Closed)";

                        if (isFirstValue && info.AvailabilityManager is not null)
                        {
                            info.AvailabilityManager.EnqueueAvailability(available);
                            if (available)
                            {
                                Logger.LogInformation(LogSections.IEC104, logMessage);
                            }
                            else
                            {
                                Logger.LogError(LogSections.IEC104, logMessage);
                            }

                            isFirstValue = false;
                        }

                        if (available)
                        {
                            info.BoardDiagnostics?.WriteInfo(logMessage);
                        }
                        else
                        {
                            info.BoardDiagnostics?.WriteError(logMessage);
                        }
                    }
                }
            }
        }

        public bool IsDisposed { get; private set; }

        ~IEC104Connector()
        {
            // Dispose(false) runs the same teardown as Dispose(true); the flag changes nothing in
            // Dispose(bool).
            Dispose(isDisposingManagedResourcesEnabled: false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            if (Connection is not null)
            {
                // UnsubscribeCore takes the same lock again; C# lock is re-entrant on one thread,
                // so this does not block.
                lock (_lock)
                {
                    if (SubscribedListeners.IsEmpty)
                    {
                        // If this was part an old on-board we do not have its ListenerId,
                        // so we need to use MinValue to indicate this
                        // Calling UnsubscribeCore will change SubscribedIdentifiers, so we need a copy
                        UnsubscribeCore(int.MinValue);
                    }
                    else
                    {
                        foreach (var id in SubscribedListeners.Keys.ToArray())
                        {
                            // Each call removes one listener; the call that empties the dictionary
                            // also releases the device, link, handler or connection when nothing
                            // else uses them.
                            UnsubscribeCore(id);
                        }
                    }
                }
            }
            // Set even when there was no connection to release.
            IsDisposed = true;
        }
    }
}
