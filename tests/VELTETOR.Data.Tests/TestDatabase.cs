using VELTETOR.Utils.Configuration;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Data.Tests;

/// <summary>
/// PostgreSQL of the tests: 127.0.0.1:5432, user postgres, password postgres (CI starts it so).
/// Every test database gets a name of its own.
/// </summary>
internal static class TestDatabase
{
    public const string PostgresServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    public static string NewName() => "vt_data_" + Guid.NewGuid().ToString("N");

    public static ConnectionString Postgres(string database) => ConnectionString.Get($"{PostgresServer};Database={database}", "Npgsql");
}
