// Stands in for DevExpress.Persistent.Base's permission policy contracts (the users, roles and type, member, object
// and navigation permissions the XAF security system reads, and the default policy of a role), written from this
// project's callers. The project's own PermissionPolicyUser/Role classes implement these.
using System;
using System.Collections.Generic;

namespace DevExpress.Persistent.Base
{
    /// <summary>What a role grants where none of its permissions decides: ordered from the most restrictive.</summary>
    public enum SecurityPermissionPolicy
    {
        DenyAllByDefault = 0,
        ReadOnlyAllByDefault = 1,
        AllowAllByDefault = 2
    }

    public interface IPermissionPolicyUser
    {
        IEnumerable<IPermissionPolicyRole> Roles { get; }
    }

    public interface IPermissionPolicyRole
    {
        string Name { get; }

        bool IsAdministrative { get; set; }

        bool CanEditModel { get; set; }

        SecurityPermissionPolicy PermissionPolicy { get; set; }

        IEnumerable<IPermissionPolicyTypePermissionObject> TypePermissions { get; }

        IPermissionPolicyTypePermissionObject CreateTypePermissionObject(Type targetType);
    }

    public interface IPermissionPolicyRoleWithUsers : IPermissionPolicyRole
    {
        IEnumerable<IPermissionPolicyUser> Users { get; }
    }

    /// <summary>A role that grants navigation items by their model path.</summary>
    public interface INavigationPermissions
    {
        IEnumerable<IPermissionPolicyNavigationPermissionObject> NavigationPermissions { get; }

        IPermissionPolicyNavigationPermissionObject CreateNavigationPermissionObject(string itemPath);
    }

    /// <summary>The operations a role grants or denies on a type (and on its subtypes).</summary>
    public interface IPermissionPolicyTypePermissionObject
    {
        Type TargetType { get; set; }

        IPermissionPolicyRole Role { get; }

        SecurityPermissionState? ReadState { get; set; }

        SecurityPermissionState? WriteState { get; set; }

        SecurityPermissionState? CreateState { get; set; }

        SecurityPermissionState? DeleteState { get; set; }

        SecurityPermissionState? NavigateState { get; set; }

        IEnumerable<IPermissionPolicyMemberPermissionsObject> MemberPermissions { get; }

        IEnumerable<IPermissionPolicyObjectPermissionsObject> ObjectPermissions { get; }
    }

    /// <summary>Read and write on some members (a list separated by ';' or ','), for the objects that fit the criteria.</summary>
    public interface IPermissionPolicyMemberPermissionsObject
    {
        string Members { get; set; }

        string Criteria { get; set; }

        SecurityPermissionState? ReadState { get; set; }

        SecurityPermissionState? WriteState { get; set; }

        IPermissionPolicyTypePermissionObject TypePermissionObject { get; }
    }

    /// <summary>The operations on the objects of the type that fit the criteria.</summary>
    public interface IPermissionPolicyObjectPermissionsObject
    {
        string Criteria { get; set; }

        SecurityPermissionState? ReadState { get; set; }

        SecurityPermissionState? WriteState { get; set; }

        SecurityPermissionState? DeleteState { get; set; }

        SecurityPermissionState? NavigateState { get; set; }

        IPermissionPolicyTypePermissionObject TypePermissionObject { get; }
    }

    /// <summary>Navigation to an item of the navigation (its model path).</summary>
    public interface IPermissionPolicyNavigationPermissionObject
    {
        string ItemPath { get; set; }

        SecurityPermissionState? NavigateState { get; set; }

        IPermissionPolicyRole Role { get; }
    }

    /// <summary>Gives the items a checked list editor of a member offers: value to caption.</summary>
    public interface ICheckedListBoxItemsProvider
    {
        Dictionary<object, string> GetCheckedListBoxItems(string targetMemberName);
    }
}
