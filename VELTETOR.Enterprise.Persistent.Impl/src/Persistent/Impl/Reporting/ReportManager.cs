/*
 * Shared report operations for subclasses that supply a unit-of-work factory. These cover loading
 * an XtraReport from a stored report, checking its data type, inspecting its data sources, setting
 * parameters, exporting to a stream, and deriving a file name, extension and media type for the
 * export. ExportXtraReportToStream and GetReportFileMetadata accept the same nine formats and
 * throw InvalidOperationException for any other, so the metadata for a format matches the stream
 * written in that format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting;

public abstract class ReportManager(IUnitOfWorkFactory unitOfWorkFactory)
{
    /// <summary>
    /// Exposed only to subclasses; no method here uses it.
    /// </summary>
    protected IUnitOfWorkFactory UnitOfWorkFactory { get; } = unitOfWorkFactory;

    /// <summary>
    /// Note: the caller is responsible for disposing the XtraReport,
    /// alternatively he can call ReportDataProvider.RemoveReports() to save memory
    /// </summary>
    public XtraReport LoadXtraReport(BaseReport report)
    {
        // Each newly loaded report is tagged with CreateXtraReportTag before it is returned.
        var xtraReport = ElrivioReportDataProvider.LoadReport(report);
        xtraReport.CreateXtraReportTag();
        return xtraReport;
    }

    public void GuardDataType(BaseReport report)
    {
        // Throws when the report has no data type; the message names the report.
        if (report.GetDataType() == null)
        {
            throw new ArgumentNullException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportGenerator_ExportReportToStream_NoObjectType, report.Name));
        }
    }

    [ExcludeFromCodeCoverage] // Bug in test coverage
    public bool HasDataSource(XtraReport xtraReport)
    {
        // True when the main data source or any stored component is a list, even an empty one;
        // HasDataInDataSource also requires items.
        return xtraReport.DataSource is IList || xtraReport.ComponentStorage.Any(x => x is IList);
    }

    public bool HasDataInDataSource(XtraReport xtraReport)
    {
        // If DataSource is not a list, the null-propagated count comparison is false and only
        // component lists are checked. Example: an empty list as DataSource plus a component list
        // of two items gives true.
        return (xtraReport.DataSource as IList)?.Count > 0 || xtraReport.ComponentStorage.OfType<IList>().Any(x => x.Count > 0);
    }

    /// <summary>
    /// Null or empty parameters leave the report unchanged. Each key is matched by parameter name,
    /// and a key given twice ends with its last value.
    /// </summary>
    public void FillParameters(XtraReport xtraReport, params KeyValuePair<string, object?>[]? parameters)
    {
        if (parameters != null && parameters.Length > 0)
            foreach (var parameter in parameters)
                xtraReport.Parameters[parameter.Key].Value = parameter.Value;
    }
    
    /// <summary>
    /// The stream is supplied and owned by the caller; the format decides which exporter writes
    /// into it.
    /// </summary>
    public void ExportXtraReportToStream(XtraReport xtraReport, Stream result, ExportFormat exportFormat)
    {
        switch (exportFormat)
        {
            case ExportFormat.Pdf:
                xtraReport.ExportToPdf(result);
                break;
            case ExportFormat.Html:
                xtraReport.ExportToHtml(result);
                break;
            case ExportFormat.Mht:
                xtraReport.ExportToMht(result);
                break;
            case ExportFormat.Rtf:
                xtraReport.ExportToRtf(result);
                break;
            case ExportFormat.Docx:
                xtraReport.ExportToDocx(result);
                break;
            case ExportFormat.Text:
                xtraReport.ExportToText(result);
                break;
            case ExportFormat.Xls:
                xtraReport.ExportToXls(result);
                break;
            case ExportFormat.Xlsx:
                xtraReport.ExportToXlsx(result);
                break;
            case ExportFormat.Csv:
                xtraReport.ExportToCsv(result);
                break;
            default:
                throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportGenerator_ExportReportToStream_FormatNotSupported, exportFormat));
        }
    }

    public ReportFileMetadata GetReportFileMetadata(string? fileName, ExportFormat exportFormat)
    {
        // Diacritics are stripped from the name, a null name stays null, and the extension is kept
        // apart in its own property rather than appended to the name.
        var meta = new ReportFileMetadata
        {
            Name = fileName != null ? StringUtils.StripDiacritics(fileName) : null
        };
        switch (exportFormat)
        {
            case ExportFormat.Pdf:
                meta.Extension = "pdf";
                meta.MediaType = "application/pdf";
                break;
            case ExportFormat.Html:
                meta.Extension = "html";
                meta.MediaType = "application/xhtml+xml";
                break;
            case ExportFormat.Mht:
                // Mht gets only an extension; MediaType keeps whatever default ReportFileMetadata
                // gives it.
                meta.Extension = "mht";
                break;
            case ExportFormat.Rtf:
                meta.Extension = "rtf";
                // Rtf is tagged with the rich-text media type.
                meta.MediaType = "application/rtf";
                break;
            case ExportFormat.Docx:
                meta.Extension = "docx";
                meta.MediaType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                break;
            case ExportFormat.Text:
                meta.Extension = "txt";
                meta.MediaType = "text/plain";
                break;
            case ExportFormat.Xls:
                meta.Extension = "xls";
                meta.MediaType = "application/ms-excel";
                break;
            case ExportFormat.Xlsx:
                meta.Extension = "xlsx";
                meta.MediaType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                break;
            case ExportFormat.Csv:
                meta.Extension = "csv";
                meta.MediaType = "text/csv";
                break;
            default:
                throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Reporting_ReportDeliveryManager_ReportGenerator_ExportReportToStream_FormatNotSupported, exportFormat));
        }

        return meta;
    }
}
