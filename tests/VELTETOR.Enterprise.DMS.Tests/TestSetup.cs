using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Configuration;
using Xunit;

// DocumentStorageRepository and AppConfigManager are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.DMS.Tests;

/// <summary>
/// One configuration for the test process: the main database (PostgreSQL on 127.0.0.1:5432, user
/// and password postgres, a name of its own per run) and a local app data folder in the temp
/// directory.
/// </summary>
internal static class TestSetup
{
    public const string PostgresServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    public static readonly string RunId = Guid.NewGuid().ToString("N");

    public static readonly string AppDataFolder = Path.Combine(Path.GetTempPath(), "vt_dms_" + RunId);

    public static readonly string MainDatabase = "vt_dms_main_" + RunId;

    private static readonly Lazy<bool> _configured = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = AppDataFolder,
            ["ConnectionString:ConnectionString"] = $"{PostgresServer};Database={MainDatabase}",
            ["ConnectionString:ProviderName"] = "Npgsql",
        }));
        return true;
    });

    public static void EnsureConfigured() => _ = _configured.Value;

    public static ConnectionString NewPostgres() => Postgres("vt_dms_" + Guid.NewGuid().ToString("N"));

    public static ConnectionString Postgres(string database) => ConnectionString.Get($"{PostgresServer};Database={database}", "Npgsql");
}
