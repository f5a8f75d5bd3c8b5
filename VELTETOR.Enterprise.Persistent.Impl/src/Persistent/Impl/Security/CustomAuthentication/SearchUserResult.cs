/*
 * Holds the outcome of a user search: the matched user, the LDAP user, and an error flag and
 * message, which SetLDAPError always sets together.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;

public class SearchUserResult
{
    public PermissionPolicyUser? User { get; internal set; }

    public LDAPUser LDAPUser { get; internal set; }

    public string LDAPSearchErrorMessage { get; private set; }

    public bool IsLDAPError { get; private set; }

    public void SetLDAPError(string error)
    {
        LDAPSearchErrorMessage = error;

        IsLDAPError = true;
    }
}
