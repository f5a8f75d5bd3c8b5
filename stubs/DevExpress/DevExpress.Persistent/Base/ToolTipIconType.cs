// Stands in for DevExpress.Persistent.Base.ToolTipIconType (the icon a tool tip of the model shows), written from this
// project's callers: 027 reads it from the model's tool tip options and hands it to the controls' own icon type.
namespace DevExpress.Persistent.Base
{
    public enum ToolTipIconType
    {
        None,
        Application,
        Error
    }
}
