/*
 * Imports reports in two parts: report records come from a spreadsheet source through the general
 * importer, and their layouts come from repx files found through a second source. Before each
 * worksheet commit, reports are matched to repx metadata by code. Each matched layout is then
 * loaded into an XtraReport, serialized to XML and stored on its report, with begin and end events
 * raised around each one. Source handlers are chosen by which source interface the source
 * implements.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Xpo;
using System;
using System.IO;
using System.Linq;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting
{
    public class ReportImporter
    {

        public event EventHandler<ReportImportArgs> ReportImportBegin;
        public event EventHandler<ReportImportArgs> ReportImportEnd;
        
        private IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public ReportImporter(IUnitOfWorkFactory unitOfWorkFactory)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
        }

        public void Import(IDataImportSource excelSource, IDataImportSource repxSource, ImportOptions options)
        {
            IReportSourceHandler excelSourceHandler = GetSourceHandler(excelSource);
            IReportSourceHandler repxSourceHandler = GetSourceHandler(repxSource);

            // Metadata is loaded once and shared by all worksheets. Lookups use lowercased codes,
            // so the keys must be lowercase to match.
            var reportMetadata = repxSourceHandler.LoadRepxMetadata();

            using (var importer = excelSourceHandler.GetImporter())
            {
                EventHandler<WorksheetBeforeCommitEventArgs> beforeCommit = (sender, e) =>
                {
                    // Only worksheets whose class derives from BaseReport are processed; all other
                    // worksheets commit unchanged.
                    if (typeof(BaseReport).IsAssignableFrom(e.Info.ClassInfo.ClassType))
                    {
                        foreach (BaseReport report in e.ImportedObjects.OfType<BaseReport>())
                        {
                            // A blank Code, or a code without repx metadata, throws inside the
                            // handler before that worksheet commits.
                            if (string.IsNullOrWhiteSpace(report.Code))
                            {
                                throw new InvalidOperationException($"Report '{report.Name}' has empty Code!");
                            }

                            if (!reportMetadata.TryGetValue(report.Code.ToLowerInvariant(), out ReportInfo reportInfo))
                            {
                                throw new InvalidOperationException($"Repx file for report with code '{report.Code}' was not found.");
                            }

                            reportInfo.Report = report;

                        }

                        using DevExpress.XtraReports.UI.XtraReport xtraReport = new DevExpress.XtraReports.UI.XtraReport();

                        // One XtraReport instance is reused for every matched report. Begin is
                        // raised before and End after each layout is stored, with the same args
                        // object.
                        foreach (var reportInfo in reportMetadata.Values.Where(x => x.Report != null))
                        {
                            ReportImportArgs args = new ReportImportArgs(reportInfo);
                            ReportImportBegin?.Invoke(this, args);

                            FillReportContent(xtraReport, repxSourceHandler, reportInfo);
                           
                            ReportImportEnd?.Invoke(this, args);
                        }

                    }
                };

                // Unsubscribing in finally detaches the handler from the importer even when Import
                // throws.
                importer.WorksheetImportBeforeCommit += beforeCommit;
                try
                {
                    importer.Import(options);
                }
                finally
                {
                    importer.WorksheetImportBeforeCommit -= beforeCommit;
                }
            }
        }

        private void FillReportContent(DevExpress.XtraReports.UI.XtraReport xtraReport, IReportSourceHandler repxHandler, ReportInfo reportInfo)
        {
            // Loads the repx layout into the shared report, writes it to an in-memory XML stream
            // and hands that stream to the report entity to store.
            repxHandler.LoadLayout(xtraReport, reportInfo, true);
            using Stream reportLayoutStream = new MemoryStream();
            xtraReport.SaveLayoutToXml(reportLayoutStream);
            reportInfo.Report.SaveReportLayoutToContent(reportLayoutStream);
        }

        public void UpdateIdOriginalByCodeIfNeeded(IElrivioSession session)
        {
            // Selects reports whose IdOriginal differs from their Code.
            var criteria = new BinaryOperator(new OperandProperty("IdOriginal"), new OperandProperty("Code"), BinaryOperatorType.NotEqual);

            // Values change only on the session's objects; persisting them is left to whoever
            // commits the session.
            foreach (BaseReport item in session.GetObjects(session.GetClassInfo(UnitOfWorkFactory.ReportType), criteria, null, 0, 0, false, false).OfType<BaseReport>())
            {
                item.IdOriginal = item.Code;
            }
        }

        private IReportSourceHandler GetSourceHandler(IDataImportSource source)
        {
            // Assembly sources are checked first, so a source implementing both interfaces gets
            // the assembly handler. Any other kind throws NotSupportedException with the source's
            // text.
            if (source is IDataImportAssemblySource assemblySource)
            {
                return new ReportAssemblySourceHandler(UnitOfWorkFactory, assemblySource);
            }

            if (source is IDataImportFileSource fileSource)
            {
                return new ReportFileSourceHandler(UnitOfWorkFactory, fileSource);
            }

            throw new NotSupportedException(source.ToString());
        }
    }
}
