/*
 * A plain GridColumn subtype marking grid columns created for model-defined unbound columns.
 */
using DevExpress.XtraGrid.Columns;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound
{
    public class XafUnboundGridColumn : GridColumn
    {
    }
}
