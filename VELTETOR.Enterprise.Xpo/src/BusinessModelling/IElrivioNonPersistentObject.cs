namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Marks objects that are never stored. An object space created for such a type gets a companion
/// non-persistent object space.
/// </summary>
public interface IElrivioNonPersistentObject
{
}
