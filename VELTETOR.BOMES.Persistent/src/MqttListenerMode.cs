namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// How an MQTT listener reads a payload.
/// </summary>
public enum MqttListenerMode : byte
{
    JSON = 0,
}
