/*
 * Runs the console's commands end to end against the run's PostgreSQL database and checks the
 * results through a separate data layer. Each call to RunAsync builds a console application the
 * way the Tools console does and runs one command line while Console.Out is redirected into a
 * buffer, so a test sees the exit code and the printed text. The three command subclasses put the
 * test data builder into the base database commands, and the data layer initializer picks the data
 * store by command type. Every test starts with RecreateDatabase, and disposing the test class
 * drops the database and deletes its temporary folder.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.UniversalConsole.Commands.Database;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.UniversalConsole;
using VELTETOR.UniversalConsole.ApplicationBuilder;
using Xunit;

// The commands share the console, the data layer holder and the configuration of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Tests;

// The three base commands as the Tools console (008) makes them: its own data builder.
public class RecreateDatabaseCommand : BaseRecreateDatabaseCommand
{
    /// <summary>
    /// The builder takes the command's unit of work factory and the console application as its
    /// output.
    /// </summary>
    protected override ElrivioDataBuilder GetDataBuilder() => new TestDataBuilder(UnitOfWorkFactory, Application);
}

public class UpgradeDatabaseCommand : BaseUpgradeDatabaseCommand
{
    protected override ElrivioDataBuilder GetDataBuilder() => new TestDataBuilder(UnitOfWorkFactory, Application);
}

public class ImportDataFromDirectoryCommand : BaseImportDataFromDirectoryCommand
{
    protected override ElrivioDataBuilder GetDataBuilder() => new TestDataBuilder(UnitOfWorkFactory, Application);
}

/// <summary>The data layer of the Tools console: the simple data store for the commands that change the schema.</summary>
public class TestConsoleDataLayerInitializer : ElrivioConsoleDataLayerInitializer
{
    /// <summary>
    /// Only the two test subclasses RecreateDatabaseCommand and UpgradeDatabaseCommand get
    /// MainDataStore.Simple. Every other command, ImportDataFromDirectory included, gets
    /// MainDataStore.ThreadSafe.
    /// </summary>
    protected override IElrivioDataLayerFactory CreateDataLayerFactory(ConsoleApplication application, ConsoleCommand command)
        => ElrivioDataLayerFactory.Create<TestDataLayerFactory>(new ElrivioDataLayerFactoryOptions(
            command is RecreateDatabaseCommand or UpgradeDatabaseCommand ? MainDataStore.Simple : MainDataStore.ThreadSafe));
}

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own temporary folder.
/// TestDatabase.Name is static, so all tests share one database name, which each test first
/// recreates.
/// </summary>
public class ConsoleCommandTests : IDisposable
{
    private readonly TestDatabase database = new();
    private readonly string directory = Directory.CreateTempSubdirectory("vt_console_").FullName;

    public void Dispose()
    {
        // The database is dropped before the folder is removed, so a failure to delete files
        // cannot leave the database behind.
        database.Dispose();
        Directory.Delete(directory, true);
    }

    /// <summary>Runs a command line as the Tools console's Main does: the 020 commands, 008's three, its data layer.</summary>
    private static async Task<(int ExitCode, string Output)> RunAsync(params string[] arguments)
    {
        // A new application for every call keeps command and option state from carrying over
        // between runs. The second assembly registration adds the three command subclasses
        // declared in this file.
        ConsoleApplication application = ConsoleApplicationBuilder.CreateDefault()
            .AddCommands(config =>
            {
                config.RegisterCommands(typeof(DataLayerCommand).Assembly);
                config.RegisterCommands(typeof(ConsoleCommandTests).Assembly);
            })
            .UseDataLayer(options => options.RegisterDataLayerInitializer(new TestConsoleDataLayerInitializer()))
            .BuildApplication();
        var output = new StringWriter();
        var original = Console.Out;
        // Console.Out is process-wide, which is why the assembly turns off test parallelization.
        Console.SetOut(output);
        try
        {
            int exitCode;
            try
            {
                exitCode = await application.StartAsync(arguments);
            }
            catch (Exception ex)
            {
                // An exception from a command goes through the application's own handler, so the
                // test gets the exit code and message a user would see. The last test relies on
                // this for its -1 checks.
                exitCode = await application.HandleExceptionAsync(ex);
            }

            // The buffer is read before the finally block restores the real Console.Out.
            return (exitCode, output.ToString());
        }
        finally
        {
            Console.SetOut(original);
        }
    }

    private static async Task<string> RunOkAsync(params string[] arguments)
    {
        var (exitCode, output) = await RunAsync(arguments);
        // The captured output becomes the assertion message, so a failing command shows what it
        // printed.
        Assert.True(exitCode == 0, output);
        return output;
    }

    private string WriteFile(string name, string content)
    {
        var path = Path.Combine(directory, name);
        // Subfolders such as "data" or "views" are created here, so a directory command gets a
        // folder that holds only that file.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>Reads or changes the database in a unit of work of the system user, with a data layer of its own.</summary>
    private static T Read<T>(Func<IElrivioUnitOfWork, T> read)
    {
        // A fresh data layer for each call sees whatever the commands have committed. The commit
        // runs even after a pure read, and that commit is what stores the ModuleInfo created
        // before UpgradeDatabase.
        using var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var factory = dataLayer.CreateUnitOfWorkFactory();
        factory.LoginSystemUser();
        using var uow = factory.CreateUnitOfWork();
        var result = read(uow);
        uow.CommitChanges();
        return result;
    }

    [Fact]
    public async Task Database_commands_recreate_upgrade_import_validate_and_clear_the_database()
    {
        await RunOkAsync("RecreateDatabase", "-m=DropDatabase", "-l=en", "-nsa");
        // After a recreate the users are exactly admin and system, compared in sorted order.
        Assert.Equal(["admin", "system"], Read(uow => uow.Query<PermissionPolicyUser>().Select(x => x.UserName).OrderBy(x => x).ToArray()));

        // The version the Win application's first start writes, from which the upgrade runs the newer scripts.
        Read(uow => new ModuleInfo(uow.Session) { Name = "XAFModule", Version = "2026.0.8" });
        // The upgrade starts from the version written by the previous Read.
        await RunOkAsync("UpgradeDatabase");

        await RunOkAsync("ImportDataFromFile", "-s=" + WriteFile("TaskJobCategory.csv", "IdOriginal;Name\nMAINT;Maintenance\nMAIL;Mailing\n"));
        // Ordinal sorting puts "MAIL" before "MAINT".
        Assert.Equal(["MAIL", "MAINT"], Read(uow => uow.Query<TaskJobCategory>().Select(x => x.IdOriginal).OrderBy(x => x).ToArray()));

        // The single placeholder fills Name, Code and IdOriginal at once. IsSystemObject and
        // ReadOnlyAllByDefault match the filter in SystemRoles.
        const string Roles = "<ArrayOfSerializableRole><SerializableRole><Name>{0}</Name><Code>{0}</Code><IdOriginal>{0}</IdOriginal><IsSystemObject>true</IsSystemObject><PermissionPolicy>ReadOnlyAllByDefault</PermissionPolicy></SerializableRole></ArrayOfSerializableRole>";
        string[] SystemRoles() => Read(uow => uow.Query<PermissionPolicyRole>().Where(x => x.IsSystemObject && x.PermissionPolicy == ElrivioPermissionPolicy.ReadOnlyAllByDefault).Select(x => x.Code).ToArray());
        await RunOkAsync("ImportRolesFromFile", "-fp=" + WriteFile("Roles.xml", string.Format(Roles, "OPERATOR")));
        Assert.Equal(["OPERATOR"], SystemRoles());
        // A data package's Roles.xml is the whole set of system roles: the ones it lacks go.
        await RunOkAsync("ImportDataFromDirectory", "-p=" + Path.GetDirectoryName(WriteFile("data/Roles.xml", string.Format(Roles, "VIEWER"))));
        // OPERATOR is gone and only VIEWER is left, because the package's file replaced the whole
        // set.
        Assert.Equal(["VIEWER"], SystemRoles());

        await RunOkAsync("ImportStoredComponentsFromDirectory", "--PathToDirectory=" + Path.GetDirectoryName(WriteFile("views/Jobs.json",
            """{ "ObjectType": "StoredView", "Name": "All jobs", "TargetType": "TaskJob", "IsSystemObject": true, "Data": {} }""")));
        // The TargetType name "TaskJob" in the JSON must resolve to the TaskJob type.
        Assert.Equal(typeof(TaskJob), Read(uow => uow.Query<StoredView>().Single(x => x.Name == "All jobs").TargetType?.SystemType));

        await RunOkAsync("SyncLocalizationDictionary", "-p=" + directory);
        Assert.True(File.Exists(Path.Combine(directory, "LocalizationDictionary.xlsx")));

        foreach (var validation in new[] { "Notifications", "Reports", "StoredComponents", "XPObjectTypeRecords" })
            Assert.DoesNotContain("INVALID", await RunOkAsync("Validate" + validation));

        await RunOkAsync("DeleteData", "--Type=TaskJobCategory");
        await RunOkAsync("PurgeDeletedObjects");
        Assert.Equal(0, Read(uow => uow.Query<TaskJobCategory>().Count()));

        await RunOkAsync("ClearSchema");
        using var connection = new Npgsql.NpgsqlConnection($"{TestDatabase.Server};Database={TestDatabase.Name}");
        connection.Open();
        using var tables = new Npgsql.NpgsqlCommand("select count(*) from information_schema.tables where table_schema = 'public'", connection);
        // count(*) returns a bigint, so the expected value is 0L. No table may remain in the
        // public schema.
        Assert.Equal(0L, tables.ExecuteScalar());
    }

    [Fact]
    public async Task ImportRolesFromFile_in_user_mode_takes_the_user_roles()
    {
        await RunOkAsync("RecreateDatabase", "-nsa");
        // the file is the whole set of user roles: the seeded administrator role stays by being in it
        await RunOkAsync("ImportRolesFromFile", "-som=u", "-fp=" + WriteFile("Roles.xml", "<ArrayOfSerializableRole>"
            + string.Concat(new[] { "ADMINISTRATOR", "LOCAL" }.Select(c => $"<SerializableRole><Name>{c}</Name><Code>{c}</Code><IdOriginal>{c}</IdOriginal></SerializableRole>")) + "</ArrayOfSerializableRole>"));
        // The query takes all roles, not only user roles, so exactly these two roles must exist
        // afterwards.
        Assert.Equal(["ADMINISTRATOR", "LOCAL"], Read(uow => uow.Query<PermissionPolicyRole>().Select(x => x.Code).OrderBy(x => x).ToArray()));
    }

    [Fact]
    public async Task Commands_answer_a_missing_file_or_a_bad_option_with_their_message_and_exit_code()
    {
        await RunOkAsync("RecreateDatabase", "-nsa");
        var missing = Path.Combine(directory, "missing");

        // Each case pairs a command line with text its error output must contain. In the last case
        // the unknown "-som=x" value is the expected error, even though the file is also missing.
        foreach (var (arguments, message) in new (string[], string)[]
        {
            (["ImportDataFromFile", "-s=" + missing + ".csv"], "missing.csv"),
            (["SyncLocalizationDictionary", "-p=" + missing], "does not exist!"),
            (["DeleteData", "--Type=TaskJobCategory", "--Bogus"], "Parameter 'Bogus' is not registered!"),
            (["ImportRolesFromFile", "-fp=" + missing + ".xml", "-som=x"], "SystemObjectMode parameter value was not recognized!"),
        })
        {
            var (exitCode, output) = await RunAsync(arguments);

            // -1 is the exit code every failing case must return.
            Assert.Equal(-1, exitCode);
            Assert.True(output.Contains(message), output);
        }
    }
}
