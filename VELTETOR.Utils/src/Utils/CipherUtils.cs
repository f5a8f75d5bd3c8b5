// ReSharper disable InconsistentNaming

using VELTETOR.Utils.Security;
using System.Security.Cryptography;

namespace VELTETOR.Utils
{
    /// <summary>
    /// CipherUtils Crypt/Decrypter
    /// </summary>
    public static class CipherUtils
    {
        /// <summary>
        /// Encrypt value.
        /// </summary>
        /// <param name="value">Value to encrypt.</param>
        /// <param name="password">Crypto Key.</param>
        /// <param name="salt">Salt Key</param>
        /// <returns>Encrypted value</returns>
        public static string Encrypt(string value, string password, string salt)
        {
            // A new cipher is created per call, so nothing is shared between calls or threads.
            var cipher = new AesStringCipher();
            return cipher.Encrypt(value, password, salt);
        }

        /// <summary>
        /// Decrypt value.
        /// </summary>
        /// <param name="text">Encypted Text.</param>
        /// <param name="password">Crypto Key.</param>
        /// <param name="salt">Salt Key</param>
        /// <returns></returns>
        public static string Decrypt(string text, string password, string salt)
        {
            // Arguments are passed on unchanged. All checks and failures come from
            // AesStringCipher.
            var cipher = new AesStringCipher();
            return cipher.Decrypt(text, password, salt);
        }
    }
}
