using System.Globalization;

using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

public static class ElrivioRegionalFormatExtension
{
    /// <summary>
    /// Maps each format to a full culture name. The parser below accepts these same names.
    /// </summary>
    public static string ToCode(this ElrivioRegionalFormat region)
    {
        switch (region)
        {
            case ElrivioRegionalFormat.US:
                return "en-US";

            case ElrivioRegionalFormat.GB:
                return "en-GB";

            case ElrivioRegionalFormat.CZ:
                return "cs-CZ";

            case ElrivioRegionalFormat.SK:
                return "sk-SK";

            default:
                throw ElrivioNotSupportedException.Create(region);
        }
    }

    public static CultureInfo ToCulture(this ElrivioRegionalFormat region)
    {
        return CultureInfo.GetCultureInfo(ToCode(region));
    }

    /// <summary>
    /// Comparison is case-insensitive on the trimmed code. On failure the out value is US.
    /// </summary>
    public static bool TryParseFromCode(string code, out ElrivioRegionalFormat region)
    {
        if (string.IsNullOrWhiteSpace(code))
        {
            region = ElrivioRegionalFormat.US;
            return false;
        }

        code = code.Trim().ToLowerInvariant();
        switch (code)
        {
            case "en-us":
                region = ElrivioRegionalFormat.US;
                return true;

            case "en-gb":
                region = ElrivioRegionalFormat.GB;
                return true;

            case "cs-cz":
                region = ElrivioRegionalFormat.CZ;
                return true;

            case "sk-sk":
                region = ElrivioRegionalFormat.SK;
                return true;

            default:
                region = ElrivioRegionalFormat.US;
                return false;
        }
    }

    /// <summary>
    /// Exact, case-sensitive match with no trimming: only "cs" gives CZ, and everything else,
    /// including "sk", falls back to US.
    /// </summary>
    private static ElrivioRegionalFormat FromLanguageCode(string languageCode)
    {
        // custom code not used here, but in XAF module - language is mapped to language for region when Region is unset which is ALWAYS the default value (no field for that in user)
        switch (languageCode)
        {
            case "cs":
                return ElrivioRegionalFormat.CZ;

            default:
                return ElrivioRegionalFormat.US;
        }
    }

    /// <summary>
    /// USE ONLY ON PURPOSE! Flawless conversion from XPO value is ElrivioRegionalFormatExtension.ToCode
    /// Parsing of RegionalCode is urgent - 1. when app wants to format date or number, it currrently takes VELTETOR::RegionalFormat value from XPO and 
    /// call this method which fails -> dates and numbers default to eng. formats 2. when new user is created, RegionalFormat is unset
    /// This must not fail UNLESS WE CHOOSE SOME ENUM CODE ON PURPOSE AND EXPECTING PARSE ERROR!
    ///
    /// This parsing is 2nd in order, if failed, we can parse again and try to find language code
    /// </summary>
    public static ElrivioRegionalFormat FromCode(string regionCode)
    {
        if (TryParseFromCode(regionCode, out ElrivioRegionalFormat region))
        {
            return region;
        }

        // A plain language code such as "cs" fails the full-culture parse above and is retried
        // here as a language, giving CZ.
        return FromLanguageCode(languageCode: regionCode);
    }
    
    public static ElrivioRegionalFormat ToElrivioRegionalFormat(this CultureInfo culture)
    {
        ElrivioArgumentException.ThrowIfNull(culture, nameof(culture));

        // Najprve skúsime presný match podľa plnej culture
        if (TryParseFromCode(culture.Name, out ElrivioRegionalFormat region))
            return region;

        // Fallback na jazyk
        return FromLanguageCode(culture.Name);
    }
}
