/*
 * Base contract for disposable device connectors: typed DataSourceParameters plus an async ping.
 */
namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IDeviceConnector<T> : IDisposable where T : DataSourceParameters
{
    T Parameters { get; }

    Task<bool> PingAsync();
}
