using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// Keeps connectors per device parameters so that connections are reused and cleaned up by device.
/// </summary>
public interface IBaseConnectorRepository<DeviceParameters, Connector>
{
    public Connector GetConnector(DeviceParameters device);
    public void UpdateConnectors(DeviceParameters device);
    public void CleanConnectors(DeviceParameters device);
    public Task<bool> PingAsync(DeviceParameters device);
    public void CleanAllConnectors();
    /// <summary>
    /// Releases connectors for devices that are not used by any of the given nodes.
    /// </summary>
    public void CleanUnusedConnectors(ProcessingNode[] nodes);
}
