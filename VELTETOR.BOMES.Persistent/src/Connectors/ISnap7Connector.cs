/*
 * Snap7 connector that reads a field of the given type at a data-block number and start byte, and
 * returns values sorted by timestamp.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface ISnap7Connector : IDeviceConnector<Snap7Parameters>, IDisposable
{
    Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted,
        uint dbNumber,
        uint startByte,
        Snap7FieldType fieldType,
        DataSourceAvailabilityManager manager);
}
