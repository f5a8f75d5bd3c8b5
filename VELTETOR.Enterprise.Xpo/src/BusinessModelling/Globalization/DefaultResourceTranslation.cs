/*
 * Looks up one fixed resource key in a given ResourceManager and chooses the culture for the
 * lookup. With no language or culture given, the application's local language from
 * XpoCache.Localization is used. When the current UI culture already matches the wanted language,
 * the lookup passes no culture, so the manager resolves the key against the thread's own culture.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class DefaultResourceTranslation
{
    public DefaultResourceTranslation(string key, ResourceManager resourceManager)
    {
        _key             = key;
        _resourceManager = resourceManager;
    }

    public string Key => _key;

    /// <summary>
    /// Example: with UI culture de-DE and language "de", the two-letter names match and
    /// GetString(_key) runs. With "fr", a culture for "fr" is built and passed in instead.
    /// </summary>
    public string GetTranslation(string? language = null)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return _resourceManager.GetString(_key);
            }

            return _resourceManager.GetString(_key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == language)
            {
                return _resourceManager.GetString(_key);
            }

            // GetCultureInfo throws CultureNotFoundException for a name it does not know.
            var translationCulture = CultureInfo.GetCultureInfo(language);
            return _resourceManager.GetString(_key, translationCulture);
        }
    }

    public string GetTranslation(CultureInfo? cultureInfo)
    {
        if (cultureInfo == null)
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return _resourceManager.GetString(_key);
            }

            return _resourceManager.GetString(_key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            // A culture that is passed in is used as is, with no comparison to the UI culture.
            return _resourceManager.GetString(_key, cultureInfo);
        }
    }

    private readonly ResourceManager _resourceManager;
    private readonly string _key;
}
