// Stands in for DevExpress.ExpressApp.SystemModule (the XAF system module's UI-neutral types), written from this
// project's callers.
namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>What happens to unsaved changes when a view closes: the user is asked, they are committed, or dropped.</summary>
    public enum ModificationsHandlingMode
    {
        Confirmation,
        AutoCommit,
        AutoRollback
    }
}
