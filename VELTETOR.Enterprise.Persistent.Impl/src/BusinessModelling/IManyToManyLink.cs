namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Marks the link record of a many-to-many association; such types get no own lookup views.
/// </summary>
public interface IManyToManyLink
{
}
