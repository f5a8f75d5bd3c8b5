namespace VELTETOR.Enterprise.BusinessModelling.General;

/// <summary>
/// An object shown as an HTML dashboard: its views offer no record actions of their own.
/// </summary>
public interface IHtmlDashboard
{
}
