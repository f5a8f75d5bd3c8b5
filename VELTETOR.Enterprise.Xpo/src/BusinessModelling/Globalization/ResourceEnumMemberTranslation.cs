/*
 * Caption for one enum value, read through the base resource lookup under the key exactly as
 * given, with no suffix added. Falls back to the default caption when no provider has the key.
 * Enum values have no display format or tooltip, so those methods always return null.
 */
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class ResourceEnumMemberTranslation : ResourceTranslation, IMemberTranslation
{
    public ResourceEnumMemberTranslation(string localizationKey, string? defaultCaption)
    {
        _defaultCaption   = defaultCaption;
        _localizationKey  = localizationKey;
    }

    public string LocalizationKey => _localizationKey;

    public string? GetCaption(string? language = null)
    {
        return GetValueFromResource(_localizationKey, language) ?? _defaultCaption;
    }

    public string? GetCaption(CultureInfo? culture)
    {
        return GetValueFromResource(_localizationKey, culture) ?? _defaultCaption;
    }

    public string? GetDisplayFormat(string? language = null) => null;

    public string? GetTooltip(string? language = null) => null;

    public string? GetTooltip(CultureInfo? culture) => null;

    private readonly string? _defaultCaption;
    private readonly string _localizationKey;
}
