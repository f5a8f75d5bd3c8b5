/*
 * Wraps one lazily opened ADO.NET connection and builds commands, transactions and reads on top of
 * it for a provider-specific subclass. The subclass supplies, through abstract Core methods,
 * connection and command creation, pool and drop operations, and the version query. Public calls
 * go through GetConnection or GetConnectionAsync, so commands, transactions and readers share the
 * single cached connection until Dispose releases it. A timeout comes from the per-call value or
 * the CommandTimeout property and is applied in CreateCommand. Script text can be split on GO
 * lines into batches, run one by one, either alone or inside one transaction that is rolled back
 * and rethrown on failure.
 */
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using VELTETOR.Data.Db;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data
{
    /// <summary>
    /// The class is generic over the concrete connection and command types so subclasses get typed
    /// results. The explicit IAdoWrapper members at the end expose the same objects as DbConnection
    /// and DbCommand. The attribute keeps the type out of editor completion lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class BaseAdoWrapper<ConnectionType, CommandType> : IAdoWrapper
        where ConnectionType : DbConnection
        where CommandType : DbCommand
    {
#nullable disable
        /// <summary>
        /// The connection shared by the members that need one. It is created on first use and
        /// reused afterwards. Dispose or DisposeAsync sets it back to null, after which the next
        /// call creates a fresh one.
        /// </summary>
        private ConnectionType _connection;
#nullable restore
        public ConnectionString ConnectionString { get; }
        /// <summary>
        /// Fallback timeout for commands whose caller passes none. It stays zero unless the
        /// constructor receives a value, and CreateCommand converts it to whole seconds.
        /// </summary>
        public TimeSpan CommandTimeout { get; set; } = TimeSpan.Zero;

        protected BaseAdoWrapper(ConnectionString connectionString, TimeSpan? commandTimeout = default)
        {
            // Validation runs before any state is set, so a null connection string fails
            // construction.
            ElrivioArgumentException.ThrowIfNull(connectionString, nameof(connectionString));

            ConnectionString = connectionString;
            // A null timeout keeps the TimeSpan.Zero default; a given one passes through
            // ToPositive before being stored.
            if (commandTimeout != null)
            {
                CommandTimeout = commandTimeout.Value.ToPositive();
            }
        }

        #region Connection methods

        public ConnectionType GetConnection()
        {
            // The subclass factory runs only while the field is null, so repeated calls return the
            // same object.
            _connection ??= CreateConnectionCore();
            // Both Closed and Broken trigger Open; a connection in any other state is returned
            // unchanged.
            if (_connection.State == ConnectionState.Broken || _connection.State == ConnectionState.Closed)
            {
                _connection.Open();
            }
            return _connection;
        }

        public async Task<ConnectionType> GetConnectionAsync(CancellationToken cancellationToken = default)
        {
            // Uses the same field and the same lazy creation as the sync path, so mixing sync and
            // async calls still uses one connection.
            _connection ??= CreateConnectionCore();
            if (_connection.State == ConnectionState.Broken || _connection.State == ConnectionState.Closed)
            {
                await _connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            }
            return _connection;
        }

        public CommandType CreateCommand(string? sql = null, TimeSpan? commandTimeout = default)
        {
            // Obtains the shared, opened connection first so the new command is bound to it.
            ConnectionType connection = GetConnection();
            return CreateCommand(connection, sql, commandTimeout);
        }

        public async Task<CommandType> CreateCommandAsync(string? sql = null, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            ConnectionType connection = await GetConnectionAsync(cancellationToken).ConfigureAwait(false);
            return CreateCommand(connection, sql, commandTimeout);
        }

        private CommandType CreateCommand(ConnectionType connection, string? sql = null, TimeSpan? commandTimeout = default)
        {
            CommandType command = CreateCommandCore(connection);
            // A per-call timeout takes precedence over the CommandTimeout property.
            TimeSpan timeout = commandTimeout ?? CommandTimeout;
            // The timeout is rounded to whole seconds using Math.Round's default
            // round-half-to-even rule. For example, 1.6 s gives 2, 2.5 s gives 2, 3.5 s gives 4,
            // and TimeSpan.Zero gives 0. A span beyond the int range makes Convert.ToInt32 throw
            // OverflowException.
            command.CommandTimeout = Convert.ToInt32(Math.Round(timeout.TotalSeconds));
            // Blank or whitespace SQL leaves CommandText as the provider created it, so callers
            // can fill it in later.
            if (!string.IsNullOrWhiteSpace(sql))
            {
                command.CommandText = sql;
            }
            return command;
        }

        #endregion

        #region ExecuteNonQuery methods

        /// <summary>
        /// Each call builds and disposes its own command on the shared connection, with no
        /// transaction attached.
        /// </summary>
        public int ExecuteNonQuery(string sql, TimeSpan? commandTimeout = default)
        {
            using CommandType command = CreateCommand(sql, commandTimeout);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Lets transactional callers pass the connection and transaction explicitly; a null
        /// transaction leaves the command without one.
        /// </summary>
        public int ExecuteNonQuery(ConnectionType connection, string sql, TimeSpan? commandTimeout = default, DbTransaction? transaction = null)
        {
            using CommandType command = CreateCommand(connection, sql, commandTimeout);
            command.Transaction = transaction;
            return command.ExecuteNonQuery();
        }

        public ICollection<int> ExecuteNonQuery(string[] sqlStatements, TimeSpan? commandTimeout = default)
        {
            // A null or empty array returns an empty list without opening the connection.
            // Statements run one after another, each in its own command with no transaction. A
            // failure therefore stops the loop, leaving earlier statements applied and their
            // counts lost with the exception.
            if (sqlStatements is { Length: > 0 })
            {
                List<int> results = new(sqlStatements.Length);
                foreach (string statement in sqlStatements)
                {
                    int result = ExecuteNonQuery(statement, commandTimeout);
                    results.Add(result);
                }
                return results;
            }
            return new List<int>();
        }

        public async Task<int> ExecuteNonQueryAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            using CommandType command = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false);
            return await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each statement is awaited before the next one starts, so statements never overlap on the
        /// shared connection.
        /// </summary>
        public async Task<ICollection<int>> ExecuteNonQueryAsync(string[] sqlStatements, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            if (sqlStatements is { Length: > 0 })
            {
                List<int> results = new(sqlStatements.Length);
                foreach (string statement in sqlStatements)
                {
                    int result = await ExecuteNonQueryAsync(statement, commandTimeout, cancellationToken).ConfigureAwait(false);
                    results.Add(result);
                }
                return results;
            }
            return new List<int>();
        }

        /// <summary>
        /// Begins a transaction on the shared connection, runs the statement inside it, and
        /// commits. Any exception rolls back and is rethrown with a bare throw, so the caller sees
        /// the original error and stack.
        /// </summary>
        public int ExecuteNonQueryInTransaction(string sql, TimeSpan? commandTimeout = default)
        {
            ConnectionType connection = GetConnection();

            // This value is only returned after a successful commit; on failure the method throws
            // instead.
            int result = default;

            using (DbTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    using (CommandType command = CreateCommand(connection, sql, commandTimeout))
                    {
                        command.Transaction = transaction;
                        result = command.ExecuteNonQuery();
                    }
                    // The commit comes after the inner using block has disposed the command.
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// A null or empty array skips both the connection and the transaction. All statements
        /// share one transaction, so on the first failure everything is rolled back and that error
        /// rethrown. For example, with three statements where the second fails, no changes remain
        /// and no counts are returned.
        /// </summary>
        public ICollection<int> ExecuteNonQueryInTransaction(string[] sqlStatements, TimeSpan? commandTimeout = default)
        {
            if (sqlStatements is { Length: > 0 })
            {
                ConnectionType connection = GetConnection();
                List<int> results = new(sqlStatements.Length);

                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        foreach (string statement in sqlStatements)
                        {
                            int result = ExecuteNonQuery(connection, statement, commandTimeout, transaction);
                            results.Add(result);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
                return results;
            }
            return new List<int>();
        }

        public async Task<int> ExecuteNonQueryInTransactionAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            ConnectionType connection = await GetConnectionAsync(cancellationToken).ConfigureAwait(false);

            int result = default;

            // The transaction starts on the cached connection. CreateCommandAsync below returns a
            // command on that same connection, which is why setting command.Transaction is enough
            // to enlist it.
            using (DbTransaction transaction = await connection.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                try
                {
                    using (CommandType command = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false))
                    {
                        command.Transaction = transaction;
                        result = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                    throw;
                }
            }

            return result;
        }

        public async Task<ICollection<int>> ExecuteNonQueryInTransactionAsync(string[] sqlStatements, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            if (sqlStatements is { Length: > 0 })
            {
                ConnectionType connection = await GetConnectionAsync(cancellationToken).ConfigureAwait(false);
                List<int> results = new(sqlStatements.Length);

                using (DbTransaction transaction = await connection.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
                {
                    try
                    {
                        foreach (string statement in sqlStatements)
                        {
                            using CommandType command = CreateCommand(connection, statement, commandTimeout);
                            command.Transaction = transaction;
                            int result = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                            results.Add(result);
                        }
                        await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch
                    {
                        await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                        throw;
                    }
                }
                return results;
            }
            return new List<int>();
        }

        /// <summary>
        /// Splits the script into GO-separated batches and runs each with its own command, outside
        /// any transaction. Before each batch, the handler receives the 1-based batch number and
        /// the total; three batches give (1,3), (2,3), (3,3). A blank script yields no batches, no
        /// handler calls and an empty list.
        /// </summary>
        public ICollection<int> ExecuteNonQueryWithGoClausules(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null)
        {
            List<string> queries = ParseSqlQueriesByGoClausule(sqlQuery);
            List<int> results = new(queries.Count);

            for (int i = 0; i < queries.Count; i++)
            {
                progressByGoClausuleHandler?.Invoke(i + 1, queries.Count);
                string query = queries[i];
                int result = ExecuteNonQuery(query, commandTimeout);
                results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// Each batch is awaited before the next progress callback fires, so batches run strictly
        /// in order.
        /// </summary>
        public async Task<ICollection<int>> ExecuteNonQueryWithGoClausulesAsync(string sqlQuery, TimeSpan? commandTimeout = null, Action<int, int>? progressByGoClausuleHandler = null, CancellationToken cancellationToken = default)
        {
            List<string> sqlQueries = ParseSqlQueriesByGoClausule(sqlQuery);
            List<int> results = new(sqlQueries.Count);

            for (int i = 0; i < sqlQueries.Count; i++)
            {
                progressByGoClausuleHandler?.Invoke(i + 1, sqlQueries.Count);
                string query = sqlQueries[i];
                int result = await ExecuteNonQueryAsync(query, commandTimeout, cancellationToken).ConfigureAwait(false);
                results.Add(result);
            }

            return results;
        }

        public ICollection<int> ExecuteNonQueryWithGoClausulesInTransaction(string sqlQuery, TimeSpan? commandTimeout = default, Action<int, int>? progressByGoClausuleHandler = null)
        {
            List<string> queries = ParseSqlQueriesByGoClausule(sqlQuery);
            List<int> results = new(queries.Count);

            // A transaction is begun only when at least one batch exists, so a blank script never
            // touches the connection.
            if (queries.Count > 0)
            {
                // GetConnection returns the cached connection both here and inside the loop, so
                // the transaction and every batch command share one connection.
                using (DbTransaction transaction = GetConnection().BeginTransaction())
                {
                    try
                    {
                        for (int i = 0; i < queries.Count; i++)
                        {
                            progressByGoClausuleHandler?.Invoke(i + 1, queries.Count);
                            string query = queries[i];
                            // The command is created on the cached connection with Transaction
                            // set, so the batch joins the open transaction.
                            int result = ExecuteNonQuery(GetConnection(), query, commandTimeout, transaction);
                            results.Add(result);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        // A failing batch rolls back all earlier batches of this script before the
                        // error is rethrown.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            return results;
        }

        public async Task<ICollection<int>> ExecuteNonQueryWithGoClausulesInTransactionAsync(string sqlQuery, TimeSpan? commandTimeout = null, Action<int, int>? progressByGoClausuleHandler = null, CancellationToken cancellationToken = default)
        {
            List<string> sqlQueries = ParseSqlQueriesByGoClausule(sqlQuery);
            List<int> results = new(sqlQueries.Count);

            if (sqlQueries.Count > 0)
            {
                // The inner await obtains the cached connection and the outer await begins the
                // transaction on it. CreateCommandAsync inside the loop returns commands on that
                // same connection.
                using (DbTransaction transaction = await (await GetConnectionAsync(cancellationToken).ConfigureAwait(false)).BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
                {
                    try
                    {
                        for (int i = 0; i < sqlQueries.Count; i++)
                        {
                            progressByGoClausuleHandler?.Invoke(i + 1, sqlQueries.Count);
                            string query = sqlQueries[i];
                            // As in the sync version, the command is created with the
                            // transaction set on it.
                            using CommandType command = await CreateCommandAsync(query, commandTimeout, cancellationToken).ConfigureAwait(false);
                            command.Transaction = transaction;
                            int result = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                            results.Add(result);
                        }
                        await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch
                    {
                        await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false);
                        throw;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Splits a script into batches at lines whose trimmed text equals GO in any letter case.
        /// For example, the lines CREATE TABLE t(a int), " go ", INSERT ..., GO, GO give two
        /// batches; the repeated GO adds nothing because the builder is empty. Lines such as GO 5
        /// or SELECT 1 GO are not separators and stay in the batch text.
        /// </summary>
        private static List<string> ParseSqlQueriesByGoClausule(string sqlQuery)
        {
            List<string> results = new();

            if (!string.IsNullOrWhiteSpace(sqlQuery))
            {
                // Capacity is set to the whole script length, since no batch can be longer.
                StringBuilder sb = new(sqlQuery.Length);
                const string GO_COMMAND = "GO";
                // Lines are split on CRLF, CR and LF line endings. Empty lines are removed.
                string[] lines = sqlQuery.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    if (line.Trim().Equals(GO_COMMAND, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (sb.Length > 0)
                        {
                            string sql = sb.ToString();
                            // Batches made only of whitespace are dropped. RemoveEmptyEntries
                            // removes only zero-length lines, so whitespace-only lines still reach
                            // the builder.
                            if (!string.IsNullOrWhiteSpace(sql))
                            {
                                results.Add(sql);
                            }
                        }
                        sb.Clear();
                    }
                    else
                    {
                        // AppendLine adds Environment.NewLine after every kept line. Each batch
                        // therefore ends with a newline, and its line endings can differ from the
                        // input.
                        sb.AppendLine(line);
                    }
                }
                // Text after the last GO, or a script with no GO at all, becomes the final batch.
                if (sb.Length > 0)
                {
                    string sql = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(sql))
                    {
                        results.Add(sql);
                    }
                }
            }

            return results;
        }

        #endregion

        #region Get data with SQL query

        /// <summary>
        /// Blank SQL returns an empty DataTable without touching the connection. Otherwise the
        /// reader is fully loaded into the table and disposed before returning.
        /// </summary>
        [RequiresUnreferencedCode("Marked with RequiresUnreferencedCode attribute - may break the AOT code")]
        public DataTable GetDataTable(string sql, TimeSpan? commandTimeout = default)
        {
            DataTable result = new();

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using CommandType command = CreateCommand(sql, commandTimeout);
                using (DbDataReader dataReader = command.ExecuteReader())
                {
                    result.Load(dataReader);
                }
            }

            return result;
        }

        [RequiresUnreferencedCode("Marked with RequiresUnreferencedCode attribute - may break the AOT code")]
        public async Task<DataTable> GetDataTableAsync(string sql, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            DataTable result = new();

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using CommandType cmd = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false);
                using (DbDataReader dataReader = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                {
                    // DataTable.Load is synchronous, so rows are read synchronously after the
                    // reader has been opened asynchronously.
                    result.Load(dataReader);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the text as given and returns the first column of the first row, or null when the
        /// query returns no rows.
        /// </summary>
        public object? GetScalar(string sql, TimeSpan? commandTimeout = default)
        {
            using (CommandType command = CreateCommand(sql, commandTimeout))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Passing null for the timeout makes CreateCommand fall back to the CommandTimeout
        /// property.
        /// </summary>
        public async Task<object?> GetScalarAsync(string sql, CancellationToken cancellationToken = default)
        {
            using (CommandType command = await CreateCommandAsync(sql, null, cancellationToken).ConfigureAwait(false))
            {
                return await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<object?> GetScalarAsync(string sql, TimeSpan commandTimeout, CancellationToken cancellationToken = default)
        {
            using (CommandType command = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false))
            {
                return await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Blank SQL gives an empty list. Otherwise reading column columnIndex is delegated to the
        /// command's GetCollection extension, and the command is disposed after it returns.
        /// </summary>
        public ICollection<T> GetCollection<T>(string sql, int columnIndex = 0, TimeSpan? commandTimeout = default)
        {
            ICollection<T> result;

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (CommandType command = CreateCommand(sql, commandTimeout))
                {
                    result = command.GetCollection<T>(columnIndex);
                }
            }
            else
            {
                return new List<T>();
            }

            return result;
        }

        public Task<ICollection<T>> GetCollectionAsync<T>(string sql, CancellationToken cancellationToken = default)
        {
            // Shorthand for column 0 with the fallback timeout.
            return GetCollectionAsync<T>(sql, 0, null, cancellationToken);
        }

        public async Task<ICollection<T>> GetCollectionAsync<T>(string sql, int columnIndex, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            ICollection<T> result;

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (CommandType command = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false))
                {
                    result = await command.GetCollectionAsync<T>(columnIndex, cancellationToken).ConfigureAwait(false);
                }
            }
            else
            {
                result = new List<T>();
            }

            return result;
        }

        public Dictionary<object, object> GetDictionary(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default)
        {
            // Untyped form: forwards with object keys and values, using columns 0 and 1 by
            // default.
            return GetDictionary<object, object>(sql, keyColumnIndex, valueColumnIndex, commandTimeout);
        }

        /// <summary>
        /// Blank SQL returns an empty dictionary without touching the connection. Otherwise the
        /// command's GetDictionary extension builds the result from the key and value columns.
        /// </summary>
        public Dictionary<Key, Value> GetDictionary<Key, Value>(string sql, int keyColumnIndex = 0, int valueColumnIndex = 1, TimeSpan? commandTimeout = default)
        {
            Dictionary<Key, Value> result;

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (CommandType command = CreateCommand(sql, commandTimeout))
                {
                    result = command.GetDictionary<Key, Value>(keyColumnIndex, valueColumnIndex);
                }
            }
            else
            {
                return new Dictionary<Key, Value>();
            }

            return result;
        }

        public Task<Dictionary<object, object>> GetDictionaryAsync(string sql, CancellationToken cancellationToken = default)
        {
            // Shorthand for columns 0 and 1 with the fallback timeout.
            return GetDictionaryAsync<object, object>(sql, 0, 1, null, cancellationToken);
        }

        public Task<Dictionary<object, object>> GetDictionaryAsync(string sql, int keyColumnIndex, int valueColumnIndex, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            return GetDictionaryAsync<object, object>(sql, keyColumnIndex, valueColumnIndex, commandTimeout, cancellationToken);
        }

        public Task<Dictionary<Key, Value>> GetDictionaryAsync<Key, Value>(string sql, CancellationToken cancellationToken = default)
        {
            return GetDictionaryAsync<Key, Value>(sql, 0, 1, null, cancellationToken);
        }

        public async Task<Dictionary<Key, Value>> GetDictionaryAsync<Key, Value>(string sql, int keyColumnIndex, int valueColumnIndex, TimeSpan? commandTimeout = default, CancellationToken cancellationToken = default)
        {
            Dictionary<Key, Value> result;

            if (!string.IsNullOrWhiteSpace(sql))
            {
                using (CommandType command = await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false))
                {
                    result = await command.GetDictionaryAsync<Key, Value>(keyColumnIndex, valueColumnIndex, cancellationToken).ConfigureAwait(false);
                }
            }
            else
            {
                result = new Dictionary<Key, Value>();
            }

            return result;
        }

        #endregion

        #region Database and server methods

        /// <summary>
        /// Runs the subclass's version query as a scalar and parses the scalar's text form. A
        /// scalar of 15 or "15" gives 15, while text such as "15.2" makes Convert.ToInt32 throw
        /// FormatException. A blank query string raises InvalidOperationException before any
        /// database call.
        /// </summary>
        public int GetDatabaseMajorVersion()
        {
            string sql = GetDatabaseMajorVersionSql();
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw new InvalidOperationException("This method is not implemented! The 'GetDatabaseMajorVersionSql' returned null or empty string!");
            }

            object? result = GetScalar(sql);
            if (result == null)
            {
                throw new NotSupportedException("The database server did not return a version number!");
            }

            return Convert.ToInt32(result.ToString());
        }

        public async Task<int> GetDatabaseMajorVersionAsync(CancellationToken cancellationToken = default)
        {
            string sql = GetDatabaseMajorVersionSql();
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw new InvalidOperationException("This method is not implemented! The 'GetDatabaseMajorVersionSql' returned null or empty string!");
            }

            // Uses the GetScalarAsync overload without a timeout, so CommandTimeout applies.
            object? result = await GetScalarAsync(sql, cancellationToken).ConfigureAwait(false);
            if (result == null)
            {
                throw new NotSupportedException("The database server did not return a version number!");
            }

            return Convert.ToInt32(result.ToString());
        }

        public void EnsureDatabase(CreateDatabaseOptions? options = default)
        {
            // Null options are replaced with defaults before the hook runs, so EnsureDatabaseCore
            // never receives null.
            options ??= new CreateDatabaseOptions();
            EnsureDatabaseCore(options);
        }

        /// <summary>
        /// Default for providers without support: it throws NotSupportedException, and subclasses
        /// override it to create the database.
        /// </summary>
        protected virtual void EnsureDatabaseCore(CreateDatabaseOptions options)
        {
            throw new NotSupportedException(GetType().Name + " does not support EnsureDatabase yet!");
        }

        public bool DatabaseExists()
        {
            return DatabaseExistsCore();
        }

        protected virtual bool DatabaseExistsCore()
        {
            throw new NotSupportedException(GetType().Name + " does not support DatabaseExists yet!");
        }

        public Task<bool> DatabaseExistsAsync(CancellationToken cancellationToken = default)
        {
            return DatabaseExistsCoreAsync(cancellationToken);
        }

        /// <summary>
        /// The sync and async existence checks both throw NotSupportedException unless a subclass
        /// overrides them.
        /// </summary>
        protected virtual Task<bool> DatabaseExistsCoreAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException(GetType().Name + " does not support DatabaseExistsAsync yet!");
        }

        public void ClearAllPools()
        {
            ClearAllPoolsCore();
        }

        public void DropDatabase()
        {
            DropDatabaseCore();
        }

        public void DropSchema()
        {
            DropSchemaCore();
        }

        public void ClearPool(DbConnection connection)
        {
            // Rejects null first, then any connection not of this wrapper's connection type,
            // before the typed pool hook runs.
            ElrivioArgumentException.ThrowIfNull(connection, nameof(connection));
            ConnectionType con = ElrivioArgumentException.ThrowIfNotType<ConnectionType>(connection, nameof(connection));
            ClearPoolCore(con);
        }

        /// <summary>
        /// Called only while no connection is cached; GetConnection opens the result when its state
        /// is Closed.
        /// </summary>
        protected abstract ConnectionType CreateConnectionCore();
        protected abstract CommandType CreateCommandCore(ConnectionType connection);
        protected abstract void ClearAllPoolsCore();
        protected abstract void ClearPoolCore(ConnectionType connection);
        protected abstract void DropDatabaseCore();
        protected abstract void DropSchemaCore();
        /// <summary>
        /// Returning a blank string here makes both version methods throw
        /// InvalidOperationException.
        /// </summary>
        protected abstract string GetDatabaseMajorVersionSql();

        #endregion

        #region Dispose implementation

        /// <summary>
        /// Disposes and clears the cached connection. A repeated call finds null and does nothing,
        /// and a later GetConnection creates a new connection.
        /// </summary>
        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            if (_connection != null)
            {
                await _connection.DisposeAsync().ConfigureAwait(false);
                _connection = null;
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IAdoWrapper implementation

        /// <summary>
        /// The explicit interface members return the same cached connection and typed commands
        /// under their base types.
        /// </summary>
        DbConnection IAdoWrapper.GetConnection()
        {
            return GetConnection();
        }

        async Task<DbConnection> IAdoWrapper.GetConnectionAsync(CancellationToken cancellationToken)
        {
            return await GetConnectionAsync(cancellationToken).ConfigureAwait(false);
        }

        DbCommand IAdoWrapper.CreateCommand(string? sql, TimeSpan? commandTimeout)
        {
            return CreateCommand(sql, commandTimeout);
        }

        async Task<DbCommand> IAdoWrapper.CreateCommandAsync(string? sql, TimeSpan? commandTimeout, CancellationToken cancellationToken)
        {
            return await CreateCommandAsync(sql, commandTimeout, cancellationToken).ConfigureAwait(false);
        }

        #endregion
    }
}
