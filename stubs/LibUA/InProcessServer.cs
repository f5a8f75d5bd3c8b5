// Stand-in for an OPC UA server (LibUA is not served). Written from this project's callers: the
// device that 004's OpcClient discovers (FindServers, GetEndpoints), logs in to (anonymous or user
// name) and reads node values from. It lives in the same process and is found by the host and port
// of the client's endpoint URL; nothing is listened on.
using LibUA.Core;

namespace LibUA;

/// <summary>An in-process OPC UA server holding node values, offering one endpoint without security.</summary>
public sealed class InProcessServer : IDisposable
{
    private static readonly Dictionary<string, InProcessServer> Running = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<NodeId, DataValue> _values = new();
    private readonly Uri _endpoint;

    /// <param name="endpointUrl">e.g. opc.tcp://127.0.0.1:4840/; clients reach it by its host and port.</param>
    public InProcessServer(string endpointUrl, string applicationUri = "urn:LibUA:InProcessServer")
    {
        _endpoint = new Uri(endpointUrl);
        ApplicationUri = applicationUri;
    }

    public string EndpointUrl => _endpoint.AbsoluteUri;

    public string ApplicationUri { get; }

    /// <summary>Whether anonymous sessions are accepted.</summary>
    public bool AllowAnonymous { get; set; } = true;

    /// <summary>User names and passwords accepted for user name sessions.</summary>
    public Dictionary<string, string> Users { get; } = new();

    public bool IsRunning { get; private set; }

    /// <summary>Sets the value of a node (given as text, e.g. ns=2;s=Temperature) with its source timestamp (now when not given).</summary>
    public void SetValue(string nodeId, object? value, DateTime? sourceTimestamp = null)
    {
        var id = NodeId.TryParse(nodeId) ?? throw new ArgumentException($"Invalid node id '{nodeId}'.", nameof(nodeId));
        lock (_values)
            _values[id] = new DataValue(value, StatusCode.Good, sourceTimestamp ?? DateTime.UtcNow);
    }

    public void Start()
    {
        lock (Running)
        {
            if (!Running.TryAdd(Key(_endpoint.Host, _endpoint.Port), this))
                throw new InvalidOperationException($"Another server already runs at {_endpoint.Host}:{_endpoint.Port}.");
            IsRunning = true;
        }
    }

    public void Stop()
    {
        lock (Running)
        {
            if (IsRunning)
                Running.Remove(Key(_endpoint.Host, _endpoint.Port));
            IsRunning = false;
        }
    }

    public void Dispose() => Stop();

    internal static InProcessServer? Find(string host, int port)
    {
        lock (Running)
            return Running.GetValueOrDefault(Key(host, port));
    }

    internal ApplicationDescription Description => new(ApplicationUri, [EndpointUrl]);

    internal EndpointDescription[] Endpoints =>
    [
        new(EndpointUrl, MessageSecurityMode.None, Types.SLSecurityPolicyUris[(int)SecurityPolicy.None], null,
            [new UserTokenPolicy("anonymous", UserTokenType.Anonymous), new UserTokenPolicy("username", UserTokenType.UserName)]),
    ];

    internal StatusCode Authenticate(object identityToken) => identityToken switch
    {
        UserIdentityAnonymousToken => AllowAnonymous ? StatusCode.Good : StatusCode.BadIdentityTokenRejected,
        UserIdentityUsernameToken user when user.Username != null && user.PasswordHash != null =>
            Users.TryGetValue(user.Username, out var password) && password == System.Text.Encoding.UTF8.GetString(user.PasswordHash)
                ? StatusCode.Good
                : StatusCode.BadIdentityTokenRejected,
        _ => StatusCode.BadIdentityTokenInvalid,
    };

    internal DataValue Read(ReadValueId readValueId)
    {
        if (readValueId?.NodeId == null)
            return new DataValue(null, StatusCode.BadNodeIdInvalid);
        if (readValueId.AttributeId != NodeAttribute.Value)
            return new DataValue(null, StatusCode.BadAttributeIdInvalid);

        lock (_values)
        {
            return _values.TryGetValue(readValueId.NodeId, out var value)
                ? new DataValue(value.Value, value.StatusCode, value.SourceTimestamp, DateTime.UtcNow)
                : new DataValue(null, StatusCode.BadNodeIdUnknown);
        }
    }

    private static string Key(string host, int port) => $"{host}:{port}";
}
