using System.Globalization;

using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

public static class ElrivioLanguageExtension
{
    /// <summary>
    /// The language's name translated into the language of the code given (null: the current one).
    /// </summary>
    public static string FindTranslation(this ElrivioLanguage language, string? languageCode)
    {
        return VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(language, languageCode);
    }

    /// <summary>
    /// Only English and Czech have codes. Any other enum value throws.
    /// </summary>
    public static string ToCode(this ElrivioLanguage language)
    {
        switch (language)
        {
            case ElrivioLanguage.English:
                return "en";

            case ElrivioLanguage.Czech:
                return "cs";

            default:
                throw ElrivioNotSupportedException.Create(language);
        }
    }

    
    public static CultureInfo ToCulture(this ElrivioLanguage language)
    {
        switch (language)
        {
            case ElrivioLanguage.English:
                return CultureInfo.GetCultureInfo("en");

            case ElrivioLanguage.Czech:
                return CultureInfo.GetCultureInfo("cs");

            default:
                throw ElrivioNotSupportedException.Create(language);
        }
    }

    /// <summary>
    /// Matching ignores case and surrounding whitespace, so " EN " is accepted. Failure still sets
    /// English, and callers may use the out value without checking the result.
    /// </summary>
    public static bool TryParseFromLanguageCode(string languageCode, out ElrivioLanguage language)
    {
        if (string.IsNullOrWhiteSpace(languageCode))
        {
            language = ElrivioLanguage.English;
            return false;
        }

        switch (languageCode.Trim().ToLowerInvariant())
        {
            case "en":
                language = ElrivioLanguage.English;
                return true;

            case "cs":
                language = ElrivioLanguage.Czech;
                return true;

            default:
                language = ElrivioLanguage.English;
                return false;
        }
    }

    /// <summary>
    /// Parsing language is urgent - 1. when app wants to translate, it currrently takes VELTETOR::Language value from XPO and call this method which fails -> language not loaded 2. when new user is created, language is unset
    /// This must not fail UNLESS WE CHOOSE SOME ENUM CODE ON PURPOSE AND EXPECTING PARSE ERROR!
    /// </summary>
    public static ElrivioLanguage FromCode(string languageCode)
    {
        // warning or default is english, unknow language isnt supported thus no reason for exception
        TryParseFromLanguageCode(languageCode, out ElrivioLanguage language);
        return language;
    }

    public static ElrivioLanguage ToElrivioLanguage(this CultureInfo culture)
    {
        ElrivioArgumentException.ThrowIfNull(culture, nameof(culture));
        // Only the two-letter language counts, so "cs-CZ" and "cs" both give Czech. Unknown
        // languages give English.
        return FromCode(culture.TwoLetterISOLanguageName);
    }

    public static ElrivioLanguage FromCulture(CultureInfo culture)
    {
        ElrivioArgumentException.ThrowIfNull(culture, nameof(culture));
        return FromCode(culture.TwoLetterISOLanguageName);
    }
}
