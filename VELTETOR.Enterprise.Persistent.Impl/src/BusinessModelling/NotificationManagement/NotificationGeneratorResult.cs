/*
 * Holds two counters, for application and email notifications.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

public class NotificationGeneratorResult
{
    public int ApplicationNotificationCount { get; set; }

    public int EmailNotificationCount { get; set; }
}
