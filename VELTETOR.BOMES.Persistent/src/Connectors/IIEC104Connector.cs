/*
 * Connector for IEC104Parameters whose subscriptions are keyed by an integer listener id and given
 * diagnostics and an availability manager.
 */
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IIEC104Connector : IDeviceConnector<IEC104Parameters>, IDisposable
{
    Task SubscribeAsync(int listenerId,
        IBoardDiagnostics diagnostics,
        DataSourceAvailabilityManager manager);
    Task UnsubscribeAsync(int listenerId);
}
