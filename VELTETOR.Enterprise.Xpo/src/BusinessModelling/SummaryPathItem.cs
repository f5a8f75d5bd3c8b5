/*
 * One step of a parsed summary path: its kind, member and owner type, plus the back-reference
 * member and the many-to-many pairs that GetObjects reads.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling {
    public class SummaryPathItem {
		public bool IsCollection { get; set; }
		public SummaryPathType PathType { get; set; }
		public ElrivioMemberInfo Original { get; set; }
		public ElrivioTypeInfo Owner { get; set; }
		public ElrivioMemberInfo AssociatedMember { get; set; }
		public ManyToManyPathAssociation OriginalManyToManyMember { get; set; }
		public ManyToManyPathAssociation AssociatedManyToManyMember { get; set; }

	}
}
