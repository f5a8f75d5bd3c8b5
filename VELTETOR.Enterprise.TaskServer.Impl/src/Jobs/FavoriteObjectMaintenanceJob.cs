/*
 * Quartz job that builds a FavoriteObjectManager over the unit-of-work factory and has it clear
 * obsolete favorite links.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class FavoriteObjectMaintenanceJob : TaskServerJob
    {
        protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            // A new manager is built on every run from that run's factory.
            var mananger      = new FavoriteObjectManager(uowFactory);
            return mananger.ClearObsoleteLinksAsync(cancellationToken);
        }
    }
}
