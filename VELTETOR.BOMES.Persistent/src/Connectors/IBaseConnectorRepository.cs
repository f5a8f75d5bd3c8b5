/*
 * Declares a generic connector repository keyed by a device-parameters type: get, update, clean
 * and ping connectors, plus clean-ups for all connectors or against an array of processing nodes.
 */
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IBaseConnectorRepository<DeviceParameters, Connector>
{
    public Connector GetConnector(DeviceParameters parameters);
    public void UpdateConnectors(DeviceParameters parameters);
    public void CleanConnectors(DeviceParameters parameters);
    public Task<bool> PingAsync(DeviceParameters parameters);
    public void CleanAllConnectors();
    public void CleanUnusedConnectors(ProcessingNode[] nodes);
}
