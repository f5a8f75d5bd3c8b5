/*
 * SNMP connector that reads by index, identifier and community string. Values come back in a
 * SortedList keyed by timestamp, with one value per key.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface ISnmpConnector : IDeviceConnector<SnmpParameters>, IDisposable
{
    Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted,
        int index,
        string identifier,
        string communityString,
        DataSourceAvailabilityManager manager,
        CancellationToken cancellationToken = default);
}
