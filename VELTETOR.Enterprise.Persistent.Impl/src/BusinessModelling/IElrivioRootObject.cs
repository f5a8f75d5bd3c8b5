namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// A top-level business record (not a link or a child row) identified by its Guid.
/// </summary>
public interface IElrivioRootObject : IGuidIdentifiedObject
{
}
