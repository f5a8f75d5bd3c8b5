/*
 * Loads the waiting emails from the database and sends them all when the mail configuration is
 * enabled. If nothing is waiting, the run does nothing. If emails are waiting but mail is
 * disabled, a warning is logged on every such run and the emails stay unsent.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using Quartz;
using VELTETOR.Enterprise.Persistent.Impl.Mail;
using VELTETOR.Enterprise.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs {

	[DisallowConcurrentExecution]
	public class SendWaitingMailJob : TaskServerJob {

		protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken) {
			using var session = uowFactory.CreateSession();
			// The manager is built from the stored configuration through the same session used to
			// load the emails.
			using var manager = await PersistentEmailManager.CraeteFromConfigurationAsync(session);
			var messages = await manager.LoadEmailsFromDatabase(session).ToArrayAsync(cancellationToken);
			if (messages.Length > 0) {
				if (manager.IsEnabled) {
					await manager.SendAllAsync(messages, cancellationToken);
				}
				else {
					string message = $"SMTP configuration is disabled (see System Configuration and the IsEnabled property in the Mail section).";
					Logger.LogWarning(ElrivioLogSections.EMAILS, message);
				}
			}
		}
	}
}
