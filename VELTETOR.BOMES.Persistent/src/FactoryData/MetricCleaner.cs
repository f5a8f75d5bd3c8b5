namespace VELTETOR.BOMES.Persistent.FactoryData;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

public class MetricCleaner
{
    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>Sleep time between database deletion batches.</summary>
    public int DatabasePauseTimeInMilliseconds { get; }

    public MetricCleaner(IUnitOfWorkFactory unitOfWorkFactory, int databasePauseTimeInMilliseconds = 250)
    {
        this.UnitOfWorkFactory = unitOfWorkFactory;
        this.DatabasePauseTimeInMilliseconds = databasePauseTimeInMilliseconds;
    }

    /// <summary>Removes values that are older than the configured age for each metric.</summary>
    public Task CleanOlderValuesAsync(CancellationToken cancellationToken = default) => this.CleanOlderValuesCoreAsync(default, cancellationToken);

    /// <summary>Removes values that are older than the configured age of the given metric.</summary>
    public Task CleanOlderValuesAsync(int metricId, CancellationToken cancellationToken = default) => this.CleanOlderValuesCoreAsync(metricId, cancellationToken);

    private async Task CleanOlderValuesCoreAsync(int? metricId = null, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // One timestamp is taken up front so every metric's threshold is measured from the same
        // moment, however long the batches take.
        var now = DateTimeProvider.Now;

        using var session = this.UnitOfWorkFactory.CreateSession();
        // Get the metrics we need to cleanup
        IQueryable<Metric> crit = new ElrivioXPQuery<Metric>(session)
            .Where(i => i.CleanValuesOlderThan != null && i.CleanValuesOlderThan.Value != 0.0);

        if (metricId.HasValue)
        {
            crit = crit.Where(x => x.Id == metricId.Value);
        }
        var metrics = await crit
            .Select(i => new
            {
                i.Id, i.CleanValuesOlderThan
            })
            .ToArrayAsync(cancellationToken);

        var meteringConfiguration = await ApplicationSetup.GetMeteringConfigurationAsync(session);

        foreach (var metric in metrics)
        {
            // The retention setting is in hours, so 48.0 means values stamped before now minus two
            // days are removed. Zero and null settings were filtered out by the query.
            var startDate = now.Add(TimeSpanUtils.ToNegative(TimeSpan.FromHours(metric.CleanValuesOlderThan!.Value)));
            while (await this.CleanOlderValuesAsync(session, metric.Id, meteringConfiguration.OutdatedDataCleanerBatchSize, startDate, cancellationToken))
            {
                // The pause between batches is skipped once a metric's last batch comes back
                // short.
                await Task.Delay(this.DatabasePauseTimeInMilliseconds, cancellationToken);
            }
        }
    }

    /// <summary>Removes the metrics logically deleted before the specified date together with all their values.</summary>
    /// <param name="date">Metrics logically deleted before this date are removed.</param>
    /// <param name="batchSize">The number of metric values to delete in each batch.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    public async Task DeleteSafelyDeletedMetricsAsync(DateTime date, int batchSize = 1000, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var now = DateTimeProvider.Now;

        using var uow = this.UnitOfWorkFactory.CreateUnitOfWork();
        // Find the logically deleted metrics
        var metrics = await new ElrivioXPQuery<Metric>(uow)
            .Where(x => x.DateSafelyDeleted != null && x.DateSafelyDeleted < date)
            .ToArrayAsync(cancellationToken);

        foreach (var metric in metrics)
        {
            // No pause before the first batch of each metric.
            bool pause = false;
            do
            {
                if (pause)
                    await Task.Delay(this.DatabasePauseTimeInMilliseconds, cancellationToken);

                // Delete the results for the given metric
                pause = await CleanOlderValuesAsync(uow, metric.Id, batchSize, DateTime.MaxValue, cancellationToken);
            }
            while (pause);

            // The metric is deleted only after its value loop ends with a short batch, so no
            // values are left pointing at it.
            metric.Delete();
        }
        // Commit the session changes
        uow.CommitChanges();
    }

    /// <summary>Deletes one batch of values of the metric older than the threshold date; returns true when a full batch was deleted.</summary>
    public async Task<bool> CleanOlderValuesAsync(IElrivioSession session, int metricId, int batchSize, DateTime startDate, CancellationToken cancellationToken = default)
    {
        // Postgres has no DELETE TOP, so the batch is limited through an Id subquery with LIMIT.
        // Both SQL forms compare against the threshold converted to UTC, formatted to whole
        // seconds.
        var res = session.DatabaseProvider switch
        {
            DatabaseProviderType.Postgres => await session.ExecuteNonQueryAsync($@"
DELETE FROM ""MetricValue""
WHERE ""Id"" IN (
	SELECT ""Id""
    FROM ""MetricValue""
	WHERE ""Metric""={metricId} AND ""Timestamp""<'{startDate.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
    LIMIT {batchSize}
    )
", cancellationToken).ConfigureAwait(false),
            DatabaseProviderType.MsSql => await session.ExecuteNonQueryAsync($@"
DELETE TOP ({batchSize}) FROM ""MetricValue""
WHERE ""Metric""={metricId} AND ""Timestamp"" < '{startDate.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
", cancellationToken).ConfigureAwait(false),
            DatabaseProviderType.Xpo => await DeleteAndfetchIElrivioDataLayer(session, metricId, batchSize, startDate, cancellationToken),
            _ => throw ElrivioNotSupportedException.Create(session.DatabaseProvider),
        };
        // A full batch means more rows may remain, so callers loop; a short or empty batch ends
        // the loop. If exactly the remaining rows fill one batch, one extra empty pass runs.
        return res == batchSize;
    }

    async Task<int> DeleteAndfetchIElrivioDataLayer(IElrivioSession session, int metricId, int batchSize, DateTime startDate, CancellationToken cancellationToken = default)
    {
        // Ordering by Id makes each batch a stable slice; rows deleted earlier no longer match, so
        // the next call takes the following ones.
        var ids = await session.Query<MetricValue>()
            .Where(i => i.Metric != null && i.Metric.Id == metricId && i.Timestamp < startDate)
            .OrderBy(i => i.Id)
            .Select(x => x.Id)
            .Take(batchSize)
            .ToArrayAsync(cancellationToken);
        // delete the concret objects
        foreach (var id in ids)
        {
            // Each value is removed by its own statement against the table, bypassing object
            // loading, so one round trip is made per id.
            var modifStatement = new DeleteStatement(session.GetClassInfo<MetricValue>().Table, session.GetClassInfo<MetricValue>().TableName)
            {
                RecordsAffected = 1,
                Condition = new BinaryOperator(new QueryOperand("Id", null, DBColumnType.Int64), new OperandValue(id), BinaryOperatorType.Equal)
            };
            await session.DataLayer.ModifyDataAsync(modifStatement);
        }

        // Returns the number of ids found rather than rows actually affected, which feeds the
        // full-batch test.
        return ids.Length;
    }
}

public class MonitoringBoardEventArgs : EventArgs
{
    public BaseMonitoringBoard MonitoringBoard { get; }

    public MonitoringBoardEventArgs(BaseMonitoringBoard board)
    {
        this.MonitoringBoard = board;
    }
}
