/*
 * Quartz job that runs the deleted-documents retention check in DocumentManager, using the factory
 * and token supplied by the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class DeletedDocumentsRetentionJob : TaskServerJob
    {
        protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            return DocumentManager.ExecuteDeletedDocumentsRetentionCheckAsync(uowFactory, cancellationToken);
        }
    }
}
