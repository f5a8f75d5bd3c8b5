/*
 * Settable holder for one navigation permission: the item path, its navigate state, and the owning
 * role with that role's Guid. It has no behavior.
 */
using DevExpress.Persistent.Base;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Security.Dummy;

internal sealed class DummyPermissionPolicyNavigationPermissionObject : IPermissionPolicyNavigationPermissionObject
{
    public Guid RoleGuid { get; set; }
    public IPermissionPolicyRole Role { get; set; }

    public string ItemPath { get; set; }

    public SecurityPermissionState? NavigateState { get; set; }
}
