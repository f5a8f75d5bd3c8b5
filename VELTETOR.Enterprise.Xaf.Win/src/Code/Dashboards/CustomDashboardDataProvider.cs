using DevExpress.DashboardCommon;
using DevExpress.ExpressApp.Dashboards;
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
/// <summary>
/// Replaces the default fill services so collection data sources use the Elrivio service with the
/// designer's record limit and member filter.
/// </summary>
public class CustomDashboardDataProvider : DashboardDataProvider
{
    public CustomDashboardDataProvider() : base()
    {

    }

    protected override IObjectDataSourceCustomFillService CreateViewService(IDashboardData dashboardData)
    {
        return new DashboardViewDataSourceFillService();
    }

    protected override IObjectDataSourceCustomFillService CreateService(IDashboardData dashboardData)
    {
        return new ElrivioDashboardCollectionDataSourceFillService(TopReturnedRecordsInDesigner, ShowPersistentMembersOnly);
    }
}
