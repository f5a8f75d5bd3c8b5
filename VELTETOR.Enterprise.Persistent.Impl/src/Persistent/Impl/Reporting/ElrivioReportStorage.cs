using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.UI;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    /// <summary>
    /// Report storage that rewires data sources to the unit of work factory on load and clears the
    /// in-place cache when in-place status changes.
    /// </summary>
    public class ElrivioReportStorage : ReportsStorage
    {
        public XafApplication XafApplication { get; }

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public ElrivioReportStorage(XafApplication xafApplication, IUnitOfWorkFactory unitOfWorkFactory)
        {
            ElrivioArgumentException.ThrowIfNull(xafApplication, nameof(xafApplication));

            XafApplication = xafApplication;
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        public override void SaveReport(IReportDataV2Writable reportData, XtraReport report)
        {
            if (reportData is BaseReport baseReport)
            {
                // This is checked before the base save, while the new-object and changed-property
                // flags still reflect the edit.
                if (baseReport.IsNewObject || baseReport.IsPropertyChanged(nameof(BaseReport.IsInplaceReport)))
                {
                    //refresh the in-place reports' cache if a new report becomes in-place or a new in-place report is created.
                    RefreshReportCache(XafApplication);
                }
            }
            base.SaveReport(reportData, report);
        }

        public override XtraReport LoadReport(IReportDataV2 reportData)
        {
            var report = base.LoadReport(reportData);
            // Loaded reports get data sources backed by the unit of work factory, not by a session
            // provider.
            DefaultReportProvider.UpdateReportDataSources(report, (IElrivioSessionProvider)null, UnitOfWorkFactory);

            return report;
        }

        /// <summary>
        /// Clear the in-place reports cache.
        /// </summary>
        public static void RefreshReportCache(XafApplication xafApplication)
        {
            //refresh the in-place reports' cache if a new report becomes in-place or a new in-place report is created.
            var reportModule = ReportsModuleV2.FindReportsModule(xafApplication.Modules);
            // Applications without the reports module, or without an in-place cache, are skipped
            // silently.
            if (reportModule != null && reportModule.InplaceReportsCacheHelper != null)
            {
                reportModule.InplaceReportsCacheHelper.ClearInplaceReportsCache();
            }
        }

        /// <summary>
        /// Gets the currently used report loader.
        /// </summary>
        public static ElrivioReportLoader GetReportLoader()
        {
            // Passing null to SetReportLoader restores the default loader on the next call.
            if (ReportLoader == null)
            {
                ReportLoader = new InternalReportLoader();
            }
            return ReportLoader;
        }

        /// <summary>
        /// Sets a new report loader for this XAF instance.
        /// </summary>
        public static void SetReportLoader(ElrivioReportLoader loader)
        {
            ReportLoader = loader;
        }

        /// <summary>
        /// A static loader shared by the whole process; replacing it affects every report query.
        /// </summary>
        private static ElrivioReportLoader ReportLoader { get; set; } = new InternalReportLoader();
    }
}
