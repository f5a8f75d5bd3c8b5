/*
 * Persists the processing flows of every board the runner currently has running. One timestamp is
 * taken per run and shared by all boards, so every flow saved in a run carries the same time.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Trace;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    [DisallowConcurrentExecution]
    public class ProcessingFlowPersistenceJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            DateTime now = DateTimeProvider.Now;
            // The running boards are copied to an array first, so the loop walks a fixed set of
            // boards.
            MonitoringBoardInstance[] runningMonitoringBoards = MonitoringBoardRunner.Instance.GetRunningMonitoringBoards().ToArray();
            foreach (MonitoringBoardInstance monitoringBoardInstanceInfo in runningMonitoringBoards)
            {
                ProcessingFlow[] allFlows = monitoringBoardInstanceInfo.GetAllFlows(true).ToArray();
                await ProcessingFlowPersistenceManager.HandlePersistenceAsync(now, uowFactory.GetDataLayer(), allFlows, false);
            }
        }

    }
}
