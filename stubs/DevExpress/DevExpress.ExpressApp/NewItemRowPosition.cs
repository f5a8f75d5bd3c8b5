// Stands in for DevExpress.ExpressApp.NewItemRowPosition, written from this project's callers: where a list view of
// the application model shows the row for a new object.
namespace DevExpress.ExpressApp
{
    public enum NewItemRowPosition
    {
        None,
        Top,
        Bottom
    }
}
