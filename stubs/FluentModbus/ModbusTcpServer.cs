// Stand-in for a Modbus TCP device (FluentModbus is not served). Written from this project's
// callers: 004's ModbusConnector reads discrete inputs, input and holding registers, and 008's
// RunModbusSimulator writes coils and holding registers through it; this small server answers
// exactly those functions over real Modbus TCP, from tables it holds, for any unit identifier.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace FluentModbus;

/// <summary>A Modbus TCP server holding the four Modbus tables of one device.</summary>
public sealed class ModbusTcpServer : IDisposable
{
    private TcpListener? _listener;
    private CancellationTokenSource? _stop;
    private readonly object _tables = new();

    /// <summary>Coils (read/write bits), written by function 0x05.</summary>
    public bool[] Coils { get; } = new bool[65536];

    /// <summary>Discrete inputs (read-only bits), read by function 0x02.</summary>
    public bool[] DiscreteInputs { get; } = new bool[65536];

    /// <summary>Holding registers, read by 0x03 and written by 0x10.</summary>
    public ushort[] HoldingRegisters { get; } = new ushort[65536];

    /// <summary>Input registers (read-only), read by 0x04.</summary>
    public ushort[] InputRegisters { get; } = new ushort[65536];

    /// <summary>The end point listened on (with the port chosen when 0 was asked for).</summary>
    public IPEndPoint? LocalEndPoint => (IPEndPoint?)_listener?.LocalEndpoint;

    /// <summary>Starts listening; each connection is served until it closes or the server stops.</summary>
    public void Start(IPEndPoint localEndPoint)
    {
        ArgumentNullException.ThrowIfNull(localEndPoint);
        if (_listener != null)
            throw new InvalidOperationException("The server is already started.");

        _listener = new TcpListener(localEndPoint);
        _listener.Start();
        _stop = new CancellationTokenSource();
        _ = AcceptAsync(_listener, _stop.Token);
    }

    public void Stop()
    {
        _stop?.Cancel();
        _listener?.Stop();
        _stop?.Dispose();
        _stop = null;
        _listener = null;
    }

    public void Dispose() => Stop();

    private async Task AcceptAsync(TcpListener listener, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested || !listener.Server.IsBound)
            {
                return;
            }

            _ = ServeAsync(client, cancellationToken);
        }
    }

    private async Task ServeAsync(TcpClient client, CancellationToken cancellationToken)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                while (await ModbusFrame.ReadAsync(stream, cancellationToken).ConfigureAwait(false) is { } request)
                {
                    var response = Answer(request.Pdu);
                    await stream.WriteAsync(ModbusFrame.Build(request.TransactionId, request.UnitIdentifier, response), cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // A broken or closed connection ends its session only.
            }
        }
    }

    /// <summary>The response PDU to one request PDU; an unknown function or address gives an exception response.</summary>
    private byte[] Answer(byte[] request)
    {
        var function = request[0];
        var data = request.AsSpan(1);
        if (data.Length < 4)
            return [(byte)(function | 0x80), 3];

        int address = BinaryPrimitives.ReadUInt16BigEndian(data);
        int valueOrQuantity = BinaryPrimitives.ReadUInt16BigEndian(data[2..]);

        lock (_tables)
        {
            switch (function)
            {
                case ModbusFrame.ReadDiscreteInputs:
                    if (address + valueOrQuantity > DiscreteInputs.Length)
                        return [(byte)(function | 0x80), 2];
                    var bits = new byte[2 + (valueOrQuantity + 7) / 8];
                    bits[0] = function;
                    bits[1] = (byte)(bits.Length - 2);
                    for (var i = 0; i < valueOrQuantity; i++)
                        if (DiscreteInputs[address + i])
                            bits[2 + i / 8] |= (byte)(1 << (i % 8));
                    return bits;

                case ModbusFrame.ReadHoldingRegisters:
                case ModbusFrame.ReadInputRegisters:
                    var table = function == ModbusFrame.ReadHoldingRegisters ? HoldingRegisters : InputRegisters;
                    if (address + valueOrQuantity > table.Length || valueOrQuantity > 125)
                        return [(byte)(function | 0x80), 2];
                    var registers = new byte[2 + valueOrQuantity * 2];
                    registers[0] = function;
                    registers[1] = (byte)(valueOrQuantity * 2);
                    for (var i = 0; i < valueOrQuantity; i++)
                        BinaryPrimitives.WriteUInt16BigEndian(registers.AsSpan(2 + i * 2), table[address + i]);
                    return registers;

                case ModbusFrame.WriteSingleCoil:
                    if (valueOrQuantity != 0xFF00 && valueOrQuantity != 0)
                        return [(byte)(function | 0x80), 3];
                    Coils[address] = valueOrQuantity == 0xFF00;
                    return request;

                case ModbusFrame.WriteMultipleRegisters:
                    if (data.Length < 5 || data[4] != valueOrQuantity * 2 || data.Length < 5 + data[4])
                        return [(byte)(function | 0x80), 3];
                    if (address + valueOrQuantity > HoldingRegisters.Length)
                        return [(byte)(function | 0x80), 2];
                    for (var i = 0; i < valueOrQuantity; i++)
                        HoldingRegisters[address + i] = BinaryPrimitives.ReadUInt16BigEndian(data[(5 + i * 2)..]);
                    return request[..5];

                default:
                    return [(byte)(function | 0x80), 1];
            }
        }
    }
}
