#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace VELTETOR.Utils;

// .NET Framework has no regex source generator: the [GeneratedRegex] methods of StringUtils are
// implemented here with the same patterns.
public static partial class StringUtils
{
    private static readonly Regex _getWordsRegex = new(@"\b[\w']*\b", RegexOptions.Compiled);
    private static readonly Regex _stringNonNumericRegex = new(@"\D", RegexOptions.Compiled);
    private static readonly Regex _stripTagsRegex = new("<.*?>", RegexOptions.Compiled);
    private static readonly Regex _isAplhaNumericRegex = new("^[a-zA-Z0-9_]+$", RegexOptions.Compiled);
    private static readonly Regex _safeReportNameRegex = new(@"\s+", RegexOptions.Compiled);

    private static partial Regex GetWordsRegex() => _getWordsRegex;

    private static partial Regex StringNonNumericRegex() => _stringNonNumericRegex;

    private static partial Regex StripTagsRegex() => _stripTagsRegex;

    private static partial Regex IsAplhaNumericRegex() => _isAplhaNumericRegex;

    private static partial Regex SafeReportNameRegex() => _safeReportNameRegex;
}
#endif
