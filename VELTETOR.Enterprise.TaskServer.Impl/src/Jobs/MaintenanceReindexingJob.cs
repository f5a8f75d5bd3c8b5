/*
 * Loads every enabled ReindexTypeSetting and hands them to ReindexTypeMaintenanceManager in the
 * same session. Runs never overlap.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs {

	[DisallowConcurrentExecution]
	public class MaintenanceReindexingJob : TaskServerJob {

		protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {

			using var session = uowFactory.CreateSession();

			// Disabled settings are filtered in the query, so the manager only receives enabled
			// types and may receive none.
			var types = await session.Query<ReindexTypeSetting>()
				.Where(x => x.IsEnabled)
				.ToArrayAsync(cancellationToken);

			await ReindexTypeMaintenanceManager.ExecuteAsync(session, types, cancellationToken);
		}
	}
}
