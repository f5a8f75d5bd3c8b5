namespace VELTETOR.Ecdac;

/// <summary>
/// A host and TCP port of an endpoint. FullName ("host:port") is the text handed to the native
/// library, and two addresses are equal when host and port are equal, so an address can key the
/// registered links.
/// </summary>
public class HostAddress : IEquatable<HostAddress>
{
    public string Host { get; }
    public int Port { get; }
    public string FullName => $"{Host}:{Port}";

    public HostAddress(string host, int port)
    {
        Host = host;
        Port = port;
    }

    public bool Equals(HostAddress? other)
    {
        return other is not null && Port == other.Port && string.Equals(Host, other.Host, StringComparison.Ordinal);
    }

    public override bool Equals(object? obj) => Equals(obj as HostAddress);

    public override int GetHashCode() => (Host?.GetHashCode() ?? 0) * 397 ^ Port;

    public override string ToString() => FullName;
}
