// Stands in for DevExpress.ExpressApp.Layout.FlowDirection, written from this project's callers: the direction in which
// a layout group of the application model places its items.
namespace DevExpress.ExpressApp.Layout
{
    public enum FlowDirection
    {
        Horizontal,
        Vertical
    }
}
