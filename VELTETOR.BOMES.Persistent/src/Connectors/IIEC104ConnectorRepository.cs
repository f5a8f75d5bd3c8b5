namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The IEC104 connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IIEC104ConnectorRepository : IBaseConnectorRepository<IEC104Parameters, IIEC104Connector>
{
}
