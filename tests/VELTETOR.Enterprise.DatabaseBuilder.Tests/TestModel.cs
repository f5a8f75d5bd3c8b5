using System.Reflection;
using DevExpress.Xpo;
using Npgsql;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using Microsoft.Extensions.Configuration;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Configuration;
using VELTETOR.Xpo.Postgres;
using Xunit;

// AppConfigManager, the XPO defaults and the in-memory store are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.DatabaseBuilder.Tests;

// The application's own classes of the Enterprise model, as a product (006) derives them.
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppUser : PermissionPolicyUser
{
    public AppUser(Session session) : base(session) { }

    public override string GetNotificationEmailAddress() => UserName + "@example.com";
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppRole : PermissionPolicyRole
{
    public AppRole(Session session) : base(session) { }
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class AppReport : BaseReport
{
    public AppReport(Session session) : base(session) { }
}

[MapInheritance(MapInheritanceType.ParentTable)]
public sealed class AppSetup : SystemSetup
{
    public AppSetup(Session session) : base(session) { }

    // the program's defaults for what the configuration requires
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        (Authentication_JwtIssuer, General_CurrencySymbol, Mail_OutgoingMailAddress) = ("app", "EUR", "app@example.com");
    }
}

/// <summary>
/// The data layer of a program: the Enterprise model of 017 with the program's own user, role, report and
/// setup classes, over the main connection string of the configuration (in-memory store or PostgreSQL through 034).
/// </summary>
public sealed class AppDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void RegisterConnectionProviders()
    {
        if (!ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider))
            base.RegisterConnectionProviders();
    }

    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        builder.Entity<AppUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .TypeId(new Guid("3e9b0c61-4d2a-4f5e-8b17-6a0c2d4e8f01")).Constructor(x => new AppUser(x.Session));
        builder.Entity<AppRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .TypeId(new Guid("3e9b0c61-4d2a-4f5e-8b17-6a0c2d4e8f02")).Constructor(x => new AppRole(x.Session));
        builder.Entity<AppReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable)
            .TypeId(new Guid("3e9b0c61-4d2a-4f5e-8b17-6a0c2d4e8f03")).Constructor(x => new AppReport(x.Session));
        builder.Entity<AppSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .TypeId(new Guid("3e9b0c61-4d2a-4f5e-8b17-6a0c2d4e8f04")).Constructor(x => new AppSetup(x.Session));
    }

    protected override Type GetUserType() => typeof(AppUser);
    protected override Type GetRoleType() => typeof(AppRole);
    protected override Type GetReportType() => typeof(AppReport);
}

internal static class TestSetup
{
    private static readonly Lazy<bool> Configured = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_dbb_" + Guid.NewGuid().ToString("N")),
        }));
        return true;
    });

    public static void EnsureConfigured() => _ = Configured.Value;
}

/// <summary>The data builder of a program (009 in the product): configuration and the system users.</summary>
public class AppDataBuilder : ElrivioDataBuilder
{
    public AppDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : base(factory, output) { }

    protected override void CreateConfigurationCore() => CreateConfiguration<AppSetup>();

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// A PostgreSQL database of the test's own (127.0.0.1:5432, postgres/postgres), dropped on dispose;
/// or, with <c>inMemory</c>, a fresh in-memory store.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    public TestDatabase(bool inMemory = false)
    {
        TestSetup.EnsureConfigured();
        Name = "vt_dbb_" + Guid.NewGuid().ToString("N");
        // the program's main connection string, read by the data layer and the builder alike
        var configuration = AppConfigManager.GetConfiguration();
        configuration[Name + ":ConnectionString"] = inMemory
            ? $"XpoProvider=ElrivioInMemoryDataStoreProvider;Data Source={Path.Combine(Path.GetTempPath(), Name + ".xml")};"
            : $"XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres;Database={Name}";
        configuration[Name + ":ProviderName"] = inMemory ? "InMemoryDataStore" : "Npgsql";
        AppConfigManager.ChangeMainConnectionStringName(Name);
        // the update scope disposes the process-wide default layer and session
        (XpoDefault.DataLayer, XpoDefault.Session) = (null, null);
        Factory = ElrivioDataLayerFactory.Create<AppDataLayerFactory>().CreateUnitOfWorkFactory();
    }

    public string Name { get; }

    /// <summary>A directory for the test's input files, deleted on dispose.</summary>
    public string Files => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Name)).FullName;

    public IUnitOfWorkFactory Factory { get; }

    public void Dispose()
    {
        File.Delete(Path.Combine(Path.GetTempPath(), Name + ".xml"));
        if (Directory.Exists(Path.Combine(Path.GetTempPath(), Name)))
            Directory.Delete(Path.Combine(Path.GetTempPath(), Name), true);
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres");
        connection.Open();
        foreach (var name in new[] { Name, Name + "_dms" })
        {
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}
