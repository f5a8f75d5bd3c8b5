/*
 * Stored object kinds; StoredView and DashboardData are aliases of View and Dashboard.
 */
namespace VELTETOR.Enterprise.Xaf.Code.StoredObjects
{
    public enum StoredObjectType
    {
        View = 0,
        Dashboard = 1,
        StoredView = View,
        DashboardData = Dashboard
    }
}
