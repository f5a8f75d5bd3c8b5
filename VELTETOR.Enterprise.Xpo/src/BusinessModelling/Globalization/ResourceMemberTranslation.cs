/*
 * Caption, display format and tooltip for a model member, each read through the base resource
 * lookup under its own key derived from the member key. Only the caption falls back to the
 * default.
 */
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class ResourceMemberTranslation : ResourceTranslation, IMemberTranslation
{
    public ResourceMemberTranslation(string localizationKey, string? defaultCaption)
    {
        _defaultCaption  = defaultCaption;
        _localizationKey = localizationKey;

        // Example: key "BM_Customer_Name" gives "BM_Customer_Name_Caption",
        // "BM_Customer_Name_DisplayFormat" and "BM_Customer_Name_Tooltip".
        _localizationKeyCaption       = localizationKey + "_Caption";
        _localizationKeyDisplayFormat = localizationKey + "_DisplayFormat";
        _localizationKeyTooltip       = localizationKey + "_Tooltip";
    }

    public string LocalizationKey => _localizationKey;

    public string? GetCaption(string? language = null)
    {
        return GetValueFromResource(_localizationKeyCaption, language) ?? _defaultCaption;
    }


    public string? GetCaption(CultureInfo? culture)
    {
        return GetValueFromResource(_localizationKeyCaption, culture) ?? _defaultCaption;
    }

    /// <summary>
    /// The display format has no culture overload, and a missing entry returns null.
    /// </summary>
    public string? GetDisplayFormat(string? language = null) => GetValueFromResource(_localizationKeyDisplayFormat, language);

    public string? GetTooltip(string? language = null) => GetValueFromResource(_localizationKeyTooltip, language);

    public string? GetTooltip(CultureInfo? culture) => GetValueFromResource(_localizationKeyTooltip, culture);

    private readonly string? _defaultCaption;
    private readonly string _localizationKey;
    private readonly string _localizationKeyCaption;
    private readonly string _localizationKeyDisplayFormat;
    private readonly string _localizationKeyTooltip;
}
