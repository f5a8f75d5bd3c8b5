/*
 * Gives a node execution its diagnostics and monitoring logger, and records the moment the context
 * was created as its start date.
 */
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class NodeExecutionContext
{
    public DateTime StartDate { get; }
    public IBoardDiagnostics Diagnostics { get; }
    public IMonitoringLogger MonitoringLogger { get; }

    public NodeExecutionContext(IBoardDiagnostics diagnostics, IMonitoringLogger monitoringLogger)
    {
        StartDate = DateTimeProvider.Now;
        Diagnostics = diagnostics;
        MonitoringLogger = monitoringLogger;
    }
}
