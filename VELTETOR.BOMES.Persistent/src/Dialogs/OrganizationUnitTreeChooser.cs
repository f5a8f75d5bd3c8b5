using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.Dialogs {

	/// <summary>
	/// The tree chooser of organization units: the record whose place in the tree is shown, over the units' tree.
	/// </summary>
	[DomainComponent]
	public class OrganizationUnitTreeChooser : TreeChooser {

		public OrganizationUnitTreeChooser(IElrivioSession session) : base(session) {
			Tree = new TreeDataSource<OrganizationUnit>(this);
		}

		private OrganizationUnit record;
		public OrganizationUnit Record {
			get => record;
			set => SetPropertyValue(nameof(Record), ref record, value);
		}

		public override Type GetRecordType() => typeof(OrganizationUnit);
		public override string GetRecordPropertyName() => nameof(Record);
		protected override IHierarchySupported GetRecord() => Record;
		protected override void SetRecord(IHierarchySupported value) => Record = (OrganizationUnit)value;
	}
}
