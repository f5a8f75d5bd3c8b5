using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using Npgsql;
using VELTETOR.BOMES.TaskServer;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands;
using Xunit;

namespace VELTETOR.BOMES.TaskServer.Tests;

/// <summary>
/// The TaskServer as its Main builds and runs it, on a PostgreSQL database of the test's own that the Tools
/// console seeds (RecreateDatabase), fills with a deployed board and sends the board commands to.
/// </summary>
public sealed class TaskServerTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_taskserver_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppContext.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");

    public TaskServerTests()
    {
        // read last by both programs; the Quartz section is the TaskServer's own (its appsettings.json and the
        // console's share one name in this output folder)
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }}," +
            " \"Quartz\": { \"quartz.scheduler.instanceName\": \"BOMES-TaskServer\" } }");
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

    // the console's entry point (the compiler's wrapper around the async Main) returns the exit code
    private static int Tools(params string[] arguments)
        => (int)typeof(CreateBoardCommand).Assembly.EntryPoint!.Invoke(null, [arguments])!;

    // the TaskServer's host as its Main sets it up and builds it
    private static IHost BuildTaskServer()
    {
        var program = typeof(TaskServerApp).Assembly.GetType("VELTETOR.BOMES.TaskServer.Program")!;
        program.GetMethod("SetupDefaults", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        VELTETOR.BOMES.Persistent.FactoryData.MonitoringBoardRunner.SetCurrentExecutionContext();
        return (IHost)program.GetMethod("CreateHost", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [Array.Empty<string>()])!;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private async Task<long> WaitForAsync(string sql, Func<long, bool> done)
    {
        long value = 0;
        for (var i = 0; i < 60 && !done(value = Convert.ToInt64(Execute(database, sql))); i++)
            await Task.Delay(500);
        return value;
    }

    private long Status(long instance)
        => Convert.ToInt64(Execute(database, $"select \"MonitoringBoardStatus\" from \"MonitoringBoardInstanceInfo\" where \"MonitoringBoardInstance\" = {instance}"));

    [Fact]
    public async Task TaskServer_starts_the_deployed_board_and_answers_the_board_commands_of_the_console()
    {
        var port = FreePort();
        // the seed brings the 2-node Sine board; CreateBoard adds a 600-node one
        Assert.Equal(0, Tools("RecreateDatabase", "-m=DropDatabase", "-l=en"));
        Assert.Equal(0, Tools("UpdateMqttBrokerConfiguration", $"-p={port}"));
        Assert.Equal(0, Tools("CreateBoard", "-n=Line 1"));
        Assert.Equal(0, Tools("DeployMonitoringBoards"));
        const string instanceOf = "select i.\"Id\" from \"BaseMonitoringBoard\" i join \"MonitoringBoard\" b on b.\"Id\" = i.\"MonitoringBoard\" where b.\"Name\" = ";
        var sine = Convert.ToInt64(Execute(database, instanceOf + "'Sine'"));
        var line1 = Convert.ToInt64(Execute(database, instanceOf + "'Line 1'"));

        using var host = BuildTaskServer();
        await host.StartAsync();
        var console = Console.Out;
        var output = new StringWriter();
        try
        {
            // the Sine board's cron node stores values; Line 1 exceeds the licensed 10 nodes and stays stopped
            Assert.True(await WaitForAsync("select count(*) from \"MetricValue\"", n => n > 0) > 0);
            Assert.Equal(2, Status(sine));
            Assert.Equal(0, Status(line1));

            // the board commands of the console go to the TaskServer's broker on the port of ApplicationSetup
            Console.SetOut(output);
            string[] Command(string name, long board) => [name, $"-b={board}", "-h=127.0.0.1", $"-p={port}"];
            Assert.Equal(0, Tools(Command("PauseBoard", sine)));
            Assert.Equal(5, Status(sine));
            Assert.Equal(0, Tools(Command("StartBoard", sine)));
            Assert.Equal(2, Status(sine));
            Assert.Equal(0, Tools(Command("StopBoard", sine)));
            Assert.Equal(0, Status(sine));
            Assert.Equal(0, Tools(Command("StartBoard", 999999)));
        }
        finally
        {
            Console.SetOut(console);
            await host.StopAsync();
        }

        // the TaskServer's responses as the console printed them, the last one its error for the unknown board
        var responses = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(line => line.StartsWith("{\"") && line.Contains("TransitionResult")).ToArray();
        Assert.Equal(4, responses.Length);
        Assert.All(responses[..3], response => Assert.Contains("\"TransitionResult\":0", response));
        Assert.Contains("MonitoringBoardInstance with Id 999999 was not found in database.", responses[3]);
        Assert.Contains("\"TransitionResult\":500", responses[3]);
    }
}
