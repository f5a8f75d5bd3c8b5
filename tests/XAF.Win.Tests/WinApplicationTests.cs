using System.Diagnostics;
using System.Reflection;
using Npgsql;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands.Xaf;
using Xunit;

// The tests point the console at their own database through one machine-local configuration file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XAF.Win.Tests;

/// <summary>
/// The Win application as XAF.Win's builder makes it (its start in this process; another test host of the same name
/// may run beside it, so the configuration allows concurrent execution), and its two console commands as the Tools
/// console runs them (its net48 exe): the Win
/// application of XAF.Win's builder is set up and its database updater run, on a PostgreSQL database of the test's own
/// that the console's RecreateDatabase creates, dropped afterwards.
/// </summary>
public sealed partial class WinApplicationTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_xafwin_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");
    private readonly string directory = Path.Combine(Path.GetTempPath(), "vt_xafwin_" + Guid.NewGuid().ToString("N"));

    public WinApplicationTests()
    {
        Directory.CreateDirectory(directory);
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }}, \"AppSettings\": {{ \"AllowConcurrentExecution\": true }} }}");
    }

    public void Dispose()
    {
        File.Delete(localConfiguration);
        Directory.Delete(directory, true);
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

    // the console exe (from the output folder: the test runner loads shadow copies) runs as its own process under Mono
    // (its Main sets the console's encoding, and Mono then writes to the process's own output, which an in-process run
    // could not read)
    private static (int ExitCode, string Output) Run(params string[] arguments)
    {
        var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(FinalizeXafWinApplicationCommand).Assembly.Location)) }.Concat(arguments).Select(a => $"\"{a}\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
        };
        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }

    // a run that must succeed: its output tells why it did not
    private static string Succeeds(params string[] arguments)
    {
        var (exitCode, output) = Run(arguments);
        Assert.True(exitCode == 0, output);
        return output;
    }

    private string Modules => (string)Execute(database, "select string_agg(\"Name\" || ' ' || \"Version\", ',' order by \"Name\") from \"ModuleInfo\"")!;

    [Fact]
    public void FinalizeXafWinApplication_writes_the_model_assembly_the_modules_versions_the_model_cache_and_the_module_info()
    {
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en");
        var exe = Path.Combine(directory, "XAF.Win.exe");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XAF.Win.exe"), exe);

        Assert.Contains("Application was finalized successfully.", Succeeds("FinalizeXafWinApplication", "-p=" + exe, "-GenerateAMCache", "-UpdateModuleInfo"));

        // the model's node classes, loadable as an assembly
        Assert.Contains(AssemblyName.GetAssemblyName(Path.Combine(directory, "ModelAssembly.dll")).Name, new[] { "ModelAssembly" });
        // the application's modules (its builder's and those they require) with their versions
        var versions = File.ReadAllLines(Path.Combine(directory, "ModulesVersionInfo"));
        Assert.Contains("GeneralWindowsFormsModule 1.0.0.0", versions);
        Assert.Contains("XAFModule 1.0.0.0", versions);
        // the generated model: the business classes with their views
        var model = System.Xml.Linq.XDocument.Load(Path.Combine(directory, "Model.Cache.xafml")).Root!;
        Assert.Equal("Application", model.Name.LocalName);
        Assert.Contains(model.Descendants("Class"), c => (string?)c.Attribute("Id") == "VELTETOR.BOMES.Persistent.MonitoringBoard");
        Assert.Contains(model.Descendants("DetailView"), v => (string?)v.Attribute("Id") == "MonitoringBoard_DetailView");
        // the module rows the database updater records
        Assert.Contains("XAFModule 1.0.0.0", Modules);
        Assert.Contains("GeneralWindowsFormsModule 1.0.0.0", Modules);
    }

    [Fact]
    public void FinalizeXafWinApplication_without_the_cache_flag_leaves_the_model_cache_out()
    {
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en");
        var exe = Path.Combine(directory, "XAF.Win.exe");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XAF.Win.exe"), exe);

        Succeeds("FinalizeXafWinApplication", "-p=" + exe);
        Assert.True(File.Exists(Path.Combine(directory, "ModelAssembly.dll")));
        Assert.True(File.Exists(Path.Combine(directory, "ModulesVersionInfo")));
        Assert.False(File.Exists(Path.Combine(directory, "Model.Cache.xafml")));
    }

    [Fact]
    public void FinalizeXafWinApplication_refuses_a_missing_exe_and_a_missing_path()
    {
        var missing = Path.Combine(directory, "missing", "XAF.Win.exe");
        var (exitCode, output) = Run("FinalizeXafWinApplication", "-p=" + missing);
        Assert.NotEqual(0, exitCode);
        Assert.Contains($"File '{missing}' does not exists!", output);
        Assert.False(Directory.Exists(Path.Combine(directory, "missing")));

        // the required option left out: the console's own message and a failing exit code
        Assert.NotEqual(0, Run("FinalizeXafWinApplication").ExitCode);
    }

    [Fact]
    public void UpdateModuleInfoWin_records_the_modules_versions()
    {
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en");

        Succeeds("UpdateModuleInfoWin", "-qm");
        Assert.Contains("XAFModule 1.0.0.0", Modules);
        Assert.Contains("GeneralWindowsFormsModule 1.0.0.0", Modules);

        // a module recorded with an older version is brought up to the application's
        Execute(database, "update \"ModuleInfo\" set \"Version\" = '0.9.0.0' where \"Name\" = 'GeneralWindowsFormsModule'");
        Succeeds("UpdateModuleInfoWin", "-qm");
        Assert.Contains("GeneralWindowsFormsModule 1.0.0.0", Modules);
    }
}
