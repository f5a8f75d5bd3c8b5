/*
 * Turns MQTTnet's throwing topic checks into boolean tests: a topic counts as valid only when the
 * library validator returns normally, and any exception gives false.
 */
using MQTTnet.Protocol;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;

public static class ESMqttTopicValidator
{
    public static bool IsValid(string topic)
    {
        try
        {
            MqttTopicValidator.ThrowIfInvalid(topic);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Subscribe filters may also hold the MQTT wildcards + and #.
    /// </summary>
    public static bool IsValidSubscribe(string topic)
    {
        try
        {
            MqttTopicValidator.ThrowIfInvalidSubscribe(topic);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
