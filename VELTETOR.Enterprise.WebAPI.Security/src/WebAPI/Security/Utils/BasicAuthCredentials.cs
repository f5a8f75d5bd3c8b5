/*
 * Holds the user name and password of an HTTP Basic Authorization value, either encoding a given
 * pair to Base64 or decoding a header parameter back into the pair.
 */
using System;
using System.Text;

namespace VELTETOR.Enterprise.WebAPI.Security.Utils
{
    public class BasicAuthCredentials
    {
        public string RawBase64AuthorizationValue { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }

        public BasicAuthCredentials(string username, string password)
        {
            Username = username;
            Password = password;
            // The raw value is derived from the pair, so RawBase64AuthorizationValue always
            // matches Username and Password for this constructor.
            RawBase64AuthorizationValue = CreateBase64CredentialString(username, password);
        }
        public BasicAuthCredentials(string rawBase64AuthorizationValue)
        {
            RawBase64AuthorizationValue = rawBase64AuthorizationValue;
            // A null, empty or whitespace parameter throws ArgumentException; invalid Base64
            // throws FormatException from the decoder.
            if (!string.IsNullOrWhiteSpace(rawBase64AuthorizationValue))
            {
                var authEncondedValue = Encoding.Default.GetString(Convert.FromBase64String(rawBase64AuthorizationValue));
                // Splitting into at most two parts keeps colons in the password: 'user:pa:ss'
                // gives Username 'user' and Password 'pa:ss'; a value without any colon throws.
                var authArray = authEncondedValue.Split(new[] { ':' }, 2);
                if (authArray.Length == 2)
                {
                    Username = authArray[0];
                    Password = authArray[1];
                }
                else
                {
                    throw new ArgumentException("Credentials must contain username and password in the specified format 'username:password'");
                }
            }
            else
            {
                throw new ArgumentException($"Invalid authorization header.");
            }
        }
        string CreateBase64CredentialString(string username, string password)
        {
            string credential = username + ":" + password;
            // Encodes with Encoding.Default, the same encoding used when decoding.
            byte[] inArray = Encoding.Default.GetBytes(credential);
            return Convert.ToBase64String(inArray);
        }

        public override string ToString()
        {
            // Returns the user name, or the raw Base64 value when the name is empty or whitespace.
            if (string.IsNullOrWhiteSpace(Username))
                return RawBase64AuthorizationValue;
            return Username; 
        }
    }
}
