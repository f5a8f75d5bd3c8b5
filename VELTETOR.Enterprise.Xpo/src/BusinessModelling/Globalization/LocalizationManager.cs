/*
 * Builds the translation objects for model types, members and validation rules, and holds the two
 * resource providers that resource-based translations read from. Caption lookups go through
 * XpoCache, whose type and member info carry a Translation made by the Create methods here.
 * GetString asks the application provider first and asks the enterprise provider only when that
 * returns null, so application resources override enterprise ones for the same key. Both providers
 * start empty until the Init methods run.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public static class LocalizationManager
{
    /// <summary>
    /// An empty or whitespace property name asks for the type caption; any other name asks for that
    /// member's caption.
    /// </summary>
    public static string? FindTranslation(Type type, string? propertyName = null, string? language = null)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            return FindTypeTranslationCore(type).GetCaption(language);
        }

        return FindMemberTranslationCore(type, propertyName).GetCaption(language);
    }

    private static ITypeTranslation FindTypeTranslationCore(Type type)
    {
        return XpoCache.FindTypeInfo(type).Translation;
    }

    /// <summary>
    /// Enums and IElrivioObject types get resource-backed captions. Any other type gets a fixed
    /// caption made by SplitByUpperCaseLetters from its name.
    /// </summary>
    internal static ITypeTranslation CreateTypeTranslation(ElrivioTypeInfo typeInfo)
    {
        if (typeInfo.Type.IsEnum)
        {
            return ResourceTypeTranslation.CreateEnumType(typeInfo.Type);
        }

        if (typeof(IElrivioObject).IsAssignableFrom(typeInfo.Type))
        {
            return ResourceTypeTranslation.CreateModelType(typeInfo.Type);
        }

        return new StaticTranslation(typeInfo.Type.Name.SplitByUpperCaseLetters());
    }

    /// <summary>
    /// For a path member, the key type and the name come from the last member of the path. Example:
    /// member Active of enum Status gets the key "Enum_Status_Active", and property Name of model
    /// type Customer gets "BM_Customer_Name".
    /// </summary>
    internal static IMemberTranslation CreateMemberTranslation(ElrivioMemberInfo memberInfo)
    {
        var key  = memberInfo.Source.Owner.Type;
        var name = memberInfo.Name;
        if (memberInfo.IsPathMember)
        {
            key  = memberInfo.LastMember!.Source.Owner.Type;
            name = memberInfo.LastMember.Name;
        }

        // A name registered in ImplicitStaticLocalization wins over the owner's type key, so every
        // member with that name shares one translation.
        if (XpoCache.ImplicitStaticLocalization.TryGetValue(name, out var implicitTranslation))
        {
            return implicitTranslation;
        }

        var resolvedKey = ResourceTypeTranslation.ResolveTypeKey(key);
        // Owners that are neither enums nor IElrivioObject have no resource key and get a fixed
        // caption.
        if (string.IsNullOrWhiteSpace(resolvedKey))
        {
            return new StaticTranslation(name.SplitByUpperCaseLetters());
        }

        if (key.IsEnum)
        {
            resolvedKey += "_" + name;
            
            return new ResourceEnumMemberTranslation(resolvedKey, name.SplitByUpperCaseLetters());
        }

        resolvedKey += "_" + name;
        
        return new ResourceMemberTranslation(resolvedKey, name.SplitByUpperCaseLetters());
    }

    /// <summary>
    /// Throws for a blank name. A member that XpoCache cannot find still gets a caption built from
    /// the property name, never null.
    /// </summary>
    internal static IMemberTranslation FindMemberTranslationCore(Type type, string propertyName)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(propertyName, nameof(propertyName));

        var member = XpoCache.FindMember(type, propertyName);

        if (member == null)
        {
            return new StaticTranslation(propertyName.SplitByUpperCaseLetters());
        }

        return member.Translation;
    }

    /// <summary>
    /// The rule's OriginalRule.Id becomes the resource key, and required-field rules are flagged so
    /// that a built-in message can be used instead.
    /// </summary>
    internal static IRuleTranslation CreateRuleTranslation(Xpo.Validation.ValidationRule rule)
    {
        return new ResourceRuleTranslation(rule.OriginalRule.Id, rule.RuleType == Xpo.Validation.ValidationRuleType.RuleRequiredField);
    }

    /// <summary>
    /// Replaces the application provider unless it already wraps this same ResourceManager; passing
    /// null installs an empty provider.
    /// </summary>
    public static void InitApplicationResxManager(ResourceManager appResourceManager)
    {
        if (!(_appRexProvider is LocalizationResourceProvider provider &&
              provider.GetResourceManager() == appResourceManager))
        {
            _appRexProvider = appResourceManager != null ? new LocalizationResourceProvider(appResourceManager) : new EmptyResourceProvider();
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void InitEnterpriseResxManager(ResourceManager esentResourceManager)
    {
        if (!(_esentResxProvider is LocalizationResourceProvider provider &&
              provider.GetResourceManager() == esentResourceManager))
        {
            _esentResxProvider = esentResourceManager != null ? new LocalizationResourceProvider(esentResourceManager) : new EmptyResourceProvider();
        }
    }

    public static string? GetString(string key)
    {
        string value = _appRexProvider.GetString(key);
        if (value == null)
        {
            value = _esentResxProvider.GetString(key);
        }

        return value;
    }


    public static string? GetString(string key, CultureInfo culture)
    {
        string value = _appRexProvider.GetString(key, culture);
        if (value == null)
        {
            value = _esentResxProvider.GetString(key, culture);
        }

        return value;
    }

    /// <summary>
    /// Static and shared by every caller; only the Init methods replace these providers.
    /// </summary>
    private static IResxProvider _appRexProvider = new EmptyResourceProvider();
    private static IResxProvider _esentResxProvider = new EmptyResourceProvider();
}
