/*
 * Column model synchronizer that differs from the standard one only in the per-column synchronizer
 * it creates: an ElrivioColumnWrapperModelSynchronizer that receives the wrapped column, the
 * model, the data access mode and the protected-content flag.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid;

	public class ElrivioGridColumnModelSynchronizer : GridColumnModelSynchronizer
	{
		public ElrivioGridColumnModelSynchronizer( GridColumnModelSynchronizerParameters parameters) 
			: base( parameters )
		{ }

		protected override ModelSynchronizer CreateModelSynchronizer( GridColumn column )
			=> new ElrivioColumnWrapperModelSynchronizer( CreateColumnWrapper( column ), Model, DataAccessMode, IsProtectedContentColumn );
	}
