// Stands in for DevExpress.XtraReports.UI.ReportPrintTool (shows a report in a print preview window), written from
// this project's callers: 027's report service controller changes the preview's ribbon before the preview shows.
using DevExpress.XtraPrinting.Preview;

namespace DevExpress.XtraReports.UI
{
    /// <summary>Shows a report in a print preview form with a ribbon.</summary>
    public class ReportPrintTool : System.IDisposable
    {
        PrintPreviewRibbonForm previewRibbonForm;

        public ReportPrintTool(XtraReport report) { Report = report; }

        public XtraReport Report { get; }

        /// <summary>The preview form (titled with the report's name), created on first use.</summary>
        public PrintPreviewRibbonForm PreviewRibbonForm => previewRibbonForm ??= new PrintPreviewRibbonForm { Text = Report?.DisplayName };

        /// <summary>Shows the preview form.</summary>
        public void ShowRibbonPreview() => PreviewRibbonForm.Show();

        public void Dispose() => previewRibbonForm?.Dispose();
    }
}
