namespace VELTETOR.Enterprise.Xpo.Model
{
    /// <summary>
    /// Supported member types.
    /// </summary>
    public enum ElrivioMemberType : byte
    {
        /// <summary>
        /// Normal property.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Read-only property.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// Persistent alias.
        /// </summary>
        PersistentAlias = 2,

        /// <summary>
        /// Calculated property.
        /// </summary>
        Calculated = 3,

        /// <summary>
        /// Non persistent property.
        /// </summary>
        NonPersistent = 4,

    }
}
