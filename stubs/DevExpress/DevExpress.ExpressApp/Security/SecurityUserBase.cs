// Stands in for DevExpress.ExpressApp.Security.SecurityUserBase (the base of XAF security users), written from this
// project's callers: only its static password check on a stored hash, which the web API's Basic authentication calls.
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Security
{
    /// <summary>Base of security users; holds the check of a password against a stored hash.</summary>
    public class SecurityUserBase
    {
        /// <summary>Whether the password matches the stored hash, through the cryptographer's verification.</summary>
        public static bool ComparePassword(string storedPassword, string password)
            => PasswordCryptographer.VerifyHashedPasswordDelegate(storedPassword, password);
    }
}
