// Stands in for DevExpress.XtraReports.Services (the report provider service), written from this project's callers.
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Services
{
    /// <summary>What a report provider is asked for a report with.</summary>
    public class ReportProviderContext
    {
    }

    /// <summary>Gives reports (subreports, drill-throughs) by id.</summary>
    public interface IReportProvider
    {
        XtraReport GetReport(string id, ReportProviderContext context);
    }
}
