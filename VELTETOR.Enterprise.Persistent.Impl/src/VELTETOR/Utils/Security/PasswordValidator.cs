/*
 * Checks a password against every rule of a policy in one pass and collects one English message
 * per broken rule, without stopping at the first failure. A null password is treated as empty
 * text, so it is judged by the same rules as "". The caller decides what to do with the messages;
 * an empty list means every rule held.
 */
using VELTETOR.Utils.Validation;

namespace VELTETOR.Utils.Security;

/// <summary>
/// Checks a password against a <see cref="PasswordPolicy"/>.
/// </summary>
public static class PasswordValidator
{
    /// <summary>
    /// Returns one message per broken rule; an empty result means the password is valid.
    /// </summary>
    /// <param name="passwordCreated">When the password was set; with an expiring policy a password
    /// set longer ago than the expiration is reported as expired.</param>
    public static ValidationErrors Validate(PasswordPolicy policy, string? password, DateTime? passwordCreated, string? userName, IEnumerable<string>? forbiddenPasswords)
    {
        var errors = new ValidationErrors();
        password ??= string.Empty;

        // Example: an empty password with MinLength 8 fails here, since 0 < 8.
        if (password.Length < policy.MinLength)
        {
            errors.Add($"The password must have at least {policy.MinLength} characters.");
        }

        // A MaxLength of zero or less means there is no upper limit.
        if (policy.MaxLength > 0 && password.Length > policy.MaxLength)
        {
            errors.Add($"The password must have at most {policy.MaxLength} characters.");
        }

        // The counts use char classification, so digits and letters outside ASCII count as well.
        if (password.Count(char.IsDigit) < policy.MinDigits)
        {
            errors.Add($"The password must contain at least {policy.MinDigits} digits.");
        }

        if (password.Count(char.IsLower) < policy.MinLowerLetters)
        {
            errors.Add($"The password must contain at least {policy.MinLowerLetters} lower-case letters.");
        }

        if (password.Count(char.IsUpper) < policy.MinUpperLetters)
        {
            errors.Add($"The password must contain at least {policy.MinUpperLetters} upper-case letters.");
        }

        // Any character that is neither a letter nor a digit counts as special, including spaces.
        if (password.Count(c => !char.IsLetterOrDigit(c)) < policy.MinSpecialCharacters)
        {
            errors.Add($"The password must contain at least {policy.MinSpecialCharacters} special characters.");
        }

        // Distinct compares characters case-sensitively: "aAa" has two different characters.
        if (password.Distinct().Count() < policy.MinUniqueCharacterCount)
        {
            errors.Add($"The password must contain at least {policy.MinUniqueCharacterCount} different characters.");
        }

        // The user name match ignores case, so user "Admin" makes "myADMIN1" fail.
        if (policy.ExcludeUserName && !string.IsNullOrEmpty(userName) && password.IndexOf(userName, StringComparison.OrdinalIgnoreCase) >= 0)
        {
            errors.Add("The password must not contain the user name.");
        }

        // This is a match on the whole password, not a substring test like the user name check
        // above.
        if (forbiddenPasswords != null && forbiddenPasswords.Contains(password))
        {
            errors.Add("This password is not allowed.");
        }

        // Example: a password created ten days ago with a seven-day expiration ends three days in
        // the past, before now, so it is expired. A zero expiration or an unknown creation time
        // skips this check.
        if (policy.Expiration > TimeSpan.Zero && passwordCreated.HasValue && passwordCreated.Value + policy.Expiration < DateTimeProvider.Now)
        {
            errors.Add("The password has expired.");
        }

        return errors;
    }
}
