#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace Installer.Controls
{
    /// <summary>
    /// Bodies of the [GeneratedRegex] methods, which .NET Framework does not generate.
    /// </summary>
    internal partial class InstalationWebControl
    {
        internal static partial Regex ODataDebugRegex() => GeneratedRegexAttribute.For(typeof(InstalationWebControl), nameof(ODataDebugRegex));

        internal static partial Regex ODataProductionRegex() => GeneratedRegexAttribute.For(typeof(InstalationWebControl), nameof(ODataProductionRegex));
    }
}
#endif
