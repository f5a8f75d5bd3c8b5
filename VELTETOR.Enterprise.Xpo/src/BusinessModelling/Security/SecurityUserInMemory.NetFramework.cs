#if NETFRAMEWORK
namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    // .NET Framework has no default interface members; these are the interface's defaults.
    public partial class SecurityUserInMemory
    {
        bool IElrivioSecurityUser.ResetLayoutOnStartup => false;

        UserImpersonation IElrivioSecurityUser.GetCurrentImpersonation() => null;

        void IElrivioSecurityUser.SetCurrentUserImpersonation(UserImpersonation impersonation)
        {
        }
    }
}
#endif
