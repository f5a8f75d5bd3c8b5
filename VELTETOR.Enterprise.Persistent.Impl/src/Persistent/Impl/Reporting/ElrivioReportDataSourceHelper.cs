/*
 * Report data sources get their object spaces through ElrivioReportObjectSpaceProvider, built on
 * the stored IUnitOfWorkFactory. The base is given a null XafApplication, and
 * CreateReportObjectSpaceProvider supplies the provider instead.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Persistent.Base.ReportsV2;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ElrivioReportDataSourceHelper : ReportDataSourceHelper
    {
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public ElrivioReportDataSourceHelper(IUnitOfWorkFactory unitOfWorkFactory) : base((XafApplication)null)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        protected override IReportObjectSpaceProvider CreateReportObjectSpaceProvider()
        {
            return new ElrivioReportObjectSpaceProvider(UnitOfWorkFactory);
        }
    }
}
