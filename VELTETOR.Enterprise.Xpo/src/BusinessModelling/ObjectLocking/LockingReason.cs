/*
 * Records why an object is locked, keeping the source object's Guid and runtime type taken at
 * construction; a null source throws.
 */
namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

public class LockingReason
{
    public LockingReason(string reason, IGuidIdentifiedObject sourceObject)
    {
        if (sourceObject == null)
        {
            throw new ArgumentNullException(nameof(sourceObject),
                "Argument 'sourceObject' of the 'LockingReason.LockingReason' method can not be NULL.");
        }

        Reason           = reason;
        SourceObjectId   = sourceObject.Guid;
        SourceObjectType = sourceObject.GetType();
    }

    public string Reason { get; private set; }

    public Guid SourceObjectId { get; private set; }

    public Type SourceObjectType { get; private set; }
}
