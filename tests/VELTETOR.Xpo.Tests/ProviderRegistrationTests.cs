/*
 * Checks how the SQL Server and PostgreSQL plug-ins claim a database type. Each
 * TryRegisterConnectionProvider is offered the type from the connection string, and a capturing
 * registration callback records the keys registered by the plug-in that accepts it. The test then
 * checks that XPO's factory for the XpoProvider key has the expected type and creates the provider
 * from the connection string. The static Created events, subscribed for that span only, must
 * report that same provider.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Xpo.Db;
using VELTETOR.Xpo.Mssql;
using VELTETOR.Xpo.Postgres;
using Xunit;

namespace VELTETOR.Xpo.Tests;

public class ProviderRegistrationTests
{
    /// <summary>
    /// Job: the data layer factory (006 DataLayerFactory.RegisterConnectionProviders) offers the
    /// database type of its connection string to 033, then to 034; the plug-in that takes it
    /// registers its keys, and XPO then creates that plug-in's provider for a connection string
    /// naming the key, raising Created and keeping the connection string's command timeout.
    /// </summary>
    [Theory]
    [InlineData("XpoProvider=ElrivioPostgres;Server=127.0.0.1;Database=bomes;Command Timeout=17",
        typeof(ElrivioPostgresProviderFactory), false)]
    [InlineData("XpoProvider=ElrivioPostGis;Server=127.0.0.1;Database=gis;Command Timeout=17",
        typeof(ElrivioPostGisProviderFactory), true)]
    public void RegistersAndCreatesThePostgresProvider(string connectionString, Type factoryType, bool usePostGis)
    {
        // Both Postgres keys are registered whichever key the connection string names; the named
        // key then decides UsePostGis.
        var provider = RegisterAndCreate(connectionString, factoryType, ["ElrivioPostgres", "ElrivioPostGis"]);

        Assert.Equal(usePostGis, Assert.IsType<ElrivioPostgresConnectionProvider>(provider).UsePostGis);
    }

    [SqlClientFact]
    public void RegistersAndCreatesTheMssqlProvider()
    {
        var provider = RegisterAndCreate("XpoProvider=ElrivioMSSqlServer;Data Source=127.0.0.1;Initial Catalog=bomes;Command Timeout=17",
            typeof(ElrivioMssqlProviderFactory), ["ElrivioMSSqlServer"]);

        Assert.IsType<ElrivioMssqlConnectionProvider>(provider);
    }

    private static IDataStore RegisterAndCreate(string connectionString, Type factoryType, string[] registeredKeys)
    {
        var cs = ConnectionString.Get(connectionString);
        var keys = new List<string>();
        // The callback records the keys in the order they are registered, so they can be compared
        // with the expected array.
        Action<string, DataStoreCreationFromStringDelegate> registration = (key, _) => keys.Add(key);

        // The || stops at the first plug-in that accepts the type. For a PostgreSQL type, the SQL
        // Server plug-in is asked first and must decline.
        var registered = ElrivioMssqlConnectionProvider.TryRegisterConnectionProvider(cs.DatabaseProvider, registration)
            || ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(cs.DatabaseProvider, registration);

        Assert.True(registered);
        Assert.Equal(registeredKeys, keys);
        Assert.IsType(factoryType, DataStoreBase.GetFactory(cs.XpoProvider));

        var created = new List<object>();
        // The list is locked both where the handler adds to it and where the test reads it.
        EventHandler<ProviderCreatedEventArgs> onCreated = (sender, e) => { lock (created) created.Add(e.Provider); };
        ElrivioMssqlConnectionProvider.Created += onCreated;
        ElrivioPostgresConnectionProvider.Created += onCreated;
        // Starting with an empty array lets the finally loop run even if creation throws before
        // disposables is assigned.
        IDisposable[] disposables = [];
        try
        {
            var store = XpoDefault.GetConnectionProvider(connectionString, AutoCreateOption.SchemaAlreadyExists, out disposables);

            lock (created)
                Assert.Contains(store, created);
            // The Command Timeout=17 from the connection string must reach the provider's
            // CommandTimeout.
            Assert.Equal(17, ((ConnectionProviderSql)store).CommandTimeout);
            return store;
        }
        finally
        {
            // The handler is removed so that the static events do not keep calling it in later
            // tests.
            ElrivioMssqlConnectionProvider.Created -= onCreated;
            ElrivioPostgresConnectionProvider.Created -= onCreated;
            foreach (var disposable in disposables)
                disposable.Dispose();
        }
    }

    [Fact]
    public void OtherDatabaseTypesAreLeftToTheNextProvider()
    {
        // Each plug-in returns false for any database type other than its own, including InMemory
        // for the PostgreSQL plug-in.
        Assert.False(ElrivioMssqlConnectionProvider.TryRegisterConnectionProvider(DatabaseProviderType.Postgres));
        Assert.False(ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProviderType.Mssql));
        Assert.False(ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProviderType.InMemory));
    }
}
