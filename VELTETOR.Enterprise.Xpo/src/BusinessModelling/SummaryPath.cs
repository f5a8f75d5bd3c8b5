/*
 * Plain data holders for parts of a summary path: member, many-to-many and upcasting names, plus
 * owner and summary property names.
 */
namespace VELTETOR.Enterprise.BusinessModelling {
	internal sealed class SummaryPathResultItem {
		public string MemberName { get; set; }
		public string ManyToManyName { get; set; }
		public string Upcasting { get; set; }
	}
	public class SummaryPath {

		public string OwnerPropertyName { get; set; }
		public string SummaryPropertyName { get; set; }
		public System.Type ManyToManyType { get; set; }
	}
}
