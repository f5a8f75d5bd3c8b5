/*
 * A filter-editor tree model tied to one grid view. It labels each filter property with the
 * caption of the matching grid column and exposes the base conversion of a criteria to display
 * text.
 */
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraGrid.Columns;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class DataSetFilterTreeNodeModel : WinFilterTreeNodeModelBase
    {
        private ElrivioGridView _gridView;

        public DataSetFilterTreeNodeModel(ElrivioGridView gridView)
        {
            this._gridView = gridView;
        }

        public override IBoundProperty CreateProperty(object dataSource, string dataMember, string displayName,
            bool isList, PropertyDescriptor property)
        {
            // Columns are matched by name against dataMember. For example, dataMember "Amount" on
            // a column captioned "Total" shows "Total" in the filter tree. When no column matches,
            // the display name passed in is kept.
            GridColumn column = this._gridView.Columns.ColumnByName(dataMember);
            if (column != null)
                displayName = column.Caption;
            return base.CreateProperty(dataSource, dataMember, displayName, isList, property);
        }

        public string CriteriaToDisplayText(CriteriaOperator criteria)
        {
            // Passes the criteria to the base ExpressionToString so callers outside the model can
            // get its text.
            return base.ExpressionToString(criteria);
        }
    }
}
