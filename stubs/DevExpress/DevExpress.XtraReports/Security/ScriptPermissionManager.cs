// Stands in for DevExpress.XtraReports.Security (whether report scripts may run), written from this project's callers.
namespace DevExpress.XtraReports.Security
{
    public enum ExecutionMode
    {
        Deny,
        Unrestricted
    }

    /// <summary>The permission report scripts run with; the stand-in runs no scripts in either mode.</summary>
    public class ScriptPermissionManager
    {
        public ScriptPermissionManager(ExecutionMode executionMode)
        {
            ExecutionMode = executionMode;
        }

        public ExecutionMode ExecutionMode { get; }

        public static ScriptPermissionManager GlobalInstance { get; set; }
    }
}
