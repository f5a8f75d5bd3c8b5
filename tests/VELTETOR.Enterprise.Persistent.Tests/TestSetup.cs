using System.Reflection;
using DevExpress.Xpo;
using Microsoft.Extensions.Configuration;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using Xunit;

// AppConfigManager, the XPO defaults, XpoCache and the DMS repository are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Persistent.Tests;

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
public sealed class TestSystemSetup(Session session) : SystemSetup(session);

/// <summary>
/// The data layer of a program over the in-memory XPO store (the DMS storage follows it in memory): the
/// Enterprise model of 017 with the test's own user, role, report and setup classes.
/// </summary>
public sealed class TestDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        builder.Entity<TestUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f01")).Constructor(x => new TestUser(x.Session));
        builder.Entity<TestRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f02")).Constructor(x => new TestRole(x.Session));
        builder.Entity<TestReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f03")).Constructor(x => new TestReport(x.Session));
        builder.Entity<TestSystemSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f04")).Constructor(x => new TestSystemSetup(x.Session));
        TestTicket.RegisterEntity(builder);
        TestMachine.RegisterEntity(builder);
    }

    protected override Type GetUserType() => typeof(TestUser);
    protected override Type GetRoleType() => typeof(TestRole);
    protected override Type GetReportType() => typeof(TestReport);
}

/// <summary>The data builder of a program (009 in the product): configuration and the system users.</summary>
public sealed class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    // The product imports its configuration from a workbook; the test sets the values that saving requires.
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<TestSystemSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "enterprise@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.Authentication_JwtKey = "0123456789abcdef0123456789abcdef";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// One program for the test process: configuration, the data layer, a database built as RecreateDatabase builds it
/// and the system user logged in.
/// </summary>
internal static class TestSetup
{
    public static readonly string RunId = Guid.NewGuid().ToString("N").Substring(0, 8);

    public static readonly Dictionary<string, string?> Settings = new()
    {
        ["appSettings:ConnectionStringEncryption"] = "None",
        ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_ent_" + RunId),
        ["ConnectionString:ConnectionString"] = "XpoProvider=ElrivioInMemoryDataStoreProvider;",
        ["ConnectionString:ProviderName"] = "InMemoryDataStore",
    };

    private static readonly Lazy<(TestDataLayerFactory DataLayer, IUnitOfWorkFactory Factory)> Shared = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(Settings));
        var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var factory = dataLayer.CreateUnitOfWorkFactory();
        var builder = new TestDataBuilder(factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        factory.LoginSystemUser();
        return (dataLayer, factory);
    });

    public static TestDataLayerFactory DataLayer => Shared.Value.DataLayer;

    public static IUnitOfWorkFactory Factory => Shared.Value.Factory;

    /// <summary>A value no other test uses, for names and codes.</summary>
    public static string Unique(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
}
