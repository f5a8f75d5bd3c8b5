using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using Npgsql;

namespace VELTETOR.BOMES.Persistent.FactoryData.SqlSignalReader
{
    public class PgsqlSignalValueReader : SignalValueReader, ISqlSignalValueReader
    {
        public string ConnectionString { get; }
        public TimeSpan ConnectionTimeout { get; }
        public TimeSpan CommandTimeout { get; }

        public PgsqlSignalValueReader(string connectionString, TimeSpan connectionTimeout, TimeSpan commandTimeout)
        {
            ConnectionString = connectionString;
            ConnectionTimeout = connectionTimeout.ToPositive();
            CommandTimeout = commandTimeout.ToPositive();
        }

        /// <summary>
        /// Same flow as the SQL Server reader: one connection per call, a transaction that is
        /// always rolled back, and results parsed by the base class.
        /// </summary>
        public async Task<IReadOnlyList<SqlSignalValue>> ReadDataAsync(string sql, DataSourceAvailabilityManager manager = null, CancellationToken cancellationToken = default)
        {
            IReadOnlyList<SqlSignalValue>? values = null;
            NpgsqlConnection? connection = null;

#pragma warning disable CA1862 // Use the 'StringComparison' method overloads to perform case-insensitive string comparisons
#pragma warning disable CA2100 // informace z konfigurace

            using var dt = new System.Data.DataTable();

            try
            {
                try
                {
                    NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(ConnectionString);
                    connection = new NpgsqlConnection(csb.ConnectionString);

                    // The connect timeout is enforced by a token linked to the caller's token, so
                    // either one can cancel the open.
                    var timeoutCts = new CancellationTokenSource(ConnectionTimeout);
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);
                    await connection.OpenAsync(cts.Token);

                    // Availability is reported true only after the open has succeeded.
                    if (manager != null)
                    {
                        manager.EnqueueAvailability(true);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        manager.EnqueueAvailability(false);
                    }
                    catch
                    {
                    }

                    // A failure to open is rethrown as an unavailable-data-source error carrying
                    // the engine name and the connection string without its password.
                    string safeConnectionString;
                    try
                    {
                        var safeCsb = new NpgsqlConnectionStringBuilder(ConnectionString);
                        safeCsb.Password = null;
                        safeConnectionString = safeCsb.ConnectionString;
                    }
                    catch
                    {
                        safeConnectionString = "(unparsable)";
                    }

                    throw UnavailableDataSourceException.Create(ex, new string[]
                    {
                  "Engine: Postgre SQL",
                  "ConnectionString: " + safeConnectionString
                    });
                }

#if NETFRAMEWORK
                using (var transaction = connection.BeginTransaction())
#else
                using (var transaction = await connection.BeginTransactionAsync(cancellationToken))
#endif
                {
                    try
                    {
                        using (var command = new NpgsqlCommand(sql, connection, transaction))
                        {
                            // Only whole seconds are passed on. A timeout of 1.9 s becomes 1.
                            command.CommandTimeout = (int)CommandTimeout.TotalSeconds;

                            using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                            {
                                values = await ReadFromDbDataReaderAsync(reader, cancellationToken);
                            }
                        }
                    }
                    finally
                    {
                        // The rollback runs whether the read succeeded or threw, so the query
                        // leaves no changes behind.
                        await transaction.RollbackAsync(cancellationToken);
                    }
                }
            }
            finally
            {
                connection?.Dispose();
            }

            // When there is no result, an empty list is returned instead of null.
            if (values == null)
            {
                values = new List<SqlSignalValue>(0);
            }

            return values;

#pragma warning restore CA2100 // informace z konfigurace
#pragma warning restore CA1862 // Use the 'StringComparison' method overloads to perform case-insensitive string comparisons
        }
    }
}
