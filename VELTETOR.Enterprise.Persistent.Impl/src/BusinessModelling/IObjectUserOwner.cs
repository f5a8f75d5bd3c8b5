/*
 * An owner contract in which the owner is a settable PermissionPolicyUser.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IObjectUserOwner : IObjectOwner
{
    PermissionPolicyUser ObjectOwner { get; set; }
}
