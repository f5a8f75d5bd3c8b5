// Stand-in for an S7 PLC (Sharp7 is not served). Written from this project's callers: 004's
// S7Connector reads data block bytes and 008's RunSnap7Simulator writes them through it; this small
// server answers those jobs (COTP connection, setup communication, read and write of data block
// bytes) over real ISO-on-TCP, from the data blocks it holds, for any rack and slot.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace Sharp7;

/// <summary>An S7 server holding data blocks by number.</summary>
public sealed class S7Server : IDisposable
{
    private const int PduLength = 480;

    private TcpListener? _listener;
    private readonly List<TcpClient> _connections = new();

    /// <summary>The data blocks served, by number; a block absent here answers "object does not exist".</summary>
    public Dictionary<int, byte[]> DataBlocks { get; } = new();

    /// <summary>The end point listened on (with the port chosen when 0 was asked for).</summary>
    public IPEndPoint? LocalEndPoint => (IPEndPoint?)_listener?.LocalEndpoint;

    /// <summary>Starts listening; each connection is served on its own thread until it closes or the server stops.</summary>
    public void Start(IPEndPoint localEndPoint)
    {
        ArgumentNullException.ThrowIfNull(localEndPoint);
        if (_listener != null)
            throw new InvalidOperationException("The server is already started.");

        var listener = new TcpListener(localEndPoint);
        listener.Start();
        _listener = listener;
        new Thread(() => Accept(listener)) { IsBackground = true, Name = "S7Server" }.Start();
    }

    public void Stop()
    {
        _listener?.Stop();
        _listener = null;
        lock (_connections)
        {
            foreach (var connection in _connections)
                connection.Dispose();
            _connections.Clear();
        }
    }

    public void Dispose() => Stop();

    private void Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception ex) when (ex is SocketException or ObjectDisposedException or InvalidOperationException)
            {
                return;
            }

            lock (_connections)
                _connections.Add(client);
            new Thread(() => Serve(client)) { IsBackground = true, Name = "S7Server connection" }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        try
        {
            var stream = client.GetStream();
            while (IsoTcp.ReadTpkt(stream) is { } cotp)
            {
                if (cotp[1] == IsoTcp.CotpConnectionRequest)
                {
                    // Connection confirm: same references and parameters, swapped into place.
                    var confirm = cotp.ToArray();
                    confirm[1] = IsoTcp.CotpConnectionConfirm;
                    (confirm[2], confirm[3], confirm[4], confirm[5]) = (cotp[4], cotp[5], 0x00, 0x01);
                    IsoTcp.WriteTpkt(stream, confirm);
                }
                else if (IsoTcp.S7Of(cotp) is { Length: >= 10 } job && job[0] == 0x32 && job[1] == IsoTcp.S7Job)
                {
                    IsoTcp.WriteS7(stream, Answer(job));
                }
                else
                {
                    return;
                }
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException or IndexOutOfRangeException or ArgumentException)
        {
            // A broken connection or a malformed job ends that connection only.
        }
        finally
        {
            lock (_connections)
                _connections.Remove(client);
            client.Dispose();
        }
    }

    private byte[] Answer(byte[] job)
    {
        var reference = BinaryPrimitives.ReadUInt16BigEndian(job.AsSpan(4));
        var parameterLength = BinaryPrimitives.ReadUInt16BigEndian(job.AsSpan(6));
        var dataLength = BinaryPrimitives.ReadUInt16BigEndian(job.AsSpan(8));
        var parameters = job.AsSpan(10, parameterLength);
        var data = job.AsSpan(10 + parameterLength, dataLength);

        switch (parameters[0])
        {
            case IsoTcp.FunctionSetupCommunication:
                var negotiated = parameters.ToArray();
                var requested = BinaryPrimitives.ReadUInt16BigEndian(parameters[6..]);
                BinaryPrimitives.WriteUInt16BigEndian(negotiated.AsSpan(6), (ushort)Math.Min((int)requested, PduLength));
                return IsoTcp.S7Pdu(IsoTcp.S7AckData, reference, negotiated, []);

            case IsoTcp.FunctionReadVariable:
            case IsoTcp.FunctionWriteVariable:
                var write = parameters[0] == IsoTcp.FunctionWriteVariable;
                var answer = new List<byte>();
                for (int item = 0, dataOffset = 0; item < parameters[1]; item++)
                {
                    var spec = parameters.Slice(2 + item * 12, 12);
                    var count = BinaryPrimitives.ReadUInt16BigEndian(spec[4..]);
                    var dbNumber = BinaryPrimitives.ReadUInt16BigEndian(spec[6..]);
                    var start = ((spec[9] << 16) | (spec[10] << 8) | spec[11]) / 8;
                    byte[] values = [];
                    if (write)
                    {
                        var length = BinaryPrimitives.ReadUInt16BigEndian(data[(dataOffset + 2)..]);
                        if (data[dataOffset + 1] is 0x03 or 0x04)
                            length = (ushort)((length + 7) / 8);
                        values = data.Slice(dataOffset + 4, length).ToArray();
                        dataOffset += 4 + length + length % 2;
                    }

                    var returnCode = Access(spec[8], dbNumber, start, write ? values.Length : count, values, write, out var read);
                    if (write)
                    {
                        answer.Add(returnCode);
                    }
                    else
                    {
                        if (answer.Count % 2 == 1)
                            answer.Add(0);
                        answer.AddRange([returnCode, (byte)(returnCode == IsoTcp.ReturnSuccess ? 0x04 : 0x00)]);
                        answer.AddRange([(byte)((read.Length * 8) >> 8), (byte)(read.Length * 8)]);
                        answer.AddRange(read);
                    }
                }

                return IsoTcp.S7Pdu(IsoTcp.S7AckData, reference, parameters[..2], answer.ToArray());

            default:
                return IsoTcp.S7Pdu(IsoTcp.S7AckData, reference, parameters[..1], [], error: 0x8104);
        }
    }

    private byte Access(byte area, int dbNumber, int start, int count, byte[] values, bool write, out byte[] read)
    {
        read = [];
        lock (DataBlocks)
        {
            if (area != IsoTcp.AreaDataBlock || !DataBlocks.TryGetValue(dbNumber, out var block))
                return IsoTcp.ReturnObjectDoesNotExist;
            if (start + count > block.Length)
                return IsoTcp.ReturnAddressOutOfRange;

            if (write)
                values.CopyTo(block, start);
            else
                read = block.AsSpan(start, count).ToArray();
            return IsoTcp.ReturnSuccess;
        }
    }
}
