using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting;

/// <summary>
/// Provides report metadata, an importer and layout loading.
/// </summary>
public interface IReportSourceHandler
{
    Dictionary<string, ReportInfo> LoadRepxMetadata();
    /// <summary>
    /// Returns the importer used for report data.
    /// </summary>
    WorkbookImporter GetImporter();

    /// <summary>
    /// Načte a aplikuje <see cref="FileExportStorageHandlerType.Repx"/> XML layout pro předaný report
    /// </summary>
    void LoadLayout(XtraReport xtraReport, ReportInfo info, bool isXmlReportStorage);
}
