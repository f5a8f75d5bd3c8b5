namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The OpcUa connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IOpcUaConnectorRepository : IBaseConnectorRepository<OpcUaParameters, IOpcUaConnector>
{
}
