namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// A stored dashboard: the XAF dashboard data, tagged and visible to chosen roles and users.
/// </summary>
public interface IElrivioDashboardData : IDashboardData, ITaggingSupported, IVisibilitySupported
{
}
