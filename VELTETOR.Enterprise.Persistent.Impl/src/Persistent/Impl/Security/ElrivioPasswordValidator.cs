/*
 * Checks a candidate password against a policy chosen by the user's account type and, when the
 * password is being changed, also rejects reusing the current one. Validate builds the policy with
 * ToPasswordPolicy and passes it to PasswordValidator.Validate along with the user name, creation
 * time and forbidden list. It then adds a localized message to the returned errors if the user's
 * stored password matches. Service accounts get a default policy, Admin accounts get the admin
 * limits from the system password configuration, and every other account gets the user limits.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils.Security;
using VELTETOR.Utils.Validation;
// ReSharper disable once CheckNamespace

namespace VELTETOR.Enterprise.Persistent.Impl.Security;

/// <summary>Validates changing and saving passwords.</summary>
public static class ElrivioPasswordValidator
{
    /// <summary>Validates password.</summary>
    public static ValidationErrors Validate(PermissionPolicyUser user, string? password, DateTime? passwordCreated = null, IEnumerable<string>? forbiddenPaswords = null, bool changingPassword = false)
    {
        ValidationErrors result = PasswordValidator.Validate(ToPasswordPolicy(user), password, passwordCreated, user.UserName, forbiddenPaswords);
        // The flag keeps a plain save of the current password from being reported as reuse; the
        // comparison only runs when changingPassword is true.
        if (changingPassword && user.ComparePassword(password))
        {
            string LocalizeText = Localization.LocalizationResource.PasswordCannotBeTheSameAsThePreviousOne;
            result.Add(LocalizeText);
        }

        return result;
    }

    private static PasswordPolicy ToPasswordPolicy(PermissionPolicyUser user)
    {
        IPasswordConfiguration passwordConfiguration = SystemSetup.GetPasswordConfiguration(user.ElrivioSession);
        if (user.AccountType == SecurityAccountType.Service)
        {
            // A service account gets a policy with only its default values, so ExcludeUserName and
            // Expiration from the configuration do not apply to it.
            return new PasswordPolicy();
        }

        var policy = new PasswordPolicy
        {
            ExcludeUserName = passwordConfiguration.ExcludeUserName,
            Expiration = passwordConfiguration.ExpirationAsTimeSpan()
        };
        // This is an exact match, so only Admin takes the admin limits and any other non-service
        // type falls through to the user limits.
        if (user.AccountType == SecurityAccountType.Admin)
        {
            policy.MaxLength = passwordConfiguration.AdminMaxLength;
            policy.MinLength = passwordConfiguration.AdminMinLength;
            policy.MinDigits = passwordConfiguration.AdminMinDigitCount;
            policy.MinLowerLetters = passwordConfiguration.AdminMinLowerLetterCount;
            policy.MinUpperLetters = passwordConfiguration.AdminMinUpperLetterCount;
            policy.MinUniqueCharacterCount = passwordConfiguration.AdminMinUniqueCharacterCount;
            policy.MinSpecialCharacters = passwordConfiguration.AdminMinSpecialCharacterCount;
        }
        else
        {
            policy.MaxLength = passwordConfiguration.UserMaxLength;
            policy.MinLength = passwordConfiguration.UserMinLength;
            policy.MinDigits = passwordConfiguration.UserMinDigitCount;
            policy.MinLowerLetters = passwordConfiguration.UserMinLowerLetterCount;
            policy.MinUpperLetters = passwordConfiguration.UserMinUpperLetterCount;
            policy.MinUniqueCharacterCount = passwordConfiguration.UserMinUniqueCharacterCount;
            policy.MinSpecialCharacters = passwordConfiguration.UserMinSpecialCharacterCount;
        }

        return policy;
    }
}
