// Stand-in for FluentModbus's Modbus TCP client (not served). Written from this project's callers
// only (004 ModbusClient derives from it, ModbusConnector drives it): speaks Modbus TCP for real,
// with the functions the callers use (read discrete inputs, read holding/input registers, write
// single coil, write multiple registers). Register values are typed by T and laid out in the
// device's byte order given at Connect.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace FluentModbus;

/// <summary>Modbus TCP client for one device connection.</summary>
public class ModbusTcpClient : IDisposable
{
    private TcpClient? _tcpClient;
    private NetworkStream? _stream;
    private ushort _transactionId;
    private ModbusEndianness _endianness = ModbusEndianness.BigEndian;
    private readonly SemaphoreSlim _requestLock = new(1);

    /// <summary>Connect timeout in milliseconds.</summary>
    public int ConnectTimeout { get; set; } = 1000;

    /// <summary>Timeout in milliseconds for waiting for a response.</summary>
    public int ReadTimeout { get; set; } = 1000;

    /// <summary>Timeout in milliseconds for sending a request.</summary>
    public int WriteTimeout { get; set; } = 1000;

    /// <summary>True while the TCP connection to the device is open.</summary>
    public bool IsConnected => _tcpClient?.Connected == true;

    /// <summary>Opens the TCP connection; <paramref name="endianness"/> is the byte order of the device's values.</summary>
    public void Connect(IPEndPoint remoteEndpoint, ModbusEndianness endianness)
    {
        ArgumentNullException.ThrowIfNull(remoteEndpoint);
        Disconnect();

        var tcpClient = new TcpClient(remoteEndpoint.AddressFamily);
        try
        {
            tcpClient.ConnectAsync(remoteEndpoint.Address, remoteEndpoint.Port)
                     .WaitAsync(TimeSpan.FromMilliseconds(ConnectTimeout)).GetAwaiter().GetResult();
        }
        catch
        {
            tcpClient.Dispose();
            throw;
        }

        _tcpClient = tcpClient;
        _stream = tcpClient.GetStream();
        _endianness = endianness;
    }

    /// <summary>Closes the connection.</summary>
    public void Disconnect()
    {
        _stream?.Dispose();
        _tcpClient?.Dispose();
        _stream = null;
        _tcpClient = null;
    }

    /// <summary>Function 0x02: the inputs packed eight to a byte, lowest address in the lowest bit.</summary>
    public async Task<Memory<byte>> ReadDiscreteInputsAsync(int unitIdentifier, int startingAddress, int quantity, CancellationToken cancellationToken = default)
    {
        var response = await RequestAsync(unitIdentifier, ModbusFrame.ReadDiscreteInputs, AddressAndQuantity(startingAddress, quantity), cancellationToken).ConfigureAwait(false);
        return response.AsMemory(2, response[1]);
    }

    /// <summary>Function 0x03: <paramref name="count"/> values of <typeparamref name="T"/> from the holding registers.</summary>
    public async Task<Memory<T>> ReadHoldingRegistersAsync<T>(int unitIdentifier, int startingAddress, int count, CancellationToken cancellationToken = default) where T : unmanaged
    {
        return await ReadRegistersAsync<T>(ModbusFrame.ReadHoldingRegisters, unitIdentifier, startingAddress, count, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Function 0x04: <paramref name="count"/> values of <typeparamref name="T"/> from the input registers.</summary>
    public async Task<Memory<T>> ReadInputRegistersAsync<T>(int unitIdentifier, int startingAddress, int count, CancellationToken cancellationToken = default) where T : unmanaged
    {
        return await ReadRegistersAsync<T>(ModbusFrame.ReadInputRegisters, unitIdentifier, startingAddress, count, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Function 0x04, waiting for the answer.</summary>
    public Span<T> ReadInputRegisters<T>(int unitIdentifier, int startingAddress, int count) where T : unmanaged
    {
        return ReadInputRegistersAsync<T>(unitIdentifier, startingAddress, count).GetAwaiter().GetResult().Span;
    }

    /// <summary>Function 0x05: sets one coil on or off.</summary>
    public void WriteSingleCoil(int unitIdentifier, int registerAddress, bool value)
    {
        var data = new byte[4];
        BinaryPrimitives.WriteUInt16BigEndian(data, checked((ushort)registerAddress));
        BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(2), value ? (ushort)0xFF00 : (ushort)0x0000);
        RequestAsync(unitIdentifier, ModbusFrame.WriteSingleCoil, data, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>Function 0x10: writes the values into consecutive holding registers.</summary>
    public void WriteMultipleRegisters<T>(int unitIdentifier, int startingAddress, T[] dataset) where T : unmanaged
    {
        ArgumentNullException.ThrowIfNull(dataset);
        var bytes = ModbusFrame.ToRegisterBytes<T>(dataset, _endianness);
        var data = new byte[5 + bytes.Length];
        AddressAndQuantity(startingAddress, bytes.Length / 2).CopyTo(data, 0);
        data[4] = checked((byte)bytes.Length);
        bytes.CopyTo(data, 5);
        RequestAsync(unitIdentifier, ModbusFrame.WriteMultipleRegisters, data, CancellationToken.None).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        Disconnect();
        GC.SuppressFinalize(this);
    }

    private async Task<T[]> ReadRegistersAsync<T>(byte function, int unitIdentifier, int startingAddress, int count, CancellationToken cancellationToken) where T : unmanaged
    {
        var registers = (count * Marshal.SizeOf<T>() + 1) / 2;
        var response = await RequestAsync(unitIdentifier, function, AddressAndQuantity(startingAddress, registers), cancellationToken).ConfigureAwait(false);
        if (response[1] != registers * 2)
            throw new IOException("The device answered with a wrong number of bytes.");
        return ModbusFrame.FromRegisterBytes<T>(response[2..], count, _endianness);
    }

    private static byte[] AddressAndQuantity(int address, int quantity)
    {
        var data = new byte[4];
        BinaryPrimitives.WriteUInt16BigEndian(data, checked((ushort)address));
        BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(2), checked((ushort)quantity));
        return data;
    }

    /// <summary>Sends one request and returns the response PDU (function code first); an exception response throws.</summary>
    private async Task<byte[]> RequestAsync(int unitIdentifier, byte function, byte[] data, CancellationToken cancellationToken)
    {
        var stream = _stream ?? throw new InvalidOperationException("The Modbus client is not connected.");
        var pdu = new byte[1 + data.Length];
        pdu[0] = function;
        data.CopyTo(pdu, 1);

        await _requestLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var transactionId = ++_transactionId;
            using (var writeTimeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                writeTimeout.CancelAfter(WriteTimeout);
                await stream.WriteAsync(ModbusFrame.Build(transactionId, checked((byte)unitIdentifier), pdu), writeTimeout.Token).ConfigureAwait(false);
            }

            using var readTimeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            readTimeout.CancelAfter(ReadTimeout);
            while (true)
            {
                var frame = await ModbusFrame.ReadAsync(stream, readTimeout.Token).ConfigureAwait(false)
                            ?? throw new IOException("The device closed the connection.");
                if (frame.TransactionId != transactionId)
                    continue;

                var response = frame.Pdu;
                if (response[0] == (function | 0x80))
                    throw new ModbusException(response.Length > 1 ? response[1] : (byte)0, $"The device answered function 0x{function:X2} with Modbus exception {(response.Length > 1 ? response[1] : 0)}.");
                if (response[0] != function)
                    throw new IOException($"The device answered function 0x{response[0]:X2} to a request of 0x{function:X2}.");
                return response;
            }
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            Disconnect();
            throw new TimeoutException("The Modbus device did not answer in time.");
        }
        catch (Exception ex) when (ex is IOException or SocketException)
        {
            // The connection is broken: IsConnected turns false so that the caller connects anew.
            Disconnect();
            throw;
        }
        finally
        {
            _requestLock.Release();
        }
    }
}
