/*
 * Authentication variant that lets certain accounts through without the base class checks. Each
 * override calls the base check only when the user does not match its exemption. The constructor
 * passes null to the base constructor.
 */
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;
using DevExpress.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;

[ToolboxItem(true)]
[ToolboxTabName("DX.24.2: XAF Security")]
internal sealed class ElrivioAuthenticationInternal : ElrivioAuthentication, IAuthenticationStandard
{
    public ElrivioAuthenticationInternal() : base(null) 
    {
    }

    protected override void AuthenticateStandard(IElrivioObjectSpace elrivioObjectSpace, IAuthenticationConfiguration authenticationConfiguration, IAuthenticationStandardLogonParameters logonParameters, PermissionPolicyUser user)
    {
        // A user whose IdOriginal equals the value from GenerateSystemIdOriginal skips standard
        // authentication entirely.
        if (user.IdOriginal != PermissionPolicyUser.GenerateSystemIdOriginal())
        {
            base.AuthenticateStandard(elrivioObjectSpace, authenticationConfiguration, logonParameters, user);
        }
    }

    protected override void ValidateSystemUserAccount(PermissionPolicyUser user)
    {
        // Accounts of type Droide skip the base system-account validation, and all other accounts
        // still get it.
        if (user.AccountType != SecurityAccountType.Droide)
        {
            base.ValidateSystemUserAccount(user);
        }
    }

    protected override void ValidateUserPassword(PermissionPolicyUser user)
    {
        // This is the same exemption as in AuthenticateStandard, so that user's password is not
        // checked here.
        if (user.IdOriginal != PermissionPolicyUser.GenerateSystemIdOriginal())
        {
            base.ValidateUserPassword(user);
        }
    }
}
