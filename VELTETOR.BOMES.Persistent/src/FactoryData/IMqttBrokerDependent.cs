/*
 * Exposes a settable MqttBroker reference on the implementing object.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IMqttBrokerDependent
{
    MqttBroker MqttBroker { get; set; }
}
