/*
 * Talks to an MTConnect agent through an MTClient built from the parameters, and reads numeric
 * values for one data item from its stream documents. A one-slot semaphore serialises Reinit,
 * PingAsync and the reads, so a read never pairs one parameter set with another client.
 * GetProbeAsync runs outside that lock. ReadAsync takes the current-snapshot path, which reports
 * availability to the manager before parsing. Parsing filters the first stream's observations by
 * category and by data item id or name, and it keys the parsed doubles by timestamp.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using MTConnect.Observations;
using MTConnect.Streams;
using System.Net.Sockets;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MTConnect;

public class MTConnector : IMTConnectConnector
{
    public MTConnectParameters Parameters { get; private set; }
    /// <summary>
    /// An initial count of 1 makes this a mutex, and each holder releases it in a finally block.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

    public MTConnector(MTConnectParameters parameters)
    {
        // Setup reuses Reinit, so Parameters and MTClient are set once construction ends.
        Reinit(parameters);
    }

    public void Reinit(MTConnectParameters parameters)
    {
        try
        {
            _semaphore.Wait();
            // The null check runs under the lock, so on null the old parameters and client stay in
            // place.
            ElrivioArgumentException.ThrowIfNull(parameters, nameof(parameters));
            Parameters = parameters;
            MTClient = new MTClient(parameters.DeviceUrl, parameters.DeviceCode, parameters.DocumentFormat);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task<bool> PingAsync()
    {
        try
        {
            await _semaphore.WaitAsync();

            // Only the host and port of the device URL are used, and no MTConnect request is made.
            // A URL without a port gets the scheme default, for example 80 for http.
            var uri = new Uri(Parameters.DeviceUrl);
            using TcpClient tcpClient = new TcpClient();
            await tcpClient.ConnectAsync(uri.Host, uri.Port);
            return tcpClient.Connected;
        }
        catch
        {
            // Any failure, such as a malformed URL or a refused connection, reports the device as
            // unreachable instead of throwing.
            return false;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public Task<global::MTConnect.Devices.IDevicesResponseDocument> GetProbeAsync()
    {
        // This call is not guarded, so it can overlap a Reinit and use either the old client or
        // the new one.
        return MTClient.GetProbeAsync();
    }

    public Task<SortedList<DateTime, ISignalValue>> ReadAsync(MTConnectDataItemCategory category, MTConnectDataItemPropery property,
        string propertyValue, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
    {
        // ReadCurrent is always true, so the sample path is not reached.
        if (ReadCurrent)
        {
            return ReadCurrentAsync(category, property, propertyValue, manager, cancellationToken);
        }
        else
        {
            return ReadHistoricalAsync(category, property, propertyValue, manager, cancellationToken);
        }
    }

    #region privates

    private async Task<SortedList<DateTime, ISignalValue>> ReadCurrentAsync(MTConnectDataItemCategory category,
        MTConnectDataItemPropery property, string propertyValue, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
    {
        // The wait can be cancelled. If it is cancelled before the lock is taken, the exception is
        // raised before the try, so no release happens.
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            var streamsResponseDocument = await MTClient.GetCurrentAsync(cancellationToken);
            if (streamsResponseDocument == null)
            {
                // Availability is recorded before the outcome is known. It is false here before
                // the throw and true below before parsing, so a parse error still counts as
                // available.
                manager.EnqueueAvailability(false);
                throw UnavailableDataSourceException.Create($"url: {Parameters.DeviceUrl}", $"code: {Parameters.DeviceCode}");
            }
            manager.EnqueueAvailability(true);

            return ParseSignalValues(streamsResponseDocument, category, property, propertyValue);
        }
        finally
        {
            _semaphore.Release();
        }

    }

    private async Task<SortedList<DateTime, ISignalValue>> ReadHistoricalAsync(MTConnectDataItemCategory category,
        MTConnectDataItemPropery property, string propertyValue, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            var streamsResponseDocument = await MTClient.GetSampleAsync(cancellationToken);
            if (streamsResponseDocument == null)
            {
                manager.EnqueueAvailability(false);
                // A null sample document raises InvalidOperationException here, not
                // UnavailableDataSourceException.
                throw new InvalidOperationException($"Call GetSampleAsync returned null! Uri: {Parameters.DeviceUrl}");
            }
            manager.EnqueueAvailability(true);

            return ParseSignalValues(streamsResponseDocument, category, property, propertyValue);
        }
        finally
        {
            _semaphore.Release();
        }

    }

    private SortedList<DateTime, ISignalValue> ParseSignalValues(IStreamsResponseDocument streamsResponseDocument,
        MTConnectDataItemCategory category, MTConnectDataItemPropery property, string propertyValue)
    {
        SortedList<DateTime, ISignalValue> data = new SortedList<DateTime, ISignalValue>();

        // Only the first stream is read, and with no streams the result is an empty list.
        var stream = streamsResponseDocument.Streams.FirstOrDefault();
        if (stream != null)
        {
            IEnumerable<IObservation> observations;
            switch (category)
            {
                case MTConnectDataItemCategory.Observation:
                    observations = stream.Observations;
                    break;
                case MTConnectDataItemCategory.Sample:
                    observations = stream.SampleValues;
                    break;
                case MTConnectDataItemCategory.Event:
                    observations = stream.EventValues;
                    break;
                case MTConnectDataItemCategory.Condition:
                    observations = stream.Conditions;
                    break;
                default:
                    // An unknown category throws, and the exception passes through ReadAsync to
                    // the caller.
                    throw ElrivioNotSupportedException.Create(category);
            }

            foreach (var observation in observations.Where(x => !x.IsUnavailable))
            {
                // && binds tighter than ||, so this matches on DataItemId or on Name, whichever
                // the property argument selects.
                if (property == MTConnectDataItemPropery.DataItemId && observation.DataItemId == propertyValue
                    || property == MTConnectDataItemPropery.Name && observation.Name == propertyValue)
                {
                    // The Result value becomes null when blank. Results that double.TryParse
                    // rejects, such as text events, are dropped.
                    var valueStr = observation.GetValue("Result").TrimToNull()?.CorrectNumberDecimalSeparator();
                    if (valueStr != null && double.TryParse(valueStr, out var value))
                    {
                        // The indexer overwrites existing keys. If two observations share a
                        // timestamp, the one enumerated later wins, where Add would throw instead.
                        data[observation.Timestamp] = new SignalValue(observation.Timestamp, value);
                    }
                }
            }
        }

        return data;
    }
    #endregion

    private MTClient MTClient { get; set; }

    private bool ReadCurrent => true;

    #region IDisposable

    public void Dispose()
    {
        // Only the semaphore is released here. Any later call that waits on it throws
        // ObjectDisposedException.
        _semaphore.Dispose();
        GC.SuppressFinalize(this);
    }

    #endregion
}
