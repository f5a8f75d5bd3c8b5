namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Transport to an MQTT broker.
/// </summary>
public enum MqttConnectionType : byte
{
    Unencrypted = 0,
    Websockets = 1,
}
