// Stands in for DevExpress.ExpressApp.PivotGrid.PivotGridListEditorBase, written from this project's callers (027 tells
// pivot grid list editors from the others): the base of the list editors that show a list view as a pivot grid.
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.PivotGrid
{
    public abstract class PivotGridListEditorBase : ListEditor
    {
        protected PivotGridListEditorBase(IModelListView model)
            : base(model)
        {
        }
    }
}
