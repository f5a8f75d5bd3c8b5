#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// Body of the [GeneratedRegex] method, which .NET Framework does not generate.
    /// </summary>
    public partial class ObjectUrlViewController
    {
        private static partial Regex CreateRegex() => GeneratedRegexAttribute.For(typeof(ObjectUrlViewController), nameof(CreateRegex));
    }
}
#endif
