/*
 * Validation result for a report, using its name, system flag and id.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class ReportValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Report";

        protected override string ObjectName => this.Report.Name;

        public BaseReport Report { get; }

        public override System.Nullable<bool> IsSystemObject => this.Report.IsSystemObject;

        /// <summary>
        /// A null report reaches ThrowIfNull after the base has already substituted "None" for the
        /// id.
        /// </summary>
        public ReportValidationResult(BaseReport report)
            : base(report?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(report, nameof(report));
            this.Report = report;
        }
    }
}
