/*
 * Runs report deliveries for the business objects listed under "Objects" in the firing trigger's
 * job data map. That entry must be a List<InMemoryCronObject>, otherwise the run fails before any
 * work. Each object gets its own unit of work; its ReportDelivery is loaded by guid and either
 * exported to a file or turned into emails, then committed. Failures are logged per object under
 * the report delivery log section, so one bad object does not stop the rest.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Quartz;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs.Internal {

	/// <summary>
	/// The scheduler never runs two instances of this job at once.
	/// </summary>
	[DisallowConcurrentExecution]
	public class ReportDeliveryJob : TaskServerJob {

		protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {

			if (!Context.Trigger.JobDataMap.TryGetValue("Objects", out var objects)) {
				throw new InvalidOperationException("ReportDeliveryJob doesn't have a 'Objects' list in trigger map.");
			}

			var cronObjects = objects as List<InMemoryCronObject>;
			if (cronObjects == null) {
				throw new InvalidOperationException($"ReportDeliveryJob has a 'Objects' in trigger map. But it is not of type List<InMemoryCronObject>. Current type: {objects.GetType()}");
			}

			foreach (var cronObject in cronObjects) {
				try {
					// Inside the try, cancellation is caught and logged like any other per-object
					// error and the loop moves on.
					cancellationToken.ThrowIfCancellationRequested();
					using var uow = uowFactory.CreateUnitOfWork();
					var reportDelivery = await uow.Query<ReportDelivery>().FirstOrDefaultAsync(x => x.Guid == cronObject.ObjectGuid, cancellationToken);
					if (reportDelivery == null) {
						throw new InvalidOperationException($"ReportDelivery '{cronObject.ObjectName}' with guid '{cronObject.ObjectGuid}' was not found!");
					}
					// The manager is built from the job's UnitOfWorkFactory property rather than
					// the uowFactory parameter.
					var manager = new ReportDeliveryManager(UnitOfWorkFactory);

					// File-export-only deliveries use the current time and send no email; all
					// others generate emails with no extra parameters.
					if(reportDelivery.IsFileExportOnly) {
						manager.ExportToFile(reportDelivery, DateTimeProvider.Now);
					}
					else {
						manager.GenerateEmails(reportDelivery, Array.Empty<KeyValuePair<string, object>>());
					}
					uow.CommitChanges();
				}
				catch (Exception ex) {
					Logger.LogError(ElrivioLogSections.REPORT_DELIVERY, ex, $"An error occurred when executing ReportDeliveryJob for ReportDelivery '{cronObject.ObjectName}' with guid '{cronObject.ObjectGuid}'");
				}
			}
		}
	}
}
