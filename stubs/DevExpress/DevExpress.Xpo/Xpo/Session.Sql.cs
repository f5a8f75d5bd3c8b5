// Stands in for DevExpress.Xpo.Session (direct SQL: ExecuteQuery, ExecuteScalar, ExecuteNonQuery), written from this project's callers.
using System;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo
{
    public partial class Session
    {
        /// <summary>Runs direct SQL through the data layer; stores that take no SQL (the in-memory store) refuse it.</summary>
        private object ExecuteCommand(string command, string sql, string[] parameterNames, QueryParameterCollection parameters)
        {
            ThrowIfDisposed();
            var query = CommandChannelHelper.PrepareQuery(sql, parameterNames, parameters);
            if (dataLayer is ICommandChannel channel)
            {
                return channel.Do(command, query);
            }

            throw new NotSupportedException($"The data layer {dataLayer?.GetType().Name} does not run direct SQL.");
        }

        private static QueryParameterCollection Values(object[] values) => CommandChannelHelper.PrepareParameters(values);

        #region ExecuteQuery

        public SelectedData ExecuteQuery(string sql) => ExecuteQuery(sql, (string[])null, (QueryParameterCollection)null);

        public SelectedData ExecuteQuery(string sql, object[] parameterValues) => ExecuteQuery(sql, null, Values(parameterValues));

        public SelectedData ExecuteQuery(string sql, QueryParameterCollection parameters) => ExecuteQuery(sql, null, parameters);

        public SelectedData ExecuteQuery(string sql, string[] parameterNames, object[] parameterValues) => ExecuteQuery(sql, parameterNames, Values(parameterValues));

        public SelectedData ExecuteQuery(string sql, string[] parameterNames, QueryParameterCollection parameters)
        {
            return (SelectedData)ExecuteCommand(CommandChannelHelper.Command_ExecuteQuerySQL, sql, parameterNames, parameters);
        }

        public Task<SelectedData> ExecuteQueryAsync(string sql, CancellationToken cancellationToken = default) => Run(() => ExecuteQuery(sql), cancellationToken);

        public Task<SelectedData> ExecuteQueryAsync(string sql, object[] parameterValues, CancellationToken cancellationToken = default) => Run(() => ExecuteQuery(sql, parameterValues), cancellationToken);

        public Task<SelectedData> ExecuteQueryAsync(string sql, QueryParameterCollection parameters, CancellationToken cancellationToken = default) => Run(() => ExecuteQuery(sql, parameters), cancellationToken);

        public Task<SelectedData> ExecuteQueryAsync(string sql, string[] parameterNames, object[] parameterValues, CancellationToken cancellationToken = default) => Run(() => ExecuteQuery(sql, parameterNames, parameterValues), cancellationToken);

        public Task<SelectedData> ExecuteQueryAsync(string sql, string[] parameterNames, QueryParameterCollection parameters, CancellationToken cancellationToken = default) => Run(() => ExecuteQuery(sql, parameterNames, parameters), cancellationToken);

        #endregion

        #region ExecuteScalar

        public object ExecuteScalar(string sql) => ExecuteScalar(sql, (string[])null, (QueryParameterCollection)null);

        public object ExecuteScalar(string sql, object[] parameterValues) => ExecuteScalar(sql, null, Values(parameterValues));

        public object ExecuteScalar(string sql, QueryParameterCollection parameters) => ExecuteScalar(sql, null, parameters);

        public object ExecuteScalar(string sql, string[] parameterNames, object[] parameterValues) => ExecuteScalar(sql, parameterNames, Values(parameterValues));

        public object ExecuteScalar(string sql, string[] parameterNames, QueryParameterCollection parameters)
        {
            return ExecuteCommand(CommandChannelHelper.Command_ExecuteScalarSQL, sql, parameterNames, parameters);
        }

        public Task<object> ExecuteScalarAsync(string sql, CancellationToken cancellationToken = default) => Run(() => ExecuteScalar(sql), cancellationToken);

        public Task<object> ExecuteScalarAsync(string sql, object[] parameterValues, CancellationToken cancellationToken = default) => Run(() => ExecuteScalar(sql, parameterValues), cancellationToken);

        public Task<object> ExecuteScalarAsync(string sql, QueryParameterCollection parameters, CancellationToken cancellationToken = default) => Run(() => ExecuteScalar(sql, parameters), cancellationToken);

        public Task<object> ExecuteScalarAsync(string sql, string[] parameterNames, object[] parameterValues, CancellationToken cancellationToken = default) => Run(() => ExecuteScalar(sql, parameterNames, parameterValues), cancellationToken);

        public Task<object> ExecuteScalarAsync(string sql, string[] parameterNames, QueryParameterCollection parameters, CancellationToken cancellationToken = default) => Run(() => ExecuteScalar(sql, parameterNames, parameters), cancellationToken);

        #endregion

        #region ExecuteNonQuery

        public int ExecuteNonQuery(string sql) => ExecuteNonQuery(sql, (string[])null, (QueryParameterCollection)null);

        public int ExecuteNonQuery(string sql, object[] parameterValues) => ExecuteNonQuery(sql, null, Values(parameterValues));

        public int ExecuteNonQuery(string sql, QueryParameterCollection parameters) => ExecuteNonQuery(sql, null, parameters);

        public int ExecuteNonQuery(string sql, string[] parameterNames, object[] parameterValues) => ExecuteNonQuery(sql, parameterNames, Values(parameterValues));

        public int ExecuteNonQuery(string sql, string[] parameterNames, QueryParameterCollection parameters)
        {
            return Convert.ToInt32(ExecuteCommand(CommandChannelHelper.Command_ExecuteNonQuerySQL, sql, parameterNames, parameters));
        }

        public Task<int> ExecuteNonQueryAsync(string sql, CancellationToken cancellationToken = default) => Run(() => ExecuteNonQuery(sql), cancellationToken);

        public Task<int> ExecuteNonQueryAsync(string sql, object[] parameterValues, CancellationToken cancellationToken = default) => Run(() => ExecuteNonQuery(sql, parameterValues), cancellationToken);

        public Task<int> ExecuteNonQueryAsync(string sql, QueryParameterCollection parameters, CancellationToken cancellationToken = default) => Run(() => ExecuteNonQuery(sql, parameters), cancellationToken);

        public Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken, string sql, string[] parameterNames, object[] parameterValues) => Run(() => ExecuteNonQuery(sql, parameterNames, parameterValues), cancellationToken);

        public Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken, string sql, string[] parameterNames, QueryParameterCollection parameters) => Run(() => ExecuteNonQuery(sql, parameterNames, parameters), cancellationToken);

        #endregion

        /// <summary>
        /// Unlike XPO, whose async SQL methods complete asynchronously, this stub runs the command
        /// to the end on the calling thread and returns a task that has already finished. A failure
        /// in the command comes back as a faulted task. A token that is already cancelled throws
        /// from the call itself instead of giving a cancelled task, and the token is not checked
        /// again once the command starts.
        /// </summary>
        private static Task<T> Run<T>(Func<T> action, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                return Task.FromResult(action());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }
}
