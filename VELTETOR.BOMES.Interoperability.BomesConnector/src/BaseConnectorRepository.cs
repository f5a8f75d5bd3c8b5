/*
 * Keeps one connector per device id in a dictionary and guards every read and change with a
 * single-slot SemaphoreSlim, so only one repository operation runs at a time. Derived classes
 * supply how connectors are built, how they are reconfigured and which device ids are still in
 * use. The public methods call these hooks only while holding the semaphore. GetConnector creates
 * connectors lazily, while UpdateConnectors and CleanConnectors act only on existing entries.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector
{
public abstract class BaseConnectorRepository<DeviceParameters, Connector>
    where DeviceParameters : DataSourceParameters
    where Connector : class, IDeviceConnector<DeviceParameters>
{
    #region Fields

    /// <summary>
    /// An initial count of 1 makes this a mutex, but it is not reentrant: a method that already
    /// holds it must read the dictionary directly rather than call TryGetConnector, or it would
    /// block forever.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

    #endregion

    #region Properties

    /// <summary>
    /// Dictionary is not thread-safe; every lookup and change holds the semaphore.
    /// </summary>
    private Dictionary<string, Connector> Connectors { get; } = [];

    #endregion

    #region Methods

    #region Private Methods

    /// <summary>
    /// Holds the semaphore only for one lookup, so callers that act on the result take it again and
    /// repeat the lookup, because the entry can change in between.
    /// </summary>
    private bool TryGetConnector(string deviceId, out Connector connector)
    {
        this._semaphore.Wait();

        try
        {
            return this.Connectors.TryGetValue(deviceId, out connector);
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    #endregion

    #region Protected Methods

    protected abstract Connector CreateConnectorCore(DeviceParameters device);

    protected abstract void UpdateConnectorCore(DeviceParameters device, Connector connector);

    protected abstract IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes);

    #endregion

    #region Public Methods

    /// <summary>
    /// The connector is keyed by parameters.DeviceId alone, so a later call with the same id
    /// returns the stored instance even if other parameters differ; in this class new parameters
    /// reach it only through UpdateConnectors.
    /// </summary>
    public Connector GetConnector(DeviceParameters parameters)
    {
        // Quick lookup under a short hold of the semaphore; the second lookup under the semaphore
        // keeps two callers from both creating a connector.
        if (!this.TryGetConnector(parameters.DeviceId, out var connector))
        {
            try
            {
                this._semaphore.Wait();

                if (!this.Connectors.TryGetValue(parameters.DeviceId, out connector))
                {
                    connector = this.CreateConnectorCore(parameters);
                    this.Connectors[parameters.DeviceId] = connector;
                }
            }
            finally
            {
                this._semaphore.Release();
            }
        }

        return connector;
    }

    /// <summary>
    /// Does nothing when no connector exists for the id; it never creates one.
    /// </summary>
    public void UpdateConnectors(DeviceParameters parameters)
    {
        if (this.TryGetConnector(parameters.DeviceId, out var connector))
        {
            try
            {
                this._semaphore.Wait();

                if (this.Connectors.TryGetValue(parameters.DeviceId, out connector))
                {
                    this.UpdateConnectorCore(parameters, connector);
                }
            }
            finally
            {
                this._semaphore.Release();
            }
        }
    }

    public void CleanAllConnectors()
    {
        try
        {
            this._semaphore.Wait();

            // ToArray takes a snapshot first, because removing from a Dictionary while enumerating
            // it throws InvalidOperationException. Entries are removed by
            // connector.Parameters.DeviceId, which must match the key they were stored under.
            foreach (var connector in this.Connectors.Values.ToArray())
            {
                this.Connectors.Remove(connector.Parameters.DeviceId);
                (connector as IDisposable)?.Dispose();
            }
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    public void CleanConnectors(DeviceParameters parameters)
    {
        if (this.TryGetConnector(parameters.DeviceId, out var connector))
        {
            try
            {
                this._semaphore.Wait();

                if (this.Connectors.TryGetValue(parameters.DeviceId, out connector))
                {
                    (connector as IDisposable)?.Dispose();
                    this.Connectors.Remove(parameters.DeviceId);
                }
            }
            finally
            {
                this._semaphore.Release();
            }
        }
    }

    /// <summary>
    /// The semaphore stays held across the ping, so other repository calls wait until it finishes.
    /// A stored connector is matched by endpoint, not by device id. Otherwise a temporary connector
    /// is created, never stored, and disposed in finally.
    /// </summary>
    public async Task<bool> PingAsync(DeviceParameters parameters)
    {
        Connector temporaryConnector = null;

        try
        {
            await this._semaphore.WaitAsync();

            var existingConnector =
                this.Connectors.Values.FirstOrDefault(x => x.Parameters.HasSameEndPoint(parameters));

            if (existingConnector != null)
            {
                return await existingConnector.PingAsync();
            }

            temporaryConnector = this.CreateConnectorCore(parameters);

            return await temporaryConnector.PingAsync();
        }
        finally
        {
            (temporaryConnector as IDisposable)?.Dispose();
            this._semaphore.Release();
        }
    }

    public void CleanUnusedConnectors(ProcessingNode[] nodes)
    {
        try
        {
            this._semaphore.Wait();

            var usedDeviceIds = this.GetDeviceIds(nodes).ToArray();

            foreach (var item in this.Connectors.ToArray())
            {
                if (!usedDeviceIds.Contains(item.Key))
                {
                    this.Connectors.Remove(item.Key);

                    // A failed cast or Dispose is logged and the loop goes on, so one connector
                    // cannot stop the rest from being pruned; its entry is already removed by
                    // then.
                    try
                    {
                        ((IDisposable)item.Value).Dispose();
                    }
                    catch (Exception ex)
                    {
                        ElrivioLogger.Get(this).LogError(ex);
                    }
                }
            }
        }
        finally
        {
            this._semaphore.Release();
        }
    }

    #endregion

    #endregion
}
} // namespace VELTETOR.BOMES.Interoperability.BomesConnector
