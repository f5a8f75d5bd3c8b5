/*
 * Passes the unit-of-work factory and cancellation token to NotificationManager, which processes
 * pending notification patterns. Runs never overlap.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs {
	
	[DisallowConcurrentExecution]
	public class NotificationProcessingJob : TaskServerJob {

		protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {
			await NotificationManager.ProcessPendingNotificationPatternsAsync(uowFactory, cancellationToken).ConfigureAwait(false);
		}
	}
}
