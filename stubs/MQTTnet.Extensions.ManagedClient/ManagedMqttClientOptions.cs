// Stand-in for the options of MQTTnet.Extensions.ManagedClient (not served for MQTTnet 5).
// Written from this project's callers only (004 MQTTConnector.GetOptionsClient): the client options
// of the real MQTTnet 5 client plus the delay between two connection attempts.
namespace MQTTnet.Extensions.ManagedClient;

/// <summary>Options of a <see cref="IManagedMqttClient"/>.</summary>
public sealed class ManagedMqttClientOptions
{
    /// <summary>Options of the underlying MQTTnet client, used for every (re)connection.</summary>
    public MqttClientOptions? ClientOptions { get; set; }

    /// <summary>Time to wait after a failed or lost connection before the next attempt.</summary>
    public TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
}

/// <summary>Builds <see cref="ManagedMqttClientOptions"/>.</summary>
public sealed class ManagedMqttClientOptionsBuilder
{
    private readonly ManagedMqttClientOptions _options = new();

    public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions clientOptions)
    {
        ArgumentNullException.ThrowIfNull(clientOptions);
        _options.ClientOptions = clientOptions;
        return this;
    }

    public ManagedMqttClientOptionsBuilder WithAutoReconnectDelay(TimeSpan delay)
    {
        _options.AutoReconnectDelay = delay;
        return this;
    }

    public ManagedMqttClientOptions Build()
    {
        if (_options.ClientOptions == null)
            throw new InvalidOperationException("The client options are not set.");
        return _options;
    }
}
