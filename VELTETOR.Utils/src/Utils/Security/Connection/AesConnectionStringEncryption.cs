/*
 * Encrypts and decrypts connection strings with AesStringCipher, always passing the same two
 * constants, so text decrypts only with the constants it was encrypted under.
 */
namespace VELTETOR.Utils.Security.Connection
{
    public class AesConnectionStringEncryption : IConnectionStringEncryption
    {
        private const string _internal = "AES_PASSPHRASE_PLACEHOLDER";
        private const string _internalSlt = "SALT_PLACEHOLDER";

        public string Decrypt(string encryptedText)
        {
            return AesStringCipher.DecryptText(encryptedText, _internal, _internalSlt);
        }

        public string Encrypt(string plainText)
        {
            return AesStringCipher.EncryptText(plainText, _internal, _internalSlt);
        }
    }
}
