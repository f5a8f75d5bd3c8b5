/*
 * Pairs a topic string with the id of the listener provider that subscribed to it. Both values can
 * be changed.
 */
namespace VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;

public struct MqttTopicSubscription
{
    public MqttTopicSubscription(string topic, int mqttListenerId)
    {
        Topic = topic;
        MqttListenerProviderId = mqttListenerId;
    }

    public string Topic { get; set; }

    public int MqttListenerProviderId { get; set; }
}
