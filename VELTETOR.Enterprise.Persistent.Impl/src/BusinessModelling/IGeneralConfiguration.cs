/*
 * System-wide settings: AI translator instructions, currency symbol, new version server, report
 * logo, model cache, the client and database time comparison, inactivity logoff, and default
 * interface preferences such as language and tab layout.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IGeneralConfiguration : IXpoPersistentObject
{
    [Size(SizeAttribute.Unlimited)]
    string AiTranslatorInstructions { get; set; }

    /// <summary>
    /// Stored as a double; the TimeSpan accessor pair below reads and writes the same value as a
    /// duration.
    /// </summary>
    double ClientAndDatabaseTimeAllowedRangeInterval { get; set; }

    TimeSpan ClientAndDatabaseTimeAllowedRangeIntervalAsTimeSpan();
    void SetClientAndDatabaseTimeAllowedRangeInterval(TimeSpan value);

    [Size(SizeAttribute.Unlimited)]
    string CurrencySymbol { get; set; }

    bool EnableModelCache { get; set; }

    /// <summary>
    /// Nullable, so logoff can be left unset; the NullifyIf attribute and a thirty-minute
    /// null-value default correction apply to it, and the nullable TimeSpan pair mirrors this.
    /// </summary>
    [NullifyIf(false, false)]
    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.ThirtyMinutes)]
    double? InactivityLogoffTime { get; set; }

    TimeSpan? InactivityLogoffTimeAsTimeSpan();
    void SetInactivityLogoffTime(TimeSpan? value);

    bool IsClientAndDatabaseTimeCompareEnabled { get; set; }

    [Size(SizeAttribute.Unlimited)]
    string NewVersionServer { get; set; }

    byte[] ReportLogo { get; set; }

    ElrivioLanguage Language { get; set; }

    ElrivioPosition NewTabPosition { get; set; }

    ElrivioRegionalFormat RegionalFormat { get; set; }

    ReleaseMode ReleaseMode { get; set; }

    ElrivioLayoutLocation TabHeaderLocation { get; set; }

    ElrivioOrientation TabHeaderOrientation { get; set; }
}
