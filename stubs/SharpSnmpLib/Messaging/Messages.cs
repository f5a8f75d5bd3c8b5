// Stand-in for the SNMP messages of Lextm.SharpSnmpLib.Messaging (not served). Written from this
// project's callers only (004 SnmpConnector: GetRequestMessage, GetNextRequestMessage,
// GetResponseAsync, ISnmpMessage.Pdu(), ISnmpPdu.ErrorStatus/Variables): community-based v1/v2c
// messages, BER-encoded and sent over UDP for real.
using System.Net;
using System.Net.Sockets;

namespace Lextm.SharpSnmpLib.Messaging;

/// <summary>The PDU of a message: request id, error status and index, variable bindings.</summary>
public interface ISnmpPdu
{
    SnmpType TypeCode { get; }
    Integer32 RequestId { get; }
    Integer32 ErrorStatus { get; }
    Integer32 ErrorIndex { get; }
    IList<Variable> Variables { get; }
}

/// <summary>A community-based SNMP message.</summary>
public interface ISnmpMessage
{
    VersionCode Version { get; }
    OctetString Community { get; }
    ISnmpPdu Pdu();
    byte[] ToBytes();
}

internal sealed class Pdu(SnmpType typeCode, int requestId, int errorStatus, int errorIndex, IList<Variable> variables) : ISnmpPdu
{
    public SnmpType TypeCode => typeCode;
    public Integer32 RequestId { get; } = new(requestId);
    public Integer32 ErrorStatus { get; } = new(errorStatus);
    public Integer32 ErrorIndex { get; } = new(errorIndex);
    public IList<Variable> Variables => variables;
}

/// <summary>Common part of the messages: version, community and one PDU.</summary>
public abstract class SnmpMessage : ISnmpMessage
{
    private readonly ISnmpPdu _pdu;

    private protected SnmpMessage(VersionCode version, OctetString community, ISnmpPdu pdu)
    {
        if (version is not (VersionCode.V1 or VersionCode.V2))
            throw new NotSupportedException($"SNMP version {version} is not supported.");
        Version = version;
        Community = community ?? throw new ArgumentNullException(nameof(community));
        _pdu = pdu;
    }

    public VersionCode Version { get; }
    public OctetString Community { get; }
    public ISnmpPdu Pdu() => _pdu;

    public byte[] ToBytes() => Ber.Sequence((byte)SnmpType.Sequence,
    [
        new Integer32((int)Version).ToBytes(),
        Community.ToBytes(),
        Ber.Sequence((byte)_pdu.TypeCode,
        [
            _pdu.RequestId.ToBytes(),
            _pdu.ErrorStatus.ToBytes(),
            _pdu.ErrorIndex.ToBytes(),
            Ber.Sequence((byte)SnmpType.Sequence, _pdu.Variables.Select(v => v.ToBytes())),
        ]),
    ]);

    /// <summary>Decodes a datagram into a message.</summary>
    public static ISnmpMessage Parse(byte[] datagram)
    {
        var offset = 0;
        var (tag, content) = Ber.Read(datagram, ref offset);
        var message = Ber.Elements(content);
        if (tag != (byte)SnmpType.Sequence || message.Count != 3 || message[0].Tag != (byte)SnmpType.Integer32 || message[1].Tag != (byte)SnmpType.OctetString)
            throw new FormatException("Not an SNMP v1/v2c message.");

        var version = (VersionCode)Ber.ToSigned(message[0].Content);
        var community = new OctetString(message[1].Content);
        var pdu = Ber.Elements(message[2].Content);
        if (pdu.Count != 4)
            throw new FormatException("Invalid SNMP PDU.");
        var variables = Ber.Elements(pdu[3].Content).Select(v => Variable.Decode(v.Content)).ToList();
        var requestId = (int)Ber.ToSigned(pdu[0].Content);
        var errorStatus = (int)Ber.ToSigned(pdu[1].Content);
        var errorIndex = (int)Ber.ToSigned(pdu[2].Content);

        return (SnmpType)message[2].Tag switch
        {
            SnmpType.GetRequestPdu => new GetRequestMessage(requestId, version, community, variables),
            SnmpType.GetNextRequestPdu => new GetNextRequestMessage(requestId, version, community, variables),
            SnmpType.ResponsePdu => new ResponseMessage(requestId, version, community, errorStatus, errorIndex, variables),
            _ => throw new NotSupportedException($"SNMP PDU type 0x{message[2].Tag:X2} is not supported."),
        };
    }
}

/// <summary>GET request.</summary>
public sealed class GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
    : SnmpMessage(version, community, new Pdu(SnmpType.GetRequestPdu, requestId, 0, 0, variables));

/// <summary>GET-NEXT request.</summary>
public sealed class GetNextRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
    : SnmpMessage(version, community, new Pdu(SnmpType.GetNextRequestPdu, requestId, 0, 0, variables));

/// <summary>Response of an agent.</summary>
public sealed class ResponseMessage(int requestId, VersionCode version, OctetString community, int errorStatus, int errorIndex, IList<Variable> variables)
    : SnmpMessage(version, community, new Pdu(SnmpType.ResponsePdu, requestId, errorStatus, errorIndex, variables));

/// <summary>Sending requests.</summary>
public static class SnmpMessageExtension
{
    /// <summary>
    /// Sends the request over UDP and waits for the response with the same request id; waits until
    /// <paramref name="token"/> is cancelled, then throws <see cref="OperationCanceledException"/> for that token.
    /// </summary>
    public static async Task<ISnmpMessage> GetResponseAsync(this ISnmpMessage request, IPEndPoint receiver, CancellationToken token)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(receiver);

        using var udp = new UdpClient(receiver.AddressFamily);
        udp.Connect(receiver);
        try
        {
            await udp.SendAsync(request.ToBytes(), token).ConfigureAwait(false);
            while (true)
            {
                var datagram = await udp.ReceiveAsync(token).ConfigureAwait(false);
                ISnmpMessage response;
                try
                {
                    response = SnmpMessage.Parse(datagram.Buffer);
                }
                catch (Exception ex) when (ex is FormatException or NotSupportedException or IndexOutOfRangeException)
                {
                    continue;
                }

                if (response.Pdu().TypeCode == SnmpType.ResponsePdu
                    && response.Pdu().RequestId.ToInt32() == request.Pdu().RequestId.ToInt32())
                    return response;
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw new OperationCanceledException(token);
        }
    }
}
