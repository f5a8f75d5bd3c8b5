/*
 * Connector for MTConnectParameters that reads values chosen by a data-item category, property and
 * property value. Results come back in a SortedList keyed by DateTime, which holds at most one
 * value per timestamp.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IMTConnectConnector : IDeviceConnector<MTConnectParameters>, IDisposable
{
    Task<SortedList<DateTime, ISignalValue>> ReadAsync(MTConnectDataItemCategory category,
        MTConnectDataItemPropery property,
        string propertyValue,
        DataSourceAvailabilityManager availabilityManager,
        CancellationToken cancellationToken = default);
}
