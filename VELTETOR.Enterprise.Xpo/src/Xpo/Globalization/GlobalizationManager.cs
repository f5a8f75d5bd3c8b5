/*
 * Applies language and regional-format settings to the shared XpoCache.Localization store and to
 * .NET culture settings. Global values come from the database or are set directly; local values
 * come from a user or from explicit arguments. Setting local values rewrites the thread and
 * default cultures from what the cache then reports, with UI cultures following the language and
 * formatting cultures the regional format.
 */
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.DirectQuery;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace VELTETOR.Enterprise.Xpo.Globalization
{
    public static class GlobalizationManager
    {
        static bool _reloadedAtLeastOnce = false;

        /// <summary>
        /// Loads language metadata through DirectQueryManager, optionally over a given ADO wrapper.
        /// When nothing is loaded, or a value is null, the cached global value is used instead, so
        /// the call re-applies the current global settings. The result is stored as both the global
        /// and the local setting, and the thread cultures are reloaded from it.
        /// </summary>
        public static GlobalizationInfo SetLanguageFromDatabaseByDirectQuery(IAdoWrapper customAdoWrapper = null)
        {
            var languageMetada = DirectQueryManager.Instance.LoadLanguage(customAdoWrapper);
            var language = languageMetada?.Language ?? XpoCache.Localization.GlobalLanguage;
            var regionFormat = languageMetada?.RegionalFormat ?? XpoCache.Localization.GlobalRegionalFormat;
            SetGlobalApplicationLanguage(language, regionFormat, languageMetada?.Currency);
            SetApplicationLanguage(language, regionFormat);
            // The language and the regional format are returned as they were loaded and applied.
            return new GlobalizationInfo(language, regionFormat, languageMetada?.Currency);
        }


        /// <summary>
        /// A null user leaves the cache and the cultures unchanged.
        /// </summary>
        public static void SetApplicationLanguageByUser(IElrivioSecurityUser user)
        {
            if (user != null)
            {
                SetApplicationLanguage(user.Language, user.RegionalFormat);
            }
        }


        /// <summary>
        /// The cache must be updated before the reload, because the cultures are read back from the
        /// cache, not taken from the arguments.
        /// </summary>
        public static void SetApplicationLanguage(ElrivioLanguage language, ElrivioRegionalFormat regionalFormat)
        {
            XpoCache.Localization.SetValues(language: language, regionalFormat: regionalFormat);
            ReloadThreadCultureFromLocalLanguageAndRegion();
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetDeveloperLanguage()
        {
            XpoCache.Localization.SetDeveloperLanguage();
        }


        /// <summary>
        /// Stores global values only and does not touch thread cultures;
        /// ReloadThreadCultureFromGlobalLanguageAndRegion applies them.
        /// </summary>
        public static void SetGlobalApplicationLanguage(ElrivioLanguage language, ElrivioRegionalFormat regionalFormat, string currencySymbol = null)
        {
            XpoCache.Localization.SetValues(globalLanguage: language, globalRegionalFormat: regionalFormat, currencySymbol: currencySymbol);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ReloadThreadCultureFromLocalLanguageAndRegion()
        {
            var language = XpoCache.Localization.LocalLanguageCulture;
            var region = XpoCache.Localization.LocalRegionalFormatCulture;
            ReloadThreadCultureFromLanguageAndRegion(language, region);
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void ReloadThreadCultureFromGlobalLanguageAndRegion()
        {
            var language = XpoCache.Localization.GlobalLanguageCulture;
            var region = XpoCache.Localization.GlobalRegionalFormatCulture;
            ReloadThreadCultureFromLanguageAndRegion(language, region);
        }


        /// <summary>
        /// Sets each culture in three places: the current culture, the default for threads, and
        /// Thread.CurrentThread. The language culture goes to the UI cultures and the region
        /// culture to the formatting cultures. Every assignment runs even when that culture is
        /// already set.
        /// </summary>
        static void ReloadThreadCultureFromLanguageAndRegion(CultureInfo languageCulture, CultureInfo regionCulture)
        {
            TryAssignCutureInfo(languageCulture, CultureInfo.CurrentUICulture, x =>
            {
                CultureInfo.CurrentUICulture = x;
            });
            TryAssignCutureInfo(languageCulture, CultureInfo.DefaultThreadCurrentUICulture, x =>
            {
                CultureInfo.DefaultThreadCurrentUICulture = x;
            });
            TryAssignCutureInfo(languageCulture, Thread.CurrentThread.CurrentUICulture, x =>
            {
                Thread.CurrentThread.CurrentUICulture = x;
            });
            TryAssignCutureInfo(regionCulture, CultureInfo.CurrentCulture, x =>
            {
                CultureInfo.CurrentCulture = x;
            });
            TryAssignCutureInfo(regionCulture, CultureInfo.DefaultThreadCurrentCulture, x =>
            {
                CultureInfo.DefaultThreadCurrentCulture = x;
            });
            TryAssignCutureInfo(regionCulture, Thread.CurrentThread.CurrentCulture, x =>
            {
                Thread.CurrentThread.CurrentCulture = x;
            });

            void TryAssignCutureInfo(CultureInfo newCulture, CultureInfo currentCulture, Action<CultureInfo> action)
            {
                action(newCulture);
            }

            _reloadedAtLeastOnce = true;
        }


        /// <summary>
        /// Returns the metadata without applying it to the cache or the cultures. It may be null,
        /// which SetLanguageFromDatabaseByDirectQuery treats as no stored language.
        /// </summary>
        public static LanguageMetadata LoadGlobalLanguageFromDatabase(IAdoWrapper customAdoWrapper = null)
        {
            return DirectQueryManager.Instance.LoadLanguage(customAdoWrapper);
        }

    }
}
