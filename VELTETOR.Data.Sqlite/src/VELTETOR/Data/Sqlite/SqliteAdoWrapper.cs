using System;
using System.IO;
using Microsoft.Data.Sqlite;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Data.Db;

namespace VELTETOR.Data.Sqlite
{
  /// <summary>
  /// SQLite on top of the shared ADO wrapper. The database is the file named by "Data Source", so
  /// creating it means opening it and dropping it means deleting the file.
  /// </summary>
  public class SqliteAdoWrapper : BaseAdoWrapper<SqliteConnection, SqliteCommand>
  {
    /// <summary>
    /// sqlite_version() gives "3.45.1"; the text before the first dot is the major version.
    /// </summary>
    private const string SQL_GET_MAJOR_VERSION = "SELECT substr(sqlite_version(), 1, instr(sqlite_version(), '.') - 1);";

    public SqliteAdoWrapper(ConnectionString connectionString, TimeSpan? commandTimeout = null) : base(connectionString, commandTimeout)
    {
      if(connectionString.DatabaseProvider != DatabaseProviderType.Sqlite)
      {
        throw new ArgumentException($"{nameof(SqliteAdoWrapper)} can use only {DatabaseProviderType.Sqlite} connection strings! ConnectionString: {connectionString.Value}, ProviderName: {connectionString.ProviderName}", nameof(connectionString));
      }
    }

    protected override SqliteCommand CreateCommandCore(SqliteConnection connection) => connection.CreateCommand();

    protected override SqliteConnection CreateConnectionCore() => new SqliteConnection(ConnectionString.ValueWithoutXpoProvider);

    protected override void ClearAllPoolsCore() => SqliteConnection.ClearAllPools();

    protected override void ClearPoolCore(SqliteConnection connection) => SqliteConnection.ClearPool(connection);

    protected override bool DatabaseExistsCore() => File.Exists(ConnectionString.Database);

    /// <summary>
    /// Opening a connection in the default ReadWriteCreate mode creates the file.
    /// </summary>
    protected override void EnsureDatabaseCore(CreateDatabaseOptions options)
    {
      using(var connection = CreateConnectionCore())
      {
        connection.Open();
      }
    }

    /// <summary>
    /// Pooled connections keep the file open, so the pools are cleared before the file is deleted.
    /// </summary>
    protected override void DropDatabaseCore()
    {
      Dispose();
      SqliteConnection.ClearAllPools();
      if(File.Exists(ConnectionString.Database))
      {
        File.Delete(ConnectionString.Database);
      }
    }

    /// <summary>
    /// SQLite has no schemas: every user table is dropped, in one transaction.
    /// </summary>
    protected override void DropSchemaCore()
    {
      var tables = GetCollection<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%';");
      var statements = new List<string>(tables.Count);
      foreach(var table in tables)
      {
        statements.Add("DROP TABLE \"" + table.Replace("\"", "\"\"") + "\";");
      }
      ExecuteNonQueryInTransaction(statements.ToArray());
    }

    protected override string GetDatabaseMajorVersionSql() => SQL_GET_MAJOR_VERSION;
  }
}
