// Stands in for DevExpress.Xpo.XpoDefault (process-wide defaults and connection helpers of DevExpress XPO), written from this project's callers.
using System;
using System.Globalization;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>Process-wide defaults: the default data layer and session, and creating stores from connection strings.</summary>
    public static class XpoDefault
    {
        public const string PoolParameterName = "Pool";
        public const string PoolSizeParameterName = "PoolSize";
        public const string PoolMaxConnectionsParameterName = "MaxConnections";

        private static readonly object sync = new object();
        private static XPDictionary dictionary;

        public static IDataLayer DataLayer { get; set; }

        /// <summary>The default session; null until one is set.</summary>
        public static Session Session { get; set; }

        public static string ConnectionString { get; set; }

        /// <summary>Whether sessions keep which properties of their objects were changed (a process-wide setting the application turns on).</summary>
        public static bool TrackPropertiesModifications { get; set; }

        /// <summary>The dictionary used when no other is given.</summary>
        public static XPDictionary Dictionary
        {
            get
            {
                lock (sync)
                {
                    return dictionary ??= new ReflectionDictionary();
                }
            }
            set
            {
                lock (sync)
                {
                    dictionary = value;
                }
            }
        }

        /// <summary>The default data layer; created over a store in memory when none is set.</summary>
        public static IDataLayer GetDataLayer()
        {
            lock (sync)
            {
                if (DataLayer == null)
                {
                    DataLayer = string.IsNullOrEmpty(ConnectionString)
                        ? new SimpleDataLayer(Dictionary, new InMemoryDataStore())
                        : GetDataLayer(ConnectionString, AutoCreateOption.DatabaseAndSchema);
                }

                return DataLayer;
            }
        }

        internal static IDataLayer GetDataLayer(XPDictionary dictionary)
        {
            return new SimpleDataLayer(dictionary, new InMemoryDataStore());
        }

        /// <summary>The default session (created over the default data layer when none is set).</summary>
        internal static Session GetSession()
        {
            lock (sync)
            {
                return Session ??= new Session(GetDataLayer());
            }
        }

        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption defaultAutoCreateOption)
        {
            var store = GetConnectionProvider(connectionString, defaultAutoCreateOption, out var disposables);
            return new SimpleDataLayer(Dictionary, store);
        }

        public static IDataLayer GetDataLayer(string connectionString, XPDictionary dictionary, AutoCreateOption defaultAutoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            var store = GetConnectionProvider(connectionString, defaultAutoCreateOption, out objectsToDisposeOnDisconnect);
            return new SimpleDataLayer(dictionary, store);
        }

        /// <summary>Creates the store the connection string names (XpoProvider=...), through the registered providers.</summary>
        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption defaultAutoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            return DataStoreBase.QueryDataStore(connectionString, defaultAutoCreateOption, out objectsToDisposeOnDisconnect);
        }

        public static IDataStore GetConnectionProvider(string connectionString, AutoCreateOption defaultAutoCreateOption)
        {
            return GetConnectionProvider(connectionString, defaultAutoCreateOption, out _);
        }

        /// <summary>The connection string asking for a pool of stores of the given size.</summary>
        public static string GetConnectionPoolString(string connectionString, int poolSize, int maxConnections)
        {
            var result = (connectionString ?? string.Empty).TrimEnd(';', ' ');
            return result + $";{PoolParameterName}=true;{PoolSizeParameterName}={poolSize.ToString(CultureInfo.InvariantCulture)};{PoolMaxConnectionsParameterName}={maxConnections.ToString(CultureInfo.InvariantCulture)}";
        }

        public static string GetConnectionPoolString(string connectionString, int poolSize) => GetConnectionPoolString(connectionString, poolSize, DataStorePool.DefaultMaxConnections);

        public static string GetConnectionPoolString(string connectionString) => GetConnectionPoolString(connectionString, DataStorePool.DefaultPoolSize);
    }
}
