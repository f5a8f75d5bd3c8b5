/*
 * Describes one summary source: a path string and optional owner criteria text, parsed into Source
 * and OwnerCriteriaOperator on first use.
 */
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.BusinessModelling {
	public sealed class CalculatedSummarySource {
		public string OwnerCriteria { get; set; }
		public string Path { get; }
		internal SummarySource Source { get; set; }
		internal CriteriaOperator OwnerCriteriaOperator { get; set; }

		public CalculatedSummarySource(string path) {
			this.Path = path;
		}
	}
}
