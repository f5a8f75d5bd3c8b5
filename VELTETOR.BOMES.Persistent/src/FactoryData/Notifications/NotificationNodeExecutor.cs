/*
 * Turns the values pushed into a notification node into a stored notification pattern.
 * PushCoreAsync checks the template, opens a unit of work, reloads the template in it, and wraps
 * the values in a NotificationContext. It then hands that context to CreateNotificationPattern,
 * which renders the cached template against it. The unit of work is committed only when a pattern
 * comes back; an empty push does nothing.
 */
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Notifications;

public class NotificationNodeExecutor : ProcessingNodeExecutor
{
	public static async Task PushCoreAsync(PushContext pushContext, MonitoringNotificationTemplate template,
		CancellationToken cancellationToken = default)
	{
		if (template.IsNullOrDeleted())
		{
            throw new InvalidOperationException("NotificationTemplate cannot be empty or deleted!");
        }
		
		// Skipping empty input matters because NotificationContext throws when given no values.
		if (pushContext.Values.Count > 0)
		{
			using var uow = template.ElrivioSession.UnitOfWorkFactory.CreateUnitOfWork();
			
			if (pushContext.Diagnostics.IsDiagnosticEnabled)
			{
				pushContext.Diagnostics.WriteInfo("Creating notification pattern.");
				pushContext.Diagnostics.WriteEmptyLine();
			}

			// The template is reloaded by Id inside the new unit of work so the pattern is built
			// and committed in one session. It is checked again because the reload can return null
			// or a deleted object.
			template = await uow.GetObjectByKeyAsync<MonitoringNotificationTemplate>(template.Id, false, cancellationToken);
			
			if (template.IsNullOrDeleted())
			{
				throw new InvalidOperationException("NotificationTemplate cannot be empty or deleted!");
			}

			var notificationContext = new NotificationContext(pushContext.Values);

			var pattern = CreateNotificationPattern(uow, template, notificationContext);

			if (pattern != null)
			{
				if (pushContext.Diagnostics.IsDiagnosticEnabled)
				{
					pushContext.Diagnostics.WriteInfo("OK notification pattern was created");
					pushContext.Diagnostics.WriteInfo("Saving notification pattern to data store.");
				}
				
				uow.CommitChanges();
				
				if (pushContext.Diagnostics.IsDiagnosticEnabled)
				{
					pushContext.Diagnostics.WriteInfo("OK notification pattern was saved to data store");
				}
			}
			else
			{
				// A null pattern means nothing was committed; the unit of work is disposed without
				// saving.
				throw new BomesManagedException("Notification pattern was not created! Check if notification template has recipients.");
			}
		}
	}

	/// <summary>
	/// Returns null when ConvertToCachedObjectIfEnabled yields null. The context object becomes the
	/// renderer's target. Any exception from caching or rendering is rethrown as
	/// InvalidOperationException carrying the original as its inner exception.
	/// </summary>
	private static NotificationPattern CreateNotificationPattern(IElrivioUnitOfWork uow, NotificationTemplate template,
		object anonymousObject)
	{
		try
		{
			var cachedTemplate = template.ConvertToCachedObjectIfEnabled();

			if (cachedTemplate != null)
			{
				var renderer = new AnonymousTemplateRenderer(uow)
				{
					ExplicitlyAllowNotificationForCurrentUser = true
				};
				
				renderer.SetTargetObject(anonymousObject);

				return renderer.CreateNotificationPattern(cachedTemplate, "NotificationNode");
			}
		}
		catch (Exception e)
		{
			throw new InvalidOperationException("Exception occurred while creating notification pattern!", e);
		}

		return null;
	}
}
