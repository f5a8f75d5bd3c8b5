/*
 * Runs cleanup passes in a fixed order: old metric values, then metrics marked as deleted, then
 * processing-node diagnostic data, then monitoring logs. Each pass is awaited before the next one
 * starts. Debug log lines bracket every pass, so a step that stalls shows as a START with no
 * matching END.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    [DisallowConcurrentExecution]
    public class OutdatedDataCleanerJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Logger.LogDebug("START: CleanOlderValuesAsync");
            // One cleaner instance serves both metric passes, and it is built with the factory and
            // the value 250.
            MetricCleaner metricCleaner = new MetricCleaner(uowFactory, 250);
            await metricCleaner.CleanOlderValuesAsync(cancellationToken);
            Logger.LogDebug("END: CleanOlderValuesAsync");
            Logger.LogDebug("START: DeleteSafelyDeletedMetricsAsync");
            // The cutoff is 14 days back from the current time floored by
            // DateTimeUtils.FloorToDay, so runs on the same day share one cutoff.
            DateTime olderThan = DateTimeUtils.FloorToDay(DateTimeProvider.Now).AddDays(-14);
            int num = 1000;
            await metricCleaner.DeleteSafelyDeletedMetricsAsync(olderThan, num, cancellationToken);
            Logger.LogDebug("END: DeleteSafelyDeletedMetricsAsync");
            Logger.LogDebug("START: CleanOutdatedDiagnosticDataAsync");
            await new ProcessingNodeEventCleaner(uowFactory, 500).CleanOutdatedDiagnosticDataAsync(cancellationToken);
            Logger.LogDebug("END: CleanOutdatedDiagnosticDataAsync");
            Logger.LogDebug("START: CleanOutdatedMonitringLogsAsync");
            await new MonitoringLogCleaner(uowFactory, 500).CleanOutdatedMonitringLogsAsync(cancellationToken);
            Logger.LogDebug("END: CleanOutdatedMonitringLogsAsync");
        }

    }
}
