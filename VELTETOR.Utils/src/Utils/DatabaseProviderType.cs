namespace VELTETOR.Utils;

/// <summary>
/// Database provider of a connection string (see <see cref="Configuration.ConnectionString.DatabaseProvider"/>).
/// Several names stand for one provider; they share its value.
/// </summary>
public enum DatabaseProviderType
{
    Unknown = 0,
    Undefined = Unknown,

    /// <summary>
    /// Microsoft SQL Server.
    /// </summary>
    Mssql = 1,
    MsSql = Mssql,
    MSSql = Mssql,
    MSSQL = Mssql,
    MsSqlServer = Mssql,
    MSSqlServer = Mssql,
    MicrosoftSqlServer = Mssql,
    SqlServer = Mssql,
    SQLSERVER = Mssql,
    MsSqlSequence = Mssql,

    /// <summary>
    /// PostgreSQL (Npgsql).
    /// </summary>
    Postgres = 2,
    Postgre = Postgres,
    PostgreSql = Postgres,
    PostgreSQL = Postgres,
    PostgreSqlServer = Postgres,
    Npgsql = Postgres,
    Postgres9 = Postgres,
    PostgreSqlSequence = Postgres,

    Oracle = 3,

    /// <summary>
    /// XPO in-memory data store.
    /// </summary>
    InMemory = 4,
    InMemoryDataStore = InMemory,
    Xpo = InMemory,

    Sqlite = 5,
    SQLite = Sqlite,
    SQLITE = Sqlite,
    SqLiteSequence = Sqlite,

    Firebird = 6,
    MySql = 7,
    MariaDb = 8,
    Npgsql13 = 9,
}
