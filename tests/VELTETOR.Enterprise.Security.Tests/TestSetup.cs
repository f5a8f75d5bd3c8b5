using System.Reflection;
using DevExpress.Xpo;
using Microsoft.Extensions.Configuration;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using Xunit;

// The security strategy, the current user and the XPO defaults are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Security.Tests;

// The application's own user, role, report and setup classes, as a product (006) derives them.
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestUser(Session session) : PermissionPolicyUser(session)
{
    public override string GetNotificationEmailAddress() => UserName + "@example.test";
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestRole(Session session) : PermissionPolicyRole(session);

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestReport(Session session) : BaseReport(session);

[MapInheritance(MapInheritanceType.ParentTable)]
public sealed class TestSystemSetup(Session session) : SystemSetup(session);

/// <summary>The data layer of a program over the in-memory store, with the Enterprise model of 017.</summary>
public sealed class TestDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        builder.Entity<TestUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("3f0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f01")).Constructor(x => new TestUser(x.Session));
        builder.Entity<TestRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("3f0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f02")).Constructor(x => new TestRole(x.Session));
        builder.Entity<TestReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("3f0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f03")).Constructor(x => new TestReport(x.Session));
        builder.Entity<TestSystemSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).TypeId(new Guid("3f0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f04")).Constructor(x => new TestSystemSetup(x.Session));
    }

    protected override Type GetUserType() => typeof(TestUser);
    protected override Type GetRoleType() => typeof(TestRole);
    protected override Type GetReportType() => typeof(TestReport);
}

/// <summary>The data builder of a program (009 in the product): the configuration and the system users.</summary>
public class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    /// <summary>The configuration with the values a program's configuration import (InitData_Configuration.xlsx) gives.</summary>
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<TestSystemSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = SystemSetup.Mail_OutgoingMailAddressDefaultValue;
        setup.General_CurrencySymbol = "EUR";
        setup.Authentication_JwtIssuer = "tests";
        uow.CommitChanges();
    }

    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// One data layer for the test process, filled by the data builder as a new database is, and helpers
/// that add the users and roles a test needs.
/// </summary>
internal static class TestSetup
{
    public static readonly string DataFile = Path.Combine(Path.GetTempPath(), $"vt_sec_{Guid.NewGuid():N}.xml");

    private static readonly Lazy<TestDataLayerFactory> _dataLayer = new(() =>
    {
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_sec_" + Guid.NewGuid().ToString("N")),
            ["ConnectionString:ConnectionString"] = $"XpoProvider=ElrivioInMemoryDataStoreProvider;Data Source={DataFile};",
            ["ConnectionString:ProviderName"] = "InMemoryDataStore",
        }));
        var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var factory = dataLayer.CreateUnitOfWorkFactory();
        factory.UpdateDatabaseSchema(true);
        new TestDataBuilder(factory).ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        return dataLayer;
    });

    public static TestDataLayerFactory DataLayer => _dataLayer.Value;

    /// <summary>A new unit of work factory, as a program or a web request makes one.</summary>
    public static ElrivioUnitOfWorkFactoryImpl NewFactory() => (ElrivioUnitOfWorkFactoryImpl)DataLayer.CreateUnitOfWorkFactory();

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>Changes the system setup in a unit of work of its own.</summary>
    public static void Configure(Action<SystemSetup> change)
    {
        using var uow = NewFactory().CreateUnitOfWork();
        change(SystemSetup.GetConfiguration(uow));
        uow.CommitChanges();
    }

    /// <summary>Adds a user with the password (stored as its hash) and the roles.</summary>
    public static string AddUser(string password, params string[] roleCodes)
    {
        var name = Unique("u");
        using var uow = NewFactory().CreateUnitOfWork();
        var user = new TestUser(uow.Session) { UserName = name };
        ((DevExpress.Persistent.Base.Security.IAuthenticationStandardUser)user).SetPassword(password);
        // The link objects are made directly: the XPO stand-in does not yet keep a ManyToManyAlias list (user.AddRole).
        foreach (var code in roleCodes)
            new UserToRoleLink(uow.Session) { User = user, Role = uow.Query<PermissionPolicyRole>().Single(r => r.Code == code) };
        uow.CommitChanges();
        return name;
    }
}
