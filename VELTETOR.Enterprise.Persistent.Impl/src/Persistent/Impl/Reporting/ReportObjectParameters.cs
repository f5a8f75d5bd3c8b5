/*
 * Adds the objects a report is narrowed to. ObjectReportManager builds an Id filter from their
 * Guids, and a null or empty list adds no filter terms.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ReportObjectParameters : ReportGeneratorParameters
    {
        public ReportObjectParameters(IList<IGuidIdentifiedObject> objects, ExportFormat exportFormat, params KeyValuePair<string, object>[] parameters)
            : base(exportFormat, parameters)
        {
            Objects = objects;
        }

        public IList<IGuidIdentifiedObject> Objects { get; }
    }
}
