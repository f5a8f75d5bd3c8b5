/*
 * Builds scheduled notification patterns for the templates listed under "Objects" in the firing
 * trigger's job data map. That entry must be a List<InMemoryCronObject>, otherwise the run fails
 * at once. Each template is loaded by guid in its own unit of work, passed to NotificationManager,
 * then committed. Errors are logged per template under the notification system log section, and
 * the loop continues with the next template.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs.Internal {

	/// <summary>
	/// Prevents overlapping runs of this job.
	/// </summary>
	[DisallowConcurrentExecution]
	public class ScheduledNotificationJob : TaskServerJob {

		protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {
			if (!Context.Trigger.JobDataMap.TryGetValue("Objects", out var objects)) {
				throw new InvalidOperationException("ScheduledNotificationJob doesn't have a 'Objects' list in trigger map.");
			}

			var cronObjects = objects as List<InMemoryCronObject>;
			if (cronObjects == null) {
				throw new InvalidOperationException($"ScheduledNotificationJob has a 'Objects' in trigger map. But it is not of type List<InMemoryCronObject>. Current type: {objects.GetType()}");
			}

			foreach (var cronObject in cronObjects) {
				try {
					// Cancellation thrown here falls into the catch below and is logged as that
					// template's error.
					cancellationToken.ThrowIfCancellationRequested();
					using var uow = uowFactory.CreateUnitOfWork();
					var template = await uow.Query<ScheduledNotificationTemplate>().FirstOrDefaultAsync(x => x.Guid == cronObject.ObjectGuid, cancellationToken);
					if (template == null) {
						// A missing template is reported through the same catch as any other
						// failure.
						throw new InvalidOperationException($"ScheduledNotificationTemplate '{cronObject.ObjectName}' with guid '{cronObject.ObjectGuid}' was not found!");
					}
					NotificationManager.CreateScheduledNotificationPatterns(uow, template);
					uow.CommitChanges();
				}
				catch (Exception ex) {
					Logger.LogError(ElrivioLogSections.NOTIFICATION_SYSTEM, ex, $"An error occurred when executing ScheduledNotificationJob for ScheduledNotificationTemplate '{cronObject.ObjectName}' with guid '{cronObject.ObjectGuid}'");
				}
			}
		}
	}
}
