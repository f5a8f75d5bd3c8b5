/*
 * Deletes outdated monitoring log rows in batches, either for one board or for every board. The
 * private overload reads each board's own clean interval and falls back to the metering
 * configuration's interval. It turns that interval into a cutoff date. It then calls the per-board
 * batch delete repeatedly, pausing between batches, until a batch comes back short. The batch
 * delete picks its statement by database provider and reports whether it removed a full batch.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class MonitoringLogCleaner
{
    public IUnitOfWorkFactory UnitOfWorkFactory { get; }
    /// <summary>
    /// Wait between consecutive batches for the same board, in milliseconds; the constructor
    /// defaults it to 500.
    /// </summary>
    public int DatabasePauseTimeInMilliseconds { get; }

    public MonitoringLogCleaner(IUnitOfWorkFactory unitOfWorkFactory,
        int databasePauseTimeInMilliseconds = 500)
    {
        UnitOfWorkFactory = unitOfWorkFactory;
        DatabasePauseTimeInMilliseconds = databasePauseTimeInMilliseconds;
    }

    public Task CleanOutdatedMonitringLogsAsync(CancellationToken cancellationToken = default) =>
        CleanOutdatedMonitringLogsAsync(default(int?), cancellationToken);

    public Task CleanOutdatedMonitringLogsAsync(int boardId,
        CancellationToken cancellationToken = default) =>
        CleanOutdatedMonitringLogsAsync((int?)boardId, cancellationToken);

    /// <summary>
    /// Both public overloads end up here; a null boardId means no filter, so every board is
    /// processed.
    /// </summary>
    private async Task CleanOutdatedMonitringLogsAsync(int? boardId = null,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // One "now" is taken for the whole run, so all boards' cutoffs are measured from the same
        // instant.
        var date = DateTimeProvider.Now;
        using var session = UnitOfWorkFactory.CreateSession();
        IQueryable<MonitoringBoardInstance> query = new ElrivioXPQuery<MonitoringBoardInstance>(session);
        if (boardId.HasValue)
        {
            query = query.Where(x => x.Id == boardId.Value);
        }
        var boards = await query
            .Select(x => new { Id = x.Id, DiagnosticDataCleanInterval = x.DiagnosticDataCleanInterval })
            .ToArrayAsync(cancellationToken);
        var meteringConfiguration = await ApplicationSetup.GetMeteringConfigurationAsync(session);
        // This is the cutoff for boards that have no interval of their own; it comes from the
        // configured clean interval applied to now through ToNegative.
        var defaultDate = date.Add(meteringConfiguration.DiagnosticDataCleanIntervalAsTimeSpan().ToNegative());

        foreach (var board in boards)
        {
            var dateToUse = defaultDate;
            if (board.DiagnosticDataCleanInterval != null)
            {
                // The board's own interval counts as hours; for example, a value of 48 becomes a
                // 48-hour TimeSpan applied to now through ToNegative.
                dateToUse = date.Add(
                        TimeSpan.FromHours(board.DiagnosticDataCleanInterval.Value).ToNegative());
            }

            bool cleanup = false;

            // The first pass runs without delay. After each full batch the loop waits and deletes
            // again, stopping once a batch removes fewer than batchSize rows. Cancellation during
            // the wait throws out of the whole run.
            do
            {
                if (cleanup)
                {
                    await Task.Delay(DatabasePauseTimeInMilliseconds, cancellationToken);
                }
                cleanup = await CleanOutdatedMonitringLogsFromBoardAsync(session, board.Id,
                    meteringConfiguration.OutdatedDataCleanerBatchSize, dateToUse,
                    cancellationToken);
            } while (cleanup);
        }
    }

    /// <summary>
    /// Returns true only when exactly batchSize rows were counted as deleted, which tells the
    /// caller more may remain. In the two raw SQL branches the filter also removes logs whose node
    /// row is gone (for any board) and logs of nodes with a GCRecord set (regardless of date). The
    /// Npgsql13 branch filters only on date and board.
    /// </summary>
    public async Task<bool> CleanOutdatedMonitringLogsFromBoardAsync(IElrivioSession session, int boardId,
        int batchSize, DateTime date, CancellationToken cancellationToken = default)
    {
        var deleted = 0;
        switch (session.DatabaseProvider)
        {
            case DatabaseProviderType.Postgres9:
                // PostgreSQL's DELETE has no LIMIT clause, so the batch is limited inside an IN
                // subquery. The cutoff is written as a UTC timestamp literal.
                deleted = await session.ExecuteNonQueryAsync($@"
DELETE FROM ""MonitoringLog""
WHERE ""Id"" IN (
  SELECT monitoringLog.""Id""
  FROM ""MonitoringLog"" monitoringLog
  LEFT JOIN ""ProcessingNode"" node ON node.""Id"" = monitoringLog.""ProcessingNode""
  WHERE node.""Id"" IS NULL OR (node.""MonitoringBoard"" = {boardId} 
    AND (monitoringLog.""DateOccured"" < '{date.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
        OR node.""GCRecord"" IS NOT NULL)
    )
  LIMIT {batchSize}
);
", cancellationToken).ConfigureAwait(false);
                break;
            case DatabaseProviderType.SqlServer:
                // SQL Server limits the batch directly with DELETE TOP.
                deleted = await session.ExecuteNonQueryAsync($@"
DELETE TOP ({batchSize}) monitoringLog 
FROM ""MonitoringLog"" monitoringLog
LEFT JOIN ""ProcessingNode"" node ON node.Id = monitoringLog.ProcessingNode
WHERE node.Id IS NULL OR (node.MonitoringBoard = {boardId} 
    AND (monitoringLog.DateOccured < '{date.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
        OR node.GCRecord IS NOT NULL)
    )
", cancellationToken).ConfigureAwait(false);
                break;
            case DatabaseProviderType.Npgsql13:
                // Ids are fetched in ascending order and then deleted one by one through the data
                // layer.
                long[] mlogIds = await session.Query<MonitoringLog>()
                    .Where(x => x.ProcessingNode != null && x.DateOccured < date
                        && x.ProcessingNode.MonitoringBoard.Id == boardId
                    ).OrderBy(x => x.Id).Select(x => x.Id).Take(batchSize)
                    .ToArrayAsync(cancellationToken);
                foreach (var id in mlogIds)
                {
                    var deleteStatement = new DevExpress.Xpo.DB.DeleteStatement(
                        session.GetClassInfo<MonitoringLog>().Table,
                        session.GetClassInfo<MonitoringLog>().TableName)
                    {
                        RecordsAffected = 1,
                        Condition = new DevExpress.Data.Filtering.BinaryOperator(
                            new DevExpress.Xpo.DB.QueryOperand("Id", null, DevExpress.Xpo.DB.DBColumnType.Int64),
                            new DevExpress.Data.Filtering.OperandValue(id),
                            DevExpress.Data.Filtering.BinaryOperatorType.Equal
                        )
                    };
                    await session.DataLayer.ModifyDataAsync(deleteStatement);
                }
                // The count is the number of ids fetched, not a count confirmed by each delete.
                deleted = mlogIds.Length;
                break;
            default:
                throw ElrivioNotSupportedException.Create(session.DatabaseProvider);
        }

        return deleted == batchSize;
    }
}
