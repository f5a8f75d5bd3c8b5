// Stand-in for MQTTnet's application message and its builder on .NET Framework (no MQTTnet is served
// for net48). Written from this project's net48 callers only (036 controllers, Mqtt4Xaf,
// XafToMqttMessageMapping): a topic with its payload bytes, and the payload read back as UTF-8 text.
using System.Text;
using MQTTnet.Protocol;

namespace MQTTnet;

/// <summary>A message published to or received from a topic.</summary>
public sealed class MqttApplicationMessage
{
    public string Topic { get; set; } = string.Empty;

    public byte[] Payload { get; set; } = Array.Empty<byte>();

    public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

    /// <summary>The payload decoded as UTF-8; an empty payload gives an empty string.</summary>
    public string ConvertPayloadToString() => Encoding.UTF8.GetString(Payload ?? Array.Empty<byte>());
}

/// <summary>Builds an <see cref="MqttApplicationMessage"/>.</summary>
public sealed class MqttApplicationMessageBuilder
{
    private readonly MqttApplicationMessage _message = new();

    public MqttApplicationMessageBuilder WithTopic(string topic)
    {
        _message.Topic = topic;
        return this;
    }

    public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel qualityOfServiceLevel)
    {
        _message.QualityOfServiceLevel = qualityOfServiceLevel;
        return this;
    }

    public MqttApplicationMessage Build()
    {
        MqttTopicValidation.ThrowIfInvalidTopic(_message.Topic);
        return _message;
    }
}
