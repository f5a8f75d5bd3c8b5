/*
 * Holds a serializable role: its name, code, description, original identifier, system flag and
 * permission policy, along with the per-type, navigation and action permissions that belong to it.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer
{
    public class SerializableRole
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public string IdOriginal { get; set; }

        public bool IsSystemObject { get; set; }


        public ElrivioPermissionPolicy PermissionPolicy { get; set; }

        public List<SerializablePermissionType> PermissionTypes { get; set; }

        public List<SerializableNavigationPermission> NavigationPermissions { get; set; }

        /// <summary>
        /// As a set, it stores a repeated action string only once, compared with the default
        /// case-sensitive string comparer.
        /// </summary>
        public HashSet<string> PermittedActions { get; set; }


        public SerializableRole()
        {
            Name = string.Empty;
            Code = string.Empty;
            Description = string.Empty;
            IdOriginal = string.Empty;
            PermissionTypes = new List<SerializablePermissionType>();
            NavigationPermissions = new List<SerializableNavigationPermission>();
            PermittedActions = new HashSet<string>();
        }

        public override string ToString()
        {
            // Identifies the role by Code alone, so code "ADM" prints as "Serializable Role
            // (ADM)".
            return $"Serializable Role ({Code})";
        }
    }
}
