namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Basic publishes the message template; Advanced runs a script.
/// </summary>
public enum MqttPublisherMode : byte
{
    Basic = 0,
    Advanced = 1,
}
