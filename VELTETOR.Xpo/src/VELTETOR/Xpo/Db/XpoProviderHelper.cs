namespace VELTETOR.Xpo.Db
{
    using System;
    using System.Data.Common;
    using System.Globalization;
    using DevExpress.Xpo.DB;

    /// <summary>
    /// Helpers shared by the Elrivio XPO connection providers.
    /// </summary>
    public static class XpoProviderHelper
    {
        /// <summary>
        /// Connection-string keys (compared case-insensitively) whose value, in seconds, becomes the
        /// provider's command timeout.
        /// </summary>
        private static readonly string[] _commandTimeoutKeys = { "Command Timeout", "CommandTimeout" };

        /// <summary>
        /// Applies the settings of the connection string that the provider itself keeps: the command
        /// timeout, which the provider sets on every command it runs, so without this a "Command
        /// Timeout" in the connection string would be overwritten by the provider's default.
        /// Keys that are missing or unreadable leave the provider as it is.
        /// </summary>
        public static void FillSqlDataFromConnectionString(ConnectionProviderSql provider, string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return;

            var builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                // Not in key=value form; the driver reports that when it opens the connection.
                return;
            }

            foreach (var key in _commandTimeoutKeys)
            {
                if (builder.TryGetValue(key, out var value)
                    && int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds)
                    && seconds >= 0)
                {
                    provider.CommandTimeout = seconds;
                    return;
                }
            }
        }
    }
}
