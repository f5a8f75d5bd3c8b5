/*
 * Pairs an INotificationSupported target with a list of DocumentLink entries. The list starts
 * empty and the settable property can replace it.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Rendering;

internal sealed class DocumentLinkCollection
{
    public INotificationSupported TargetObject { get; }
    public List<DocumentLink> Assignations { get; set; }

    public DocumentLinkCollection(INotificationSupported targetObject)
    {
        TargetObject = targetObject;
        Assignations = new List<DocumentLink>();
    }
}
