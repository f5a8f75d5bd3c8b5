/*
 * Resource provider that hands each lookup to one ResourceManager. GetResourceManager exposes that
 * manager so LocalizationManager can skip replacing a provider that already wraps it.
 */
using System.Globalization;
using System.Resources;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class LocalizationResourceProvider : IResxProvider
{
    public LocalizationResourceProvider(ResourceManager resourceManager)
    {
        _resourceManager = resourceManager;
    }

    public string? GetString(string key) => _resourceManager.GetString(key);

    public string? GetString(string key, CultureInfo? cultureInfo) => _resourceManager.GetString(key, cultureInfo);

    public ResourceManager GetResourceManager() => _resourceManager;

    private readonly ResourceManager _resourceManager;
}
