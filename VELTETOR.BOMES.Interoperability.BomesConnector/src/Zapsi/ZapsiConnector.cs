/*
 * Reads one pin's analog or digital samples from a device and returns them as a list sorted by
 * timestamp. For each read, a client downloads a named data file and then deletes it from the
 * device. A semaphore with one slot serializes that download-and-remove pair with Reinit and
 * Dispose, so the client is not replaced or disposed while a read is using it. When a read fails,
 * a TCP probe of the device URL reports availability to the supplied manager before the exception
 * propagates. The constructor runs Reinit, so Parameters and the client are set before any read.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi
{
    public class ZapsiConnector : IZapsiConnector
    {
        public ZapsiParameters Parameters { get; private set; }

        private ZapsiClient ZapsiClient { get; set; }

        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock: Reinit and Dispose take it
        /// with a blocking Wait, while the reads take it with WaitAsync.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(initialCount: 1);

        public ZapsiConnector(ZapsiParameters parameters)
        {
            Reinit(parameters);
        }

        public void Reinit(ZapsiParameters parameters)
        {
            ElrivioInvalidOperationException.ThrowIfNull(parameters, nameof(parameters));

            try
            {
                _semaphore.Wait();

                Parameters = parameters;

                // The old client is disposed before the replacement is built, so at most one
                // client exists per connector.
                if (ZapsiClient != null)
                {
                    ZapsiClient.Dispose();
                    ZapsiClient = null;
                }

                // The new client is built from the device URL and timeout of the parameters just
                // stored.
                ZapsiClient = new ZapsiClient(Parameters.DeviceUrl, Parameters.Timeout);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Opens and immediately closes a raw TCP connection to the host and port parsed from
        /// DeviceUrl. Any failure, including a malformed URL, returns false instead of throwing; a
        /// URL with no explicit port uses the scheme's default port.
        /// </summary>
        public async Task<bool> PingAsync()
        {
            try
            {
                var uri = new Uri(Parameters.DeviceUrl);
                using var tcpclient = new TcpClient();
                await tcpclient.ConnectAsync(uri.Host, uri.Port);
                return tcpclient.Connected;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the data type; any value other than Digital or Analog throws a
        /// not-supported exception.
        /// </summary>
        public Task<SortedList<DateTime, ISignalValue>> ReadAsync(ZapsiDataType dataType, int pinNumber, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
        {
            if (dataType == ZapsiDataType.Digital) return ReadDigitalAsync(pinNumber, manager, cancellationToken);
            if (dataType == ZapsiDataType.Analog) return ReadAnalogAsync(pinNumber, manager, cancellationToken);
            throw ElrivioNotSupportedException.Create(dataType);
        }

        public async Task<SortedList<DateTime, ISignalValue>> ReadAnalogAsync(int pinNumber, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
        {
            IReadOnlyList<AnalogFileItem> analogData = null;

            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                analogData = await ZapsiClient.DownloadAnalogFileContentAsync(Parameters.AnalogFileName, cancellationToken);
                // The file is removed only after its content has downloaded; if the download
                // throws, the remove is skipped and the file stays on the device.
                await ZapsiClient.RemoveFileAsync(Parameters.AnalogFileName, cancellationToken);
            }
            catch
            {
                // The probe runs while the semaphore is still held, and the original exception is
                // then rethrown unchanged.
                var isAvailable = await PingAsync();
                manager.EnqueueAvailability(isAvailable);
                throw;
            }
            finally
            {
                _semaphore.Release();
            }

            // Conversion -------------------------------------------------------
            var signalValues = new SortedList<DateTime, ISignalValue>();
            foreach (var analogElement in analogData)
            {
                // Every row must contain the requested pin; one row without it aborts the
                // conversion, and no values are returned for that read.
                if (analogElement.AnalogValues.TryGetValue(pinNumber, out var value) == false)
                {
                    throw new InvalidOperationException($"Invalid analog pin number {pinNumber}!");
                }

                // Indexer assignment means that when two rows share a timestamp, the later row's
                // value wins instead of throwing as Add would.
                signalValues[analogElement.Timestamp] = new SignalValue(analogElement.Timestamp, value);
            }

            return signalValues;
        }

        public async Task<SortedList<DateTime, ISignalValue>> ReadDigitalAsync(int pinNumber, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
        {
            IReadOnlyList<DigitalFileItem> digitalData = null;

            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                digitalData = await ZapsiClient.DownloadDigitalFileContentAsync(Parameters.DigitalFileName, cancellationToken);
                await ZapsiClient.RemoveFileAsync(Parameters.DigitalFileName, cancellationToken);
            }
            catch
            {
                var isAvailable = await PingAsync();
                manager.EnqueueAvailability(isAvailable);
                throw;
            }
            finally
            {
                _semaphore.Release();
            }

            // Conversion -------------------------------------------------------
            var signalValues = new SortedList<DateTime, ISignalValue>();
            foreach (var digitalElement in digitalData)
            {
                if (digitalElement.DigitalValues.TryGetValue(pinNumber, out var value) == false)
                {
                    throw new InvalidOperationException($"Invalid digital pin number {pinNumber}!");
                }

                // Rows with a null value for the pin are skipped, so three rows with one null
                // produce two entries.
                if (value != null)
                {
                    signalValues[digitalElement.Timestamp] = new SignalValue(digitalElement.Timestamp, value!.Value);
                }
            }

            return signalValues;
        }

        #region IDisposable

        public bool IsDisposed { get; private set; }

        ~ZapsiConnector()
        {
            Dispose(isDisposingManagedResourcesEnabled: false);
        }

        public void Dispose()
        {
            Dispose(isDisposingManagedResourcesEnabled: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is not consulted: both the finalizer and Dispose dispose the client under the
        /// semaphore, then dispose the semaphore itself.
        /// </summary>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            if (ZapsiClient != null)
            {
                try
                {
                    _semaphore.Wait();
                    ZapsiClient.Dispose();
                    ZapsiClient = null;
                }
                finally
                {
                    _semaphore.Release();
                }
            }

            _semaphore.Dispose();

            IsDisposed = true;
        }

        #endregion

    }
}
