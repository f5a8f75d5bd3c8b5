/*
 * Reads and writes single values in Siemens S7 PLC data blocks through a Sharp7 client, and checks
 * whether the PLC can be reached. Every operation that touches the client runs under one lock, so
 * Reinit or Dispose cannot drop the client in the middle of a read, write or ping. Connect creates
 * the client lazily on first use, and Reinit, Dispose and pings that open their own connection set
 * it back to null. ReadAsync maps a field type to its byte width, reads that many bytes from the
 * data block and decodes them into a double stamped with the caller's time.
 */
using Sharp7;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Snap7
{
    /// <summary>
    /// Holds at most one S7Client, built from the current Parameters and shared by the ping, read
    /// and write paths.
    /// </summary>
    public class S7Connector : ISnap7Connector, IDeviceConnector<Snap7Parameters>, IDisposable
    {
        #region Properties [Read]

        public Snap7Parameters Parameters { get; private set; }
        /// <summary>
        /// Null until Connect creates it; a null client makes the next Connect build a fresh one
        /// from Parameters.
        /// </summary>
        private S7Client Client { get; set; }

        #endregion

        #region Fields [Protected & Private]

        /// <summary>
        /// Guards Client and Parameters, and every method that uses the client takes it.
        /// </summary>
        private readonly object _lock = new();

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Constructor for Snap7Client
        /// </summary>
        /// <param name="parameters">The connection parameters of the S7 Plc</param>
        public S7Connector(Snap7Parameters parameters)
        {
            Reinit(parameters);
        }

        public void Reinit(Snap7Parameters parameters)
        {
            // Null parameters are rejected before the lock, so the existing parameters and client
            // stay untouched.
            ElrivioArgumentException.ThrowIfNull(parameters);
            // Waits for any running read, write or ping to finish before disconnecting the client
            // it is using.
            lock (_lock)
            {
                Parameters = parameters;

                // Disconnect connection
                if (Client != null)
                {
                    Client.Disconnect();
                    // Clearing the client makes Connect build a new one with the new host and
                    // port, rather than reconnecting the old client to the old address.
                    Client = null;
                }
            }
        }

        #endregion

        #region IS7Connector

        public Task<bool> PingAsync()
        {
            // Stays true on every path except an already open connection, so the finally block
            // closes any connection this ping opened itself and leaves the connector idle.
            bool doDisconnect = true;
            lock (_lock)
            {
                try
                {
                    if (Client != null && Client.Connected)
                    {
                        doDisconnect = false;
                        // An open connection is reported as reachable without sending anything to
                        // the PLC.
                        return Task.FromResult(true);
                    }
                    else
                    {
                        Client?.Disconnect();
                        Client = null;

                        // Connect throws when the PLC cannot be reached, and the catch turns that
                        // into false.
                        Connect();

                        return Task.FromResult(Client.Connected);
                    }

                }
                catch
                {
                    return Task.FromResult(false);
                }
                finally
                {
                    if (doDisconnect)
                    {
                        Client.Disconnect();
                        Client = null;
                    }
                }
            }
        }

        /// <summary>
        /// Ensures Client is connected in one of three cases: no client creates and connects one, a
        /// disconnected client reconnects, and a connected client is left alone with result staying
        /// 0. Callers must hold _lock.
        /// </summary>
        private void Connect()
        {
            int result = 0;
            if (Client == null)
            {
                Client = new S7Client()
                {
                    PLCPort = Parameters.Port
                };
                // Sharp7 returns 0 from ConnectTo on success and an error code otherwise, and that
                // code goes into the exception message.
                result = Client.ConnectTo(Parameters.Host, Parameters.Rack, Parameters.Slot);
            }
            else if (!Client.Connected)
            {
                Client.Disconnect();
                // Reconnects with the address the client already stores, so changed Parameters
                // only take effect through Reinit.
                result = Client.Connect();
            }

            // The return code and the Connected flag must agree, so a zero code with Connected
            // still false also throws.
            if ((result != 0) || (!Client.Connected))
                throw new InvalidOperationException(
                    $"Unable to connec to Snap7 [{Parameters.Host}, rack={Parameters.Rack}, slot={Parameters.Slot}]: Error {result}!");
        }

        /// <summary>
        /// Works synchronously under the lock and returns an already completed task whose list
        /// holds exactly one entry keyed by dateExecuted.
        /// </summary>
        public Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted,
                                                                              uint dbNumber,
                                                                              uint startByte,
                                                                              Snap7FieldType fieldType,
                                                                              DataSourceAvailabilityManager manager)
        {
            byte[] buffer = null;
            int bufferSize = 0;

            lock (_lock)
            {
                try
                {
                    Connect();
                    // Availability is reported only after Connect succeeds, so the manager sees
                    // true for a reachable PLC even if the data-block read below then fails.
                    manager.EnqueueAvailability(true);
                }
                catch
                {
                    // Failure is reported before rethrowing, so the caller still gets the
                    // connection exception.
                    manager.EnqueueAvailability(false);
                    throw;
                }

                // For example, Real gives 4, so with dbNumber 10 and startByte 20 DBRead fetches
                // bytes 20 to 23 of DB10 into a four-byte buffer.
                bufferSize = GetByteCount(fieldType);
                buffer = new byte[bufferSize];

                int result = Client.DBRead((int)dbNumber, (int)startByte, bufferSize, buffer);

                if (result != 0)
                    throw new InvalidOperationException(
                        $"[{Parameters.Host}, Rack={Parameters.Rack}, Slot={Parameters.Slot}]: Error {result} for reading from DBNumber={dbNumber}, StartByte={startByte} !");

                // With KeepConnection false, each read closes the link but keeps the client
                // object, so the next Connect takes the reconnect branch.
                if (!Parameters.KeepConnection)
                {
                    Client.Disconnect();
                }
            }

            // Decoding runs outside the lock because the buffer is local, and offset 0 is passed
            // because the buffer starts at startByte.
            var value = GetFieldFromBuffer(buffer, fieldType, 0);
            return Task.FromResult(new SortedList<DateTime, ISignalValue>() { { dateExecuted, new SignalValue(dateExecuted, value) } });
        }


        /// <summary>
        /// Gives the width in bytes: 1 for 8-bit types, 2 for 16-bit, 4 for 32-bit and Real, and 8
        /// for 64-bit and LReal. An unsupported type throws before any buffer is allocated or the
        /// PLC is contacted.
        /// </summary>
        private int GetByteCount(Snap7FieldType fieldType)
        {
            switch (fieldType)
            {
                case Snap7FieldType.USInt:
                    {
                        return 1;
                    }
                case Snap7FieldType.UInt:
                    {
                        return 2;
                    }
                case Snap7FieldType.UDInt:
                    {
                        return 4;
                    }
                case Snap7FieldType.ULInt:
                    {
                        return 8;
                    }

                case Snap7FieldType.Byte:
                    {
                        return 1;
                    }
                case Snap7FieldType.Word:
                    {
                        return 2;
                    }
                case Snap7FieldType.DWord:
                    {
                        return 4;
                    }
                case Snap7FieldType.LWord:
                    {
                        return 8;
                    }

                case Snap7FieldType.SInt:
                    {
                        return 1;
                    }
                case Snap7FieldType.Int:
                    {
                        return 2;
                    }
                case Snap7FieldType.DInt:
                    {
                        return 4;
                    }
                case Snap7FieldType.LInt:
                    {
                        return 8;
                    }

                case Snap7FieldType.Real:
                    {
                        return 4;
                    }

                case Snap7FieldType.LReal:
                    {
                        return 8;
                    }

                default:
                    throw ElrivioNotSupportedException.Create(fieldType);
            }
        }

        /// <summary>
        /// Decodes the value at offset with the Sharp7 S7 helpers, which read PLC big-endian byte
        /// order, and widens it to double. 64-bit integers above 2^53 can be rounded by that
        /// widening.
        /// </summary>
        private double GetFieldFromBuffer(byte[] buffer, Snap7FieldType fieldType, int offset = 1)
        {
            double rawValue = 0;

            switch (fieldType)
            {
                case Snap7FieldType.USInt:
                    {
                        rawValue = (double)S7.GetByteAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.UInt:
                    {
                        rawValue = (double)S7.GetWordAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.UDInt:
                    {
                        rawValue = (double)S7.GetDWordAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.ULInt:
                    {
                        rawValue = (double)S7.GetLWordAt(buffer, offset);
                        break;
                    }

                case Snap7FieldType.Byte:
                    {
                        rawValue = (double)S7.GetUSIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.Word:
                    {
                        rawValue = (double)S7.GetUIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.DWord:
                    {
                        rawValue = (double)S7.GetUDIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.LWord:
                    {
                        rawValue = (double)S7.GetULIntAt(buffer, offset);
                        break;
                    }

                case Snap7FieldType.SInt:
                    {
                        rawValue = S7.GetSIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.Int:
                    {
                        rawValue = (double)S7.GetIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.DInt:
                    {
                        rawValue = (double)S7.GetDIntAt(buffer, offset);
                        break;
                    }
                case Snap7FieldType.LInt:
                    {
                        rawValue = (double)S7.GetLIntAt(buffer, offset);
                        break;
                    }

                case Snap7FieldType.Real:
                    {
                        rawValue = (double)S7.GetRealAt(buffer, offset);
                        break;
                    }

                case Snap7FieldType.LReal:
                    {
                        rawValue = S7.GetLRealAt(buffer, offset);
                        break;
                    }

                default:
                    throw ElrivioNotSupportedException.Create(fieldType);
            }

            return rawValue;
        }

        #endregion

        #region Destructor & Dispose

        /// <summary>
        /// Set at the end of Dispose, after the client has been disconnected.
        /// </summary>
        public bool IsDisposed { get; private set; } = false;

        /// <summary>
        /// Destructor
        /// </summary>
        ~S7Connector()
        {
            // Lemma: Finalizer should never throw an exception...
            Dispose(false);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Call with true. 'Dispose(true)' is user initializted.
            Dispose(true);

            // We don't need to call the finalizer because 'Dispose(true)' cleared up already.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementazion of Dispose pattern (https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.110).aspx)
        /// </summary>
        /// <param name="isDisposingManagedResourcesEnabled">True when called from Dispose, false when called from the finalizer</param>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {

            // Dispose all managed resources.
            if (Client != null)
            {
                // Client is checked outside the lock so there is no locking when no client exists,
                // and checked again inside because another thread may have cleared it in between.
                lock (_lock)
                {
                    if (Client != null)
                    {
                        Client.Disconnect();
                        Client = null;
                    }
                }
            }

            // And in the end: Call IsDisposed = true!
            IsDisposed = true;
        }

        #endregion

        /// <summary>
        /// Connects if needed under the lock and writes size bytes taken from the start of buffer
        /// into the data block at startByte, so buffer must hold at least size bytes.
        /// </summary>
        public void Write(uint dbNumber, uint startByte, uint size, byte[] buffer)
        {
            lock (_lock)
            {
                Connect();

                int result = Client.DBWrite((int)dbNumber, (int)startByte, (int)size, buffer);
                // Any nonzero Sharp7 code becomes an exception naming the PLC and target address,
                // so a failed write is never silently ignored.
                if (result != 0)
                    throw new InvalidOperationException(
                        $"[{Parameters.Host}, Rack={Parameters.Rack}, Slot={Parameters.Slot}]: Error {result} for writing to DBNumber={dbNumber}, StartByte={startByte} !");
            }
        }
    }
}
