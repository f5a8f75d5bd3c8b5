/*
 * Registers this assembly's generated localization resources with the localization manager once,
 * when the module is initialized, before any of its code runs.
 */
using VELTETOR.Enterprise.BusinessModelling.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace VELTETOR.Enterprise.Persistent.Impl;

internal static class LibraryStartup
{
    [ModuleInitializer]
    internal static void InitializeLibrary()
    {
        LocalizationManager.InitEnterpriseResxManager(new ResourceManager("VELTETOR.Enterprise.Persistent.Impl.Localization.GeneratedLocalization", typeof(LibraryStartup).Assembly));
    }
}
