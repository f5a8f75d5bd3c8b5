/*
 * Event arguments that carry a language code and a module name, set once in the constructor and
 * read-only afterwards.
 */
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Localization
{
    public class ApplicationModelLocalizationArgs : EventArgs
    {
        public string LanguageCode { get; }
        public string ModuleName { get; }

        public ApplicationModelLocalizationArgs(string languageCode, string moduleName)
        {
            LanguageCode = languageCode;
            ModuleName = moduleName;
        }
    }
}
