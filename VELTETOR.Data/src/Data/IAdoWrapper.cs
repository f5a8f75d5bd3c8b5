/*
 * Defines a disposable ADO.NET helper bound to one ConnectionString. It hands out DbConnection and
 * DbCommand objects and runs SQL that returns affected-row counts, scalars, typed collections,
 * dictionaries or DataTables. Most operations come as a synchronous and asynchronous pair, and the
 * asynchronous form takes an optional CancellationToken last. Each command-running method also
 * takes an optional, nullable per-call timeout, in addition to the settable CommandTimeout
 * property. Database-level tasks are part of the same contract: creating, dropping and checking
 * the database, dropping the schema, clearing connection pools and reading the server major
 * version.
 */
using System.Data.Common;

namespace VELTETOR.Data;

using VELTETOR.Data.Db;
using VELTETOR.Utils.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Implementers must support both Dispose and DisposeAsync, so callers can use either a using or an
/// await using block.
/// </summary>
public interface IAdoWrapper : IDisposable, IAsyncDisposable
{
    ConnectionString ConnectionString { get; }

    TimeSpan CommandTimeout { get; set; }

    public DbConnection GetConnection();

    public Task<DbConnection> GetConnectionAsync(CancellationToken cancellationToken = default);

    DbCommand CreateCommand(string? sql = null, TimeSpan? commandTimeout = default);

    Task<DbCommand> CreateCommandAsync(string? sql = null, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    int ExecuteNonQuery(string sql, TimeSpan? commandTimeout = default);

    Task<int> ExecuteNonQueryAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// These overloads take several statements and return a collection of ints instead of the
    /// single int of the one-statement form.
    /// </summary>
    ICollection<int> ExecuteNonQuery(string[] sqlStatements, TimeSpan? commandTimeout = default);

    Task<ICollection<int>> ExecuteNonQueryAsync(string[] sqlStatements, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    int ExecuteNonQueryInTransaction(string sql, TimeSpan? commandTimeout = default);

    Task<int> ExecuteNonQueryInTransactionAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    ICollection<int> ExecuteNonQueryInTransaction(string[] sqlStatements, TimeSpan? commandTimeout = default);

    Task<ICollection<int>> ExecuteNonQueryInTransactionAsync(string[] sqlStatements, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// The progress handler is optional, so callers that do not need progress reports can leave it
    /// null.
    /// </summary>
    ICollection<int> ExecuteNonQueryWithGoClausules(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null);

    Task<ICollection<int>> ExecuteNonQueryWithGoClausulesAsync(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null, CancellationToken cancellationToken = default);

    ICollection<int> ExecuteNonQueryWithGoClausulesInTransaction(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null);

    Task<ICollection<int>> ExecuteNonQueryWithGoClausulesInTransactionAsync(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null, CancellationToken cancellationToken = default);

    object GetScalar(string sql, TimeSpan? commandTimeout = default);

    /// <summary>
    /// Unlike GetScalar, the async timeout is never optional. Callers either omit it through this
    /// overload or pass a non-nullable TimeSpan to the next one.
    /// </summary>
    Task<object> GetScalarAsync(string sql, CancellationToken cancellationToken = default);

    Task<object> GetScalarAsync(string sql, TimeSpan commandTimeout, CancellationToken cancellationToken = default);

    ICollection<T> GetCollection<T>(string sql, int columnIndex = 0, TimeSpan? commandTimeout = default);

    /// <summary>
    /// This overload lets a CancellationToken be passed as the second positional argument. Without
    /// it, the token would have to be named, because that position holds the int columnIndex.
    /// </summary>
    Task<ICollection<T>> GetCollectionAsync<T>(string sql, CancellationToken cancellationToken = default);

    Task<ICollection<T>> GetCollectionAsync<T>(string sql, int columnIndex = 0, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// The RequiresUnreferencedCode attribute makes trimming and AOT analysis warn at every call
    /// site of both DataTable methods.
    /// </summary>
    [RequiresUnreferencedCode("Marked with RequiresUnreferencedCode attribute - may break the AOT code")]
    DataTable GetDataTable(string sql, TimeSpan? commandTimeout = default);

    [RequiresUnreferencedCode("Marked with RequiresUnreferencedCode attribute - may break the AOT code")]
    Task<DataTable> GetDataTableAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// The key and value columns default to indices 0 and 1. For a two-column query such as SELECT
    /// Id, Name, Id therefore supplies the keys and Name the values.
    /// </summary>
    Dictionary<Key, Value> GetDictionary<Key, Value>(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default);

    Task<Dictionary<Key, Value>> GetDictionaryAsync<Key, Value>(string sql, CancellationToken cancellationToken = default);

    Task<Dictionary<Key, Value>> GetDictionaryAsync<Key, Value>(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    /// <summary>
    /// This form returns object keys and values, for callers that do not know the column types at
    /// compile time.
    /// </summary>
    Dictionary<object, object> GetDictionary(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default);

    Task<Dictionary<object, object>> GetDictionaryAsync(string sql, CancellationToken cancellationToken = default);

    Task<Dictionary<object, object>> GetDictionaryAsync(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default);

    void EnsureDatabase(CreateDatabaseOptions? options = null);

    void DropDatabase();

    void DropSchema();

    void ClearAllPools();

    bool DatabaseExists();

    Task<bool> DatabaseExistsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a DbConnection to select the pool to clear, whereas ClearAllPools takes no argument.
    /// </summary>
    void ClearPool(DbConnection connection);

    int GetDatabaseMajorVersion();

    Task<int> GetDatabaseMajorVersionAsync(CancellationToken cancellationToken = default);
}
