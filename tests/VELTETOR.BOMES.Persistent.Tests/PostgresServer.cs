/*
 * Each instance gets a database named with a fresh GUID and builds the server's factory over it
 * through BoardRunnerTests.CreateServer. Scalar runs direct queries on it. On dispose, that
 * database and the one with the _dms suffix are dropped.
 */
using Npgsql;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.Tests;

/// <summary>The server's data layer over a PostgreSQL database of its own (XPO through 034), dropped on dispose.</summary>
public sealed class PostgresServer : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_bomes_" + Guid.NewGuid().ToString("N");

    public IUnitOfWorkFactory Factory { get; }

    public PostgresServer() => Factory = BoardRunnerTests.CreateServer($"XpoProvider=ElrivioPostgres;{Server};Database={database}");

    public object? Scalar(string sql)
    {
        using var connection = new NpgsqlConnection($"{Server};Database={database}");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    public void Dispose()
    {
        // Pooled connections are cleared first. The drops run from the postgres database because a
        // database cannot be dropped while connected to it, and FORCE ends any remaining sessions.
        NpgsqlConnection.ClearAllPools();
        using var connection = new NpgsqlConnection($"{Server};Database=postgres");
        connection.Open();
        // The builder makes a second database for the documents.
        foreach (var name in new[] { database, database + "_dms" })
        {
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}
