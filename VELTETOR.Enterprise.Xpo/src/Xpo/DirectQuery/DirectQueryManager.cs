/*
 * Holds one process-wide IDirectQueryExecutor, built lazily under LockObject on the first read of
 * Instance and discarded whenever the connection settings change. The two setters store either a
 * connection string name or a raw string with its provider, never both, and clear the cached
 * executor so the next read rebuilds it. An in-memory executor is chosen when the connection
 * string contains the in-memory provider's type name. Otherwise a SQL executor is built from the
 * stored name, then the stored string and provider, then the configured main database name, in
 * that order.
 */
using VELTETOR.Data;
using VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.Xpo.DirectQuery
{
    public static class DirectQueryManager
    {
        public static readonly object LockObject = new object();
        private static IDirectQueryExecutor instance = null;
        private static string StoredConnectionStringName { get; set; }
        private static string StoredConnectionString { get; set; }
        private static DatabaseProviderType? StoredProvider { get; set; }

        public static IDirectQueryExecutor Instance
        {
            get
            {
                lock(LockObject)
                {
                    if(instance == null)
                    {
                        // Tests the stored string if one is set, else the configured main
                        // connection string, for the text of the in-memory provider's type name.
                        if(GetConnectionString().Contains(nameof(ElrivioInMemoryDataStoreProvider)))
                        {
                            instance = new DirectQueryManagerInMemory();
                        }
                        else
                        {
                            // A stored name wins over a stored string; with neither set, the
                            // configured main database name is used.
                            if(StoredConnectionStringName != null)
                            {
                                instance = new DirectQueryManagerSql(StoredConnectionStringName);
                            }
                            else if(StoredConnectionString != null && StoredProvider.HasValue)
                            {
                                instance = new DirectQueryManagerSql(StoredConnectionString, StoredProvider.Value);
                            }
                            else
                            {
                                instance = new DirectQueryManagerSql(AppConfigManager.GetMainDatabaseConnectionStringName());
                            }
                        }
                    }
                }
                return instance;
            }
        }

        public static void SetInstance(IDirectQueryExecutor directQueryExecutor)
        {
            // Replaces the cached executor directly; it stays until a later setter call clears it.
            instance = directQueryExecutor;
        }

        public static void SetConnectionString(string connectionString, DatabaseProviderType provider)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(connectionString);

            StoredConnectionStringName = null;
            StoredConnectionString = connectionString;
            StoredProvider = provider;
            // Clearing the cache makes the next read of Instance build an executor from these
            // settings.
            instance = null;
        }

        public static void SetConnectionStringName(string connectionStringName)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(connectionStringName);

            StoredConnectionStringName = connectionStringName;
            StoredConnectionString = null;
            StoredProvider = null;
            instance = null;
        }

        public static string GetConnectionString()
        {
            if(StoredConnectionString == null)
            {
                return AppConfigManager.GetMainDatabaseConnectionString().Value;
            }
            else
            {
                return StoredConnectionString;
            }
        }
    }

    /// <summary>
    /// Answers without a database: release mode 2, model cache on, and null language metadata.
    /// </summary>
    public class DirectQueryManagerInMemory : IDirectQueryExecutor
    {
        public byte GetApplicationReleaseMode(string propertyName, Guid generalConfigurationId)
        {
            return 2;
        }

        public bool IsModelCacheEnabled(string propertyName, Guid generalConfigurationId)
        {
            return true;
        }

        public LanguageMetadata LoadLanguage(IAdoWrapper customAdoWrapper)
        {
            return null;
        }
    }
}
