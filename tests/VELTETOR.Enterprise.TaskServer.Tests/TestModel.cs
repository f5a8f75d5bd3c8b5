using System.Reflection;
using DevExpress.Xpo;
using Microsoft.Extensions.Configuration;
using Npgsql;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Scripting.Compiler;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using VELTETOR.Xpo.Postgres;

namespace VELTETOR.Enterprise.Tests;

// The application's own classes of the Enterprise model, as a product (006) derives them.
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestUser(Session session) : PermissionPolicyUser(session)
{
    public override string GetNotificationEmailAddress() => UserName + "@example.com";
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestRole(Session session) : PermissionPolicyRole(session);

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestReport(Session session) : BaseReport(session);

[MapInheritance(MapInheritanceType.ParentTable)]
public sealed class TestSetup(Session session) : SystemSetup(session);

/// <summary>
/// The data layer of a program over the database of its configuration: the provider of 034, the Enterprise model of
/// 017 with the test's own user, role, report and setup classes.
/// </summary>
public sealed class TestDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void RegisterConnectionProviders()
    {
        if (!ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider))
            base.RegisterConnectionProviders();
    }

    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        builder.Entity<TestUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("7d3c1a52-0b6e-4a4f-9a31-5e2f7c9d1e01")).Constructor(x => new TestUser(x.Session));
        builder.Entity<TestRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("7d3c1a52-0b6e-4a4f-9a31-5e2f7c9d1e02")).Constructor(x => new TestRole(x.Session));
        builder.Entity<TestReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("7d3c1a52-0b6e-4a4f-9a31-5e2f7c9d1e03")).Constructor(x => new TestReport(x.Session));
        builder.Entity<TestSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).TypeId(new Guid("7d3c1a52-0b6e-4a4f-9a31-5e2f7c9d1e04")).Constructor(x => new TestSetup(x.Session));
        Persistent.Tests.TestMachine.RegisterEntity(builder);
    }

    protected override ScriptingOptions CreateScriptingOptions() => new(new ScriptingCompiler(), new ScriptLoader(), typeof(TestDataLayerFactory).Assembly);

    protected override Type GetUserType() => typeof(TestUser);
    protected override Type GetRoleType() => typeof(TestRole);
    protected override Type GetReportType() => typeof(TestReport);
}

/// <summary>The data builder of a program (009 in the product): configuration and the system users.</summary>
public class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    /// <summary>The configuration with the values its import (InitData_Configuration.xlsx in 009) gives.</summary>
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<TestSetup>(uow);
        setup.Authentication_JwtIssuer = SystemSetup.Authentication_JwtIssuerDefaultValue;
        setup.General_CurrencySymbol = SystemSetup.General_CurrencySymbolDefaultValue;
        setup.Mail_OutgoingMailAddress = SystemSetup.Mail_OutgoingMailAddressDefaultValue;
        uow.CommitChanges();
    }

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// The PostgreSQL database of the tests (127.0.0.1:5432, postgres/postgres) and the configuration of the programs that
/// names it. A test class creates it (through the data builder or a console command) and drops it on dispose; the
/// name is the run's own, because the programs keep the connection string they read for the process.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    public const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    public static readonly string Name = "vt_ent_" + Guid.NewGuid().ToString("N");

    /// <summary>The configuration of the programs: the main connection string, no cipher, a data folder of the run.</summary>
    public static readonly Dictionary<string, string?> Settings = new()
    {
        ["appSettings:ConnectionStringEncryption"] = "None",
        ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), Name),
        ["ConnectionString:ConnectionString"] = $"XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres;Database={Name}",
        ["ConnectionString:ProviderName"] = "Npgsql",
    };

    private static readonly Lazy<bool> Configured = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(Settings));
        // The languages the product's Persistent library registers at its start.
        XpoCache.Localization.AddSupportedLanguages(ElrivioLanguage.EN);
        return true;
    });

    public TestDatabase() => _ = Configured.Value;

    /// <summary>Creates the schema, the configuration and the system users as RecreateDatabase does.</summary>
    public IUnitOfWorkFactory Build(IUnitOfWorkFactory factory)
    {
        var builder = new TestDataBuilder(factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        return factory;
    }

    public void Dispose()
    {
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection(Server + ";Database=postgres");
        connection.Open();
        foreach (var name in new[] { Name, Name + "_dms" })
        {
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}
