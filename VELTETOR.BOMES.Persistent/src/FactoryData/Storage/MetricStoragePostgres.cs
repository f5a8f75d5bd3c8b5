/*
 * Writes a batch of metric values to PostgreSQL in one statement and keeps the latest value per
 * metric in a second table. PrepareAsync builds the SQL text from the batch into a field, and
 * SaveAsync then runs that text on one connection that the instance keeps open between saves. The
 * connection is reopened when it is missing, closed or has been idle too long, and it is released
 * by DisposeCore.
 */
using System.Text;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using Npgsql;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage
{
    public class MetricStoragePostgres : MetricStorage
    {
        /// <summary>
        /// Shared between PrepareAsync and SaveAsync, so SaveAsync runs whatever text the last
        /// PrepareAsync call stored; the two must be called in that order for the same batch.
        /// </summary>
        private string? _preparedSql = null;

        /// <summary>
        /// Placeholder {0} receives the value tuples. Rows already present for the same Timestamp
        /// and Metric are overwritten and flagged valid and not user-changed. For each metric only
        /// the newest upserted row is merged into LastMetricValue, and only if it is not older than
        /// the stored one. Since only the matched case is handled, a metric with no LastMetricValue
        /// row still has none afterwards.
        /// </summary>
        private const string SQL =
            """  
            WITH upserted_metrics AS (  
                INSERT INTO "MetricValue" ("Timestamp", "DateRecorded", "Value", "Metric", "IsValid", "IsUserChange")  
                VALUES   
            {0} 
                ON CONFLICT ("Timestamp", "Metric") DO UPDATE   
                SET "DateRecorded" = EXCLUDED."DateRecorded",   
                    "Value" = EXCLUDED."Value",
                    "IsValid" = true,
                    "IsUserChange" = false
                RETURNING "Timestamp", "DateRecorded", "Value", "Metric"  
            ), latest_metrics AS (  
                SELECT   
                    "Metric",   
                    "Timestamp",  
                    "DateRecorded",  
                    "Value"  
                FROM upserted_metrics  
                WHERE ("Timestamp", "Metric") IN (  
                    SELECT MAX("Timestamp"), "Metric"  
                    FROM upserted_metrics  
                    GROUP BY "Metric"  
                )  
            )  
            MERGE INTO "LastMetricValue" lmv  
            USING latest_metrics lm ON lmv."Metric" = lm."Metric"  
            WHEN MATCHED AND lm."Timestamp" >= lmv."Timestamp" THEN    
                UPDATE SET   
                    "Timestamp" = lm."Timestamp",  
                    "DateRecorded" = lm."DateRecorded",  
                    "Value" = lm."Value";
            """;

        /// <summary>
        /// Set only when a connection is opened; the idle check measures from this time.
        /// </summary>
        private DateTime _lastUsed;
        private NpgsqlConnection? _connection;
        private readonly string _connectionString;


        public MetricStoragePostgres()
        {
            // Read once here, so configuration changes take effect only for new instances.
            _connectionString = AppConfigManager.GetMainDatabaseConnectionString().ValueWithoutXpoProvider;
        }


        protected override Task PrepareAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
        {
            _preparedSql = ComposeSql(storageBatch);

            return Task.CompletedTask;
        }


        protected override async Task SaveAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
        {
            await EnsureConnectionIsAliveAsync().ConfigureAwait(false);

            using var command = new NpgsqlCommand(_preparedSql, _connection);
            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
        }


        protected override void EndProcessing()
        {
        }


        /// <summary>
        /// Builds one VALUES tuple per stored value, in the order GetMetricBatches yields them, and
        /// returns null when the batch has no values.
        /// </summary>
        string? ComposeSql(StorageBatch storageBatch)
        {
            StringBuilder batchSql = new StringBuilder(SQL.Length * 2);

            DateTime lastDateRecorded = DateTime.MinValue;
            string? dateRecordedSql = null;
            string? timestampSql = null;
            string? valueSql = null;
            // Each tuple uses the id of the metric batch it came from.
            int lastMetricId = 0;

            foreach (var mb in storageBatch.GetMetricBatches())
            {
                lastMetricId = mb.MetricId;

                foreach (var item in mb.Values)
                {
                    dateRecordedSql = GetSqlDate(item.Value.DateRecorded, ref lastDateRecorded, ref dateRecordedSql);
                    timestampSql = GetSqlDate(item.Value.Timestamp);
                    // The value is written with '.' as its decimal separator whatever the culture,
                    // for example 12,5 becomes 12.5.
                    valueSql = StringUtils.CorrectNumberDecimalSeparator(item.Value.Value.ToString(), numberDecimalSeparator: '.');

                    // A comma and line break go before every tuple except the first.
                    if (batchSql.Length > 0)
                    {
                        batchSql.AppendLine(",");
                    }

                    // For example, metric 7 with value 12.5 yields ('<timestamp>', '<recorded>',
                    // 12.5, 7, true, false).
                    batchSql.Append($"        ('{timestampSql}', '{dateRecordedSql}', {valueSql}, {lastMetricId}, true, false)");
                }
            }

            if (batchSql.Length > 0)
            {
                return string.Format(SQL, batchSql);
            }
            else
            {
                return null;
            }
        }


        //after more than 30 min PostgreSql closes connection (closes connection after 30 min inactivity), /so here we recreate it
        private async Task EnsureConnectionIsAliveAsync()
        {
            // A missing or not-open connection is always replaced before use.
            if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
            {
                await RecreateConnectionAsync();
                return;
            }

            // Idle time is measured with local time, from the moment the connection was last
            // opened.
            var idle = DateTimeProvider.Now - _lastUsed;

            if (idle.TotalMilliseconds >= 30)
            {
                await RecreateConnectionAsync();
                return;
            }

            if (idle.TotalMinutes >= 10)
            {
                try
                {
                    using var cmd = new NpgsqlCommand("SELECT 1", _connection);
                    await cmd.ExecuteScalarAsync();
                }
                catch
                {
                    await RecreateConnectionAsync();
                }
            }
        }

        private async Task RecreateConnectionAsync()
        {
            // The old connection is dropped first, so OpenConnectionAsync sees null and opens a
            // new one.
            DisposeConnection();
            await OpenConnectionAsync();
        }

        private async Task OpenConnectionAsync()
        {
            if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
            {
                NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(_connectionString) !;
                _connection = new NpgsqlConnection(csb.ConnectionString);

                await _connection.OpenAsync();
                _lastUsed = DateTimeProvider.Now;
            }
        }

        /// <summary>
        /// Errors during dispose are swallowed, so reopening and disposing the storage never throw
        /// from here.
        /// </summary>
        private void DisposeConnection()
        {
            try
            {
                _connection?.Dispose();
                _connection = null;
            }
            catch
            {
                // ignored
            }
        }

        protected override void DisposeCore()
        {
            // Dispose managed resources
            DisposeConnection();
        }
    }
}
