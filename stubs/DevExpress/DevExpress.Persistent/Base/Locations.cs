// Stands in for DevExpress.Persistent.Base.Locations, written from this project's callers: where a layout item of the
// application model shows its caption.
namespace DevExpress.Persistent.Base
{
    public enum Locations
    {
        Default,
        Top,
        Bottom,
        Left,
        Right
    }
}
