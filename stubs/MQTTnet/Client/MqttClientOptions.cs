// Stand-in for MQTTnet's client options on .NET Framework (no MQTTnet is served for net48). Written
// from this project's net48 callers only (036 Mqtt4Xaf.GetOptionsClient; 008 BaseBoardCommand where it
// builds for net48): broker address, protocol version, client id, clean session and the credentials
// provider that CONNECT asks for the user name and password.
using MQTTnet.Formatter;

namespace MQTTnet.Client;

/// <summary>Gives the user name and password sent in CONNECT.</summary>
public interface IMqttClientCredentialsProvider
{
    string? GetUserName(MqttClientOptions clientOptions);

    byte[]? GetPassword(MqttClientOptions clientOptions);
}

public sealed class MqttClientOptions
{
    internal string Host { get; set; } = "localhost";
    internal int Port { get; set; } = 1883;
    internal MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;
    internal string ClientId { get; set; } = Guid.NewGuid().ToString("N");
    internal bool CleanSession { get; set; } = true;

    /// <summary>Null connects without user name and password.</summary>
    public IMqttClientCredentialsProvider? Credentials { get; set; }
}

public sealed class MqttClientOptionsBuilder
{
    private readonly MqttClientOptions _options = new();

    public MqttClientOptionsBuilder WithTcpServer(string host, int port)
    {
        _options.Host = host;
        _options.Port = port;
        return this;
    }

    public MqttClientOptionsBuilder WithProtocolVersion(MqttProtocolVersion protocolVersion)
    {
        _options.ProtocolVersion = protocolVersion;
        return this;
    }

    public MqttClientOptionsBuilder WithClientId(string clientId)
    {
        _options.ClientId = clientId;
        return this;
    }

    public MqttClientOptionsBuilder WithCleanSession(bool cleanSession = true)
    {
        _options.CleanSession = cleanSession;
        return this;
    }

    public MqttClientOptions Build() => _options;
}

/// <summary>Carries one application message received on a subscribed topic.</summary>
public sealed class MqttApplicationMessageReceivedEventArgs : EventArgs
{
    internal MqttApplicationMessageReceivedEventArgs(MqttApplicationMessage applicationMessage)
    {
        ApplicationMessage = applicationMessage;
    }

    public MqttApplicationMessage ApplicationMessage { get; }
}
