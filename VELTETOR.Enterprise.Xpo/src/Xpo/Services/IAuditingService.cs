/*
 * Three service contracts that each take a SessionSnapshot: auditing, notifications, and marking
 * deleted documents for retention checks; only auditing also has an application name.
 */
namespace VELTETOR.Enterprise.Xpo.Services
{
    public interface IAuditingService
    {
        string ApplicationName { get; set; }

        void HandleAuditing(SessionSnapshot snapshot);
    }

    public interface INotificationService
    {
        void HandleNotifications(SessionSnapshot sessionSnapshot);
    }

    public interface IDmsXpoService
    {
        void MarkDeletedDocumentsForRetentionCheck(SessionSnapshot snapshot);
    }
}
