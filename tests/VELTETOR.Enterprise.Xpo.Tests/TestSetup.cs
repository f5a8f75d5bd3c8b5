using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Configuration;
using Xunit;

// AppConfigManager, the XPO defaults and the registered criteria functions are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Xpo.Tests;

/// <summary>
/// One configuration for the test process: the main database is the project's in-memory XPO
/// provider, kept in an XML file in the temp directory.
/// </summary>
internal static class TestSetup
{
    public static readonly string RunId = Guid.NewGuid().ToString("N");

    public static readonly string DataFile = Path.Combine(Path.GetTempPath(), $"vt_xpo_{RunId}.xml");

    private static readonly Lazy<bool> _configured = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_xpo_" + RunId),
            ["ConnectionString:ConnectionString"] = $"XpoProvider=ElrivioInMemoryDataStoreProvider;Data Source={DataFile};",
            ["ConnectionString:ProviderName"] = "InMemoryDataStore",
        }));
        return true;
    });

    private static readonly Lazy<(TestDataLayerFactory DataLayer, IUnitOfWorkFactory UnitOfWork)> _shared = new(() =>
    {
        EnsureConfigured();
        var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var unitOfWorkFactory = dataLayer.CreateUnitOfWorkFactory();
        unitOfWorkFactory.LoginSystemUser();
        return (dataLayer, unitOfWorkFactory);
    });

    public static void EnsureConfigured() => _ = _configured.Value;

    /// <summary>
    /// The data layer shared by the tests, as a program holds one for its lifetime.
    /// </summary>
    public static TestDataLayerFactory DataLayer => _shared.Value.DataLayer;

    public static IUnitOfWorkFactory UnitOfWorkFactory => _shared.Value.UnitOfWork;

    /// <summary>
    /// A value no other test uses, for names and codes.
    /// </summary>
    public static string Unique(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
}
