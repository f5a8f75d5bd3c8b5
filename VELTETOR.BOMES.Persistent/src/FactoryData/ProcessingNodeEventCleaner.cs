/*
 * Deletes outdated processing node events in batches for one monitoring board or for all of them,
 * pausing between batches to limit database load. The cleanup method takes one timestamp, reads
 * each board's retention interval and the metering configuration through one shared session, and
 * disposes that session at the end. For each board it works out a cutoff and calls the batch
 * delete repeatedly until that delete reports a batch that was not full. The batch delete picks
 * raw SQL or XPO statements by database provider.
 */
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

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public class ProcessingNodeEventCleaner
    {
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        
        /// <summary>
        /// The pause time between two consecutive database operations in milliseconds 
        /// to reduce database load. Default is <c>500</c> milliseconds.
        /// </summary>
        public int DatabasePauseTimeInMilliseconds { get; }

        /// <summary>
        /// The pause defaults to 500 ms and is awaited between consecutive batches of the same
        /// board.
        /// </summary>
        public ProcessingNodeEventCleaner(IUnitOfWorkFactory unitOfWorkFactory, int databasePauseTimeInMilliseconds = 500)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
            DatabasePauseTimeInMilliseconds = databasePauseTimeInMilliseconds;
        }

        public Task CleanOutdatedDiagnosticDataAsync(CancellationToken cancellationToken = default) =>
            CleanOutdatedDiagnosticDataCoreAsync(cancellationToken: cancellationToken);

        public Task CleanOutdatedDiagnosticDataAsync(int boardId, CancellationToken cancellationToken = default) =>
            CleanOutdatedDiagnosticDataCoreAsync(boardId, cancellationToken);

        private async Task CleanOutdatedDiagnosticDataCoreAsync(int? boardId = default, 
            CancellationToken cancellationToken = default)
        {
            // Cancelling before the session exists means there is nothing to dispose.
            cancellationToken.ThrowIfCancellationRequested();
            
            // One timestamp is taken so that every board's cutoff is measured from the same
            // moment.
            var utcNow = DateTimeProvider.Now;
            var session = UnitOfWorkFactory.CreateSession();

            try
            {
                // WithDeleted includes soft-deleted boards so their events are cleaned too.
                // Without a boardId the filter matches every board, and only the Id and interval
                // columns are fetched.
                var boards = await session
                    .Query<MonitoringBoardInstance>()
                    .WithDeleted()
                    .Where(x => !boardId.HasValue || x.Id == boardId.Value)
                    .Select(x => new { x.Id, x.DiagnosticDataCleanInterval })
                    .ToArrayAsync(cancellationToken);

                var meteringConfiguration = await ApplicationSetup.GetMeteringConfigurationAsync(session);
                // The default cutoff is utcNow moved back by the configured interval, for example
                // 30 days gives a cutoff 30 days before now.
                var defaultCleanFromDate = utcNow.Add(meteringConfiguration.DiagnosticDataCleanIntervalAsTimeSpan().ToNegative());
                foreach (var board in boards)
                {
                    var cleanFromDate = defaultCleanFromDate;
                    if (board.DiagnosticDataCleanInterval.HasValue)
                    {
                        // A board's own interval is in hours and replaces the default, for example
                        // 48 gives a cutoff 48 hours before utcNow.
                        cleanFromDate = utcNow.Add(TimeSpan.FromHours(board.DiagnosticDataCleanInterval.Value).ToNegative());
                    }
                    
                    // A full batch means more rows may remain, so the loop continues. With a batch
                    // size of 1000, deleting 1000 rows pauses and repeats, while deleting 400 ends
                    // this board. A cancelled token makes Task.Delay throw.
                    while (await CleanDiagnosticFromBoardAsync(session, board.Id, 
                        meteringConfiguration.OutdatedDataCleanerBatchSize, cleanFromDate, cancellationToken))
                    {
                        await Task.Delay(DatabasePauseTimeInMilliseconds, cancellationToken);
                    }
                }
            }
            finally
            {
                session?.Dispose();
            }
        }
        
        /// <summary>
        /// Deletes at most batchSize events and returns true only when exactly batchSize rows were
        /// removed.
        /// </summary>
        public async Task<bool> CleanDiagnosticFromBoardAsync(IElrivioSession session, int boardId, int batchSize, 
            DateTime startDate, CancellationToken cancellationToken = default)
        {
            int processSize;
            switch (session.DatabaseProvider)
            {
                case DatabaseProviderType.MicrosoftSqlServer:
                    // The SQL Server query also deletes events whose node row no longer exists, on
                    // any board, and events of this board whose node has a GCRecord set. The
                    // cutoff is written as a UTC literal with seconds precision.
                    processSize = await session.ExecuteNonQueryAsync(
                        $"""
                        DELETE TOP ({batchSize}) processingNodeEvent 
                        FROM "ProcessingNodeEvent" processingNodeEvent
                        LEFT JOIN "ProcessingNode" node ON node.Id = processingNodeEvent.ProcessingNode
                        WHERE node.Id IS NULL OR (node.MonitoringBoard = {boardId} 
                            AND (processingNodeEvent.DateStarted < '{startDate.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
                                OR node.GCRecord IS NOT NULL)
                            )
                        """, cancellationToken).ConfigureAwait(false);
                    break;
                case DatabaseProviderType.PostgreSql:
                    // PostgreSQL's DELETE has no LIMIT, so a subquery selects up to batchSize Ids
                    // and the outer statement deletes those Ids.
                    processSize = await session.ExecuteNonQueryAsync(
                        $"""
                        DELETE FROM "ProcessingNodeEvent"
                        WHERE "Id" IN (
                          SELECT pe."Id"
                          FROM "ProcessingNodeEvent" pe
                          LEFT JOIN "ProcessingNode" node ON node."Id" = pe."ProcessingNode"
                          WHERE node."Id" IS NULL OR (node."MonitoringBoard" = {boardId} 
                            AND (pe."DateStarted" < '{startDate.ToUniversalTime():yyyy-MM-dd HH:mm:ss}'
                                OR node."GCRecord" IS NOT NULL)     
                            )
                          LIMIT {batchSize}
                        );
                        """, cancellationToken).ConfigureAwait(false);
                    break;
                case DatabaseProviderType.InMemory:
                    // The in-memory path matches only events with a node on this board that
                    // started before startDate. Ordering by Id keeps each batch deterministic.
                    var eventIds = await session.Query<ProcessingNodeEvent>()
                        .Where(x => x.ProcessingNode != null 
                            && x.DateStarted < startDate 
                            && x.ProcessingNode.MonitoringBoard.Id == boardId)
                        .OrderBy(x => x.Id)
                        .Select(x => x.Id)
                        .Take(batchSize)
                        .ToArrayAsync(cancellationToken);

                    foreach (var eventId in eventIds)
                    {
                        // Each Id gets its own DeleteStatement on the mapped table with an Id
                        // equality condition.
                        await session.DataLayer.ModifyDataAsync(new DeleteStatement(
                            session.GetClassInfo<ProcessingNodeEvent>().Table, 
                            session.GetClassInfo<ProcessingNodeEvent>().TableName) {
                            RecordsAffected = 1, 
                            Condition = new BinaryOperator(
                                new QueryOperand("Id", null, DBColumnType.Int64),
                                new OperandValue(eventId),
                                BinaryOperatorType.Equal)
                        });
                    }
                    
                    processSize = eventIds.Length;
                    break;
                default:
                    // Any other provider throws instead of silently skipping cleanup.
                    throw ElrivioNotSupportedException.Create(session.DatabaseProvider);
            }

            return processSize == batchSize;
        }
    }
}
