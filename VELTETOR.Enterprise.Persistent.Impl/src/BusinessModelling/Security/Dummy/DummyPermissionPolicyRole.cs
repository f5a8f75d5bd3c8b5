/*
 * An in-memory role that implements the DevExpress role and permission interfaces without a
 * database. Type and navigation permissions are each exposed twice: as a read-only IEnumerable for
 * the interfaces and as a mutable List, so callers add entries to the list.
 */
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Security.Dummy;

public class DummyPermissionPolicyRole : ICodeIdentifiedEditableObject, ICodeIdentifiedObject, ISecurityRole, IPermissionPolicyRole, IRoleWithCode, INavigationPermissions
{
    public Guid Guid { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public IEnumerable<IPermissionPolicyTypePermissionObject> TypePermissions { get; }
    public List<IPermissionPolicyTypePermissionObject> TypePermissionsList { get; private set; }
    public IEnumerable<IPermissionPolicyNavigationPermissionObject> NavigationPermissions { get; }
    public List<IPermissionPolicyNavigationPermissionObject> NavigationPermissionsList { get; private set; }

    public DummyPermissionPolicyRole()
    {
        // Each IEnumerable is assigned the same List instance, so entries added to
        // TypePermissionsList or NavigationPermissionsList show up through TypePermissions and
        // NavigationPermissions.
        TypePermissionsList = [];
        TypePermissions = TypePermissionsList;

        NavigationPermissionsList = [];
        NavigationPermissions = NavigationPermissionsList;
    }

    public IPermissionPolicyTypePermissionObject CreateTypePermissionObject(Type targetType)
    {
        throw new NotImplementedException("DummyPermissionPolicyRole !!!");
    }

    public IPermissionPolicyNavigationPermissionObject CreateNavigationPermissionObject(string itemPath)
    {
        throw new NotImplementedException();
    }

    #region IPermissionPolicyRole

    /// <summary>
    /// Reading CanEditModel returns IsAdministrative, so only administrative roles report that they
    /// can edit the model.
    /// </summary>
    bool IPermissionPolicyRole.CanEditModel { get => IsAdministrative; set => throw new NotImplementedException(); }

    public SecurityPermissionPolicy PermissionPolicy { get; set; }

    #endregion

    #region ISecurityRole

    public bool IsAdministrative { get; set; }

    public string PermittedActions { get; set; }

    #endregion
}
