// Stand-in for LibUA's Client (not served). Written from this project's callers only (004 OpcClient
// derives from it and calls Connect, OpenSecureChannel, FindServers, GetEndpoints, CreateSession,
// ActivateSession, Read, Disconnect, IsConnected and Timeout; it overrides the application
// certificate and key and the two notification hooks): each call is answered by the
// InProcessServer found at the client's host and port, with the status codes of OPC UA.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LibUA.Core;

namespace LibUA;

/// <summary>An OPC UA client of one server endpoint.</summary>
public class Client
{
    private InProcessServer? _server;
    private bool _channelOpen;
    private bool _sessionCreated;
    private bool _sessionActivated;

    /// <param name="target">Host of the server.</param>
    /// <param name="port">Port of the server.</param>
    /// <param name="path">Path of the endpoint URL.</param>
    /// <param name="timeout">Timeout in seconds.</param>
    /// <param name="maximumMessageSize">Largest message accepted, in bytes.</param>
    public Client(string target, int port, string path, int timeout, int maximumMessageSize)
    {
        Target = target;
        Port = port;
        Path = path;
        Timeout = timeout;
        MaximumMessageSize = maximumMessageSize;
    }

    public string Target { get; }
    public int Port { get; }
    public string Path { get; }
    public int Timeout { get; }
    public int MaximumMessageSize { get; }

    /// <summary>Certificate the client presents on a secured channel.</summary>
    public virtual X509Certificate2 ApplicationCertificate => null!;

    /// <summary>Private key of <see cref="ApplicationCertificate"/>.</summary>
    public virtual RSACng ApplicationPrivateKey => null!;

    /// <summary>True while connected to a running server.</summary>
    public bool IsConnected => _server?.IsRunning == true;

    public StatusCode Connect()
    {
        ResetSession();
        _server = InProcessServer.Find(Target, Port);
        return _server == null ? StatusCode.BadCommunicationError : StatusCode.Good;
    }

    public StatusCode Disconnect()
    {
        ResetSession();
        _server = null;
        return StatusCode.Good;
    }

    /// <summary>Opens the channel; the server offers no security, so any other mode or policy is rejected.</summary>
    public StatusCode OpenSecureChannel(MessageSecurityMode messageSecurityMode, SecurityPolicy securityPolicy, byte[]? serverCertificate)
    {
        if (!IsConnected)
            return StatusCode.BadNotConnected;

        var uri = Types.SLSecurityPolicyUris[(int)securityPolicy];
        if (!_server!.Endpoints.Any(e => e.SecurityMode == messageSecurityMode && e.SecurityPolicyUri == uri))
            return StatusCode.BadSecurityPolicyRejected;

        _channelOpen = true;
        _sessionCreated = _sessionActivated = false;
        return StatusCode.Good;
    }

    public StatusCode FindServers(out ApplicationDescription[] results, string[] localeIds)
    {
        results = null!;
        if (!_channelOpen || !IsConnected)
            return StatusCode.BadSecureChannelIdInvalid;
        results = [_server!.Description];
        return StatusCode.Good;
    }

    public StatusCode GetEndpoints(out EndpointDescription[] results, string[] localeIds)
    {
        results = null!;
        if (!_channelOpen || !IsConnected)
            return StatusCode.BadSecureChannelIdInvalid;
        results = _server!.Endpoints;
        return StatusCode.Good;
    }

    public StatusCode CreateSession(ApplicationDescription applicationDescription, string sessionName, int requestedSessionTimeout)
    {
        if (!_channelOpen || !IsConnected)
            return StatusCode.BadSecureChannelIdInvalid;
        _sessionCreated = true;
        _sessionActivated = false;
        return StatusCode.Good;
    }

    /// <param name="identityToken">A <see cref="UserIdentityAnonymousToken"/> or <see cref="UserIdentityUsernameToken"/>.</param>
    public StatusCode ActivateSession(object identityToken, string[] localeIds)
    {
        if (!_sessionCreated || !IsConnected)
            return StatusCode.BadSessionIdInvalid;
        var status = _server!.Authenticate(identityToken);
        _sessionActivated = status == StatusCode.Good;
        return status;
    }

    /// <summary>Reads the attributes; each result carries its own status (e.g. BadNodeIdUnknown).</summary>
    public StatusCode Read(ReadValueId[] readValueIds, out DataValue[] results)
    {
        results = null!;
        if (!IsConnected)
            return StatusCode.BadNotConnected;
        if (!_sessionActivated)
            return StatusCode.BadSessionNotActivated;
        results = readValueIds.Select(_server!.Read).ToArray();
        return StatusCode.Good;
    }

    /// <summary>Hook for the data changes of a subscription; the stand-in has no subscriptions, so it is never called.</summary>
    public virtual void NotifyDataChangeNotifications(uint subscrId, uint[] clientHandles, DataValue[] notifications)
    {
    }

    /// <summary>Hook for the events of a subscription; the stand-in has no subscriptions, so it is never called.</summary>
    public virtual void NotifyEventNotifications(uint subscrId, uint[] clientHandles, object[][] notifications)
    {
    }

    private void ResetSession() => _channelOpen = _sessionCreated = _sessionActivated = false;
}
