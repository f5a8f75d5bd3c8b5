#if NETFRAMEWORK
using System.Data.Common;

namespace VELTETOR.Data
{
    /// <summary>
    /// .NET Framework 4.8 has no async transaction and dispose members on DbConnection and
    /// DbTransaction. These stand in for them the way the newer base classes behave by default:
    /// they run the synchronous member and hand back its outcome as a completed task.
    /// </summary>
    internal static class DbAsyncExtension
    {
        public static Task<DbTransaction> BeginTransactionAsync(this DbConnection connection, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled<DbTransaction>(cancellationToken);
            }
            try
            {
                return Task.FromResult(connection.BeginTransaction());
            }
            catch (Exception ex)
            {
                return Task.FromException<DbTransaction>(ex);
            }
        }

        public static Task CommitAsync(this DbTransaction transaction, CancellationToken cancellationToken = default)
            => Run(transaction.Commit, cancellationToken);

        public static Task RollbackAsync(this DbTransaction transaction, CancellationToken cancellationToken = default)
            => Run(transaction.Rollback, cancellationToken);

        public static Task DisposeAsync(this DbConnection connection)
            => Run(connection.Dispose, default);

        private static Task Run(Action action, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }
}
#endif
