// Stands in for DevExpress.ExpressApp.Security.ServerPermissionRequestProcessor's process-wide setting, written from
// this project's callers.
namespace DevExpress.ExpressApp.Security
{
    public static class ServerPermissionRequestProcessor
    {
        /// <summary>Whether a permission on one side of an association also grants the link from the other side.</summary>
        public static bool UseAutoAssociationPermission { get; set; }
    }
}
