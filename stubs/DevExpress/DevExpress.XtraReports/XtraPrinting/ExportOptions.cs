// Stands in for DevExpress.XtraPrinting's export options (of HTML, text and CSV exports and the print preview's
// default file name), written from this project's callers.
namespace DevExpress.XtraPrinting
{
    public class HtmlExportOptions
    {
        public bool EmbedImagesInHTML { get; set; }
    }

    public class TextExportOptions
    {
        /// <summary>What separates the values of a row.</summary>
        public string Separator { get; set; } = "\t";
    }

    public class CsvExportOptions
    {
        public string Separator { get; set; } = ",";
    }

    public class PrintPreviewExportOptions
    {
        public string DefaultFileName { get; set; }
    }

    public class ExportOptions
    {
        public TextExportOptions Text { get; } = new TextExportOptions();

        public CsvExportOptions Csv { get; } = new CsvExportOptions();

        public PrintPreviewExportOptions PrintPreview { get; } = new PrintPreviewExportOptions();
    }
}
