/*
 * Builds the environment the notification tests share. It defines application subclasses of the
 * model's user, role, report and setup classes. A data layer factory points at a local PostgreSQL
 * server and registers those subclasses. A data builder creates their configuration record and
 * system users. A fixture creates a fresh database for the test run and drops it afterwards. The
 * collection definition ties every test class to one instance of that fixture.
 */
using System.Reflection;
using DevExpress.Xpo;
using Microsoft.Extensions.Configuration;
using Npgsql;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using VELTETOR.Xpo.Postgres;
using Xunit;

// AppConfigManager, the XPO defaults, the notification cache and the report storage are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Notifications.Tests;

// The application's own classes of the Enterprise model, as a product (006) derives them.
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppUser(Session session) : PermissionPolicyUser(session)
{
    /// <summary>
    /// A user's notification e-mails go to the user name at example.com.
    /// </summary>
    public override string GetNotificationEmailAddress() => UserName + "@example.com";
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppRole(Session session) : PermissionPolicyRole(session);

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppReport(Session session) : BaseReport(session);

[MapInheritance(MapInheritanceType.ParentTable)]
public sealed class AppSetup(Session session) : SystemSetup(session);

/// <summary>
/// The data layer of a program over the PostgreSQL of the tests: the provider of 034 and the Enterprise model of 017
/// with the program's own user, role, report and setup classes.
/// </summary>
public sealed class AppDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    /// <summary>
    /// Static because the factory builds its own connection string. AppDatabase must set this
    /// before it creates the data layer.
    /// </summary>
    public static string Database { get; set; } = string.Empty;

    protected override ConnectionString CreateConnectionString()
        => ConnectionString.Get($"XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres;Database={Database}");

    protected override void RegisterConnectionProviders()
    {
        // The base registration is used only when the PostgreSQL provider's registration returns
        // false.
        if (!ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider))
            base.RegisterConnectionProviders();
    }

    /// <summary>
    /// Each subclass is registered under its base with a fixed type id and a constructor that takes
    /// the session. Only AppReport is marked notifiable, which is what lets the notification
    /// templates target it. AppSetup shares its parent's table, while the others get tables of
    /// their own.
    /// </summary>
    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        builder.Entity<AppUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0e2c71-3b8d-4e6f-a1c2-9d4b7e0f3a01")).Constructor(x => new AppUser(x.Session));
        builder.Entity<AppRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0e2c71-3b8d-4e6f-a1c2-9d4b7e0f3a02")).Constructor(x => new AppRole(x.Session));
        builder.Entity<AppReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable).IsNotifiable(true)
            .DeferredDeletion(true).TypeId(new Guid("5a0e2c71-3b8d-4e6f-a1c2-9d4b7e0f3a03")).Constructor(x => new AppReport(x.Session));
        builder.Entity<AppSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0e2c71-3b8d-4e6f-a1c2-9d4b7e0f3a04")).Constructor(x => new AppSetup(x.Session));
    }

    /// <summary>
    /// These tell the base factory which classes to use for users, roles and reports.
    /// </summary>
    protected override Type GetUserType() => typeof(AppUser);
    protected override Type GetRoleType() => typeof(AppRole);
    protected override Type GetReportType() => typeof(AppReport);
}

/// <summary>The data builder of a program (009 in the product): configuration and the system users.</summary>
public class AppDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    /// <summary>
    /// The configuration record is created as AppSetup, which is stored in SystemSetup's table.
    /// </summary>
    protected override void CreateConfigurationCore() => CreateConfiguration<AppSetup>();

    /// <summary>
    /// Initial data here consists only of the system users and roles, built with the user and role
    /// types the factory was given.
    /// </summary>
    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// One PostgreSQL database for the tests of this project, built as RecreateDatabase builds it, with the program's
/// data layer over it and the system user logged in; dropped at the end.
/// </summary>
public sealed class AppDatabase : IDisposable
{
    /// <summary>
    /// Points at the server without naming a test database, so the connection made in Dispose can
    /// drop the test databases.
    /// </summary>
    private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    public AppDatabase()
    {
        // Configuration is set up before the data layer exists. A fresh app data folder under the
        // temp directory keeps runs apart.
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_ntf_" + Guid.NewGuid().ToString("N")),
        }));
        // The GUID in "N" format is 32 hex digits, so the name is unique per run and needs no
        // escaping as an identifier.
        Name = "vt_ntf_" + Guid.NewGuid().ToString("N");
        AppDataLayerFactory.Database = Name;
        DataLayer = ElrivioDataLayerFactory.Create<AppDataLayerFactory>();
        Factory = DataLayer.CreateUnitOfWorkFactory();
        var builder = new AppDataBuilder(Factory);
        // The order matters. The database is recreated first, then filled with the system users,
        // and only then is the system user logged in. The tests expect that user's name to render
        // as 'system'.
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        Factory.LoginSystemUser();
    }

    public string Name { get; }

    public IElrivioDataLayerFactory DataLayer { get; }

    public IUnitOfWorkFactory Factory { get; }

    public void Dispose()
    {
        Factory.LogoutUser();
        // Pooled connections would keep sessions open on the test database. Clearing the pools and
        // using FORCE lets DROP DATABASE succeed.
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection(Server + ";Database=postgres");
        connection.Open();
        // The database with the _dms suffix is dropped too; IF EXISTS keeps the drop from failing
        // when that database was never created.
        foreach (var name in new[] { Name, Name + "_dms" })
        {
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}

/// <summary>
/// Test classes marked with this name share one AppDatabase, and the assembly attribute makes them
/// run one after another.
/// </summary>
[CollectionDefinition(Name)]
public sealed class AppDatabaseCollection : ICollectionFixture<AppDatabase>
{
    public const string Name = "database";
}
