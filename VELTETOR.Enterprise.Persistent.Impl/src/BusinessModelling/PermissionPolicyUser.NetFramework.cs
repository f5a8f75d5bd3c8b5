#if NETFRAMEWORK
namespace VELTETOR.Enterprise.BusinessModelling
{
    // .NET Framework has no default interface members; the interface member sets the impersonation
    // like SetCurrentImpersonation.
    public abstract partial class PermissionPolicyUser
    {
        void Security.IElrivioSecurityUser.SetCurrentUserImpersonation(Security.UserImpersonation impersonation) => SetCurrentImpersonation(impersonation);
    }
}
#endif
