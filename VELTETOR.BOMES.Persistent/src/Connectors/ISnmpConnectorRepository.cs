namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The Snmp connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface ISnmpConnectorRepository : IBaseConnectorRepository<SnmpParameters, ISnmpConnector>
{
}
