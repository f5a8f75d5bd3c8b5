/*
 * Maps a help page name to a numeric page id for each language, using lowercased keys for names
 * and language codes. FindPageId picks the entry for the current Xpo localization language, then
 * English, then any entry.
 */
using VELTETOR.Utils;
using System.Collections.Frozen;

namespace VELTETOR.Enterprise.Xaf.Code.ContextHelp
{
    /// <summary>
    /// Localizable version of <see cref="ContextHelpManager"/>, 
    /// which allows <see cref="ContextHelp"/> pages names to be Xpo localizable and it automatically detects the local language.
    /// </summary>
    internal sealed class LocalizableContextHelpManager : ContextHelpManager
    {
        private const string EN_LANGUAGE = "en";
        private readonly FrozenDictionary<string, FrozenDictionary<string, int>> _dictionary;

        public LocalizableContextHelpManager(Dictionary<string, Dictionary<string, int>> dictionary)
        {
            ElrivioArgumentException.ThrowIfNull(dictionary);

            // Both keys are lowercased invariantly; if two input keys differ only in case, the
            // later one overwrites the earlier instead of throwing.
            var mutableDict = new Dictionary<string, FrozenDictionary<string, int>>(dictionary.Count);
            foreach (var (pageName, translationDict) in dictionary)
            {
                var lowerTranslationDict = new Dictionary<string, int>(translationDict.Count);
                foreach (var (language, pageId) in translationDict)
                {
                    lowerTranslationDict[language.ToLowerInvariant()] = pageId;
                }
                mutableDict[pageName.ToLowerInvariant()] = lowerTranslationDict.ToFrozenDictionary();
            }

            // The frozen maps are built once here and never change afterward.
            _dictionary = mutableDict.ToFrozenDictionary();
        }

        protected override int? FindPageId(string pageName)
        {
            ElrivioArgumentException.ThrowIfNull(pageName);

            if (_dictionary.TryGetValue(pageName.ToLowerInvariant(), out var languageDict))
            {
                // Example: for a page with entries de→7 and en→3, a local code "DE" gives 7, but
                // "de-CH" becomes "de-ch", misses, and falls back to English, giving 3.
                string currentLanguage = VELTETOR.Enterprise.Xpo.XpoCache.Localization.LocalLanguageCode.ToLowerInvariant();
                if (languageDict.TryGetValue(currentLanguage, out int pageId))
                    return pageId;

                if (currentLanguage != EN_LANGUAGE && languageDict.TryGetValue(EN_LANGUAGE, out pageId))
                    return pageId;

                // if there is still no match, pick the first we find
                if (languageDict.Count > 0)
                    return languageDict.First().Value;
            }

            // Also reached when the page name is unknown or its language map is empty.
            return null;
        }
    }
}
