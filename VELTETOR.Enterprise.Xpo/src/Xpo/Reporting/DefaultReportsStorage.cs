using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;
using System.ComponentModel.Design;

namespace VELTETOR.Enterprise.Xpo.Reporting
{
    /// <summary>
    /// Represents an <see cref="IReportStorage"/> that attaches a <see cref="DefaultReportProvider"/> to the loaded reports.
    /// </summary>
    public class DefaultReportsStorage : ReportsStorage
    {
        public DefaultReportsStorage()
            : base()
        { }

        /// <summary>
        /// Loads report from report data.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public override XtraReport LoadReport(IReportDataV2 reportData)
        {
            // The loaded report needs a session source for its report provider, so report data
            // that cannot supply one is rejected before loading.
            if (!(reportData is IElrivioSessionProvider sessionProvider))
            {
                throw new InvalidOperationException($"IReportDataV2 object must implement 'IElrivioSessionProvider' interface! ReportData: {reportData}");
            }

            var report = base.LoadReport(reportData);

            // The existing provider is removed first so the service container accepts this one;
            // subreports of this report are then resolved through DefaultReportProvider with the
            // same session provider.
            var reportServiceProvider = new DefaultReportProvider(this, sessionProvider);
            ((IServiceContainer)report).RemoveService(typeof(DevExpress.XtraReports.Services.IReportProvider));
            ((IServiceContainer)report).AddService(typeof(DevExpress.XtraReports.Services.IReportProvider), reportServiceProvider);

            return report;
        }

        /// <summary>
        /// Returns an object that identifies a report container.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public override string GetReportContainerHandle(IReportDataV2 reportData)
        {
            return GetReportContainerHandleCore(reportData);
        }

        /// <summary>
        /// Gets the report container by handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>Report container. If not found, return null.</returns>
        public override IReportContainer GetReportContainerByHandle(string handle)
        {
            return base.GetReportContainerByHandle(handle);
        }

        /// <summary>
        /// Handle format is the runtime type name, then the Guid in parentheses, for example
        /// "Ns.ReportData(3f2a...)"; the data must implement IGuidIdentifiedObject.
        /// </summary>
        public static string GetReportContainerHandleCore(IReportDataV2 reportData)
        {
            ElrivioArgumentException.ThrowIfNull(reportData, nameof(reportData));
            var guidIdentifiedObject = ElrivioArgumentException.ThrowIfNotType<IGuidIdentifiedObject>(reportData, nameof(reportData));
            var typeName = reportData.GetType().ToString();
            var idValue = guidIdentifiedObject.Guid.ToString();
            return typeName + "(" + idValue + ")";
        }
    }
}
