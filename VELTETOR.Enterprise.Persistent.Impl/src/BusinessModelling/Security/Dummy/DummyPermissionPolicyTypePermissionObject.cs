/*
 * An in-memory type permission that stores its target as a BusinessModelType and has settable
 * read, write, create, delete and navigate states. Member and object permissions are kept in lists
 * that are also exposed as the interface enumerables.
 */
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Security.Dummy;

public class DummyPermissionPolicyTypePermissionObject : IPermissionPolicyTypePermissionObject
{
    public int Id { get; set; }
    public Guid RoleGuid { get; set; }
    public IPermissionPolicyRole Role { get; set; }

    public BusinessModelType TargetType { get; set; }
    /// <summary>
    /// Translates between the two type representations. The getter returns null when no TargetType
    /// is set, and the setter resolves the System.Type through BusinessModelType.Get.
    /// </summary>
    Type IPermissionPolicyTypePermissionObject.TargetType { get => TargetType?.SystemType; set => TargetType = BusinessModelType.Get(value); }

    public SecurityPermissionState? ReadState { get; set; }
    public SecurityPermissionState? WriteState { get; set; }
    public SecurityPermissionState? CreateState { get; set; }
    public SecurityPermissionState? DeleteState { get; set; }
    public SecurityPermissionState? NavigateState { get; set; }
    public List<IPermissionPolicyMemberPermissionsObject> MemberPermissionsList { get; private set; }
    public List<IPermissionPolicyObjectPermissionsObject> ObjectPermissionsList { get; private set; }
    public IEnumerable<IPermissionPolicyMemberPermissionsObject> MemberPermissions { get; private set; }
    public IEnumerable<IPermissionPolicyObjectPermissionsObject> ObjectPermissions { get; private set; }

    public DummyPermissionPolicyTypePermissionObject()
    {
        // Each enumerable is the same instance as its list, so anything added to
        // MemberPermissionsList or ObjectPermissionsList is visible through MemberPermissions and
        // ObjectPermissions.
        MemberPermissionsList = [];
        ObjectPermissionsList = [];
        MemberPermissions = MemberPermissionsList;
        ObjectPermissions = ObjectPermissionsList;
    }


    public IPermissionPolicyMemberPermissionsObject CreateMemberPermission()
    {
        throw new NotImplementedException("Dummy implementation!!!");
    }

    public IPermissionPolicyObjectPermissionsObject CreateObjectPermission()
    {
        throw new NotImplementedException("Dummy implementation!!!");
    }
}
