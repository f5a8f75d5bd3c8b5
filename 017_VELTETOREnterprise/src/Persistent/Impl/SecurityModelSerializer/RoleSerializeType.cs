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
        END_USER = 3
    }
}
