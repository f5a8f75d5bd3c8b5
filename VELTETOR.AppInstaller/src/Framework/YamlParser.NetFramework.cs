#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace Installer.Framework
{
    /// <summary>
    /// Bodies of the [GeneratedRegex] methods, which .NET Framework does not generate.
    /// </summary>
    internal static partial class YamlParser
    {
        internal static partial Regex XpoProviderRegex() => GeneratedRegexAttribute.For(typeof(YamlParser), nameof(XpoProviderRegex));

        internal static partial Regex InitialCatalogRegex() => GeneratedRegexAttribute.For(typeof(YamlParser), nameof(InitialCatalogRegex));

        internal static partial Regex DatabaseRegex() => GeneratedRegexAttribute.For(typeof(YamlParser), nameof(DatabaseRegex));

        internal static partial Regex SemicolonRegex() => GeneratedRegexAttribute.For(typeof(YamlParser), nameof(SemicolonRegex));
    }
}
#endif
