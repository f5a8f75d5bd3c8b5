using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;

public static class ReindexTypeMaintenanceManager
{
   /// <summary>
   /// Executes reindexing for all enabled reindex type settings.
   /// </summary>
   /// <param name="session">The data session.</param>
   /// <param name="reindexTypeMaintenance">The maintenance plugin that provides the reindex settings.</param>
   /// <param name="cancellationToken">A token that can cancel the overall reindex operation.</param>
   /// <returns>A task that represents the reindexing operation.</returns>
   public static Task ExecuteAsync(IElrivioSession session, IReindexTypeMaintenance reindexTypeMaintenance, CancellationToken cancellationToken = default)
   {
      // A null plugin passes null settings, which ends the run without work.
      return ExecuteAsync(session, reindexTypeMaintenance?.GetReindexTypeSettings(), cancellationToken);
   }

   /// <summary>
   /// Executes reindexing for the specified reindex type settings.
   /// </summary>
   /// <param name="session">The data session.</param>
   /// <param name="reindexTypeSettings">The reindex type settings that should be executed.</param>
   /// <param name="cancellationToken">A token that can cancel the overall reindex operation.</param>
   /// <returns>A task that represents the reindexing operation.</returns>
   public static async Task ExecuteAsync(IElrivioSession session, IEnumerable<IReindexTypeSetting> reindexTypeSettings, CancellationToken cancellationToken = default)
   {
      ElrivioArgumentException.ThrowIfNull(session, nameof(session));

      IReindexTypeSetting[] enabledReindexTypeSettings = reindexTypeSettings?
         .Where(_item => _item.IsEnabled)
         .ToArray();
      // Null settings mean nothing to do. An empty list also logs nothing.
      if (enabledReindexTypeSettings is null) return;

      ILogger logger = ElrivioLogger.Get(typeof(ReindexTypeMaintenanceManager));
      foreach (IReindexTypeSetting reindexTypeSetting in enabledReindexTypeSettings)
      {
         // Checked before each table so a cancelled run starts no new reindex. A cancellation
         // during a reindex is caught and logged below, and the loop then moves on.
         cancellationToken.ThrowIfCancellationRequested();

         DateTime startDate = DateTimeProvider.UtcNow;
         XPClassInfo? classInfo = null;
         try
         {
            // Each table gets its own limit, 20 hours when none is set. The linked token ends the
            // command when either this limit or the caller's token fires.
            TimeSpan timeout = reindexTypeSetting.ReindexingTimeout?.ToPositive() ?? TimeSpan.FromHours(20);
            using CancellationTokenSource cts = new(timeout);
            using CancellationTokenSource finalCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);

            classInfo = session.GetClassInfo(reindexTypeSetting.PersistentType);
            await ReindexDatabaseTableAsync(session, classInfo.TableName, finalCts.Token);

            TimeSpan elapsedTime = GetDuration(startDate);
            // Falls back to the type name when no class info was resolved.
            logger.LogInformation(ElrivioLogSections.DATABASE_MAINTENANCE, $"Reindexing of '{classInfo?.TableName ?? reindexTypeSetting.PersistentType?.Name}' completed successfully in {elapsedTime.ToTimeSpanExpression()}.");
         }
         catch (Exception exception)
         {
            TimeSpan elapsedTime = GetDuration(startDate);
            // Timeout and caller cancellation both surface as OperationCanceledException, so the
            // log cannot tell them apart. Any other exception is logged and the next table still
            // runs.
            string failureReason = exception is OperationCanceledException ? "timed out or was cancelled" : "failed";
            logger.LogError(ElrivioLogSections.DATABASE_MAINTENANCE, exception, $"Reindexing of '{classInfo?.TableName ?? reindexTypeSetting.PersistentType?.Name}' {failureReason} after {elapsedTime.ToTimeSpanExpression()}.");
         }

         // Delay uses only the caller's token, so cancelling here ends the whole run, while a
         // per-table timeout was already caught above. The pause also follows failed tables.
         await Task.Delay(1_000, cancellationToken); // give the database a break before starting the next reindexing
         classInfo = null;
      }
   }

   private static TimeSpan GetDuration(DateTime startUtc)
   {
      TimeSpan duration = DateTimeProvider.UtcNow - startUtc;
      // Zero or negative durations, for example after a clock step back, are returned unrounded.
      // For instance 12.8 s becomes 12 s.
      if (duration.TotalSeconds > 0)
      {
         duration = duration.Floor(TimeSpanRoundSegments.Seconds); // we don't need hunderds of ms
      }
      return duration;
   }

   private static Task ReindexDatabaseTableAsync(IElrivioSession session, string tableName, CancellationToken cancellationToken = default)
   {
      // Only SQL Server and PostgreSQL are handled. Any other provider throws, and that is logged
      // as a failure for this table.
      return session.DatabaseProvider switch
      {
         DatabaseProviderType.MsSql => ReindexDatabaseTableMssqlAsync(session, tableName, cancellationToken),
         DatabaseProviderType.Postgres => ReindexDatabaseTablePostgresAsync(session, tableName, cancellationToken),
         _ => throw ElrivioNotSupportedException.Create(session.DatabaseProvider),
      };
   }

   private static async Task ReindexDatabaseTableMssqlAsync(IElrivioSession session, string tableName, CancellationToken cancellationToken = default)
   {
      ElrivioArgumentException.ThrowIfNull(session, nameof(session));
      ElrivioArgumentException.ThrowIfNullOrWhiteSpace(tableName, nameof(tableName));

      // DBCC DBREINDEX rebuilds all indexes (' ') of the given table with a fill factor of 90%
      // https://www.mssqltips.com/sqlservertip/6795/rebuild-sql-server-index-with-dbcc-dbreindex/
      string commandText = $"DBCC DBREINDEX('{tableName.Replace("'", "''")}', ' ', 90)";
      await session.Session.ExecuteNonQueryAsync(commandText, cancellationToken).ConfigureAwait(false);
   }

   private static async Task ReindexDatabaseTablePostgresAsync(IElrivioSession session, string tableName, CancellationToken cancellationToken = default)
   {
      ElrivioArgumentException.ThrowIfNull(session, nameof(session));
      ElrivioArgumentException.ThrowIfNullOrWhiteSpace(tableName, nameof(tableName));

      // https://www.postgresql.org/docs/9.0/sql-reindex.html
      // https://stackoverflow.com/questions/28592201/does-cluster-command-needs-a-table-lock-on-postgresql
      string commandText = $"REINDEX TABLE \"{tableName.Replace("\"", "\"\"")}\"";
      await session.Session.ExecuteNonQueryAsync(commandText, cancellationToken).ConfigureAwait(false);
   }
}
