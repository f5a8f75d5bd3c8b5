#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace VELTETOR.Utils.Configuration;

// .NET Framework has no regex source generator: the [GeneratedRegex] method of ConnectionString is
// implemented here with the same pattern.
public partial class ConnectionString
{
    private static readonly Regex _oracleRegex = new("SERVICE_NAME\\s*=\\s*[^)]+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private static partial Regex OracleRegex() => _oracleRegex;
}
#endif
