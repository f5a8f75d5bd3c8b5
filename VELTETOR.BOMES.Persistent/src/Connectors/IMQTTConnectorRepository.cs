namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The MQTT connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IMQTTConnectorRepository : IBaseConnectorRepository<MQTTBrokerParameters, IMqttConnector>
{
}
