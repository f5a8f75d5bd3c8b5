using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Xunit;

namespace VELTETOR.Enterprise.DatabaseBuilder.Tests;

public class DatabaseTests
{
    /// <summary>
    /// RecreateDatabase creates the Enterprise schema on PostgreSQL; ImportInitialData writes the system users admin, system and sysadmin, admin holding the administrator role.
    /// </summary>
    [Fact]
    public void RecreateDatabaseCreatesSchemaAndSystemUsers()
    {
        using var database = new TestDatabase();
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        var users = unitOfWork.Query<AppUser>().ToDictionary(x => x.UserName);
        Assert.Equal(new[] { "admin", "sysadmin", "system" }, users.Keys.OrderBy(x => x));
        Assert.Equal(ElrivioDataBuilder.ADMIN_ROLE_CODE, Assert.Single(users["admin"].Roles).Code);
        Assert.False(users["admin"].IsSystemObject);
        Assert.True(users["system"].IsSystemObject);
    }
}
