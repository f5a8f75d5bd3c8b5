// Stand-in for an SNMP agent (Lextm.SharpSnmpLib's Pipeline namespace, which 004 SnmpConnector
// names in a using line; the library is not served). Written from this project's callers: the
// device that SnmpConnector's get and get-next (walk) requests read, answering v1/v2c over real UDP
// from the objects it holds, for one community.
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline;

/// <summary>A small SNMP v1/v2c agent answering GET and GET-NEXT.</summary>
public sealed class SnmpAgent(string community = "public") : IDisposable
{
    private const int NoSuchName = 2;

    private UdpClient? _udp;
    private CancellationTokenSource? _stop;

    /// <summary>The objects served, ordered by OID as GET-NEXT walks them.</summary>
    public SortedDictionary<ObjectIdentifier, ISnmpData> Objects { get; } = new();

    /// <summary>The end point listened on (with the port chosen when 0 was asked for).</summary>
    public IPEndPoint? LocalEndPoint => (IPEndPoint?)_udp?.Client.LocalEndPoint;

    public void Start(IPEndPoint localEndPoint)
    {
        ArgumentNullException.ThrowIfNull(localEndPoint);
        if (_udp != null)
            throw new InvalidOperationException("The agent is already started.");

        _udp = new UdpClient(localEndPoint);
        _stop = new CancellationTokenSource();
        _ = ServeAsync(_udp, _stop.Token);
    }

    public void Stop()
    {
        _stop?.Cancel();
        _udp?.Dispose();
        _stop?.Dispose();
        _stop = null;
        _udp = null;
    }

    public void Dispose() => Stop();

    private async Task ServeAsync(UdpClient udp, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            UdpReceiveResult datagram;
            try
            {
                datagram = await udp.ReceiveAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }

            ISnmpMessage request;
            try
            {
                request = SnmpMessage.Parse(datagram.Buffer);
            }
            catch (Exception ex) when (ex is FormatException or NotSupportedException or IndexOutOfRangeException)
            {
                continue;
            }

            // A request with another community gets no answer, as agents do.
            if (request.Community.ToString() != community || request is not (GetRequestMessage or GetNextRequestMessage))
                continue;

            var response = Answer(request);
            try
            {
                await udp.SendAsync(response.ToBytes(), datagram.RemoteEndPoint, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is SocketException or OperationCanceledException or ObjectDisposedException)
            {
            }
        }
    }

    /// <summary>
    /// GET gives the object or, for an unknown OID, noSuchObject (v2c) / error noSuchName (v1);
    /// GET-NEXT gives the first object after the OID or endOfMibView (v2c) / noSuchName (v1).
    /// </summary>
    private ResponseMessage Answer(ISnmpMessage request)
    {
        var pdu = request.Pdu();
        var next = request is GetNextRequestMessage;
        var variables = new List<Variable>();
        lock (Objects)
        {
            for (var i = 0; i < pdu.Variables.Count; i++)
            {
                var id = pdu.Variables[i].Id;
                Variable? found = null;
                if (next)
                {
                    var after = Objects.FirstOrDefault(o => o.Key.CompareTo(id) > 0);
                    if (after.Key != null)
                        found = new Variable(after.Key, after.Value);
                }
                else if (Objects.TryGetValue(id, out var data))
                {
                    found = new Variable(id, data);
                }

                if (found == null && request.Version == VersionCode.V1)
                    return new ResponseMessage(pdu.RequestId.ToInt32(), request.Version, request.Community, NoSuchName, i + 1, pdu.Variables);

                variables.Add(found ?? new Variable(id, new OtherData(next ? SnmpType.EndOfMibView : SnmpType.NoSuchObject, [])));
            }
        }

        return new ResponseMessage(pdu.RequestId.ToInt32(), request.Version, request.Community, 0, 0, variables);
    }
}
