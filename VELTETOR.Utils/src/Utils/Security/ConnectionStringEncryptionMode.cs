namespace VELTETOR.Utils.Security
{
    /// <summary>
    /// Which parts of a connection string are stored encrypted (appSettings key "ConnectionStringEncryption").
    /// </summary>
    public enum ConnectionStringEncryptionMode
    {
        /// <summary>
        /// Stored as plain text.
        /// </summary>
        None = 0,
        /// <summary>
        /// Only the password part is encrypted.
        /// </summary>
        Password = 1,
        /// <summary>
        /// The password and user id parts are encrypted.
        /// </summary>
        PasswordAndUser = 2,
        /// <summary>
        /// The whole connection string is encrypted.
        /// </summary>
        Full = 3,
    }
}
