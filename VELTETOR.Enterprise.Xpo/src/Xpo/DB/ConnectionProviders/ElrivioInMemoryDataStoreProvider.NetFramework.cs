#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;

// .NET Framework has no regex source generator: the [GeneratedRegex] method of
// ElrivioInMemoryDataStoreProvider is implemented here with the same pattern.
public partial class ElrivioInMemoryDataStoreProvider
{
	private static readonly Regex _dataSourceRegex = new("Data Source=(?<fileName>[^;]*);", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

	private static partial Regex GetDataSourceRegex() => _dataSourceRegex;
}
#endif
