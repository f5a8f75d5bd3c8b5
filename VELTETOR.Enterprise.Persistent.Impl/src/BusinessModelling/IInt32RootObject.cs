namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Root object keyed by an Int32 id.
/// </summary>
public interface IInt32RootObject : IElrivioRootObject, IInt32IdentifiedObject
{
}
