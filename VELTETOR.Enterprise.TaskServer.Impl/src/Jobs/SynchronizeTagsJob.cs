/*
 * Synchronizes tags through TagService synchronously and completes at once; cancellation is not
 * passed on and runs never overlap.
 */
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs {
	
	[DisallowConcurrentExecution]
	public class SynchronizeTagsJob : TaskServerJob {

		protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {
			TagService.SynchronizeTags(uowFactory);
			return Task.CompletedTask;
		}
	}
}
