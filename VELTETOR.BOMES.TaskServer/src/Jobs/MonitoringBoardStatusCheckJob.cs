/*
 * Writes each live monitoring board's stored status back through a direct query on every scheduled
 * run. The Quartz entry point wraps all the work, so any failure reaches the scheduler as a
 * JobExecutionException. The work opens one session from the task server's shared factory and
 * loads the live board records. For each record it prefers the board instance the runner already
 * holds in memory and falls back to the loaded record, but the status and last-change time always
 * come from the database record.
 */
using System.Collections.Concurrent;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Trace;
using VELTETOR.Enterprise.TaskServer.Impl;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    [DisallowConcurrentExecution]
    public class MonitoringBoardStatusCheckJob : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                await ExecuteJobAsync(context);
            }
            catch (Exception ex)
            {
                // Quartz then records the failure against this job, and the original exception is
                // kept as the inner exception.
                throw new JobExecutionException(ex);
            }
        }

        private async Task ExecuteJobAsync(IJobExecutionContext context)
        {
            CancellationToken cancellationToken = context.CancellationToken;
            // Stops before any session is opened if the scheduler has already asked for
            // cancellation.
            cancellationToken.ThrowIfCancellationRequested();
            using (IElrivioSession session = TaskServerServiceImpl.UnitOfWorkFactory.CreateSession())
            {
                var monitoringBoardInstancesQuery = MonitoringBoardRunner.Instance.GetLiveMonitoringBoardInstancesFromDatabase(session);
                    
                cancellationToken = default(CancellationToken);
                foreach (var monitoringBoardDataInstance in await monitoringBoardInstancesQuery.ToArrayAsync(cancellationToken))
                {
                    var monitoringBoardInstance = MonitoringBoardRunner.Instance.FindMonitoringBoardInstance(monitoringBoardDataInstance.Id);
                    if (monitoringBoardInstance == null)
                    {
                        monitoringBoardInstance = monitoringBoardDataInstance;
                    }
                    await monitoringBoardInstance.PersistMonitoringBoardStatusByDirectQueryAsync(monitoringBoardDataInstance.MonitoringBoardInstanceInfo.MonitoringBoardStatus, monitoringBoardDataInstance.MonitoringBoardInstanceInfo.LastStatusChange);
                }
            }
        }

    }
}
