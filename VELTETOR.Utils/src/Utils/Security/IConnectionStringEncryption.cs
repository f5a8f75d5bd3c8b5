namespace VELTETOR.Utils.Security
{
    /// <summary>
    /// Cipher for the secret parts of connection strings (see <see cref="ConnectionStringEncryptionMode"/>).
    /// </summary>
    public interface IConnectionStringEncryption
    {
        string Encrypt(string plainText);

        string Decrypt(string encryptedText);
    }
}
