namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The Snap7 connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface ISnap7ConnectorRepository : IBaseConnectorRepository<Snap7Parameters, ISnap7Connector>
{
}
