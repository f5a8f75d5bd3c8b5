/*
 * Integration tests for the PostgreSQL ADO wrapper against a live server. Each test creates a
 * wrapper for a fresh database name from TestDatabase.NewName, creates the database with
 * EnsureDatabase and drops it in a finally block. A failing assertion therefore still removes the
 * database.
 */
using System.Data.Common;
using VELTETOR.Data.Db;
using VELTETOR.Data.Postgres;
using Xunit;

namespace VELTETOR.Data.Tests;

public class PostgresAdoWrapperTests
{
    /// <summary>
    /// From a connection string the repository gives the PostgreSQL wrapper, which creates
    /// the database with its extensions, queries it, runs a transaction and drops it.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CreatesQueriesAndDropsDatabase(bool usePostgis)
    {
        using IAdoWrapper ado = AdoWrapperRepository.Create(TestDatabase.Postgres(TestDatabase.NewName()));
        Assert.IsType<PostgresAdoWrapper>(ado);
        // The name is new, so the database must not exist before EnsureDatabase.
        Assert.False(ado.DatabaseExists());

        ado.EnsureDatabase(new CreateDatabaseOptions { UsePostgis = usePostgis });
        try
        {
            Assert.True(ado.DatabaseExists());
            // The PostGIS extension is present exactly when UsePostgis was set: a count of 1 with
            // the option and 0 without it.
            Assert.Equal(usePostgis ? 1 : 0, ado.GetScalarInt32("SELECT COUNT(*) FROM pg_extension WHERE extname = 'postgis'"));
            // EnsureDatabase also installs public.normalize_ci_ai, which lowercases and strips
            // diacritics; the accented mixed-case input comes back as plain lowercase ASCII.
            Assert.Equal("zlutoucky kun", ado.GetScalar("SELECT public.normalize_ci_ai('Žluťoučký KŮŇ')"));

            ado.ExecuteNonQuery("CREATE TABLE item (id int PRIMARY KEY, name text)");
            ado.ExecuteNonQueryInTransaction(["INSERT INTO item VALUES (1, 'a')", "INSERT INTO item VALUES (2, 'b')"]);
            // GetDictionary maps the first column to keys and the second to values, so rows
            // (1,'a') and (2,'b') give {1:"a", 2:"b"}.
            Assert.Equal(new Dictionary<int, string> { [1] = "a", [2] = "b" }, ado.GetDictionary<int, string>("SELECT id, name FROM item ORDER BY id"));
            Assert.True(ado.GetDatabaseMajorVersion() >= 15);
        }
        finally
        {
            ado.DropDatabase();
        }
        // The same wrapper still answers DatabaseExists after dropping its own database.
        Assert.False(ado.DatabaseExists());
    }

    /// <summary>
    /// Four runners with one signature: synchronous calls are wrapped in Task.FromResult, and the
    /// GO cases join the statements with GO and with go on their own lines.
    /// </summary>
    public static TheoryData<string, Func<IAdoWrapper, string[], Task>> FailingTransactions => new()
    {
        { "statements", (ado, sql) => Task.FromResult(ado.ExecuteNonQueryInTransaction(sql)) },
        { "statements async", (ado, sql) => ado.ExecuteNonQueryInTransactionAsync(sql) },
        { "GO batches", (ado, sql) => Task.FromResult(ado.ExecuteNonQueryWithGoClausulesInTransaction(string.Join(Environment.NewLine + "GO" + Environment.NewLine, sql))) },
        { "GO batches async", (ado, sql) => ado.ExecuteNonQueryWithGoClausulesInTransactionAsync(string.Join(Environment.NewLine + "go" + Environment.NewLine, sql)) },
    };

    /// <summary>
    /// A statement failing after others have run rolls the earlier ones back, and the wrapper's
    /// connection is usable afterwards.
    /// </summary>
    [Theory]
    [MemberData(nameof(FailingTransactions))]
    public async Task FailingStatementRollsBackTheTransaction(string kind, Func<IAdoWrapper, string[], Task> run)
    {
        // kind only names the theory case in test output.
        _ = kind;
        using IAdoWrapper ado = AdoWrapperRepository.Create(TestDatabase.Postgres(TestDatabase.NewName()));
        ado.EnsureDatabase();
        try
        {
            ado.ExecuteNonQuery("CREATE TABLE item (id int PRIMARY KEY)");
            // The third insert repeats key 1 after two inserts succeeded; a count of 0 afterwards
            // proves all three were rolled back.
            await Assert.ThrowsAnyAsync<DbException>(() => run(ado, ["INSERT INTO item VALUES (1)", "INSERT INTO item VALUES (2)", "INSERT INTO item VALUES (1)"]));
            Assert.Equal(0, await ado.GetScalarInt32Async("SELECT COUNT(*) FROM item"));

            // A clean batch through the same wrapper must succeed after the failure and leave
            // exactly 2 rows.
            await run(ado, ["INSERT INTO item VALUES (1)", "INSERT INTO item VALUES (2)"]);
            Assert.Equal(2, ado.GetScalarInt32("SELECT COUNT(*) FROM item"));
        }
        finally
        {
            ado.DropDatabase();
        }
    }

    /// <summary>
    /// DropSchema leaves the database but takes every table with the public schema.
    /// </summary>
    [Fact]
    public async Task DropSchemaKeepsDatabaseAndRemovesTables()
    {
        await using IAdoWrapper ado = AdoWrapperRepository.Create(TestDatabase.Postgres(TestDatabase.NewName()));
        ado.EnsureDatabase();
        try
        {
            ado.ExecuteNonQuery("CREATE TABLE item (id int)");
            ado.DropSchema();
            Assert.True(await ado.DatabaseExistsAsync());
            // The database survives DropSchema, but no table is left in the public schema.
            Assert.Equal(0, ado.GetScalarInt32("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'public'"));
        }
        finally
        {
            ado.DropDatabase();
        }
    }
}
