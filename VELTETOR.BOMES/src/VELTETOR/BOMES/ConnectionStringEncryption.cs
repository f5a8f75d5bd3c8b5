using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Security;
using VELTETOR.Utils.Security.Connection;

namespace VELTETOR.BOMES
{
    /// <summary>
    /// Encryption of connection string.
    /// </summary>
    public static class ConnectionStringEncryption
    {
        //---------------------------------------------------------------------------------------------------
        //
        /// <summary>
        /// Gets the default connection string encryption and decryption object.
        /// </summary>
        public static AesConnectionStringEncryption Get()
        {
            // Each call builds a new instance; nothing is cached or shared between callers, so
            // state set on one returned object never affects another.
            return new AesConnectionStringEncryption();
        }


        //---------------------------------------------------------------------------------------------------
        //
        /// <summary>
        /// Encrypts the specified connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>string</returns>
        public static string Encrypt(string? connectionString)
        {
            // The mode is read from AppConfigManager on every call, so a change to the configured
            // mode applies to the next encryption without restarting.
            return ConnectionString.Encrypt(AppConfigManager.ConnectionStringEncryptionMode, connectionString, Get());
        }


        //---------------------------------------------------------------------------------------------------
        //
        /// <summary>
        /// Decrypts the specified connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <returns>ConnectionString</returns>
        public static ConnectionString Decrypt(string connectionString, string? providerName = null)
        {
            // Uses the same configured mode and encryption object as Encrypt, so a string
            // encrypted under one mode must be decrypted while that mode is still configured.
            return ConnectionString.Decrypt(AppConfigManager.ConnectionStringEncryptionMode, connectionString, providerName, Get());
        }
    }
}
