/*
 * Supplies the collection data-source fill service, passing the designer's record limit and the
 * persistent-members-only flag to the base class. Both overrides only call the base
 * implementation, so object space and data source creation behave as in the base class.
 */
using DevExpress.DashboardCommon;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Dashboards;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
public class ElrivioDashboardCollectionDataSourceFillService : DashboardCollectionDataSourceFillService
{
    public ElrivioDashboardCollectionDataSourceFillService() : base()
    {
    }
    public ElrivioDashboardCollectionDataSourceFillService(int topReturnedRecords, bool showPersistentMembersOnly) : base(topReturnedRecords, showPersistentMembersOnly)
    {
    }

    protected override IObjectSpace CreateObjectSpace(Type objectType)
    {
        return base.CreateObjectSpace(objectType);
    }

    protected override object CreateDataSource(IObjectSpace objectSpace, Type targetType, ObjectDataSourceFillParameters fillParameters)
    {
        return base.CreateDataSource(objectSpace, targetType, fillParameters);
    }
}
