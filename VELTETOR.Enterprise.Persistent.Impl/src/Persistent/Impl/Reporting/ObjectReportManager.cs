/*
 * Exports a stored report restricted to a chosen set of objects. The overloads taking a code first
 * look the report up in a new session, and the stream-returning overloads create a new
 * MemoryStream. All of them end in the overload that loads the XtraReport, attaches an Elrivio
 * data-source helper, narrows the data with an Id criteria built from the objects, fills
 * parameters and exports in the requested format.
 */
using DevExpress.Data.Filtering;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    /// <summary>
    /// Manager for creating and managing object reports.
    /// </summary>
    public class ObjectReportManager : ReportManager
    {
        public ObjectReportManager(IUnitOfWorkFactory unitOfWorkFactory) : base(unitOfWorkFactory)
        {
        }

        public Stream ExportReportToStream(string reportCode, ReportObjectParameters selectionParameters)
        {
            // The returned stream is not rewound here, and disposing it is up to the caller.
            var stream = new MemoryStream();
            ExportReportToStream(stream, reportCode, selectionParameters);
            return stream;
        }

        public void ExportReportToStream(Stream stream, string reportCode, ReportObjectParameters selectionParameters)
        {
            using (var uow = UnitOfWorkFactory.CreateSession())
            {
                // With several reports sharing a code, the first match is used; with none, the
                // localized not-found error is thrown. The export runs before the session is
                // disposed at the end of the using block.
                var report = uow.Query<BaseReport>().FirstOrDefault(x => x.Code == reportCode);
                if (report == null)
                {
                    throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportGenerator_ExportReportToStream_ReportNotFound, reportCode));
                }
                ExportReportToStream(stream, report, selectionParameters);
            }
        }

        public Stream ExportReportToStream(BaseReport report, ReportObjectParameters objectParameters)
        {
            var stream = new MemoryStream();
            ExportReportToStream(stream, report, objectParameters);
            return stream;
        }

        public void ExportReportToStream(Stream stream, BaseReport report, ReportObjectParameters objectParameters)
        {
            ElrivioArgumentException.ThrowIfNull(report, nameof(report));
            ElrivioArgumentException.ThrowIfNull(stream, nameof(stream));
            GuardDataType(report);

            using (var xtraReport = LoadXtraReport(report))
            {
                var xtraReportTag = xtraReport.FindXtraReportTag();
                xtraReportTag.DataSourceHelper = new ElrivioReportDataSourceHelper(UnitOfWorkFactory);

                // Each object adds an Id equality on its Guid, and the terms are joined with Or:
                // for objects with Guids A and B the filter is Id = A Or Id = B.
                var operatorParts = new List<BinaryOperator>();
                if (objectParameters.Objects != null && objectParameters.Objects.Count > 0)
                {
                    foreach (var o in objectParameters.Objects)
                    {
                        operatorParts.Add(new BinaryOperator("Id", o.Guid));
                    }
                }

                xtraReportTag.DataSourceHelper.SetupBeforePrint(xtraReport, null, CriteriaOperator.Or(operatorParts));
                FillParameters(xtraReport, objectParameters.Parameters);
                ExportXtraReportToStream(xtraReport, stream, objectParameters.ExportFormat);
            }
        }
    }
}
