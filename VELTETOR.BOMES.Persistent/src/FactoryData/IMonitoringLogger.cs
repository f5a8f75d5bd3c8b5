/*
 * Logs a typed message, tied to a processing node id, asynchronously.
 */
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IMonitoringLogger
{
    Task LogAsync(MonitoringLogType type, int processingNodeId, string message);
}
