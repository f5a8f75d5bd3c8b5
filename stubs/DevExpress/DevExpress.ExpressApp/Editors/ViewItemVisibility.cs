// Stands in for DevExpress.ExpressApp.Editors.ViewItemVisibility (how a view item is shown), written from this
// project's callers.
namespace DevExpress.ExpressApp.Editors
{
    public enum ViewItemVisibility
    {
        Show,
        Hide,
        ShowEmptySpace
    }
}
