/*
 * Subclasses the XPO ProviderFactory for the in-memory store provider.
 * InitializeConnectionProvider in ElrivioInMemoryDataStoreProvider registers an instance of it
 * through DataStoreBase.RegisterFactory, next to the CreateProvider delegate.
 */
using System.Data;
using DevExpress.Xpo.DB;

namespace VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;

public class ElrivioInMemoryDataStoreProviderFactory : ProviderFactory
{
	public override IDataStore CreateProvider(Dictionary<string, string> parameters, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
	{
		throw new NotImplementedException();
	}

	public override IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption)
	{
		throw new NotImplementedException();
	}

	public override IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
	{
		throw new NotImplementedException();
	}

	public override string FileFilter => throw new NotImplementedException();

	public override string GetConnectionString(Dictionary<string, string> parameters)
	{
		throw new NotImplementedException();
	}

	public override string[] GetDatabases(string server, string userId, string password)
	{
		throw new NotImplementedException();
	}

	public override bool HasIntegratedSecurity => throw new NotImplementedException();

	public override bool HasMultipleDatabases => throw new NotImplementedException();

	public override bool HasPassword => throw new NotImplementedException();

	public override bool HasUserName => throw new NotImplementedException();

	public override bool IsFilebased => throw new NotImplementedException();

	public override bool IsServerbased => throw new NotImplementedException();

	public override bool MeanSchemaGeneration => throw new NotImplementedException();

	/// <summary>
	/// Returns the ProviderType constant that InitializeConnectionProvider also passes to
	/// RegisterDataStoreProvider, so the factory and the store-creating delegate share one key. The
	/// same constant is the XpoProvider value inside XpoConnectionString.
	/// </summary>
	public override string ProviderKey => ElrivioInMemoryDataStoreProvider.ProviderType;
}
