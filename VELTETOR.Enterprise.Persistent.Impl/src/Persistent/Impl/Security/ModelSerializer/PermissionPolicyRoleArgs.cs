using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
// ReSharper disable once CheckNamespace

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;

/// <summary>Event arguments carrying a role.</summary>
public class PermissionPolicyRoleArgs(PermissionPolicyRole role) : EventArgs
{
    /// <summary>
    /// Set once when the event is raised, and handlers cannot replace it.
    /// </summary>
    public PermissionPolicyRole Role { get; } = role;
}
