/*
 * Encrypts and decrypts connection-string passwords with RijndaelEncryption using one fixed set of
 * key-derivation constants. The instance methods work on a bare password. The static
 * connection-string methods parse the string, replace only its password part and rebuild it, then
 * strip double quotes and reject a blank result. The overloads with explicit parameters take
 * caller-supplied constants, which must match between encryption and decryption.
 */
using VELTETOR.Utils.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Utils.Security.Connection
{
    [RequiresDynamicCode("This member requires dynamic code generation, which is not supported by AOT compilation.")]
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    [Obsolete("This encryption is using RijndaelEncryption which is obsolete and weak. Use AesConnectionStringEncryption instead.")]
    public class LegacyConnectionStringEncryption : IConnectionStringEncryption
    {
        /// <summary>
        /// All six constants feed the key derivation or cipher setup; changing any of them makes
        /// strings encrypted earlier undecryptable.
        /// </summary>
        private const string PassPhrase = "PASSPHRASE_PLACEHOLDER";
        private const string SaltValue = "SALT_PLACEHOLDER";
        private const string HashAlgorithm = "SHA1";
        private const int PasswordIterations = 10;
        /// <summary>
        /// Its ASCII bytes become the CBC initialization vector, so it must stay 16 characters long
        /// to match the cipher's 128-bit block.
        /// </summary>
        private const string InitVector = "IV_PLACEHOLDER16";
        /// <summary>
        /// In bits; RijndaelEncryption derives keySize / 8 = 32 key bytes.
        /// </summary>
        private const int KeySize = 256;

        public string Encrypt(string plainText)
        {
            return GetEncryptPassword(plainText, PassPhrase, SaltValue, HashAlgorithm, PasswordIterations, InitVector, KeySize);
        }

        public string Decrypt(string encryptedText)
        {
            return GetDecryptPassword(encryptedText, PassPhrase, SaltValue, HashAlgorithm, PasswordIterations, InitVector, KeySize);
        }

        private static string GetEncryptPassword(string password, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            return RijndaelEncryption.Encrypt(password, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
        }

        private static string GetDecryptPassword(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            return RijndaelEncryption.Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
        }

        /// <summary>
        /// Uses the class constants, so its output decrypts with the one-argument
        /// GetDecryptedConnectionString.
        /// </summary>
        public static string GetEncryptedConnectionString(string sourceConnectionString)
        {
            return GetEncryptedConnectionString(sourceConnectionString, PassPhrase, SaltValue, HashAlgorithm, PasswordIterations, InitVector, KeySize);
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static string GetEncryptedConnectionString(string sourceConnectionString, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            string newConnectionString = sourceConnectionString;
            ConnectionStringParser parser = ConnectionStringParser.Create(sourceConnectionString);
            // When no password part exists or it is blank, the string is passed on unchanged apart
            // from the quote removal below.
            if (parser.TryGetPart("password", out string password) && !string.IsNullOrWhiteSpace(password))
            {
                parser.SetPart("password", GetEncryptPassword(password, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize), false);
                newConnectionString = parser.GetConnectionString();
            }
            // Runs on the rebuilt string too, so quotes produced by the parser are removed; Base64
            // output has no quote characters, so the encrypted password survives intact.
            FilterSpecialCharacterFromConnectionString(ref newConnectionString);
            return newConnectionString;
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static string GetDecryptedConnectionString(string encryptedConnectionString)
        {
            return GetDecryptedConnectionString(encryptedConnectionString, PassPhrase, SaltValue, HashAlgorithm, PasswordIterations, InitVector, KeySize);
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static string GetDecryptedConnectionString(string encryptedConnectionString, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            string newConnectionString = encryptedConnectionString;
            ConnectionStringParser parser = ConnectionStringParser.Create(encryptedConnectionString);
            // Mirrors the encrypt path: only the password part is turned from Base64 ciphertext
            // back into plain text.
            if (parser.TryGetPart("password", out string password) && !string.IsNullOrWhiteSpace(password))
            {
                parser.SetPart("password", GetDecryptPassword(password, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize), false);
                newConnectionString = parser.GetConnectionString();
            }
            FilterSpecialCharacterFromConnectionString(ref newConnectionString);
            return newConnectionString;
        }

        private static void FilterSpecialCharacterFromConnectionString(ref string connectionString)
        {
            // Null, empty and whitespace-only strings all throw ArgumentNullException here.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("connectionString", "ConnectionString was not defined!");
            }
            // Every double quote is removed, e.g. Name="a b" becomes Name=a b.
            connectionString = connectionString.Replace("\"", null);
        }
    }
}
