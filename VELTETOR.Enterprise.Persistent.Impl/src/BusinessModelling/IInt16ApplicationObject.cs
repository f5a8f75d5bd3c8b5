namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Application object whose key is stored as smallint.
/// </summary>
public interface IInt16ApplicationObject : IElrivioApplicationObject, IInt16IdentifiedObject
{
}
