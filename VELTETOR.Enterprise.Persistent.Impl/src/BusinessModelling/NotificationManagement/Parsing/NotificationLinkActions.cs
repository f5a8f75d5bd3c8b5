/*
 * Actions a notification link can request, and the attributes such a link may carry.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Parsing
{
    public enum NotificationLinkAction
    {
        NotSupported,
        OpenDetail,
        OpenList,
    }

    public enum NotificationLinkAttribute
    {
        Action,
        Id,
        ViewId,
        Filter,
    }
}
