/*
 * Quartz job that runs two maintenance steps in sequence: the type-cleaning pass in
 * CleanTypeMaintenanceManagerImpl, then the purge of deleted objects with its result saved.
 */
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class MaintenanceCleaningJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            await CleanTypeMaintenanceManagerImpl.ExecuteAsync(uowFactory, cancellationToken);
            // The purge starts only after the cleaning pass has finished, and an exception from
            // the first step stops the second from running.
            await CleanTypeMaintenanceManagerImpl.PurgeDeletedObjectsAndSaveResultAsync(uowFactory, cancellationToken);
        }
    }
}
