/*
 * Plain property bag for object-level permissions on a type: criteria with read, write and delete
 * states, plus the owning type permission and its id.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling.Security.Dummy;

internal sealed class DummyPermissionPolicyObjectPermissionsObject : IPermissionPolicyObjectPermissionsObject
{
    public IPermissionPolicyTypePermissionObject TypePermissionObject { get; set; }

    public int TypePermissionId { get; set; }

    public string Criteria { get; set; }

    public SecurityPermissionState? ReadState { get; set; }

    public SecurityPermissionState? WriteState { get; set; }

    public SecurityPermissionState? DeleteState { get; set; }

    /// <summary>
    /// Implemented explicitly to always return null and to ignore assignments, so no navigation
    /// state is ever kept at the object level.
    /// </summary>
    SecurityPermissionState? IPermissionPolicyObjectPermissionsObject.NavigateState { get => null; set { } }
}
