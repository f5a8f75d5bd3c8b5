/*
 * Carries the export format and the name-value pairs for report parameters. Both are fixed at
 * construction, and the params array may be empty.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ReportGeneratorParameters
    {
        public ReportGeneratorParameters(ExportFormat exportFormat, params KeyValuePair<string, object>[] parameters)
        {
            ExportFormat = exportFormat;
            Parameters = parameters;
        }

        public ExportFormat ExportFormat { get; }
        public KeyValuePair<string, object>[] Parameters { get; }
    }
}
