/*
 * Translation for a member name shared across types. It reads from
 * LocalizationResource.ResourceManager directly rather than through the providers in
 * LocalizationManager. The constructor derives three keys from the one given. Each lookup picks
 * its culture the same way the base resource lookups do: the local language when none is given,
 * and a culture-less lookup when the wanted language matches the UI culture. Only the caption
 * falls back to the default; a missing display format or tooltip comes back null.
 */
using System.Globalization;
using System.Threading;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class ResourceImplicitMemberTranslation : IMemberTranslation
{
    public ResourceImplicitMemberTranslation(string localizationKey, string? defaultCaption)
    {
        _defaultCaption  = defaultCaption;
        _localizationKey = localizationKey;

        // Example: key "CreatedOn" yields "Implicit_CreatedOn_Caption",
        // "Implicit_CreatedOn_DisplayFormat" and "Implicit_CreatedOn_Tooltip".
        _localizationKeyCaption       = "Implicit_" + localizationKey + "_Caption";
        _localizationKeyDisplayFormat = "Implicit_" + localizationKey + "_DisplayFormat";
        _localizationKeyTooltip       = "Implicit_" + localizationKey + "_Tooltip";
    }

    public string LocalizationKey => _localizationKey;

    /// <summary>
    /// A two-letter code equal to the UI culture's uses the culture-less lookup, which resolves
    /// against the thread's full UI culture. Any other code is turned into a culture, and
    /// GetCultureInfo throws for an unknown one.
    /// </summary>
    private string? GetValueFromResource(string key, string? language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return LocalizationResource.ResourceManager.GetString(key);
            }

            return LocalizationResource.ResourceManager.GetString(key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == language)
            {
                return LocalizationResource.ResourceManager.GetString(key);
            }

            var translationCulture = CultureInfo.GetCultureInfo(language);
            return LocalizationResource.ResourceManager.GetString(key, translationCulture);
        }
    }

    /// <summary>
    /// A given culture is used as is; null means the local language, as in the string overload.
    /// </summary>
    private string? GetValueFromResource(string key, CultureInfo? cultureInfo)
    {
        if (cultureInfo == null)
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return LocalizationResource.ResourceManager.GetString(key);
            }

            return LocalizationResource.ResourceManager.GetString(key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            return LocalizationResource.ResourceManager.GetString(key, cultureInfo);
        }
    }

    public string? GetCaption(string? language = null) =>
            GetValueFromResource(_localizationKeyCaption, language) ?? _defaultCaption;

    public string? GetCaption(CultureInfo? culture) =>
            GetValueFromResource(_localizationKeyCaption, culture) ?? _defaultCaption;

    public string? GetDisplayFormat(string? language = null) =>
            GetValueFromResource(_localizationKeyDisplayFormat, language);

    public string? GetTooltip(string? language = null) => GetValueFromResource(_localizationKeyTooltip, language);

    public string? GetTooltip(CultureInfo? culture) => GetValueFromResource(_localizationKeyTooltip, culture);

    private readonly string?                  _defaultCaption;
    private readonly string                   _localizationKey;
    private readonly string                   _localizationKeyCaption;
    private readonly string                   _localizationKeyDisplayFormat;
    private readonly string                   _localizationKeyTooltip;
}
