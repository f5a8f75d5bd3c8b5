using System.Reflection;
using Npgsql;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands;
using Xunit;

namespace VELTETOR.BOMES.Tools.Tests;

/// <summary>
/// The Tools console as its Main runs it (configuration files beside the exe, the commands of 020 and 008, the
/// data layer of 006), on a PostgreSQL database of the test's own, named by the machine-local configuration file
/// that the program reads last, and dropped afterwards.
/// </summary>
public sealed class ToolsConsoleTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_tools_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppContext.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");

    public ToolsConsoleTests()
    {
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }} }}");
    }

    public void Dispose()
    {
        File.Delete(localConfiguration);
        NpgsqlConnection.ClearAllPools();
        foreach (var name in new[] { database, database + "_dms" })
            Execute("postgres", $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
    }

    private static object? Execute(string databaseName, string sql)
    {
        using var connection = new NpgsqlConnection($"{Server};Database={databaseName}");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    // the exe's entry point (the compiler's wrapper around the async Main) returns the exit code
    private static int Run(params string[] arguments)
        => (int)typeof(CreateBoardCommand).Assembly.EntryPoint!.Invoke(null, [arguments])!;

    [Fact]
    public void RecreateDatabase_seeds_the_database_and_CreateBoard_writes_a_board()
    {
        Assert.Equal(0, Run("RecreateDatabase", "-m=DropDatabase", "-l=en"));
        // the seed of 009's embedded resources: the broker port of the configuration and the database-configured jobs
        Assert.Equal(1883, Execute(database, "select \"TaskServer_MqttBrokerPort\" from \"SystemSetup\""));
        Assert.Equal(4L, Execute(database, "select count(*) from \"TaskJob\""));

        Assert.Equal(0, Run("CreateBoard", "-n=Line 1"));
        Assert.Equal(1L, Execute(database, "select count(*) from \"MonitoringBoard\" where \"Name\" = 'Line 1'"));

        // a required option left out: the console's own message and a failing exit code
        Assert.NotEqual(0, Run("CreateBoard"));
    }
}
