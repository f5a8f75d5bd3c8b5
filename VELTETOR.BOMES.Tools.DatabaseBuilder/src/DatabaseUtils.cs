using VELTETOR.Data;
using VELTETOR.Utils;
using System;

namespace VELTETOR.BOMES.Tools.DatabaseBuilder
{
    /// <summary>
    /// Checks on the database server that the data builder runs before it creates or upgrades a database.
    /// </summary>
    public static class DatabaseUtils
    {
        /// <summary>
        /// Throws when the server's major version is older than the one this product's SQL needs: SQL Server 2008
        /// (10: MERGE and the table type of the metric procedure) and PostgreSQL 15 (MERGE of the metric storage).
        /// </summary>
        public static void CheckDatabaseServerVersionValid(IAdoWrapper dbCommander)
        {
            int minimalMajorVersion = dbCommander.ConnectionString.DatabaseProvider switch
            {
                DatabaseProviderType.Mssql => 10,
                DatabaseProviderType.Postgres => 15,
                _ => 0
            };

            int majorVersion = dbCommander.GetDatabaseMajorVersion();

            if (majorVersion < minimalMajorVersion)
            {
                throw new NotSupportedException($"Database server version {majorVersion} of {dbCommander.ConnectionString.DatabaseProvider} is not supported; version {minimalMajorVersion} or newer is required.");
            }
        }
    }
}
