using VELTETOR.Enterprise.BusinessModelling.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Runs once when the assembly loads: the application's localization, as the Enterprise localization
/// (<see cref="XpoAppLocalization"/>) asks of the Persistent dll.
/// </summary>
internal static class LibraryStartup
{
    [ModuleInitializer]
    internal static void InitializeLibrary()
    {
        LocalizationManager.InitApplicationResxManager(new ResourceManager("VELTETOR.BOMES.Persistent.Localization.GeneratedLocalization", typeof(LibraryStartup).Assembly));
        XpoCache.Localization.AddSupportedLanguages(ElrivioLanguage.English, ElrivioLanguage.Czech);
    }
}
