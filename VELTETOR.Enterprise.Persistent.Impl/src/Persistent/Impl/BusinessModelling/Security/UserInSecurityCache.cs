/*
 * Prepares, once per set of roles, the role lists and permitted action ids that the security
 * system asks for about a user. The constructor reads the roles once and keeps them filtered into
 * ISecurityRole and IPermissionPolicyRole lists. It also merges the pipe-delimited
 * PermittedActions strings of all roles into one set. Later calls only read these results.
 */
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;

using VELTETOR.Enterprise.BusinessModelling.Security.Dummy;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Security;

public class UserInSecurityCache
{
    private IList<ISecurityRole> DummySecurityRoles { get; }
    private IList<IPermissionPolicyRole> DummyPermissionPolicyRoles { get; }
    public HashSet<string> PermittedActionsInSecuritySystem { get; }

    public UserInSecurityCache(IEnumerable<DummyPermissionPolicyRole> roles)
    {
        // The array is reused when given, and otherwise built once, because the roles are
        // enumerated three times below.
        var rolesArray = roles as DummyPermissionPolicyRole[] ?? roles.ToArray();
        DummySecurityRoles = rolesArray.OfType<ISecurityRole>().ToList();
        DummyPermissionPolicyRoles = rolesArray.OfType<IPermissionPolicyRole>().ToList();     
       
        // The property is get-only and still unset at this point, so this branch always creates
        // the set, presized for 200 ids.
        if (PermittedActionsInSecuritySystem == null) 
        {
            PermittedActionsInSecuritySystem = new HashSet<string>(200);
        }

        foreach (var role in rolesArray)
        {
            // Roles with null or empty PermittedActions add nothing, and an id granted by several
            // roles is stored once.
            if (string.IsNullOrEmpty(role.PermittedActions) == false)
            {
                var actionIds = ObjectInStringCollection.ParseObjetIdsFromStorageValue(role.PermittedActions);
                foreach (var actionId in actionIds)
                {
                    PermittedActionsInSecuritySystem.Add(actionId);
                }
            }
        }
    }

    public IList<ISecurityRole> GetSecurityRoles()
    {
        return DummySecurityRoles;
    }

    public IList<IPermissionPolicyRole> GetPermissionPolicyRoles()
    {
        return DummyPermissionPolicyRoles;
    }

    public bool HasActionPermission(string actionId)
    {
        // The lookup is exact and case-sensitive under the set's default string comparer.
        return PermittedActionsInSecuritySystem.Contains(actionId);
    }
}
