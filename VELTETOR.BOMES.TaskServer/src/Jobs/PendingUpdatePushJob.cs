/*
 * Hands each scheduled run straight to the delayed-push processor for signal storage. Quartz never
 * starts a run while the previous push is still in progress.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    [DisallowConcurrentExecution]
    public class PendingUpdatePushJob : TaskServerJob
    {

        protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            return SignalStorageDelayedPushProcessor.ExecuteAsync(uowFactory, cancellationToken);
        }

    }
}
