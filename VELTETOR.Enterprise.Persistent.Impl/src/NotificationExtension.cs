/*
 * Turns on notifications for a unit-of-work factory, using either a new NotificationManager or a
 * new instance of any INotificationService type with a parameterless constructor.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

namespace VELTETOR.Enterprise;

public static class NotificationExtension
{
    public static void EnableNotifications(this IUnitOfWorkFactory unitOfWorkFactory)
    {
        unitOfWorkFactory.EnableNotifications(new NotificationManager());
    }

    public static void EnableNotifications<T>(this IUnitOfWorkFactory unitOfWorkFactory)
        where T : INotificationService, new()
    {
        unitOfWorkFactory.EnableNotifications(new T());
    }
}
