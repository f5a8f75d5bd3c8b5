/*
 * Reads and writes Modbus values through one FluentModbus client that is created lazily from the
 * parameters and discarded whenever it might be stale. A one-slot semaphore serializes Reinit,
 * PingAsync and ReadAsync, each of which owns the client while it runs; the write methods act on
 * whatever client exists at the time. A read connects, reports availability to the manager,
 * dispatches on register kind and data type, widens the value to double and returns it as a
 * one-entry sorted list keyed by the execution date. Without KeepConnection the client is disposed
 * after every read. A ping keeps an already connected client, and otherwise probes with a fresh
 * client and disposes it afterwards.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using FluentModbus;
using System.Net;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Modbus
{
    public class ModbusConnector : IModbusConnector
    {
        /// <summary>
        /// Null until Connect creates it, and set back to null by Reinit, by pings that did not
        /// find a connected client, by reads without KeepConnection, and by disposal.
        /// </summary>
        public ModbusClient? ModbusClient { get; private set; }
        public ModbusParameters Parameters { get; private set; }

        /// <summary>
        /// An initial count of 1 makes it a mutex. It is not re-entrant, so Connect, which is
        /// called while it is held, does not take it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1);

        public ModbusConnector(ModbusParameters parameters)
        {
            Reinit(parameters);
        }

        public void Reinit(ModbusParameters parameters)
        {
            // Null parameters throw before the semaphore is touched and leave the old state as it
            // was.
            ElrivioArgumentException.ThrowIfNull(parameters, nameof(parameters));

            try
            {
                _semaphore.Wait();

                // Because the swap happens under the semaphore, a read in progress finishes with
                // the client built from the old parameters.
                Parameters = parameters;

                // As the host may have changed we could have a stale Modbus client
                // that blocks any further connection attempts. To fix this we will
                // dispose it (it will be renewed when required).
                if (ModbusClient != null)
                {
                    ModbusClient.Dispose();
                    ModbusClient = null;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> PingAsync()
        {
            // Stays true on every path except finding an already connected client, so the finally
            // block disposes probe clients, including after failures.
            bool releaseClient = true;

            try
            {
                await _semaphore.WaitAsync();

                // A live client is returned untouched and stays available for later reads.
                if (ModbusClient is not null && ModbusClient.IsConnected)
                {
                    releaseClient = false;
                    return true;
                }

                ModbusClient?.Dispose();
                ModbusClient = null;

                // Anything Connect throws, such as a FormatException for a host name, turns into
                // false in the catch.
                Connect();

                // The fresh client is disposed in finally right after this result is read, so a
                // successful ping leaves no client behind.
                return ModbusClient!.IsConnected;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (releaseClient)
                {
                    ModbusClient?.Dispose();
                    ModbusClient = null!;
                }

                _semaphore.Release();
            }
        }

        /// <summary>
        /// Creates the client only when none exists, then connects it; the reads hold the
        /// semaphore, a writer (the Modbus simulator) calls it before writing.
        /// Host must be a literal IP address, since IPAddress.Parse throws FormatException on a
        /// host name.
        /// </summary>
        public void Connect()
        {
            if (ModbusClient is null)
            {
                // The client is built from the parameters at this moment; Reinit nulls the client
                // so new parameters take effect on the next call.
                var ipAddress = IPAddress.Parse(Parameters.Host);
                ModbusClient = new ModbusClient(ipAddress, Parameters.Port, ToModbusEndianness(Parameters.DeviceEndianness));
            }

            // Also called for an existing client, which keeps the same client and endianness.
            ModbusClient.Connect();
        }

        public async Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted, ModbusIOType modbusIOType, ModbusDataType modbusDataType, int unitIdentifier, int startAddress, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
        {
            // Stays 0 only if no branch assigns it; every path that reaches the return has either
            // assigned it or thrown.
            double readValueAsDouble = 0;

            // Waited before the try, so a cancelled wait throws without reaching the finally and
            // does not release a slot it never took.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                try
                {
                    Connect();
                    // With KeepConnection the client from the last read is reused here; otherwise
                    // Connect builds a new one.
                    manager.EnqueueAvailability(ModbusClient.IsConnected);
                }
                catch
                {
                    // A failed connect is queued as unavailable and then rethrown; the finally
                    // below still disposes the client unless KeepConnection is set.
                    manager.EnqueueAvailability(false);

                    throw;
                }

                switch (modbusIOType)
                {
                    case ModbusIOType.AnalogInput:
                        readValueAsDouble = await GetValueFromAnalogInputAsync(modbusDataType, unitIdentifier, startAddress);
                        break;
                    case ModbusIOType.DigitalInput:
                        readValueAsDouble = await ReadValueFromDigitalInputAsync(unitIdentifier, startAddress);
                        break;
                    case ModbusIOType.HoldingRegister:
                        readValueAsDouble = await GetValueFromHoldingRegisterAsync(modbusDataType, unitIdentifier, startAddress);
                        break;
                    default:                    
                        // Availability has already been reported as true at this point, so an
                        // unsupported IO type throws only after the manager has seen a successful
                        // connect.
                        throw ElrivioNotSupportedException.Create(modbusIOType);
                }
            }
            finally
            {
                // Keeping the Modbus client alive whenever there is no connection allows changing GenericEmitter parameters
                // without errors. To ensure we can connect we will dispose the client if we are not supposed to keep it.
                if (!Parameters.KeepConnection)
                {
                    // Runs whether the read succeeded or threw, so without KeepConnection every
                    // read starts with a new client.
                    ModbusClient?.Dispose();
                    ModbusClient = null;
                }
                _semaphore.Release();
            }

            // The value is keyed by dateExecuted, not by device time. Example: a UInt16 holding
            // register with 65535 yields one entry mapping dateExecuted to 65535.0.
            return new SortedList<DateTime, ISignalValue>()
            {
                { dateExecuted, new SignalValue(dateExecuted, readValueAsDouble) }
            };
        }

        /// <summary>
        /// Maps the configured data type to the generic read; every supported type converts
        /// implicitly to double, and any other type throws ElrivioNotSupportedException.
        /// </summary>
        private async Task<double> GetValueFromAnalogInputAsync(ModbusDataType modbusDataType, int uintIdentifier, int startAddress)
        {
            double readValueAsDouble;
            switch (modbusDataType)
            {
                case ModbusDataType.Byte:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<byte>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int16:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<short>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt16:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<ushort>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int32:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<Int32>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt32:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<uint>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int64:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<Int64>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt64:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<ulong>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Float:
                    readValueAsDouble = await ModbusClient.ReadValueFromAnalogInputAsync<float>(uintIdentifier, startAddress);
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(modbusDataType);
            }
            return readValueAsDouble;
        }

        /// <summary>
        /// Same data type mapping as the analog input read, using holding register reads; any
        /// unlisted type throws ElrivioNotSupportedException.
        /// </summary>
        private async Task<double> GetValueFromHoldingRegisterAsync(ModbusDataType modbusDataType, int uintIdentifier, int startAddress)
        {
            double readValueAsDouble;
            switch (modbusDataType)
            {
                case ModbusDataType.Byte:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<byte>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int16:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<short>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt16:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<ushort>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int32:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<Int32>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt32:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<uint>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Int64:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<Int64>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.UInt64:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<ulong>(uintIdentifier, startAddress);
                    break;
                case ModbusDataType.Float:
                    readValueAsDouble = await ModbusClient.ReadValueFromHoldingRegisterAsync<float>(uintIdentifier, startAddress);
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(modbusDataType);
            }
            return readValueAsDouble;
        }

        /// <summary>
        /// Does not take the semaphore, connect, or check the connection; it writes with the
        /// current client, using the same data type mapping as the reads, and value is passed
        /// through to the generic write for the chosen type.
        /// </summary>
        public void WriteValueToHoldingRegister(ModbusDataType modbusDataType, int unitIdentifier, int startAdress, object value)
        {
            switch (modbusDataType)
            {
                case ModbusDataType.Byte:
                    ModbusClient.WriteValueToHoldingRegister<byte>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.Int16:
                    ModbusClient.WriteValueToHoldingRegister<short>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.UInt16:
                    ModbusClient.WriteValueToHoldingRegister<ushort>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.Int32:
                    ModbusClient.WriteValueToHoldingRegister<Int32>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.UInt32:
                    ModbusClient.WriteValueToHoldingRegister<uint>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.Int64:
                    ModbusClient.WriteValueToHoldingRegister<Int64>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.UInt64:
                    ModbusClient.WriteValueToHoldingRegister<ulong>(unitIdentifier, startAdress, value);
                    break;
                case ModbusDataType.Float:
                    ModbusClient.WriteValueToHoldingRegister<float>(unitIdentifier, startAdress, value);
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(modbusDataType);
            }
        }

        /// <summary>
        /// Unlike the holding register write, it refuses to write without a connected client and
        /// throws InvalidOperationException naming the host and port.
        /// </summary>
        public void WriteValueToCoilRegister(int unitIdentified, int startAddress, bool value)
        {
            // Check if ModbusClient is available and connected
            if (ModbusClient == null || !ModbusClient.IsConnected)
            {
                throw new InvalidOperationException($"Modbus device ({Parameters.Host}:{Parameters.Port}) " +
                    $"is not connected any more.");
            }

            ModbusClient.WriteValueToCoilRegister(unitIdentified, startAddress, value);
        }

        /// <summary>
        /// Only Little and Big are mapped; any other value throws, so a bad setting fails when
        /// Connect first builds a client.
        /// </summary>
        private static ModbusEndianness ToModbusEndianness(DeviceEndianness deviceEndianness)
        {
            ModbusEndianness modbusEndianness;
            switch (deviceEndianness)
            {
                case DeviceEndianness.Little:
                    modbusEndianness = ModbusEndianness.LittleEndian;
                    break;
                case DeviceEndianness.Big:
                    modbusEndianness = ModbusEndianness.BigEndian;
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(deviceEndianness);
            }

            return modbusEndianness;
        }

        private async Task<double> ReadValueFromDigitalInputAsync(int unitIdentified, int startAddress)
        {
            // A set input reads as 1 and a cleared input as 0, so digital and analog values share
            // the double result of ReadAsync.
            return await ModbusClient.ReadValueFromDigitalInputAsync(unitIdentified, startAddress) == true ? 1 : 0;
        }

        public bool IsDisposed { get; private set; }

        ~ModbusConnector()
        {
            // Runs the same teardown as Dispose(true); Dispose(bool) does not read the flag.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            if (ModbusClient != null)
            {
                ModbusClient.Dispose();
                ModbusClient = null;
            }

            // After this, SemaphoreSlim throws ObjectDisposedException, so Reinit, PingAsync and
            // ReadAsync can no longer run on this instance.
            _semaphore.Dispose();

            IsDisposed = true;
        }
    }
}
