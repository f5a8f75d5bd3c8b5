/*
 * Records why an object cannot be deleted. It keeps the source object's Guid and runtime type,
 * both taken at construction, and throws for a null source.
 */
namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

public class DeleteDisabledReason
{
    public DeleteDisabledReason(string reason, IGuidIdentifiedObject sourceObject)
    {
        if (sourceObject == null)
        {
            throw new ArgumentNullException(nameof(sourceObject), "SourceObject not specified !");
        }

        Reason           = reason;
        SourceObjectId   = sourceObject.Guid;
        SourceObjectType = sourceObject.GetType();
    }

    public string Reason { get; private set; }

    public Guid SourceObjectId { get; private set; }

    public Type SourceObjectType { get; private set; }
}
