namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Link record of a many-to-many association, keyed by an Int32 id.
/// </summary>
public interface IInt32ManyToManyLink : IManyToManyLink, IInt32IdentifiedObject
{
}
