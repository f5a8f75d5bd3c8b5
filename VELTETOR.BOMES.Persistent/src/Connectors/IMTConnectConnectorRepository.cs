namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The MTConnect connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IMTConnectConnectorRepository : IBaseConnectorRepository<MTConnectParameters, IMTConnectConnector>
{
}
