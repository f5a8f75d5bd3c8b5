using System.Text.RegularExpressions;
using DevExpress.Xpo.DB;

namespace VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;

public partial class ElrivioInMemoryDataStoreProvider
{
	public const string ProviderType = "ElrivioInMemoryDataStoreProvider";
	public const string XpoConnectionString = "XpoProvider=" + ProviderType;

	/// <summary>
	/// Nothing needs disposing on disconnect. If the connection string has a Data Source, the store
	/// is filled from that XML file.
	/// </summary>
	public static InMemoryDataStore CreateProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
	{
		objectsToDisposeOnDisconnect = [];

		var dataStore = new InMemoryDataStore(autoCreateOption, false);

		var match = GetDataSourceRegex().Match(connectionString);

		if (match.Success)
		{
			dataStore.ReadXml(match.Groups["fileName"].Value);
		}

		return dataStore;
	}

	public static void InitializeConnectionProvider()
	{
		DataStoreBase.RegisterDataStoreProvider(ProviderType, CreateProvider);
		DataStoreBase.RegisterFactory(new ElrivioInMemoryDataStoreProviderFactory());
	}

	/// <summary>
	/// The group captures up to the first semicolon after Data Source.
	/// </summary>
#if !NETFRAMEWORK
	[GeneratedRegex("Data Source=(?<fileName>[^;]*);", RegexOptions.IgnoreCase, "cs-CZ")]
#endif
	private static partial Regex GetDataSourceRegex();
}
