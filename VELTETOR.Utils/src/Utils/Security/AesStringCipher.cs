using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VELTETOR.Utils.Security
{
    /// <summary>
    /// AES (CBC, PKCS7) text cipher with a key derived from a password and a salt (PBKDF2, SHA-256).
    /// Every encryption uses a new random IV, which is stored in front of the cipher text; the result
    /// is Base64 text.
    /// </summary>
    public class AesStringCipher
    {
        private const int KeySizeInBytes = 32;
        private const int IvSizeInBytes = 16;
        private const int KeyDerivationIterations = 10000;

        public string Encrypt(string value, string password, string salt)
        {
            return EncryptText(value, password, salt);
        }

        public string Decrypt(string text, string password, string salt)
        {
            return DecryptText(text, password, salt);
        }

        /// <exception cref="ArgumentNullException">An argument is null.</exception>
        /// <exception cref="ArgumentException">An argument is empty.</exception>
        public static string EncryptText(string plainText, string password, string salt)
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(plainText, nameof(plainText));
            using Aes aes = CreateAes(password, salt);
            aes.GenerateIV();

            using var output = new MemoryStream();
            output.Write(aes.IV, 0, aes.IV.Length);
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }

        /// <exception cref="ArgumentNullException">An argument is null.</exception>
        /// <exception cref="ArgumentException">An argument is empty, or the text is too short to hold an IV.</exception>
        /// <exception cref="FormatException">The text is not Base64.</exception>
        /// <exception cref="CryptographicException">The text was not encrypted with this password and salt.</exception>
        public static string DecryptText(string encryptedText, string password, string salt)
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(encryptedText, nameof(encryptedText));
            byte[] data = Convert.FromBase64String(encryptedText);
            if (data.Length <= IvSizeInBytes)
            {
                throw new ArgumentException("Encrypted text is too short!", nameof(encryptedText));
            }

            using Aes aes = CreateAes(password, salt);
            byte[] iv = new byte[IvSizeInBytes];
            Array.Copy(data, iv, IvSizeInBytes);
            aes.IV = iv;

            using ICryptoTransform decryptor = aes.CreateDecryptor();
            byte[] plainBytes = decryptor.TransformFinalBlock(data, IvSizeInBytes, data.Length - IvSizeInBytes);
            return Encoding.UTF8.GetString(plainBytes);
        }

        private static Aes CreateAes(string password, string salt)
        {
            ElrivioArgumentException.ThrowIfNullOrEmpty(password, nameof(password));
            ElrivioArgumentException.ThrowIfNullOrEmpty(salt, nameof(salt));

            using var keyDerivation = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), KeyDerivationIterations, HashAlgorithmName.SHA256);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = keyDerivation.GetBytes(KeySizeInBytes);
            return aes;
        }
    }
}
