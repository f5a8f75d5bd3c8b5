using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using Microsoft.Data.SqlClient;
using System.Data;

namespace VELTETOR.BOMES.Persistent.FactoryData.SqlSignalReader
{
    public class MssqlSignalValueReader : SignalValueReader, ISqlSignalValueReader
    {
        public string ConnectionString { get; }
        public TimeSpan CommandTimeout { get; }
        public TimeSpan ConnectionTimeout { get; }

        public MssqlSignalValueReader(string connectionString, TimeSpan connectionTimeout, TimeSpan commandTimeout)
        {
            ConnectionString = connectionString;
            ConnectionTimeout = connectionTimeout.ToPositive();
            CommandTimeout = commandTimeout.ToPositive();
        }

        /// <summary>
        /// Opens a connection for each call, runs the query inside a transaction that is always
        /// rolled back, so no changes made by the query persist, and returns the parsed rows.
        /// </summary>
        public async Task<IReadOnlyList<SqlSignalValue>> ReadDataAsync(string sql, DataSourceAvailabilityManager manager = null, CancellationToken cancellationToken = default)
        {
            IReadOnlyList<SqlSignalValue>? values = null;
            SqlConnection? connection = null;

#pragma warning disable CA1862 // Use the 'StringComparison' method overloads to perform case-insensitive string comparisons
#pragma warning disable CA2100 // informace z konfigurace

            using var dt = new DataTable();

            try
            {
                try
                {
                    connection = new SqlConnection(ConnectionString);

                    // The connect timeout is enforced by a token linked to the caller's token, so
                    // whichever of the two fires first cancels the open.
                    var timeoutCts = new CancellationTokenSource(ConnectionTimeout);
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);

                    await connection.OpenAsync(cts.Token);
                    // Availability is reported true only after the open has succeeded.
                    manager?.EnqueueAvailability(true);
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
                    throw UnavailableDataSourceException.Create(ex, new string[]
                    {
                  "Engine: MSSQL", "ConnectionString: " + ConnectionStringWithoutPassword()
                    });
                }

#if NETFRAMEWORK
                using (var transaction = connection.BeginTransaction())
#else
                using (var transaction = (SqlTransaction)await connection.BeginTransactionAsync(cancellationToken))
#endif
                {
                    try
                    {
                        using (var command = new SqlCommand(sql, connection, transaction))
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
                        // The rollback runs whether the read succeeded or threw.
#if NETFRAMEWORK
                        transaction.Rollback();
#else
                        await transaction.RollbackAsync(cancellationToken);
#endif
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

        private string ConnectionStringWithoutPassword()
        {
            try
            {
                var builder = new SqlConnectionStringBuilder(ConnectionString);
                builder.Remove("Password");
                return builder.ConnectionString;
            }
            catch
            {
                return string.Empty;
            }
        }

    }
}
