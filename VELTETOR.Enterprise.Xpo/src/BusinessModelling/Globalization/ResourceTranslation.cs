/*
 * Base for resource-backed translations. It turns a language code or a culture into a lookup
 * through LocalizationManager, so the application provider answers before the enterprise one. No
 * language or culture means the application's local language from XpoCache.Localization.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;


public class ResourceTranslation
{
    protected ResourceTranslation()
    { }
    
    protected string? GetValueFromResource(string key, string? language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return LocalizationManager.GetString(key);
            }

            return LocalizationManager.GetString(key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            // A match with the UI culture's two-letter code uses the culture-less lookup, which
            // resolves against the thread's full UI culture, for example de-AT rather than plain
            // de.
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == language)
            {
                return LocalizationManager.GetString(key);
            }

            // An unknown code makes GetCultureInfo throw.
            var translationCulture = CultureInfo.GetCultureInfo(language);
            return LocalizationManager.GetString(key, translationCulture);
        }
    }

    protected string? GetValueFromResource(string key, CultureInfo? cultureInfo)
    {
        if (cultureInfo == null)
        {
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName ==
                XpoCache.Localization.LocalLanguageCode)
            {
                return LocalizationManager.GetString(key);
            }

            return LocalizationManager.GetString(key, XpoCache.Localization.LocalLanguageCulture);
        }
        else
        {
            return LocalizationManager.GetString(key, cultureInfo);
        }
    }
}
