/*
 * Groups connector repositories; its only member is a read-only Snap7 repository.
 */
namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IConnectorRepository
{
    public ISnap7ConnectorRepository Snap7Repository { get; }
}
