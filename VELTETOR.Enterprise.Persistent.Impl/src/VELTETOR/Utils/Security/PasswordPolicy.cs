namespace VELTETOR.Utils.Security;

/// <summary>
/// Rules a password must meet. Zero means no rule: a new policy accepts any password, even an empty
/// one, and never expires.
/// </summary>
public class PasswordPolicy
{
    public int MinLength { get; set; }

    /// <summary>
    /// Zero means no upper limit.
    /// </summary>
    public int MaxLength { get; set; }

    public int MinDigits { get; set; }

    public int MinLowerLetters { get; set; }

    public int MinUpperLetters { get; set; }

    /// <summary>
    /// Characters that are neither letters nor digits.
    /// </summary>
    public int MinSpecialCharacters { get; set; }

    public int MinUniqueCharacterCount { get; set; }

    /// <summary>
    /// The password must not contain the user name (case-insensitive).
    /// </summary>
    public bool ExcludeUserName { get; set; }

    /// <summary>
    /// How long a password is valid after it was set; zero means it never expires.
    /// </summary>
    public TimeSpan Expiration { get; set; }
}
