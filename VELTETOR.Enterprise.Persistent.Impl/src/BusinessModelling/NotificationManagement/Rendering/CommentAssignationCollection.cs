/*
 * Pairs a list of Comment objects with an INotificationSupported target. The target is fixed at
 * construction, while the comment list can be replaced.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;

internal sealed class CommentAssignationCollection
{
    public INotificationSupported TargetObject { get; }
    public List<Comment> Comments { get; set; }

    public CommentAssignationCollection(INotificationSupported targetObject, List<Comment> comments)
    {
        TargetObject = targetObject;
        Comments = comments;
    }
}
