/*
 * Plain property bag implementing IPermissionPolicyMemberPermissionsObject, with no logic. Members
 * and Criteria are raw strings, and a null read or write state means that state is not set.
 */
using DevExpress.Persistent.Base;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Security.Dummy;

internal sealed class DummyPermissionPolicyMemberPermissionsObject : IPermissionPolicyMemberPermissionsObject
{
    public IPermissionPolicyTypePermissionObject TypePermissionObject { get; set; }

    public Guid Guid { get; set; }

    public int TypePermissionId { get; set; }

    public string Members { get; set; }

    public string Criteria { get; set; }

    public SecurityPermissionState? ReadState { get; set; }

    public SecurityPermissionState? WriteState { get; set; }
}
