using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Values are single bits so that formats can be OR-combined and split again by
    /// ParseExportFormats.
    /// </summary>
    public enum ExportFormat
    {
        /// <summary>
        /// The report will be exported to the Pdf format.
        /// </summary>
        Pdf = 1,

        /// <summary>
        /// The report will be exported to the HTML format.
        /// </summary>
        Htm = 2,

        /// <summary>
        /// The report will be exported to the MHT format.
        /// </summary>
        Mht = 4,

        /// <summary>
        /// The report will be exported to the RTF format.
        /// </summary>
        Rtf = 8,

        /// <summary>
        /// The report will be exported to the XLS format.
        /// </summary>
        Xls = 0x10,

        /// <summary>
        /// The report will be exported to the XLSX format.
        /// </summary>
        Xlsx = 0x20,

        /// <summary>
        /// The report will be exported to the TXT format.
        /// </summary>
        Txt = 0x40,

        /// <summary>
        /// The report will be exported to the DOCX format.
        /// </summary>
        Docx = 0x80,

        /// <summary>
        /// Textovy CSV format.
        /// </summary>
        Csv = 0x100, //256
        /// <summary>
        /// Other names of the HTML and TXT formats.
        /// </summary>
        Html = Htm,
        Text = Txt,
    }
}
