/*
 * Caption for an enum or model type, read through the base resource lookup under a key made of
 * "Enum_" or "BM_" plus the type name. The fallback is the type name run through
 * SplitByUpperCaseLetters. ResolveTypeKey builds the same prefixes, so member keys start with
 * their type's key.
 */
using System;
using System.Globalization;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

internal class ResourceTypeTranslation : ResourceTranslation, ITypeTranslation
{
    public ResourceTypeTranslation(string localizationKey, string? defaultCaption)
    {
        _defaultCaption = defaultCaption;
        _localizationKeyCaption = localizationKey;
    }

    public string? GetCaption(string? language = null)
    {
        return GetValueFromResource(_localizationKeyCaption, language) ?? _defaultCaption;
    }

    public string? GetCaption(CultureInfo? culture)
    {
        return GetValueFromResource(_localizationKeyCaption, culture) ?? _defaultCaption;
    }

    public static ResourceTypeTranslation CreateModelType(Type type)
    {
        return new ResourceTypeTranslation("BM_" + type.Name, type.Name.SplitByUpperCaseLetters());
    }

    /// <summary>
    /// Example: enum Status uses key "Enum_Status", and model type Customer uses "BM_Customer".
    /// </summary>
    public static ResourceTypeTranslation CreateEnumType(Type type)
    {
        return new ResourceTypeTranslation("Enum_" + type.Name, type.Name.SplitByUpperCaseLetters());
    }

    /// <summary>
    /// Returns null for types that are neither enums nor IElrivioObject; callers then use a static
    /// caption.
    /// </summary>
    public static string? ResolveTypeKey(Type? type)
    {
        if (type == null)
        {
            return null;
        }

        // Only the simple type name is used, so types with the same name in different namespaces
        // share a key.
        if (type.IsEnum)
        {
            return "Enum_" + type.Name;
        }
        else if (typeof(IElrivioObject).IsAssignableFrom(type))
        {
            return "BM_" + type.Name;
        }

        return null;
    }

    private readonly string  _localizationKeyCaption;
    private readonly string? _defaultCaption;
}
