using System;

namespace VELTETOR.Enterprise.Security
{
    /// <summary>
    /// A new password breaks the password policy, so it was not stored.
    /// </summary>
    public class PasswordPolicyViolationException : Exception
    {
        public const string ExceptionMessage = "The password does not meet the password policy.";

        public PasswordPolicyViolationException(string message) : base(message)
        {
        }

        public static PasswordPolicyViolationException Create()
        {
            return new PasswordPolicyViolationException(ExceptionMessage);
        }
    }
}
