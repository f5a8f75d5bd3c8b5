/*
 * MQTT broker connector that publishes string messages, subscribes per topic and listener id, and
 * unsubscribes per listener or per topic.
 */
namespace VELTETOR.BOMES.Persistent.Connectors;

public interface IMqttConnector : IDeviceConnector<MQTTBrokerParameters>, IDisposable
{
    Task PublishAsync(string topic, string message);
    Task<bool> SubscribeAsync(string topic, int listenerId);
    Task UnsubscribeAsync(int listenerId);
    Task UnsubscribeAsync(string topic, int listenerId);
}
