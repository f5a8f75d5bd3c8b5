/*
 * Encrypts text to Base64 and back with Rijndael in CBC mode, deriving the key from a passphrase,
 * salt, hash name and iteration count through PasswordDeriveBytes. Both methods build the same key
 * and IV from their arguments, so Decrypt recovers the text only when given exactly the values
 * Encrypt used.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VELTETOR.Utils.Security
{
    /// <summary>
    /// The class contains two static methods that allow you to encrypt and decrypt text with passphrase.
    /// </summary>
    public static class RijndaelEncryption
    {
        [Obsolete("The Rijndael and RijndaelManaged types are obsolete, thus this method is also obsolete. Use Aes instead (CipherUtils.Encrypt).")]
        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // The IV and salt are taken as ASCII bytes; the IV's byte count must equal the 16-byte
            // default block size or creating the encryptor throws.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations))
            {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {
                    // Derives keySize / 8 bytes, e.g. 256 gives 32 bytes, a valid Rijndael key
                    // size. PasswordDeriveBytes yields the same bytes for the same inputs, which
                    // lets Decrypt rebuild the key.
                    byte[] keyBytes = passwordDeriveBytes.GetBytes(keySize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
#pragma warning disable SYSLIB0021 // Type or member is obsolete
                    ICryptoTransform transform = rijndaelManaged.CreateEncryptor(keyBytes, initVectorBytes);
#pragma warning restore SYSLIB0021 // Type or member is obsolete
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                        {
                            // StreamWriter encodes the text as UTF-8 without a byte order mark
                            // before it reaches the cipher.
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }
                        }

                        // Read only after the writer and CryptoStream are disposed, because
                        // disposing flushes the final padded block; reading inside them would lose
                        // the tail of the ciphertext.
                        byte[] inArray = memoryStream.ToArray();
                        return Convert.ToBase64String(inArray);
                    }
                }
            }
        }

        [Obsolete("The Rijndael and RijndaelManaged types are obsolete, thus this method is also obsolete. Use Aes instead. (CipherUtils.Decrypt)")]
        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Overwritten by ReadToEnd; an exception from any later step propagates instead of
            // returning this value.
            string result = string.Empty;
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // Invalid Base64 throws FormatException here, before any key derivation.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            using (PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations))
            {
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {
                    byte[] keyBytes = passwordDeriveBytes.GetBytes(keySize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
#pragma warning disable SYSLIB0021 // Type or member is obsolete
                    ICryptoTransform transform = rijndaelManaged.CreateDecryptor(keyBytes, initVectorBytes);
#pragma warning restore SYSLIB0021 // Type or member is obsolete
                    // The ciphertext is streamed through the transform, and StreamReader decodes
                    // the plain bytes as UTF-8, matching how Encrypt wrote them.
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                result = streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
