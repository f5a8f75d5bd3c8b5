/*
 * OPC UA connector that reads a single signal value by node id string.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IOpcUaConnector : IDeviceConnector<OpcUaParameters>, IDisposable
{
    Task<ISignalValue> ReadAsync(DataSourceAvailabilityManager manager, string nodeId);
}
