// Stands in for DevExpress.ExpressApp.Actions.CustomizeControlEventArgs, written from this project's callers: the
// control that shows an action, handed to the action's CustomizeControl handlers when it is made.
namespace DevExpress.ExpressApp.Actions
{
    public class CustomizeControlEventArgs : System.EventArgs
    {
        public CustomizeControlEventArgs(object control) { Control = control; }

        public object Control { get; }
    }
}
