/*
 * Quartz job that, on each firing, hands the unit-of-work factory and cancellation token from the
 * TaskServerJob base to ApiToken.ClearTokensByConfigurationCriteriaAsync.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    /// <summary>
    /// Quartz will not start another run of this job while one is still running.
    /// </summary>
    [DisallowConcurrentExecution]
    public class ClearApiTokensByConfigurationCriteriaJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            await ApiToken.ClearTokensByConfigurationCriteriaAsync(uowFactory, cancellationToken);
        }
    }
}
