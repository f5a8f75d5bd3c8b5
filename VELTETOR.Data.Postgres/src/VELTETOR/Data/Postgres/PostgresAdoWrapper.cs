/*
 * Runs PostgreSQL database administration through Npgsql on top of BaseAdoWrapper, supplying the
 * connection, command, pool and version hooks that the base class calls. Existence checks,
 * creation and dropping connect with the connection string from GetMasterConnectionString, while
 * setup after creation and the schema reset run against the target database itself.
 * EnsureDatabaseCore works in order: it creates the database if missing and ends other sessions on
 * it, then opens the target and installs the collation, the extensions and the optional functions.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Data.Db;
using Npgsql;

namespace VELTETOR.Data.Postgres
{
  public class PostgresAdoWrapper : BaseAdoWrapper<NpgsqlConnection, NpgsqlCommand>
  {
    /// <summary>
    /// Takes the second space-separated token of version() and keeps the part before its first dot,
    /// so "PostgreSQL 16.2 on x86_64..." yields the text "16".
    /// </summary>
    private const string SQL_GET_MAJOR_VERSION = @"SELECT split_part(split_part(version(), ' ', 2), '.', 1);";
    
    public PostgresAdoWrapper(ConnectionString connectionString, TimeSpan? commandTimeout = null) : base(connectionString, commandTimeout)
    {
      // Runs after the base constructor; any other provider raises ArgumentException, and its
      // message carries the full connection string value and the provider name.
      if(connectionString.DatabaseProvider != DatabaseProviderType.Postgres)
      {
        throw new ArgumentException($"{nameof(PostgresAdoWrapper)} can use only {DatabaseProviderType.Postgres} connection strings! ConnectionString: {connectionString.Value}, ProviderName: {connectionString.ProviderName}", nameof(connectionString));
      }
    }

    protected override NpgsqlCommand CreateCommandCore(NpgsqlConnection connection) => connection.CreateCommand();

    protected override NpgsqlConnection CreateConnectionCore() => new NpgsqlConnection(ConnectionString.ValueWithoutXpoProvider);

    protected override void ClearAllPoolsCore() => NpgsqlConnection.ClearAllPools();

    /// <summary>
    /// Npgsql clears only the pool matching this connection's connection string, whereas
    /// ClearAllPoolsCore empties every pool in the process.
    /// </summary>
    protected override void ClearPoolCore(NpgsqlConnection connection) => NpgsqlConnection.ClearPool(connection);

    protected override bool DatabaseExistsCore()
    {
      using(var masterConnection = new NpgsqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider)) {
        masterConnection.Open();
        using(var command = masterConnection.CreateCommand())
        {
          command.CommandText = "SELECT COUNT(*) FROM pg_database WHERE datname=@datname;";
          // A null database name is sent as an empty string; the count is read as a long, and a
          // null or DBNull result counts as not existing.
          command.Parameters.AddWithValue("datname", ConnectionString.Database ?? string.Empty);
          object result = command.ExecuteScalar();
          return result != null && !(result is DBNull) && Convert.ToInt64(result) > 0;
        }
      }
    }
    
    /// <summary>
    /// Same check as DatabaseExistsCore, except that opening the connection and running the query
    /// both honour the cancellation token.
    /// </summary>
    protected override async Task<bool> DatabaseExistsCoreAsync(System.Threading.CancellationToken cancellationToken)
    {
      using(var masterConnection = new NpgsqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider)) {
        await masterConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
        using(var command = masterConnection.CreateCommand())
        {
          command.CommandText = "SELECT COUNT(*) FROM pg_database WHERE datname=@datname;";
          command.Parameters.AddWithValue("datname", ConnectionString.Database ?? string.Empty);
          object result = await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
          return result != null && !(result is DBNull) && Convert.ToInt64(result) > 0;
        }
      }
    }

    protected override void EnsureDatabaseCore(CreateDatabaseOptions options)
    {
      using(var connection = new NpgsqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider))
      {
        connection.Open();
        using(var command = connection.CreateCommand())
        {
          command.CommandText = "SELECT COUNT(*) FROM pg_database WHERE datname=@datname;";
          command.Parameters.AddWithValue("datname", ConnectionString.Database ?? string.Empty);
          object res = command.ExecuteScalar();
          if(res == null || res is DBNull || Convert.ToInt64(res) == 0)
          {
            command.Parameters.Clear();
            // Runs only when the count is zero or missing; the parameter is cleared because this
            // statement takes none, and the name is wrapped in double quotes with inner quotes
            // doubled, so a"b becomes "a""b".
            command.CommandText = "CREATE DATABASE \"" + (ConnectionString.Database ?? string.Empty).Replace("\"", "\"\"") + "\";";
            command.ExecuteNonQuery();
          }
        }

        // Ends every other session on the target database before this method connects to it for
        // setup.
        KillAllActiveConnections(connection, ConnectionString.Database);
      }

      using (var connection = new NpgsqlConnection(ConnectionString.ValueWithoutXpoProvider))
      {
        connection.Open();
        // Up to ten attempts, 50 ms apart; a failure reopens a closed connection before the
        // next try.
        for(int i = 0; i < 10; i++)
        {
          try
          {
            KillAllActiveConnections(connection, ConnectionString.Database);
            break;
          }
          catch
          {
            if (connection.State != System.Data.ConnectionState.Open)
            {
              connection.Open();
            }
            System.Threading.Thread.Sleep(50);
          }
        }

        using (var command = connection.CreateCommand())
        {
          if (connection.State != System.Data.ConnectionState.Open)
          {
            connection.Open();
          }
          // Adds an ICU collation named cs and the unaccent extension; IF NOT EXISTS lets a rerun
          // on an already prepared database pass.
          command.CommandText = @"CREATE COLLATION IF NOT EXISTS cs (provider = icu, deterministic = true, locale = 'cs');";
          command.ExecuteNonQuery();
          command.CommandText = @"CREATE EXTENSION IF NOT EXISTS unaccent;";
          command.ExecuteNonQuery();

          // The text overload lowercases after stripping accents, and the anyelement overload
          // returns its argument unchanged, so calls with non-text values still resolve; both
          // return null for null input without running.
          if(DatabaseFunctions.PostgresStringNormalizationEnabled)
          {
            command.CommandText = @"CREATE OR REPLACE FUNCTION public.normalize_ci_ai(val text)
RETURNS text
LANGUAGE sql
IMMUTABLE
RETURNS NULL ON NULL INPUT
AS $func$
  SELECT lower(public.unaccent(val));
$func$;";
            command.ExecuteNonQuery();

            command.CommandText = @"CREATE OR REPLACE FUNCTION public.normalize_ci_ai(val anyelement)
RETURNS anyelement
LANGUAGE sql
IMMUTABLE
RETURNS NULL ON NULL INPUT
AS $func$
  SELECT val;
$func$;";
            command.ExecuteNonQuery();
          }

          // PostGIS is installed only when the caller's options ask for it.
          if(options.UsePostgis)
          {
            command.CommandText = "CREATE EXTENSION IF NOT EXISTS postgis;";
            command.ExecuteNonQuery();
          }
        }
      }
    }

    /// <summary>
    /// Terminates every backend on the named database except the session running this command, so
    /// calling it over a connection to that database leaves the caller connected.
    /// </summary>
    static void KillAllActiveConnections(NpgsqlConnection connection, string databaseName)
    {
      using(var command = connection.CreateCommand())
      {
        command.CommandText = @"
SELECT pg_terminate_backend(pg_stat_activity.pid)
FROM pg_stat_activity
WHERE pg_stat_activity.datname = @datname
  AND pid <> pg_backend_pid();";
        command.Parameters.AddWithValue("datname", databaseName ?? string.Empty);
        command.ExecuteNonQuery();
      }
    }

    protected override void DropDatabaseCore()
    {
      using(var connection = new NpgsqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider))
      {
        connection.Open();
        // WITH (FORCE) has the server end the remaining sessions before the drop, and IF EXISTS
        // turns a missing database into a no-op; quotes in the name are doubled as in
        // EnsureDatabaseCore.
        string sql = "DROP DATABASE IF EXISTS \"" + (ConnectionString.Database ?? string.Empty).Replace("\"", "\"\"") + "\" WITH (FORCE);";
        using(var command = CreateCommandCore(connection))
        {
          command.CommandText = sql;
          command.CommandTimeout = 180;
          command.ExecuteNonQuery();
        }
      }
    }

    protected override void DropSchemaCore()
    {
      // CASCADE removes every object in public; the recreate runs as a second transaction, so if
      // it fails the database is left without a public schema.
      string sql = "DROP SCHEMA public CASCADE;";
      ExecuteNonQueryInTransaction(sql, TimeSpan.FromSeconds(180));

      sql = "CREATE SCHEMA public;";
      ExecuteNonQueryInTransaction(sql, TimeSpan.FromSeconds(180));
    }

    protected override string GetDatabaseMajorVersionSql()
    {
      return SQL_GET_MAJOR_VERSION;
    }
  }
}
