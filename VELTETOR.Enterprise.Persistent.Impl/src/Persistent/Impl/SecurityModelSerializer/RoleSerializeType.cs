namespace VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer
{
    /// <summary>
    /// Determines which roles are serialized in the Security Model 
    /// </summary>
    public enum RoleSerializeType
    {
        /// <summary>
        /// Starts at 1, so a stored 0 matches no member.
        /// </summary>
        ALL = 1,
        /// <summary>
        /// Only roles that are system objects.
        /// </summary>
        SYSTEM_OBJECT = 2,
        END_USER = 3,
        /// <summary>
        /// Other names: every role (also with its relationships and permissions), the system roles,
        /// and the end-user roles (standard and anonymous).
        /// </summary>
        UpdateAllRoles = ALL,
        AllPermissions = ALL,
        RolesWithRelationship = ALL,
        UpdateSystemRoles = SYSTEM_OBJECT,
        UpdateUserRoles = END_USER,
        Standard = END_USER,
        Anonymous = END_USER
    }
}
