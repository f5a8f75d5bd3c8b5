/*
 * Password policy settings: separate length and character-class rules for admin and user
 * passwords, whether the user name is excluded, password expiration, and lockout after a maximum
 * number of failed logins, with a reset interval and a lockdown duration.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IPasswordConfiguration : IXpoPersistentObject
{
    #region --- password ---

    /// <summary>
    /// Every rule value is a byte, so each is limited to 0 through 255, including MaxAttemptCount.
    /// </summary>
    byte AdminMaxLength { get; set; }
    byte AdminMinDigitCount { get; set; }
    byte AdminMinLength { get; set; }
    byte AdminMinLowerLetterCount { get; set; }
    byte AdminMinSpecialCharacterCount { get; set; }
    byte AdminMinUniqueCharacterCount { get; set; }
    byte AdminMinUpperLetterCount { get; set; }

    #endregion

    #region --- lockdown ---

    bool ExcludeUserName { get; set; }

    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.EightHours)]
    double Expiration { get; set; }

    TimeSpan ExpirationAsTimeSpan();
    void SetExpiration(TimeSpan value);

    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.FiveMinutes)]
    double FailedLoginResetInterval { get; set; }

    TimeSpan FailedLoginResetIntervalAsTimeSpan();
    void SetFailedLoginResetInterval(TimeSpan value);

    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.OneDay)]
    double LockDownDuration { get; set; }

    TimeSpan LockDownDurationAsTimeSpan();
    void SetLockDownDuration(TimeSpan value);

    byte MaxAttemptCount { get; set; }

    #endregion

    #region --- user ---

    byte UserMaxLength { get; set; }
    byte UserMinDigitCount { get; set; }
    byte UserMinLength { get; set; }
    byte UserMinLowerLetterCount { get; set; }
    byte UserMinSpecialCharacterCount { get; set; }
    byte UserMinUniqueCharacterCount { get; set; }
    byte UserMinUpperLetterCount { get; set; }

    #endregion
}
