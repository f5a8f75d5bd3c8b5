namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Application object (named, described) keyed by an Int32 id.
/// </summary>
public interface IInt32ApplicationObject : IElrivioApplicationObject, IInt32IdentifiedObject
{
}
