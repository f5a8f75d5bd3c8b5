// Stand-in for Sharp7's S7Client (not served). Written from this project's callers only (004
// S7Connector, which 008's RunSnap7Simulator drives): connects over ISO-on-TCP (COTP connection
// with the rack/slot TSAP, S7 setup communication) and reads and writes data block bytes, split
// into pieces that fit the negotiated PDU size. Every call returns 0 on success or an error code.
using System.Buffers.Binary;
using System.Net.Sockets;

namespace Sharp7;

/// <summary>Client of one S7 PLC.</summary>
public class S7Client
{
    // Error codes returned by the calls (0 is success).
    private const int ErrTcpConnectionFailed = 0x0001;
    private const int ErrIsoConnectionFailed = 0x0002;
    private const int ErrPduNegotiationFailed = 0x0003;
    private const int ErrNotConnected = 0x0004;
    private const int ErrCommunication = 0x0005;
    private const int ErrInvalidResponse = 0x0006;
    private const int ErrInvalidArguments = 0x0007;
    private const int ErrAddressOutOfRange = 0x0008;
    private const int ErrItemNotAvailable = 0x0009;

    private const int TimeoutMilliseconds = 2000;
    private const int RequestedPduLength = 480;

    private TcpClient? _tcpClient;
    private NetworkStream? _stream;
    private string? _address;
    private int _rack;
    private int _slot;
    private int _pduLength = RequestedPduLength;
    private ushort _reference;

    /// <summary>TCP port of the PLC (ISO-on-TCP uses 102).</summary>
    public int PLCPort { get; set; } = 102;

    /// <summary>True while the connection to the PLC is open.</summary>
    public bool Connected => _tcpClient?.Connected == true;

    /// <summary>Remembers address, rack and slot and connects.</summary>
    public int ConnectTo(string address, int rack, int slot)
    {
        _address = address;
        _rack = rack;
        _slot = slot;
        return Connect();
    }

    /// <summary>Connects with the address, rack and slot given to <see cref="ConnectTo"/>.</summary>
    public int Connect()
    {
        if (string.IsNullOrEmpty(_address))
            return ErrInvalidArguments;

        Disconnect();
        var tcpClient = new TcpClient { ReceiveTimeout = TimeoutMilliseconds, SendTimeout = TimeoutMilliseconds };
        try
        {
            tcpClient.ConnectAsync(_address, PLCPort).WaitAsync(TimeSpan.FromMilliseconds(TimeoutMilliseconds)).GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            tcpClient.Dispose();
            return ErrTcpConnectionFailed;
        }

        _tcpClient = tcpClient;
        _stream = tcpClient.GetStream();
        var result = ConnectIso();
        if (result == 0)
            result = NegotiatePdu();
        if (result != 0)
            Disconnect();
        return result;
    }

    /// <summary>Closes the connection.</summary>
    public int Disconnect()
    {
        _stream?.Dispose();
        _tcpClient?.Dispose();
        _stream = null;
        _tcpClient = null;
        return 0;
    }

    /// <summary>Reads <paramref name="size"/> bytes of data block <paramref name="dbNumber"/> from byte <paramref name="start"/> into <paramref name="buffer"/>.</summary>
    public int DBRead(int dbNumber, int start, int size, byte[] buffer)
    {
        if (buffer == null || size < 0 || start < 0 || buffer.Length < size)
            return ErrInvalidArguments;

        for (var done = 0; done < size;)
        {
            var count = Math.Min(size - done, _pduLength - 18);
            byte[] parameters = [IsoTcp.FunctionReadVariable, 1, .. IsoTcp.DataBlockItem(dbNumber, start + done, count)];
            var result = Exchange(parameters, [], out var data);
            if (result != 0)
                return result;
            result = CheckReturnCode(data);
            if (result != 0)
                return result;

            var length = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(2));
            if (data[1] == 0x03 || data[1] == 0x04)
                length /= 8; // length given in bits
            if (length != count || data.Length < 4 + count)
                return ErrInvalidResponse;

            data.AsSpan(4, count).CopyTo(buffer.AsSpan(done));
            done += count;
        }

        return 0;
    }

    /// <summary>Writes <paramref name="size"/> bytes of <paramref name="buffer"/> into data block <paramref name="dbNumber"/> from byte <paramref name="start"/>.</summary>
    public int DBWrite(int dbNumber, int start, int size, byte[] buffer)
    {
        if (buffer == null || size < 0 || start < 0 || buffer.Length < size)
            return ErrInvalidArguments;

        for (var done = 0; done < size;)
        {
            var count = Math.Min(size - done, _pduLength - 28);
            byte[] parameters = [IsoTcp.FunctionWriteVariable, 1, .. IsoTcp.DataBlockItem(dbNumber, start + done, count)];
            var values = new byte[4 + count];
            values[1] = 0x04; // length in bits
            BinaryPrimitives.WriteUInt16BigEndian(values.AsSpan(2), (ushort)(count * 8));
            buffer.AsSpan(done, count).CopyTo(values.AsSpan(4));

            var result = Exchange(parameters, values, out var data);
            if (result != 0)
                return result;
            result = CheckReturnCode(data);
            if (result != 0)
                return result;
            done += count;
        }

        return 0;
    }

    private static int CheckReturnCode(byte[] data)
    {
        if (data.Length < 1)
            return ErrInvalidResponse;
        return data[0] switch
        {
            IsoTcp.ReturnSuccess => data.Length >= 4 || data.Length == 1 ? 0 : ErrInvalidResponse,
            IsoTcp.ReturnAddressOutOfRange => ErrAddressOutOfRange,
            IsoTcp.ReturnObjectDoesNotExist => ErrItemNotAvailable,
            _ => ErrInvalidResponse,
        };
    }

    /// <summary>COTP connection request with local TSAP 0x0100 and remote TSAP 0x03 (PG) / rack*32+slot.</summary>
    private int ConnectIso()
    {
        byte[] request =
        [
            0x11, IsoTcp.CotpConnectionRequest, 0x00, 0x00, 0x00, 0x01, 0x00,
            0xC0, 0x01, 0x0A,
            0xC1, 0x02, 0x01, 0x00,
            0xC2, 0x02, 0x03, (byte)(_rack * 32 + _slot),
        ];
        try
        {
            IsoTcp.WriteTpkt(_stream!, request);
            var answer = IsoTcp.ReadTpkt(_stream!);
            return answer != null && answer.Length > 1 && answer[1] == IsoTcp.CotpConnectionConfirm ? 0 : ErrIsoConnectionFailed;
        }
        catch (Exception ex) when (ex is IOException or SocketException)
        {
            return ErrIsoConnectionFailed;
        }
    }

    private int NegotiatePdu()
    {
        byte[] parameters = [IsoTcp.FunctionSetupCommunication, 0x00, 0x00, 0x01, 0x00, 0x01, RequestedPduLength >> 8, RequestedPduLength & 0xFF];
        if (Exchange(parameters, [], out _, out var answerParameters) != 0 || answerParameters.Length < 8)
            return ErrPduNegotiationFailed;
        _pduLength = Math.Min(RequestedPduLength, (int)BinaryPrimitives.ReadUInt16BigEndian(answerParameters.AsSpan(6)));
        return _pduLength >= 64 ? 0 : ErrPduNegotiationFailed;
    }

    private int Exchange(byte[] parameters, byte[] values, out byte[] data) => Exchange(parameters, values, out data, out _);

    /// <summary>Sends one S7 job and reads its ack-data answer, giving back the answer's data and parameter parts.</summary>
    private int Exchange(byte[] parameters, byte[] values, out byte[] data, out byte[] answerParameters)
    {
        data = [];
        answerParameters = [];
        if (_stream == null || !Connected)
            return ErrNotConnected;

        try
        {
            var reference = ++_reference;
            IsoTcp.WriteS7(_stream, IsoTcp.S7Pdu(IsoTcp.S7Job, reference, parameters, values));
            var cotp = IsoTcp.ReadTpkt(_stream);
            if (cotp == null)
            {
                Disconnect();
                return ErrCommunication;
            }

            var s7 = IsoTcp.S7Of(cotp);
            if (s7 == null || s7.Length < 12 || s7[0] != 0x32 || s7[1] != IsoTcp.S7AckData
                || BinaryPrimitives.ReadUInt16BigEndian(s7.AsSpan(4)) != reference
                || BinaryPrimitives.ReadUInt16BigEndian(s7.AsSpan(10)) != 0)
                return ErrInvalidResponse;

            var parameterLength = BinaryPrimitives.ReadUInt16BigEndian(s7.AsSpan(6));
            var dataLength = BinaryPrimitives.ReadUInt16BigEndian(s7.AsSpan(8));
            if (s7.Length < 12 + parameterLength + dataLength || parameterLength < 1 || s7[12] != parameters[0])
                return ErrInvalidResponse;

            answerParameters = s7.AsSpan(12, parameterLength).ToArray();
            data = s7.AsSpan(12 + parameterLength, dataLength).ToArray();
            return 0;
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException)
        {
            Disconnect();
            return ErrCommunication;
        }
    }
}
