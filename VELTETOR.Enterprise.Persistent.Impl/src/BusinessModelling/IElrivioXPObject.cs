namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// A persistent XPO object of the Enterprise model.
/// </summary>
public interface IElrivioXPObject : IXpoPersistentObject
{
}
