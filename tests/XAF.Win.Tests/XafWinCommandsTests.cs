/*
 * Runs the console commands that finalize the Windows application and update the module info, and
 * checks the files and database rows they produce. The assembly-level orderer names
 * ConsoleCommandsFirst as the type that orders the tests of this assembly. Finalization is given a
 * copy of the application's exe in the test directory, and its outputs are expected next to that
 * copy. The model cache is written only with its flag. A missing exe path must fail with its
 * message and must create no directory.
 */
using System.Reflection;
using Xunit;

[assembly: TestCaseOrderer("XAF.Win.Tests.ConsoleCommandsFirst", "XAF.Win.Tests")]

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void FinalizeXafWinApplication_writes_the_model_assembly_the_modules_versions_the_model_cache_and_the_module_info()
    {
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en");
        var exe = Path.Combine(directory, "XAF.Win.exe");
        // The exe is copied into the test directory, so every file the command writes beside it is
        // looked for there.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XAF.Win.exe"), exe);

        Assert.Contains("Application was finalized successfully.", Succeeds("FinalizeXafWinApplication", "-p=" + exe, "-GenerateAMCache", "-UpdateModuleInfo"));

        // the model's node classes, loadable as an assembly
        Assert.Contains(AssemblyName.GetAssemblyName(Path.Combine(directory, "ModelAssembly.dll")).Name, new[] { "ModelAssembly" });
        // the application's modules (its builder's and those they require) with their versions
        var versions = File.ReadAllLines(Path.Combine(directory, "ModulesVersionInfo"));
        // Each line of the versions file holds a module name and its version separated by a space,
        // and both modules must be listed at 1.0.0.0.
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
        // Without the cache flag the other two outputs still appear, and only the cache file is
        // left out.
        Assert.False(File.Exists(Path.Combine(directory, "Model.Cache.xafml")));
    }

    [Fact]
    public void FinalizeXafWinApplication_refuses_a_missing_exe_and_a_missing_path()
    {
        var missing = Path.Combine(directory, "missing", "XAF.Win.exe");
        var (exitCode, output) = Run("FinalizeXafWinApplication", "-p=" + missing);
        Assert.NotEqual(0, exitCode);
        Assert.Contains($"File '{missing}' does not exists!", output);
        // The refused path must leave no trace, and the missing directory is checked not to have
        // been created.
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
