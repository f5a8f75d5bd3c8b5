// Stands in for the rest of DevExpress.ExpressApp.SecuritySystem (the security of the running application and its
// permission checks) and IRequestSecurity, written from this project's callers.
using DevExpress.ExpressApp.Security;

namespace DevExpress.ExpressApp.Security
{
    /// <summary>A security that decides permission requests.</summary>
    public interface IRequestSecurity
    {
        bool IsGranted(IPermissionRequest permissionRequest);
    }
}

namespace DevExpress.ExpressApp
{
    public static partial class SecuritySystem
    {
        /// <summary>The security of the running application (set with the application's Security); null without security.</summary>
        public static SecurityStrategy Instance { get; private set; }

        public static void SetInstance(SecurityStrategy security) => Instance = security;

        /// <summary>Whether the security grants the request; everything is granted without a security.</summary>
        public static bool IsGranted(IPermissionRequest permissionRequest) =>
            !(Instance is IRequestSecurity security) || security.IsGranted(permissionRequest);

        /// <summary>The user name of the logged-on user; empty while nobody is logged on.</summary>
        public static string CurrentUserName => (CurrentUser as ISecurityUser)?.UserName ?? string.Empty;

        /// <summary>The logon parameters of the security's authentication.</summary>
        public static object LogonParameters => Instance?.Authentication?.LogonParameters;
    }
}
