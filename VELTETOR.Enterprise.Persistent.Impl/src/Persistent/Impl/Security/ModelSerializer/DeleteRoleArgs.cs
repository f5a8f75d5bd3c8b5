using VELTETOR.Enterprise.BusinessModelling;
// ReSharper disable once CheckNamespace

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;

/// <summary>Event argument.</summary>
public class DeleteRoleArgs(PermissionPolicyRole role) : PermissionPolicyRoleArgs(role)
{
    /// <summary>Cancel deleting role.</summary>
    public bool Cancel { get; set; }
}
