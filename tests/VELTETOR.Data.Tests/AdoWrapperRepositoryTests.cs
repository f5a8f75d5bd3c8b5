using Microsoft.Extensions.Configuration;
using VELTETOR.Data.Db;
using VELTETOR.Data.Mssql;
using VELTETOR.Data.Postgres;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using Xunit;

namespace VELTETOR.Data.Tests;

public class AdoWrapperRepositoryTests
{
    public static TheoryData<string, string, Type> Providers()
    {
        var data = new TheoryData<string, string, Type>
        {
            { "Initial Catalog=vt_routing;Data Source=127.0.0.1", "Microsoft.Data.SqlClient", typeof(MssqlAdoWrapper) },
            { TestDatabase.PostgresServer + ";Database=vt_routing", "Npgsql", typeof(PostgresAdoWrapper) },
        };
#if NET
        data.Add("Data Source=vt_routing.db", "Microsoft.Data.Sqlite", typeof(Sqlite.SqliteAdoWrapper));
#endif
        return data;
    }

    /// <summary>
    /// The provider assemblies are loaded by name; no registration call is needed.
    /// </summary>
    [Theory]
    [MemberData(nameof(Providers))]
    public void CreateReachesTheWrapperOfTheProvider(string connectionString, string providerName, Type wrapperType)
    {
        using IAdoWrapper ado = AdoWrapperRepository.Create(ConnectionString.Get(connectionString, providerName));
        Assert.IsType(wrapperType, ado);
    }

    [Fact]
    public void CreateFromAppConfigUsesTheConfiguredConnectionString()
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["ConnectionString:ConnectionString"] = TestDatabase.PostgresServer + ";Database=vt_main",
            ["ConnectionString:ProviderName"] = "Npgsql",
            ["Dms:ConnectionString"] = "Initial Catalog=vt_dms;Data Source=127.0.0.1",
            ["Dms:ProviderName"] = "Microsoft.Data.SqlClient",
        }));

        using IAdoWrapper main = AdoWrapperRepository.CreateFromAppConfig();
        using IAdoWrapper dms = AdoWrapperRepository.CreateFromAppConfig("Dms");

        Assert.Equal("vt_main", Assert.IsType<PostgresAdoWrapper>(main).ConnectionString.Database);
        Assert.Equal("vt_dms", Assert.IsType<MssqlAdoWrapper>(dms).ConnectionString.Database);
    }

    /// <summary>
    /// Providers whose assembly is absent, or that have no ADO wrapper at all, are refused with an
    /// explanation.
    /// </summary>
    [Theory]
    [InlineData(DatabaseProviderType.Firebird, "VELTETOR.Data.Firebird")]
    [InlineData(DatabaseProviderType.InMemory, "InitFactory")]
    public void ProviderWithoutWrapperIsRefused(DatabaseProviderType provider, string hint)
    {
        var error = Assert.Throws<InvalidOperationException>(() => AdoWrapperRepository.Create("Database=vt_none;Data Source=vt_none", provider));
        Assert.Contains(hint, error.Message);
    }

    /// <summary>
    /// The SQL Server collation goes into CREATE DATABASE unquoted, so anything but letters, digits
    /// and underscores is refused before the server is contacted.
    /// </summary>
    [Fact]
    public void MssqlRefusesUnsafeCollation()
    {
        using IAdoWrapper ado = AdoWrapperRepository.Create("Initial Catalog=vt_collation;Data Source=127.0.0.1", DatabaseProviderType.Mssql);
        var error = Assert.Throws<ArgumentException>(() => ado.EnsureDatabase(new CreateDatabaseOptions { Collation = "Latin1_General_CI_AI; DROP DATABASE x" }));
        Assert.Contains("Invalid collation name", error.Message);
    }
}
