using System.Reflection;
using Npgsql;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands;
using VELTETOR.Utils.Configuration;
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
    private readonly string directory = Directory.CreateTempSubdirectory("vt_tools_").FullName;

    public ToolsConsoleTests()
    {
        ForgetDatabase();
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }} }}");
    }

    public void Dispose()
    {
        File.Delete(localConfiguration);
        ForgetDatabase();
        Directory.Delete(directory, true);
        NpgsqlConnection.ClearAllPools();
        foreach (var name in new[] { database, database + "_dms" })
            Execute("postgres", $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
    }

    // a process runs Main once: the configuration keeps the connection strings it has read, and the metric storage
    // its database, across the runs of a test
    private static void ForgetDatabase()
    {
        typeof(AppConfigManager).GetField("_connectionStringCache", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        typeof(MetricStorage).GetProperty(nameof(MetricStorage.Instance))!.SetValue(null, null);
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

    private static (int ExitCode, string Output) RunWithOutput(params string[] arguments)
    {
        var output = new StringWriter();
        var original = Console.Out;
        Console.SetOut(output);
        try
        {
            return (Run(arguments), output.ToString());
        }
        finally
        {
            Console.SetOut(original);
        }
    }

    private string WriteFile(string name, string content)
    {
        var path = Path.Combine(directory, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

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

    [Fact]
    public void Database_commands_create_the_sysadmin_upgrade_import_a_directory_and_clean_metric_values()
    {
        const string Persons = "select string_agg(u.\"UserName\", ',' order by u.\"UserName\") from \"Person\" p join \"PermissionPolicyUser\" u on u.\"Id\" = p.\"User\"";
        Assert.Equal(0, Run("RecreateDatabase", "-m=DropDatabase", "-l=en", "-nsa"));
        Assert.Equal(0L, Execute(database, "select count(*) from \"PermissionPolicyUser\" where \"UserName\" = 'sysadmin'"));
        Assert.Equal(DBNull.Value, Execute(database, Persons));

        // the command's options: the sysadmin, a person for admin only
        Assert.Equal(0, Run("CreateSysAdmin"));
        Assert.Equal(1L, Execute(database, "select count(*) from \"PermissionPolicyUser\" where \"UserName\" = 'sysadmin'"));
        Assert.Equal("admin", Execute(database, Persons));

        // the version the Win application's first start writes; the upgrade reimports the system data over local changes
        Execute(database, "insert into \"ModuleInfo\" (\"Name\", \"Version\") values ('XAFModule', '1.0.0')");
        Execute(database, "update \"BaseReport\" set \"Name\" = 'Changed'");
        Assert.Equal(0, Run("UpgradeDatabase"));
        Assert.Equal("Monitoring boards", Execute(database, "select \"Name\" from \"BaseReport\""));

        // 009's own part of a data directory: the boards under MonitoringBoards
        WriteFile("data/MonitoringBoards/Line.json", """{ "Name": "Line 2", "ProcessingNodes": [], "ProcessingFlows": [] }""");
        Assert.Equal(0, Run("ImportDataFromDirectory", "-p=" + Path.Combine(directory, "data")));
        Assert.Equal(1L, Execute(database, "select count(*) from \"MonitoringBoard\" where \"Name\" = 'Line 2'"));

        // values older than the metric's 5 hours go, the newer one stays
        var metric = (int)Execute(database, "update \"Metric\" set \"CleanValuesOlderThan\" = 5 where \"Code\" = 'SINE' returning \"Id\"")!;
        Execute(database, $"insert into \"MetricValue\" (\"Metric\", \"Timestamp\", \"Value\") values ({metric}, (now() at time zone 'utc') - interval '10 hours', 1), ({metric}, (now() at time zone 'utc') - interval '1 hour', 2)");
        Assert.Equal(0, Run("MetricCleaner", "-sId=" + metric));
        Assert.Equal("2", Execute(database, "select string_agg(\"Value\"::text, ',') from \"MetricValue\""));
    }

    [Fact]
    public void ImportReportsFromFile_imports_the_reports_of_a_workbook_with_their_repx_layouts()
    {
        Assert.Equal(0, Run("RecreateDatabase", "-m=DropDatabase", "-l=en"));

        var workbook = new DevExpress.Spreadsheet.Workbook();
        var sheet = workbook.Worksheets[0];
        sheet.Name = "ApplicationReport";
        (sheet["A1"].Value, sheet["B1"].Value, sheet["C1"].Value) = ("IdOriginal", "Code", "Name");
        (sheet["A2"].Value, sheet["B2"].Value, sheet["C2"].Value) = ("Shifts", "Shifts", "Shifts of a line");
        var excel = Path.Combine(directory, "Reports.xlsx");
        workbook.SaveDocument(excel, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
        var repx = Path.GetDirectoryName(WriteFile("Repx/Shifts.repx", """<XtraReportsLayoutSerializer Name="Shifts" DisplayName="Shifts of a line" />"""))!;

        Assert.Equal(0, Run("ImportReportsFromFile", "--PathToExcel=" + excel, "--PathToRepxDirectory=" + repx));
        Assert.Contains("DisplayName=\"Shifts of a line\"", (string)Execute(database, "select convert_from(\"Content\", 'UTF8') from \"BaseReport\" where \"Code\" = 'Shifts'")!);
    }

    [Fact]
    public void Board_commands_write_their_boards_instances_values_and_broker_configuration()
    {
        const string Boards = "select string_agg(b.\"Name\", ',' order by b.\"Name\") from \"MonitoringBoard\" b";
        const string Instances = "select string_agg(b.\"Name\", ',' order by b.\"Name\") from \"BaseMonitoringBoard\" i join \"MonitoringBoard\" b on b.\"Id\" = i.\"MonitoringBoard\"";
        Assert.Equal(0, Run("RecreateDatabase", "-m=DropDatabase", "-l=en"));

        // from a file, and from a resource of 009 named in full
        var file = WriteFile("Line.json", """{ "Name": "Line 3", "ProcessingNodes": [], "ProcessingFlows": [] }""");
        Assert.Equal(0, Run("ImportMonitoringBoard", "-p=" + file));
        Assert.Equal(0, Run("ImportMonitoringBoard", "-p=InitData.MonitoringBoards.SineBoard.json", "-fa"));
        Assert.Equal("Line 3,Sine,Sine", Execute(database, Boards));
        var (exitCode, output) = RunWithOutput("ImportMonitoringBoard", "-p=" + Path.Combine(directory, "none.json"));
        Assert.Equal(-1, exitCode);
        Assert.Contains("does not exists", output);

        // an instance for each valid board: the board without nodes is not valid
        Assert.Equal(0, Run("DeployMonitoringBoards"));
        Assert.Equal("Sine,Sine", Execute(database, Instances));

        // the default expression and sampling rate over ten hours: one value an hour
        Assert.Equal(0, Run("GenerateSignalValues", "-s=SINE", "-ds=" + DateTime.Now.AddHours(-9.5).ToString("s")));
        Assert.Equal(10L, Execute(database, "select count(*) from \"MetricValue\" v join \"Metric\" m on m.\"Id\" = v.\"Metric\" where m.\"Code\" = 'SINE'"));

        Assert.Equal(0, Run("UpdateMqttBrokerConfiguration", "-p=1999", "-h=127.0.0.2"));
        Assert.Equal("1999 127.0.0.2", Execute(database, "select \"TaskServer_MqttBrokerPort\" || ' ' || \"TaskServer_MqttBrokerHost\" from \"SystemSetup\""));

        // the test boards with their instances: 100 deadlock cases of 4 nodes, 30 chains of 7 function nodes
        Assert.Equal(0, Run("CreateDeadlockTestBoard"));
        Assert.Equal(0, Run("CreateFunctionNodeBoard", "-n=Functions"));
        Assert.Equal("Deadlock test board,Functions,Sine,Sine", Execute(database, Instances));
        Assert.Equal("Deadlock test board 400,Functions 210", Execute(database,
            "select string_agg(b.\"Name\" || ' ' || (select count(*) from \"ProcessingNode\" n where n.\"MonitoringBoard\" = b.\"Id\"), ',' order by b.\"Name\") from \"MonitoringBoard\" b where b.\"Name\" in ('Deadlock test board', 'Functions')"));
    }
}
