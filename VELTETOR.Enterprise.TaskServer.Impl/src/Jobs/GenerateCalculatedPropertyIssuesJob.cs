/*
 * Quartz job that runs CalculationIssuesManager.ExecuteAsync with the factory and cancellation
 * token from the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.SystemInformation;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs;

[DisallowConcurrentExecution]
public class GenerateCalculatedPropertyIssuesJob : TaskServerJob
{
    protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
    {
        return CalculationIssuesManager.ExecuteAsync(uowFactory, cancellationToken);
    }
}
