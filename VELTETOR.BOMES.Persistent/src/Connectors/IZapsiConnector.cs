/*
 * Zapsi connector that reads analog or digital data for a pin number and returns a SortedList of
 * values keyed by timestamp.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IZapsiConnector : IDeviceConnector<ZapsiParameters>, IDisposable
{
    Task<SortedList<DateTime, ISignalValue>> ReadAsync(ZapsiDataType dataType,
        int pinNumber,
        DataSourceAvailabilityManager manager,
        CancellationToken cancellationToken = default);
}
