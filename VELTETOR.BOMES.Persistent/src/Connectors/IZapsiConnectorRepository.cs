namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The Zapsi connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IZapsiConnectorRepository : IBaseConnectorRepository<ZapsiParameters, IZapsiConnector>
{
}
