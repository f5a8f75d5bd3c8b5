// Stand-in for the OPC UA types of LibUA.Core (not served). Written from this project's callers
// only (004 OpcClient and OpcUaConnector): status codes, security modes and policies, the
// discovery descriptions, user identity tokens, node ids, read requests and data values.
namespace LibUA.Core;

/// <summary>OPC UA status codes (the values of the specification) that the stand-in answers with.</summary>
public enum StatusCode : uint
{
    /// <summary>
    /// Only fifteen codes are defined in this stub, with their OPC UA values; LibUA's StatusCode
    /// lists the full OPC UA set, so other codes cannot be named here.
    /// </summary>
    Good = 0,
    BadUnexpectedError = 0x80010000,
    BadCommunicationError = 0x80050000,
    BadTimeout = 0x800A0000,
    BadSecurityChecksFailed = 0x80130000,
    BadIdentityTokenInvalid = 0x80200000,
    BadIdentityTokenRejected = 0x80210000,
    BadSecureChannelIdInvalid = 0x80220000,
    BadSessionIdInvalid = 0x80250000,
    BadSessionNotActivated = 0x80270000,
    BadNodeIdInvalid = 0x80330000,
    BadNodeIdUnknown = 0x80340000,
    BadAttributeIdInvalid = 0x80350000,
    BadSecurityPolicyRejected = 0x80550000,
    BadNotConnected = 0x808A0000,
}

public enum MessageSecurityMode
{
    Invalid = 0,
    None = 1,
    Sign = 2,
    SignAndEncrypt = 3,
}

/// <summary>Security policies; the order is that of <see cref="Types.SLSecurityPolicyUris"/>.</summary>
public enum SecurityPolicy
{
    None = 0,
    Basic128Rsa15,
    Basic256,
    Basic256Sha256,
    Aes128_Sha256_RsaOaep,
    Aes256_Sha256_RsaPss,
    Unknown,
}

public static class Types
{
    /// <summary>Policy URIs indexed by <see cref="SecurityPolicy"/>.</summary>
    public static readonly string[] SLSecurityPolicyUris =
    [
        "http://opcfoundation.org/UA/SecurityPolicy#None",
        "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15",
        "http://opcfoundation.org/UA/SecurityPolicy#Basic256",
        "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256",
        "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep",
        "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss",
        "",
    ];
}

public enum UserTokenType
{
    Anonymous = 0,
    UserName = 1,
    Certificate = 2,
    IssuedToken = 3,
}

/// <summary>
/// Only four attribute ids are defined here, with their OPC UA numbers; LibUA's enum also names the
/// others, such as NodeClass (2) and DataType (14).
/// </summary>
public enum NodeAttribute : uint
{
    NodeId = 1,
    BrowseName = 3,
    DisplayName = 4,
    Value = 13,
}

/// <summary>
/// Only the application URI and discovery URLs are kept; an OPC UA ApplicationDescription, as LibUA
/// models it, also carries the product URI, application name and application type.
/// </summary>
public sealed class ApplicationDescription(string applicationUri, string[] discoveryUrls)
{
    public string ApplicationUri { get; } = applicationUri;
    public string[] DiscoveryUrls { get; } = discoveryUrls;
}

public sealed class UserTokenPolicy(string policyId, UserTokenType tokenType)
{
    public string PolicyId { get; } = policyId;
    public UserTokenType TokenType { get; } = tokenType;
}

public sealed class EndpointDescription(string endpointUrl, MessageSecurityMode securityMode, string securityPolicyUri, byte[]? serverCertificate, UserTokenPolicy[] userIdentityTokens)
{
    public string EndpointUrl { get; } = endpointUrl;
    public MessageSecurityMode SecurityMode { get; } = securityMode;
    public string SecurityPolicyUri { get; } = securityPolicyUri;
    public byte[]? ServerCertificate { get; } = serverCertificate;
    public UserTokenPolicy[] UserIdentityTokens { get; } = userIdentityTokens;
}

public sealed class UserIdentityAnonymousToken(string policyId)
{
    public string PolicyId { get; } = policyId;
}

public sealed class UserIdentityUsernameToken(string policyId, string username, byte[] passwordHash, string algorithm)
{
    public string PolicyId { get; } = policyId;
    public string Username { get; } = username;
    public byte[] PasswordHash { get; } = passwordHash;
    public string Algorithm { get; } = algorithm;
}

public sealed class QualifiedName(ushort namespaceIndex, string name)
{
    public ushort NamespaceIndex { get; } = namespaceIndex;
    public string Name { get; } = name;
}

/// <summary>A node id in its text form: [ns=N;]i=123, s=Text, g=Guid or b=Base64.</summary>
public sealed class NodeId : IEquatable<NodeId>
{
    private NodeId(ushort namespaceIndex, char identifierType, string identifier)
    {
        NamespaceIndex = namespaceIndex;
        IdentifierType = identifierType;
        Identifier = identifier;
    }

    public ushort NamespaceIndex { get; }

    /// <summary>'i' numeric, 's' string, 'g' GUID, 'b' opaque.</summary>
    public char IdentifierType { get; }

    public string Identifier { get; }

    /// <summary>The node id of the text, or null when the text is not a node id.</summary>
    public static NodeId? TryParse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        ushort namespaceIndex = 0;
        var rest = text.Trim();
        if (rest.StartsWith("ns=", StringComparison.Ordinal))
        {
            var separator = rest.IndexOf(';');
            if (separator < 0 || !ushort.TryParse(rest.AsSpan(3, separator - 3), out namespaceIndex))
                return null;
            rest = rest[(separator + 1)..];
        }

        if (rest.Length < 2 || rest[1] != '=')
            return null;
        var identifier = rest[2..];
        switch (rest[0])
        {
            case 'i' when uint.TryParse(identifier, out var number):
                return new NodeId(namespaceIndex, 'i', number.ToString());
            case 'g' when Guid.TryParse(identifier, out var guid):
                return new NodeId(namespaceIndex, 'g', guid.ToString());
            case 's':
            case 'b':
                return new NodeId(namespaceIndex, rest[0], identifier);
            default:
                return null;
        }
    }

    public bool Equals(NodeId? other) =>
        other is not null && NamespaceIndex == other.NamespaceIndex && IdentifierType == other.IdentifierType && Identifier == other.Identifier;

    public override bool Equals(object? obj) => obj is NodeId other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(NamespaceIndex, IdentifierType, Identifier);
    public override string ToString() => (NamespaceIndex == 0 ? "" : $"ns={NamespaceIndex};") + $"{IdentifierType}={Identifier}";
}

/// <summary>What to read: an attribute of a node.</summary>
public sealed class ReadValueId(NodeId nodeId, NodeAttribute attributeId, string? indexRange, QualifiedName dataEncoding)
{
    public NodeId NodeId { get; } = nodeId;
    public NodeAttribute AttributeId { get; } = attributeId;
    public string? IndexRange { get; } = indexRange;
    public QualifiedName DataEncoding { get; } = dataEncoding;
}

/// <summary>A value with its status and timestamps.</summary>
public sealed class DataValue(object? value, StatusCode statusCode = StatusCode.Good, DateTime? sourceTimestamp = null, DateTime? serverTimestamp = null)
{
    public object? Value { get; } = value;
    public StatusCode StatusCode { get; } = statusCode;
    public DateTime? SourceTimestamp { get; } = sourceTimestamp;
    public DateTime? ServerTimestamp { get; } = serverTimestamp;
}
