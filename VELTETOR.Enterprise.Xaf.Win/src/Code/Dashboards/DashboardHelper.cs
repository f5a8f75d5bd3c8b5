using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
/// <summary>
/// Dashboard editing is allowed for Admin accounts or higher, or for users holding the
/// DASHBOARD_MANAGER role.
/// </summary>
internal static class DashboardHelper
{
    internal static bool CanCurrentUserEditDashboard(IElrivioObjectSpace objectSpace)
    {
        //Admin, 
        //Dashboard_Manager
        var currentUser = objectSpace.GetCurrentUserFromSecurity() as IElrivioPermissionPolicyUser;
        // A missing user, or one not implementing IElrivioPermissionPolicyUser, is never allowed to
        // edit.
        if (currentUser == null)
        {
            return false;
        }

        return currentUser.AccountType >= VELTETOR.Enterprise.BusinessModelling.SecurityAccountType.Admin
            || currentUser.HasRole("DASHBOARD_MANAGER");
    }
}
