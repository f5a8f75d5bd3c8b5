/*
 * Runs the board runner's availability check on a schedule, inside one session opened from the
 * supplied factory, and Quartz never starts a new run while one is still in progress.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo.Exceptions;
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
	public class DataSourceAvailabilityPersistenceJob : TaskServerJob
	{

        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            DateTime now = DateTimeProvider.Now;
            using (IElrivioSession uow = uowFactory.CreateSession())
            {
                // The check runs against the session it is given, so it must finish before the
                // using block disposes that session.
                await MonitoringBoardRunner.Instance.ExecuteAvailabilityCheckAsync(uow, cancellationToken);
            }
        }

    }
}
